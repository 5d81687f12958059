/*
 * Adds a "Horas trabalhadas" folder above item "8" and lays six read-only edit fields bound to
 * OSCL work-time columns under it in a two-column grid, shown only on pane 158.
 */
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public partial class Form__60110 : B1Form
    {
        /// <summary>
        /// Adds the "Panel" folder and, on its pane 158, the work-time fields bound to OSCL:
        /// start date and time, end date and time, pause and total.
        /// </summary>
        public static void CarregarPanel(Form oForm)
        {
            Item oItemRef = oForm.Items.Item("8");

            Item oFolder = oForm.Items.Add("Panel", BoFormItemTypes.it_FOLDER);
            oFolder.Left = oItemRef.Left;
            oFolder.Top = oItemRef.Top - 30;
            oFolder.Width = 100;
            oFolder.Height = 19;
            ((Folder)(oFolder.Specific)).Caption = "Horas trabalhadas";

            // Each row pairs a new item UID with the OSCL column it binds to, and the row order
            // fixes where the field sits in the grid.
            string[,] campos = {
                { "txtHoraIni", "U_SBZ_DtIniTrab" }, { "txtHrIni", "U_SBZ_HrIniTrab" },
                { "txtHoraFim", "U_SBZ_DtFinTrab" }, { "txtHrFim", "U_SBZ_HrFinTrab" },
                { "txtPausa", "U_SBZ_TmPau" }, { "txtTotal", "U_SBZ_TempTotHor" } };
            for (int i = 0; i < campos.GetLength(0); i++)
            {
                Item oItem = oForm.Items.Add(campos[i, 0], BoFormItemTypes.it_EDIT);
                // Even indexes go in the left column and odd ones 110 pixels to the right, and
                // rows step 20 pixels: i = 3 (txtHrFim) lands at folder Left + 120, on the second
                // row.
                oItem.Left = oFolder.Left + 10 + (i % 2) * 110;
                oItem.Top = oFolder.Top + oFolder.Height + 10 + (i / 2) * 20;
                oItem.Width = 100;
                oItem.Height = 14;
                oItem.FromPane = 158;
                oItem.ToPane = 158;
                oItem.Enabled = false;
                ((EditText)(oItem.Specific)).DataBind.SetBound(true, "OSCL", campos[i, 1]);
            }
        }
    }
}
