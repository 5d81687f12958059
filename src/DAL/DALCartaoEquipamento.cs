/*
 * Looks up data tied to equipment cards (OINS rows) through SAPbobsCOM recordsets taken from the
 * shared B1Connections company: cost centers by card id, a card id by item barcode, and a branch
 * id by service call. Each method runs one query and reads only the first row. The two integer
 * lookups throw when no row or an empty value comes back.
 */
using System;
using SAPbobsCOM;

namespace IntegracaoSync.DAL
{
    class DALCartaoEquipamento
    {
        public String[] RetornaCentroDeCusto(int InsId)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT U_SOLVITIX_CnCus FROM OINS WHERE InsId = '{0}'", InsId));

            // Returned unchanged, as five null slots, when no card matches. Otherwise it is
            // replaced by the split array, whose length is the number of ';'-separated parts, e.g.
            // "A;B" gives two.
            String[] CC = new String[5];

            if (!rs.EoF)
            {
                CC = rs.Fields.Item("U_SOLVITIX_CnCus").Value.ToString().Trim().Split(';');
            }

            return CC;
        }

        public int RetornaCartaoEquipamento(String CodigoBarra)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT T0.insID FROM OINS T0 INNER JOIN OITM T1 ON T0.ItemCode = T1.ItemCode WHERE T1.CodeBars = '{0}'", CodigoBarra.Replace("'", "''")));

            // Only the first joined row is read, so when several cards share the barcode's item,
            // the first one returned wins.
            if (rs.RecordCount > 0)
            {
                if (String.IsNullOrEmpty(rs.Fields.Item("insID").Value.ToString().Trim()))
                {
                    throw new Exception("Cartão de equipamento não encontrado");
                }

                return Int32.Parse(rs.Fields.Item("insID").Value.ToString().Trim());
            }
            else
            {
                throw new Exception("Cartão de equipamento não encontrado");
            }
        }

        public int RetornaFilialByCall(int CallID)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT T1.U_SBZ_BPLId, T1.insID FROM OSCL T0 INNER JOIN OINS T1 ON T0.insID = T1.insID WHERE T0.CallID = '{0}'", CallID.ToString()));

            if (rs.RecordCount > 0)
            {
                if (String.IsNullOrEmpty(rs.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim()))
                {
                    throw new Exception("Filial no Cartão de equipamento não encontrado");
                }

                return Int32.Parse(rs.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim());
            }
            else
            {
                throw new Exception("Filial no Cartão de equipamento não encontrado");
            }
        }
    }
}
