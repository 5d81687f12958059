/*
 * Moves one configuration record between the user table SPBZ_DEFAUTO and the form's user data
 * sources. CarregarDados gets the stored values through the DAL and copies nine fields into the
 * data sources. It then looks up display names for the warehouse and both users and sets the form
 * mode by whether a record exists. InserirDados and AlterarDados write the same nine fields back
 * under the fixed key "1", one by adding and one by updating. CarregarUtilizacao fills the cmbUtil
 * combo from a separate DAL query.
 */
using SAPbouiCOM;
using System;
using global::IntegracaoSync.DAL;
using SAPbobsCOM;
using B1WizardBase;

namespace IntegracaoSync.BLL
{
    class BLLConfiguracaoAutomacao
    {
        /// <summary>
        /// Reads only the current (first) row of the recordset and trims every value before storing
        /// it in the matching form data source.
        /// </summary>
        public void CarregarDados(SAPbouiCOM.Form oForm)
        {
            DALConfiguracaoAutomacao DAL = new DALConfiguracaoAutomacao();
            Recordset oRecord = DAL.RetornaDados();
            if (oRecord.EoF == false)
            {
                oForm.DataSources.UserDataSources.Item("Deposito").Value = oRecord.Fields.Item("U_DepOri").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("UsrCon").Value = oRecord.Fields.Item("U_UsrCont").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("UsrCom").Value = oRecord.Fields.Item("U_UsrComp").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("Conta").Value = oRecord.Fields.Item("U_CtTrans").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("Utilizacao").Value = oRecord.Fields.Item("U_UtiNf").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("Horimetro").Value = oRecord.Fields.Item("U_HorMax").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("DirSai").Value = oRecord.Fields.Item("U_DirSai").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("DirRet").Value = oRecord.Fields.Item("U_DirRet").Value.ToString().Trim();
                oForm.DataSources.UserDataSources.Item("DirQrC").Value = oRecord.Fields.Item("U_DirQrC").Value.ToString().Trim();

                // The name lookups must run after the codes are copied, because each one reads its
                // code from the data source that was just set.
                PreencherDeposito(oForm);
                PreencherUsuario(oForm, Us_Type.Comprador);
                PreencherUsuario(oForm, Us_Type.Controle);
                // OK mode marks that a saved record was loaded, so the form shows it as unchanged.
                oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            else
            {
                // No row came back, so the form opens in ADD mode with its data sources left as
                // they were.
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
        }

        /// <summary>
        /// Builds a new row from the nine form data sources and adds it to SPBZ_DEFAUTO.
        /// </summary>
        public void InserirDados(SAPbouiCOM.Form oForm)
        {
            UserTable U_Table = B1Connections.diCompany.UserTables.Item("SPBZ_DEFAUTO");
            // Code and Name are both fixed to "1", the same key AlterarDados reads, so this
            // configuration lives in that one row.
            U_Table.Code = "1"; U_Table.Name = "1";
            U_Table.UserFields.Fields.Item("U_DepOri").Value = oForm.DataSources.UserDataSources.Item("Deposito").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UsrCont").Value = oForm.DataSources.UserDataSources.Item("UsrCon").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UsrComp").Value = oForm.DataSources.UserDataSources.Item("UsrCom").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_CtTrans").Value = oForm.DataSources.UserDataSources.Item("Conta").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UtiNf").Value = oForm.DataSources.UserDataSources.Item("Utilizacao").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_HorMax").Value = oForm.DataSources.UserDataSources.Item("Horimetro").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirSai").Value = oForm.DataSources.UserDataSources.Item("DirSai").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirRet").Value = oForm.DataSources.UserDataSources.Item("DirRet").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirQrC").Value = oForm.DataSources.UserDataSources.Item("DirQrC").Value.ToString().Trim();
            // Add returns 0 on success. Any other value shows the DI last error text in a box with
            // one OK button. Nothing is thrown and nothing is returned, so the caller cannot tell
            // whether the save succeeded.
            int result = U_Table.Add();
            if (result != 0)
                B1Connections.theAppl.MessageBox(B1Connections.diCompany.GetLastErrorDescription(), 1, "OK", "", "");
        }

        /// <summary>
        /// Copies the same nine form values as InserirDados but overwrites the existing row instead
        /// of creating one.
        /// </summary>
        public void AlterarDados(SAPbouiCOM.Form oForm)
        {
            UserTable U_Table = B1Connections.diCompany.UserTables.Item("SPBZ_DEFAUTO");
            // The row with key "1" is loaded first so that Update writes over it. The return value
            // of GetByKey is not checked.
            U_Table.GetByKey("1");
            U_Table.UserFields.Fields.Item("U_DepOri").Value = oForm.DataSources.UserDataSources.Item("Deposito").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UsrCont").Value = oForm.DataSources.UserDataSources.Item("UsrCon").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UsrComp").Value = oForm.DataSources.UserDataSources.Item("UsrCom").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_CtTrans").Value = oForm.DataSources.UserDataSources.Item("Conta").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_UtiNf").Value = oForm.DataSources.UserDataSources.Item("Utilizacao").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_HorMax").Value = oForm.DataSources.UserDataSources.Item("Horimetro").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirSai").Value = oForm.DataSources.UserDataSources.Item("DirSai").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirRet").Value = oForm.DataSources.UserDataSources.Item("DirRet").Value.ToString().Trim();
            U_Table.UserFields.Fields.Item("U_DirQrC").Value = oForm.DataSources.UserDataSources.Item("DirQrC").Value.ToString().Trim();
            // Failure is reported exactly as in InserirDados: a nonzero result shows the last
            // error description.
            int result = U_Table.Update();
            if (result != 0)
                B1Connections.theAppl.MessageBox(B1Connections.diCompany.GetLastErrorDescription(), 1, "OK", "", "");

        }

        /// <summary>
        /// Appends one valid value to the cmbUtil combo for each row that DALUtilizacao returns.
        /// </summary>
        public void CarregarUtilizacao(SAPbouiCOM.Form oForm)
        {
            DALConfiguracaoAutomacao DAL = new DALConfiguracaoAutomacao();
            SAPbobsCOM.Recordset oRecord;

            ComboBox oCombo = (ComboBox)oForm.Items.Item("cmbUtil").Specific;

            DALUtilizacao DalUtilizacao = new DALUtilizacao();
            oRecord = DalUtilizacao.RetornaUtilizacao();

            while (oRecord.EoF == false)
            {
                // Column 0 becomes the stored value and column 1 becomes the description shown in
                // the list, both trimmed.
                oCombo.ValidValues.Add(oRecord.Fields.Item(0).Value.ToString().Trim(), oRecord.Fields.Item(1).Value.ToString().Trim());
                oRecord.MoveNext();
            }
        }

        /// <summary>
        /// Reads the warehouse code from Deposito and writes the name that DALDepositos resolves
        /// for it into DepNam.
        /// </summary>
        public void PreencherDeposito(SAPbouiCOM.Form oForm)
        {
            oForm.DataSources.UserDataSources.Item("DepNam").Value = new DALDepositos().RetornaNomeDeposito(oForm.DataSources.UserDataSources.Item("Deposito").Value.ToString().Trim());
        }

        /// <summary>
        /// The enum picks which code/name data-source pair to use. Comprador reads UsrCom and fills
        /// UsrComNam, and Controle reads UsrCon and fills UsrConNam.
        /// </summary>
        public void PreencherUsuario(SAPbouiCOM.Form oForm, Us_Type UsType)
        {
            switch (UsType)
            {
                case Us_Type.Comprador:
                    oForm.DataSources.UserDataSources.Item("UsrComNam").Value = new DALUsuarios().RetornaNomeUsuario(oForm.DataSources.UserDataSources.Item("UsrCom").Value.ToString().Trim());
                    break;
                case Us_Type.Controle:
                    oForm.DataSources.UserDataSources.Item("UsrConNam").Value = new DALUsuarios().RetornaNomeUsuario(oForm.DataSources.UserDataSources.Item("UsrCon").Value.ToString().Trim());
                    break;
                // Any other enum value leaves the form unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// Tells PreencherUsuario which of the two user fields to resolve.
        /// </summary>
        public enum Us_Type
        {
            Comprador,
            Controle
        }
    }
}
