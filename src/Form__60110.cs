namespace IntegracaoSync
{
    using System;
    using SAPbouiCOM;
    using SAPbobsCOM;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using B1WizardBase;
    using System.Web;
    using System.Runtime.InteropServices;
    using global::IntegracaoSync.BLL;

    [FormAttribute("60110", "Nova_OSac.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Button__60110__btnCarDesp : B1Item
    {
        public Button__60110__btnCarDesp()
        {
            this.FormType = "60110";
            this.ItemUID = "btnCarDesp";
        }

        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("btnCarDesp");
            Button oButton = ((Button)(oItem.Specific));
            int.TryParse(oForm.DataSources.DBDataSources.Item("OSCL").GetValue("callID",0).ToString().Trim(), out int CallId);
            new BLLOrdemServico().AtribuirDespesas(CallId,oForm);
            
        }
    }

    [FormAttribute("60110", "Nova_OSac.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Button__60110__btnCadIten : B1Item
    {
        public Button__60110__btnCadIten()
        {
            this.FormType = "60110";
            this.ItemUID = "btnCadIten";
        }

        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
                bool BubbleEvent = pVal.ActionSuccess;
                Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
                Item oItem = oForm.Items.Item("btnCadIten");
                Button oButton = ((Button)(oItem.Specific));
                if (oForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    ComboBox cmbTipoOC = ((ComboBox)(oForm.Items.Item("40").Specific));
                    String tpOc = cmbTipoOC.Value.Trim();
                    SPBZ_Functions.FormFunctions frm = new SPBZ_Functions.FormFunctions();
                    frm.OpenForm("SPBZ_OSCORForm.xml", "SPBZ_OSCORForm");
                    Form__SPBZ_OSCORForm.InitializeForm(oForm.DataSources.DBDataSources.Item("OSCL").GetValue("DocNum", 0), oForm.DataSources.DBDataSources.Item("OSCL").GetValue("callID", 0));
                }
                else
                {
                    B1Connections.theAppl.MessageBox("Atualize (Gravar) a tela antes de acessar itens!", 1, "Ok", "", "");
                }

                oForm = null;
                oItem = null;
                oButton = null;
        }
    }

    [FormAttribute("60110", "Nova_OSac.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.128.4")]
    public class Folder__60110__Panel : B1Item
    {
        public Folder__60110__Panel()
        {
            this.FormType = "60110";
            this.ItemUID = "Panel";
        }

        [B1ListenerAttribute(BoEventTypes.et_ITEM_PRESSED, false)]
        public virtual void OnAfterItemPressed(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("Panel");
            Folder oFolder = ((Folder)(oItem.Specific));
            oForm.PaneLevel = 158;
            oForm.Items.Item("txtHoraIni").Enabled = false;
            oForm.Items.Item("txtHrIni").Enabled = false;
            oForm.Items.Item("txtHoraFim").Enabled = false;
            oForm.Items.Item("txtHrFim").Enabled = false;
            oForm.Items.Item("txtPausa").Enabled = false;
            oForm.Items.Item("txtTotal").Enabled = false;
        }
    }

    [FormAttribute("60110", "Nova_OSac.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public partial class Form__60110 : B1Form
    {
        
        public Form__60110()
        {
            this.FormType = "60110";
        }
        public static void CarregarObjetos(Form oForm)
        {
            Item oItemInicio;
            Item oItem = oForm.Items.Item("8");
            
            oItemInicio = oForm.Items.Add("btnCarDesp", BoFormItemTypes.it_BUTTON);
            oItemInicio.Width = oItem.Width;
            oItemInicio.Height = oItem.Height;
            oItemInicio.Left = oItem.Left + (oItem.Width + 5);
            oItemInicio.Top = oItem.Top;
            Button btnCarDesp = ((Button)(oItemInicio.Specific));
            btnCarDesp.Caption = "Despesas";
            addBtnCadIten(oForm);
        }

        public static void addBtnCadIten(Form oForm)
        {
            Item oItemInicio;
            Item oItem = oForm.Items.Item("8");

            oItemInicio = oForm.Items.Add("btnCadIten", BoFormItemTypes.it_BUTTON);
            oItemInicio.Width = (int)(oItem.Width * 1.5);
            oItemInicio.Height = oItem.Height;
            oItemInicio.Left = (oItem.Left * 3) -15;
            oItemInicio.Top = oItem.Top;
            Button btnCadIten = ((Button)(oItemInicio.Specific));
            btnCadIten.Caption = "Itens Corretivas";
        }
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_LOAD, false)]
        public virtual void OnAfterFormLoad(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            try
            {
                Item oItemNovo = oForm.Items.Item("btnCarDesp");
            }
            catch
            {
                CarregarObjetos(oForm);
            }
        }

        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_LOAD, false)]
        public virtual void OnAfterFormDataLoad(BusinessObjectInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            oForm.Items.Item("txtHoraIni").Enabled = false;
            oForm.Items.Item("txtHrIni").Enabled = false;
            oForm.Items.Item("txtHoraFim").Enabled = false;
            oForm.Items.Item("txtHrFim").Enabled = false;
            oForm.Items.Item("txtPausa").Enabled = false;
            oForm.Items.Item("txtTotal").Enabled = false;
            try
            {
                Item oItemNovo = oForm.Items.Item("btnCarDesp");
            }
            catch
            {
                CarregarObjetos(oForm);
            }
        }
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_LOAD, true)]
        public virtual bool OnBeforeFormLoad(ItemEvent pVal)
        {
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            CarregarPanel(oForm);
            return true;
        }

        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_LOAD, true)]
        public virtual bool OnBeforeFormDataLoad(BusinessObjectInfo pVal)
        {
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            oForm.Items.Item("txtHoraIni").Enabled = false;
            oForm.Items.Item("txtHrIni").Enabled = false;
            oForm.Items.Item("txtHoraFim").Enabled = false;
            oForm.Items.Item("txtHrFim").Enabled = false;
            oForm.Items.Item("txtPausa").Enabled = false;
            oForm.Items.Item("txtTotal").Enabled = false;
            return true;
        }        
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_ADD, false)]
        public virtual void OnAfterFormDataAdd(BusinessObjectInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            

        }        
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_UPDATE, false)]
        public virtual void OnAfterFormDataUpdate(BusinessObjectInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
        }
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_ADD, true)]
        public virtual bool OnBeforeFormDataAdd(BusinessObjectInfo pVal)
        {
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            Recordset oRec = ((Recordset)(B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset)));
            oRec.DoQuery("SELECT U_Hor FROM [dbo].[@horimetro] WHERE U_Emp = '" + oForm.DataSources.DBDataSources.Item("OSCL").GetValue("internalSN", 0).ToString().Replace("'", "''") + "'");
            oForm.DataSources.DBDataSources.Item("OSCL").SetValue("U_HorCri", 0, oRec.Fields.Item("U_Hor").Value.ToString());
            return true;
        }
    }
}
