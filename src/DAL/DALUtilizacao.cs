/*
 * Returns the OUSG usage list, Id and Usage, as an open DI API Recordset from the shared company
 * connection, for the caller to iterate.
 */
using SAPbobsCOM;
using SPBZ_Functions;
using B1WizardBase;
using System.Windows.Forms;
using System.Security.Cryptography;
using MessagingToolkit.QRCode.Codec;
using MessagingToolkit.QRCode.Codec.Data;
using System.Drawing.Imaging;

namespace IntegracaoSync.DAL
{
    class DALUtilizacao
    {
        public Recordset RetornaUtilizacao()
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery(
                "SELECT Id, Usage FROM OUSG");
            return oRec;
        }
    }
}
