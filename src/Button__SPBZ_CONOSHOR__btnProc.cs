/*
 * Handles the after-click of item btnProc on an SPBZ_CONOSHOR form by passing the form that raised
 * the event to Processar on a new BLLConferenciaOSHorItens.
 */
namespace IntegracaoSync
{
	using B1WizardBase;
	using SAPbouiCOM;
	using SPBZ_Functions;
	using global::IntegracaoSync.BLL;
	using global::IntegracaoSync.Entidades;
	using global::IntegracaoSync.DAL;

	
	public class Button__SPBZ_CONOSHOR__btnProc : B1WizardBase.B1Item
	{
		
		public Button__SPBZ_CONOSHOR__btnProc()
		{
			this.FormType = "SPBZ_CONOSHOR";
			this.ItemUID = "btnProc";
		}
		

		[B1Listener(BoEventTypes.et_CLICK, false)]
		public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
		{
			#region Variáveis
      bool bubbleEvent = pVal.ActionSuccess;
      var oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
      var oOptBtn = oForm.Items.Item("btnProc");
      var oBtn = (Button)oOptBtn.Specific;

      #endregion

      #region Inicialização das Classes

      var objBLL = new BLLConferenciaOSHorItens();

      #endregion

      // Unlike the btnCar handler, nothing resets the static Itens and Horimetro here, so
      // Processar works with whatever those fields currently hold.
      objBLL.Processar(oForm);
		}
	}
}
