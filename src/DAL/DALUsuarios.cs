/*
 * Looks up a SAP Business One user's name in OUSR by USERID through the shared DI API company
 * connection, returning the trimmed U_Name or "" when no row matches.
 */
using System;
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
    class DALUsuarios
    {
        /// <summary>
        /// A null UserId is searched as empty, and quotes are doubled so ids containing them match
        /// literally.
        /// </summary>
        public string RetornaNomeUsuario(string UserId)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery(string.Format("SELECT U_Name FROM OUSR WHERE USERID = '{0}'", (UserId ?? "").Replace("'", "''")));

            if (!oRec.EoF)
            {
                return oRec.Fields.Item("U_Name").Value.ToString().Trim();
            }
            else
                return "";
        }
    }
}
