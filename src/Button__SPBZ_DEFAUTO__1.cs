/*
 * Reacts after item 1 of an SPBZ_DEFAUTO form is clicked. Depending on the form mode at that
 * moment, it sends the form to either AlterarDados or InserirDados of BLLConfiguracaoAutomacao.
 */
namespace IntegracaoSync
{
	using B1WizardBase;
	using SAPbouiCOM;
	using SPBZ_Functions;
	using global::IntegracaoSync.BLL;
	using global::IntegracaoSync.Entidades;
	using global::IntegracaoSync.DAL;

	
	public class Button__SPBZ_DEFAUTO__1 : B1WizardBase.B1Item
	{
		
		public Button__SPBZ_DEFAUTO__1()
		{
			this.FormType = "SPBZ_DEFAUTO";
			this.ItemUID = "1";
		}
		

		[B1Listener(BoEventTypes.et_CLICK, false)]
		public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
		{
			#region Variáveis
			bool bubbleEvent = pVal.ActionSuccess;
			var oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			var oOptBtn = oForm.Items.Item("1");
			var oBtn = (Button)oOptBtn.Specific;
			#endregion

			#region Lógica
			// The mode is read in the after-event. In any mode other than update or add, such as
			// find or OK, the click does nothing here.
			if (oForm.Mode == BoFormMode.fm_UPDATE_MODE)
			{
                new BLLConfiguracaoAutomacao().AlterarDados(oForm);
			}
            else if (oForm.Mode == BoFormMode.fm_ADD_MODE)
			{
                new BLLConfiguracaoAutomacao().InserirDados(oForm);
			}
			#endregion
		}
	}
}
