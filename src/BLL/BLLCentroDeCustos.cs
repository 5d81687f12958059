/*
 * Fills cost-center grids: one row per dimension with its code and description, then each row's
 * distribution rule code and the rule name looked up for that code within the row's dimension.
 */
#region Using

using System;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Data;

#endregion

namespace IntegracaoSync.BLL
{
    class BLLCentroDeCustos
    {
        /// <summary>
        /// Método para carregar as dimensões do centro de custos
        /// </summary>
        public void CarregaDimensoes(SAPbouiCOM.Matrix oMtx, SAPbouiCOM.DataTable oDt)
        {
            DAL.DALCentroDeCustos CentroDeCustos = new DAL.DALCentroDeCustos();

            Recordset oRstDimensoes = CentroDeCustos.RetornaDimensoes();

            while (!oRstDimensoes.EoF)
            {
                // Each dimension adds one row at the end, so Rows.Count - 1 addresses the row just
                // added; rows already in the table stay.
                oDt.Rows.Add(1);

                oDt.Columns.Item("colCdDim").Cells.Item(oDt.Rows.Count - 1).Value = oRstDimensoes.Fields.Item("DimCode").Value.ToString().Trim();

                oDt.Columns.Item("colDim").Cells.Item(oDt.Rows.Count - 1).Value = oRstDimensoes.Fields.Item("DimDesc").Value.ToString().Trim();

                oRstDimensoes.MoveNext();
            }

        }
        /// <summary>
        /// Método para carregar as regras de distribuição
        /// </summary>
        public void CarregaRegraDeDistribuicao(SAPbouiCOM.Matrix oMtx, string[] CentroDeCusto, SAPbouiCOM.DataTable DtCustos)
        {

            // Entry i goes to row i and reads that row's colCdDim, so the dimension rows must be
            // loaded first, and the table needs at least as many rows as the array has entries.
            for (int i = 0; i <= CentroDeCusto.Length - 1; i++)
            {
                DtCustos.Columns.Item("colCodRg").Cells.Item(i).Value = CentroDeCusto[i].Trim();
                DtCustos.Columns.Item("colNmRg").Cells.Item(i).Value = new DAL.DALCentroDeCustos().RetornaNomeRegrasDeDistribuicao(CentroDeCusto[i].Trim(), DtCustos.Columns.Item("colCdDim").Cells.Item(i).Value.ToString().Trim());
            }
        }
        /// <summary>
        /// Carrega o nome da regra
        /// </summary>
        public void CarregaNomeRegra(SAPbouiCOM.DataTable DtCustos, string CentroDeCusto, string DimCode, int Linha)
        {
            DtCustos.Columns.Item("colNmRg").Cells.Item(Linha).Value = new DAL.DALCentroDeCustos().RetornaNomeRegrasDeDistribuicao(CentroDeCusto, DimCode);
        }
    }
}
