/*
 * Fills two combo boxes on a form, one with service call types and one with item groups. Each
 * reads a recordset and adds its rows as valid values.
 */
using System;
using SAPbouiCOM;
using SAPbobsCOM;
using global::IntegracaoSync.DAL;

namespace IntegracaoSync.BLL
{
    class BLLKitIdeal
    {
        public void CarregarTipoOs(Form oForm)
        {
            ComboBox cmb = (ComboBox)oForm.Items.Item("cmbTpCha").Specific;
            Recordset oRs = new DALOrdemServico().RetornaTiposChamados();

            // Walks the recordset until EoF, adding each trimmed code as the value and the trimmed
            // name as the description; existing valid values are not cleared first.
            while (!oRs.EoF)
            {
                cmb.ValidValues.Add(("" + oRs.Fields.Item("callTypeID").Value).Trim(), ("" + oRs.Fields.Item("Name").Value).Trim());
                oRs.MoveNext();
            }

        }

        public void CarregarGrupoItens(Form oForm)
        {
            ComboBox cmb = (ComboBox)oForm.Items.Item("cmbGrpItm").Specific;
            Recordset oRs = new DALGrupoItens().RetornaGrupos();


            while (!oRs.EoF)
            {
                cmb.ValidValues.Add(("" + oRs.Fields.Item("ItmsGrpCod").Value).Trim(), ("" + oRs.Fields.Item("ItmsGrpNam").Value).Trim());
                oRs.MoveNext();
            }
        }
    }
}
