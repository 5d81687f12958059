/*
 * Prepares a freshly opened SPBZ_GERARQ form. It disables six form menus, creates the Caminho user
 * data source and binds the txtCam field to it, then passes the form to
 * BLLGeracaoArquivo.CarregarCaminho with DirType.Dt_Saida.
 */
using SAPbouiCOM;
using B1WizardBase;
using global::IntegracaoSync.BLL;

namespace IntegracaoSync
{
    public class Form__SPBZ_GERARQ : B1Form
    {
        public Form__SPBZ_GERARQ()
        {
            FormType = "SPBZ_GERARQ";
        }

        public static void InitializeForm()
        {
            // This works on the active form, so it must run right after that form is loaded, as
            // Menu__mnuGerArq does.
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
            oForm.EnableMenu("1281", false);
            oForm.EnableMenu("1282", false);
            oForm.EnableMenu("1290", false);
            oForm.EnableMenu("1288", false);
            oForm.EnableMenu("1289", false);
            oForm.EnableMenu("1291", false);

            oForm.DataSources.UserDataSources.Add("Caminho", BoDataType.dt_LONG_TEXT, 64000);
            var txtCam = (SAPbouiCOM.EditText)oForm.Items.Item("txtCam").Specific;
            txtCam.DataBind.SetBound(true, "", "Caminho");

            var bllGerarArquivos = new BLLGeracaoArquivo();
            bllGerarArquivos.CarregarCaminho(oForm, BLLGeracaoArquivo.DirType.Dt_Saida);
        }
    }
}
