namespace IntegracaoSync
{
    using System;
    using System.Collections.Generic;
    using SAPbouiCOM;
    using SAPbobsCOM;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using B1WizardBase;
    using System.Web;
    using SPBZ_Functions;
    using global::IntegracaoSync.BLL;
    
    
    [FormAttribute("SPBZ_CENCUS", "SPBZ_CENCUS.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Button__SPBZ_CENCUS__1 : B1Item
    {
        
        public Button__SPBZ_CENCUS__1()
        {
            this.FormType = "SPBZ_CENCUS";
            this.ItemUID = "1";
        }
        
        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("1");
            Button oButton = ((Button)(oItem.Specific));
            if ((oForm.Mode == BoFormMode.fm_UPDATE_MODE))
            {
                oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value = "";
                DataTable oDT = oForm.DataSources.DataTables.Item("CnCustos");
                ((Matrix)(oForm.Items.Item("mtxCnCus").Specific)).FlushToDataSource();
                for (int i = 0; i < oDT.Rows.Count; i++)
                {
                    oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value = (oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value.ToString().Trim() + (";" 
                                + ((oDT.Columns.Item("colCodRg").Cells.Item(i).Value.ToString().Trim()) + "")));
                }
                if (oDT.Rows.Count > 0)
                    oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value = oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value.ToString().Trim().Remove(0, 1);
            }
        }
    }
    
    [FormAttribute("SPBZ_CENCUS", "SPBZ_CENCUS.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Form__SPBZ_CENCUS : B1Form
    {
        
        public Form__SPBZ_CENCUS()
        {
            this.FormType = "SPBZ_CENCUS";
        }
        
        public static void InitializeForm(string CentroDeCusto, Form oForm, string FormUid)
        {
            ((EditText)(oForm.Items.Item("txtUid").Specific)).Value = FormUid;
            oForm.DataSources.DataTables.Add("CnCustos");
            DataTable oDT = oForm.DataSources.DataTables.Item("CnCustos");
            oDT.Columns.Add("colCdDim", BoFieldsType.ft_AlphaNumeric, 8);
            oDT.Columns.Add("colDim", BoFieldsType.ft_AlphaNumeric, 30);
            oDT.Columns.Add("colCodRg", BoFieldsType.ft_AlphaNumeric, 30);
            oDT.Columns.Add("colNmRg", BoFieldsType.ft_AlphaNumeric, 100);
            
            Matrix oMtx = ((Matrix)(oForm.Items.Item("mtxCnCus").Specific));
            
            oMtx.Columns.Item("colCdDim").DataBind.Bind("CnCustos", "colCdDim");
            oMtx.Columns.Item("colDim").DataBind.Bind("CnCustos", "colDim");
            oMtx.Columns.Item("colCodRg").DataBind.Bind("CnCustos", "colCodRg");
            oMtx.Columns.Item("colNmRg").DataBind.Bind("CnCustos", "colNmRg");

            oForm.DataSources.UserDataSources.Add("UIDCnCusto", BoDataType.dt_LONG_TEXT, 30);
            ((EditText)(oForm.Items.Item("txtCnCus").Specific)).DataBind.SetBound(true, "", "UIDCnCusto");
            oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value = CentroDeCusto;
            string[] Divisoes = CentroDeCusto.Split(';');
            new BLLCentroDeCustos().CarregaDimensoes(oMtx, oDT);
            new BLLCentroDeCustos().CarregaRegraDeDistribuicao(oMtx, Divisoes, oDT);
            oMtx.LoadFromDataSource();
        }
        
        [B1ListenerAttribute(BoEventTypes.et_FORM_UNLOAD, true)]
        public virtual bool OnBeforeFormUnload(ItemEvent pVal)
        {
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
           
            try
            {
                Form oFormOrigem = B1Connections.theAppl.Forms.Item(((EditText)(oForm.Items.Item("txtUid").Specific)).Value.ToString().Trim());

                if (!string.IsNullOrEmpty(oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value.ToString().Trim()))
                {
                    ((EditText)(oFormOrigem.Items.Item("txtCnCus").Specific)).Value = oForm.DataSources.UserDataSources.Item("UIDCnCusto").Value.ToString().Trim();
                }
            }
            catch
            {
            }


            return true;
        }
    }
    
    [FormAttribute("SPBZ_CENCUS", "SPBZ_CENCUS.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Matrix__SPBZ_CENCUS__mtxCnCus : B1Item
    {
        
        public Matrix__SPBZ_CENCUS__mtxCnCus()
        {
            this.FormType = "SPBZ_CENCUS";
            this.ItemUID = "mtxCnCus";
        }
        
        [B1ListenerAttribute(BoEventTypes.et_LOST_FOCUS, false)]
        public virtual void OnLostFocus(ItemEvent pVal)
        {
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("mtxCnCus");
            Matrix oMtx = ((Matrix)(oItem.Specific));
            if ((pVal.ColUID == "colCodRg"))
            {
                DataTable oDT = oForm.DataSources.DataTables.Item("CnCustos");
                oMtx.FlushToDataSource();
               new BLLCentroDeCustos().CarregaNomeRegra(oDT, oDT.Columns.Item("colCodRg").Cells.Item((pVal.Row-1)).Value.ToString().Trim(), 
                            oDT.Columns.Item("colCdDim").Cells.Item((pVal.Row-1)).Value.ToString().Trim(), (pVal.Row-1));

               oMtx.LoadFromDataSource();
            }
        }
    }
}
