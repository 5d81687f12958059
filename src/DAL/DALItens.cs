/*
 * Queries items through SAPbobsCOM recordsets: the item list and the positive per-warehouse stock,
 * both limited to groups whose U_SOLVITIX_ItemColetor is 'Y', plus an item code looked up by
 * barcode. The two list methods return the recordset for the caller to walk.
 */
using SAPbobsCOM;
using System;

namespace IntegracaoSync.DAL
{
    class DALItens
    {
        public Recordset RetornaItens()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            // Tipo is 1 when the item code appears as U_Emp in [@HORIMETRO], else 2 when ItemClass
            // is 1, else 0. The quantity flag becomes '0' only for 'N', so a null also gives '1'.
            String Sql = "SELECT OITM.ItemCode, OITM.ItemName, OITM.CodeBars, CASE OITM.U_SOLVITIX_QtdDig WHEN 'N' THEN '0' ELSE '1' END AS 'U_SOLVITIX_QtdDig', CASE WHEN EXISTS (SELECT U_Emp FROM [@HORIMETRO] HORI WHERE cast(HORI.U_Emp as varchar(30)) = OITM.ItemCode ) THEN 1 WHEN OITM.ItemClass = 1 THEN 2 ELSE 0 END AS Tipo FROM OITM OITM INNER JOIN OITB OITB ON OITB.ItmsGrpCod = OITM.ItmsGrpCod WHERE OITB.U_SOLVITIX_ItemColetor = 'Y'";

            rs.DoQuery(Sql);

            return rs;
        }

        public Recordset RetornaItensSaldo()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            String Sql = "SELECT OITW.ItemCode,OITW.WhsCode,OITW.OnHand FROM OITW OITW INNER JOIN OITM OITM ON OITW.ItemCode = OITM.ItemCode INNER JOIN OITB OITB ON OITB.ItmsGrpCod = OITM.ItmsGrpCod WHERE OITW.OnHand > 0 AND OITB.U_SOLVITIX_ItemColetor = 'Y' ORDER BY OITW.ItemCode, OITW.WhsCode"; 

            rs.DoQuery(Sql);

            return rs;
        }

        public String RetornaCodigoItem(String CodigoBarra)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT T0.ItemCode FROM OITM T0 WHERE T0.CodeBars = '{0}'", (CodigoBarra ?? "").Replace("'", "''")));

            if (!rs.EoF)
            {
                if (rs.Fields.Item(0).Value.ToString().Trim() != "")
                {
                    return rs.Fields.Item(0).Value.ToString().Trim();
                }
            }

            // Reached both when no item has the barcode and when the first match has a blank code.
            throw new Exception(String.Format("Item {0} não encontrado", CodigoBarra));
        }
    }
}
