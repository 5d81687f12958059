/*
 * Prepares form SPBZ_DEFAUTO once it is open: InitializeForm turns off several of the form's
 * menus, creates the user data sources that the btnBus and txt item handlers write to, binds each
 * field to one of them, loads data through BLLConfiguracaoAutomacao and wires the choose-from-list
 * objects those handlers react to. The data source names are shared with the handlers, so a rename
 * has to be made in both places.
 */
namespace IntegracaoSync
{
    using SAPbouiCOM;
	using B1WizardBase;
	using global::IntegracaoSync.BLL;

    /// <summary>
    /// Registers form type SPBZ_DEFAUTO; all setup is in the static InitializeForm.
    /// </summary>
    public class Form__SPBZ_DEFAUTO : B1Form
    {
		#region Constructors and destructors

		public Form__SPBZ_DEFAUTO()
        {
            this.FormType = "SPBZ_DEFAUTO";
		}

		/// <summary>
		/// Works on ActiveForm rather than a form UID, so it must be called while SPBZ_DEFAUTO is
		/// the active form.
		/// </summary>
		public static void InitializeForm()
		{
			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
			
			//Desabilita os menus do form
			oForm.EnableMenu("1281", false);
			oForm.EnableMenu("1282", false);
			oForm.EnableMenu("1290", false);
			oForm.EnableMenu("1288", false);
			oForm.EnableMenu("1289", false);
			oForm.EnableMenu("1291", false);

			#region USERDATASOURCES
			// Lengths: 8 characters for warehouse and user codes, 100 for names, 15 for the
			// account and 64000 for directory paths, while Utilizacao and Horimetro hold whole
			// numbers. These must exist before the SetBound calls below, which find them by name
			// and, with an empty table name, bind each field to a user data source.
			oForm.DataSources.UserDataSources.Add("Deposito", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 8);
			oForm.DataSources.UserDataSources.Add("DepNam", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 100);
			oForm.DataSources.UserDataSources.Add("UsrCon", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 8);
			oForm.DataSources.UserDataSources.Add("UsrConNam", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 100);
			oForm.DataSources.UserDataSources.Add("UsrCom", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 8);
			oForm.DataSources.UserDataSources.Add("UsrComNam", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 100);
			oForm.DataSources.UserDataSources.Add("Conta", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 15);
			oForm.DataSources.UserDataSources.Add("Utilizacao", SAPbouiCOM.BoDataType.dt_LONG_NUMBER, 20);
			oForm.DataSources.UserDataSources.Add("Horimetro", SAPbouiCOM.BoDataType.dt_LONG_NUMBER, 20);
			oForm.DataSources.UserDataSources.Add("DirSai", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 64000);
			oForm.DataSources.UserDataSources.Add("DirRet", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 64000);
			oForm.DataSources.UserDataSources.Add("DirQrC", SAPbouiCOM.BoDataType.dt_LONG_TEXT, 64000);
			#endregion

			((EditText)oForm.Items.Item("txtDep").Specific).DataBind.SetBound(true, "", "Deposito");
			((EditText)oForm.Items.Item("txtDepNam").Specific).DataBind.SetBound(true, "", "DepNam");
			((EditText)oForm.Items.Item("txtUsrCon").Specific).DataBind.SetBound(true, "", "UsrCon");
			((EditText)oForm.Items.Item("txtUsuConN").Specific).DataBind.SetBound(true, "", "UsrConNam");
			((EditText)oForm.Items.Item("txtUsrCom").Specific).DataBind.SetBound(true, "", "UsrCom");
			((EditText)oForm.Items.Item("txtUsuComN").Specific).DataBind.SetBound(true, "", "UsrComNam");
			((EditText)oForm.Items.Item("txtCtTrans").Specific).DataBind.SetBound(true, "", "Conta");
			((ComboBox)oForm.Items.Item("cmbUtil").Specific).DataBind.SetBound(true, "", "Utilizacao");
			((EditText)oForm.Items.Item("txtHrMax").Specific).DataBind.SetBound(true, "", "Horimetro");
			((EditText)oForm.Items.Item("txtDirSai").Specific).DataBind.SetBound(true, "", "DirSai");
			((EditText)oForm.Items.Item("txtDirRet").Specific).DataBind.SetBound(true, "", "DirRet");
			((EditText)oForm.Items.Item("txtDirQrC").Specific).DataBind.SetBound(true, "", "DirQrC");
			
			// Runs after every field is bound, so both BLL calls see the data sources in place;
			// CarregarUtilizacao is called before CarregarDados.
			var BLLConf = new BLLConfiguracaoAutomacao();
			BLLConf.CarregarUtilizacao(oForm);
			// The choose-from-list wiring below follows this load; each UID must name a list the
			// form already holds, and each alias is the column the pick puts into the field,
			// matching the columns the item handlers read.
			BLLConf.CarregarDados(oForm);

			#region CFLItens

			//Ist_Depot
			((SAPbouiCOM.EditText)oForm.Items.Item("txtDep").Specific).ChooseFromListUID = "cflDep";
			((SAPbouiCOM.EditText)oForm.Items.Item("txtDep").Specific).ChooseFromListAlias = "WhsCode";

			((SAPbouiCOM.EditText)oForm.Items.Item("txtUsrCon").Specific).ChooseFromListUID = "cflUsuCont";
			((SAPbouiCOM.EditText)oForm.Items.Item("txtUsrCon").Specific).ChooseFromListAlias = "USERID";

			((SAPbouiCOM.EditText)oForm.Items.Item("txtUsrCom").Specific).ChooseFromListUID = "cflUsuComp";
			((SAPbouiCOM.EditText)oForm.Items.Item("txtUsrCom").Specific).ChooseFromListAlias = "USERID";

			((SAPbouiCOM.EditText)oForm.Items.Item("txtCtTrans").Specific).ChooseFromListUID = "cflCon";
			((SAPbouiCOM.EditText)oForm.Items.Item("txtCtTrans").Specific).ChooseFromListAlias = "AcctCode";
			#endregion
		}

		#endregion

	}
}
