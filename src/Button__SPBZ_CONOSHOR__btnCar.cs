/*
 * Handles the after-click of item btnCar on an SPBZ_CONOSHOR form. It puts fresh ItensOs and
 * HorimetroOs objects into the static fields of BLLConferenciaOSHorItens, then passes the clicked
 * form to LerArquivoOs.
 */
namespace IntegracaoSync
{
	using B1WizardBase;
	using SAPbouiCOM;
	using SPBZ_Functions;
	using global::IntegracaoSync.BLL;
	using global::IntegracaoSync.Entidades;
	using global::IntegracaoSync.DAL;

	
	public class Button__SPBZ_CONOSHOR__btnCar : B1WizardBase.B1Item
	{
		
		public Button__SPBZ_CONOSHOR__btnCar()
		{
			this.FormType = "SPBZ_CONOSHOR";
			this.ItemUID = "btnCar";
		}
		

		[B1Listener(BoEventTypes.et_CLICK, false)]
		public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
		{
			#region Variáveis
      bool bubbleEvent = pVal.ActionSuccess;
      var oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
      var oOptBtn = oForm.Items.Item("btnCar");
      var oBtn = (Button)oOptBtn.Specific;

      #endregion

      #region Inicialização das Classes

      // Both fields are static, so replacing them here clears what an earlier load left there for
      // every form. The replacement has to happen before LerArquivoOs runs.
      BLLConferenciaOSHorItens.Itens = new ItensOs();
      BLLConferenciaOSHorItens.Horimetro = new HorimetroOs();
      var objBLL = new BLLConferenciaOSHorItens();

      #endregion
      objBLL.LerArquivoOs(oForm);
		}
	}
}
