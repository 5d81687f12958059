/*
 * Writes a directory path into the form's "Caminho" user data source, taking the output or the
 * return directory from the automation configuration according to DirType.
 */
using SAPbouiCOM;
using global::IntegracaoSync.DAL;

namespace IntegracaoSync.BLL
{
    class BLLGeracaoArquivo
    {
        public enum DirType
        {
            Dt_Retorno = 1,
            Dt_Saida = 2,
        }

        public void CarregarCaminho(Form oForm, DirType DirType)
        {
            switch (DirType)
            {
                case DirType.Dt_Saida:
                    oForm.DataSources.UserDataSources.Item("Caminho").Value = new DALConfiguracaoAutomacao().RetornaDiretorioSaida();
                    break;
                case DirType.Dt_Retorno:
                    oForm.DataSources.UserDataSources.Item("Caminho").Value = new DALConfiguracaoAutomacao().RetornaDiretorioRetorno();
                    break;
                // Any other DirType value leaves "Caminho" unchanged.
                default:
                    break;
            }
        }
    }
}
