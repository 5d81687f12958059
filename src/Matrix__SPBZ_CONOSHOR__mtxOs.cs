/*
 * Wires clicks on the mtxOs matrix of an SPBZ_CONOSHOR form to BLLConferenciaOSHorItens. The
 * before-click handler calls AtualizarItens and AtualizarHorimetro, and the after-click handler
 * then calls PreencherItens and PreencherHorimetro. Each call gets a new instance, so any state
 * they share lives in the static fields.
 */
namespace IntegracaoSync
{
	using B1WizardBase;
	using SAPbouiCOM;
	using SPBZ_Functions;
	using global::IntegracaoSync.BLL;
	using global::IntegracaoSync.Entidades;
	using global::IntegracaoSync.DAL;

	
	public class Matrix__SPBZ_CONOSHOR__mtxOs : B1WizardBase.B1Item
	{
		
		public Matrix__SPBZ_CONOSHOR__mtxOs()
		{
			this.FormType = "SPBZ_CONOSHOR";
			this.ItemUID = "mtxOs";
		}
		[B1Listener(BoEventTypes.et_CLICK, false)]
		public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
		{
			#region Variáveis
      bool bubbleEvent = pVal.ActionSuccess;
      var oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
      var oOptMtx = oForm.Items.Item("mtxOs");
      var oMtx = (Matrix)oOptMtx.Specific;
      #endregion

      #region Inicialização das Classes

      BLLConferenciaOSHorItens objBLL = new BLLConferenciaOSHorItens();

      #endregion
      objBLL.PreencherItens(oForm);
      new BLLConferenciaOSHorItens().PreencherHorimetro(oForm);
		}
		/// <summary>
		/// Runs before the framework handles the click, so the two Atualizar calls see the matrix
		/// as it was before the click. Returning true lets the click go ahead; returning false
		/// would cancel it.
		/// </summary>
		[B1Listener(BoEventTypes.et_CLICK, true)]
		public virtual bool OnBeforeClick(SAPbouiCOM.ItemEvent pVal)
		{
			#region Variáveis
      var oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
      var oOptMtx = oForm.Items.Item("mtxOs");
      var oMtx = (Matrix)oOptMtx.Specific;
      #endregion

      #region Inicialização das Classes

      BLLConferenciaOSHorItens objBLL = new BLLConferenciaOSHorItens();

      #endregion
      objBLL.AtualizarItens(oForm);
      new BLLConferenciaOSHorItens().AtualizarHorimetro(oForm);

			return true;
		}
	}
}
