/*
 * Reads cost-accounting dimensions and distribution-rule names through SAPbobsCOM recordsets. One
 * method hands back the open recordset of active dimensions for the caller to walk; the other
 * returns a single rule name.
 */
using System;
using SAPbobsCOM;

namespace IntegracaoSync.DAL
{
    class DALCentroDeCustos
    {
        public Recordset RetornaDimensoes()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT DimCode, DimDesc FROM ODIM WHERE DimActive = 'Y'");

            return rs;
        }

        public String RetornaNomeRegrasDeDistribuicao(String OcrCode, String DimCode)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT OcrName FROM OOCR WHERE OcrCode = '{0}' AND DimCode = '{1}'", (OcrCode ?? "").Replace("'", "''"), (DimCode ?? "").Replace("'", "''")));

            // A missing rule for that code and dimension gives an empty string rather than an
            // error.
            if (!rs.EoF)
            {
                return rs.Fields.Item("OcrName").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }
    }
}
