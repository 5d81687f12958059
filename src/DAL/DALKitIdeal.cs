/*
 * Returns the component codes and quantities of the bills of materials named in
 * [@DRARORIO_KITIDEAL] rows whose U_TpCham equals the given value, as an unread SAPbobsCOM
 * recordset.
 */
using SAPbobsCOM;
using System;

namespace IntegracaoSync.DAL
{
    class DALKitIdeal
    {
        public Recordset RetornaItensKit(String Revisao)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT T2.Code, T2.Quantity FROM [@DRARORIO_KITIDEAL] T0 INNER JOIN OITT T1 ON T0.U_Item = T1.Code INNER JOIN ITT1 T2 ON T1.Code = T2.Father WHERE T0.U_TpCham = '{0}'", (Revisao ?? "").Replace("'", "''")));

            return rs;
        }
    }
}
