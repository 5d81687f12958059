/*
 * Returns an unread SAPbobsCOM recordset of every item group code and name, leaving iteration to
 * the caller.
 */
using SAPbobsCOM;
using System;

namespace IntegracaoSync.DAL
{
    class DALGrupoItens
    {
        public Recordset RetornaGrupos()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            String Sql = "SELECT T0.ItmsGrpCod, T0.ItmsGrpNam FROM OITB T0";

            rs.DoQuery(Sql);

            return rs;
        }
    }
}
