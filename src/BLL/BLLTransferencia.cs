/*
 * Creates a stock transfer that moves the quantities listed in the form's DtItemOs grid into the
 * warehouse of a service call's technician, then stamps the service call with today's date as its
 * separation date. The service call is loaded first, because its customer and technician codes
 * choose both warehouses. It is updated last, only after the transfer has been added. Any failed
 * lookup or SAP call throws an exception with the reason, and on success the new transfer's key is
 * returned.
 */
using System;
using System.Data;
using global::IntegracaoSync.DAL;
using System.Windows.Forms;
using SAPbobsCOM;
using B1WizardBase;

namespace IntegracaoSync.BLL
{
    class BLLTransferencia
    {
        public String GerarTransferencia(SAPbouiCOM.DataTable DtOs, int i, int ServiceCallId, SAPbouiCOM.Form oForm)
        {
            int RetCode;
            string DocEntry;
            StockTransfer oStockTransfer = (SAPbobsCOM.StockTransfer)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oStockTransfer);
            ServiceCalls oServiceCalls = (SAPbobsCOM.ServiceCalls)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls);
            SAPbouiCOM.DataTable oDtGrid = oForm.DataSources.DataTables.Item("DtItemOs");
            SAPbouiCOM.Matrix oMatrix = (SAPbouiCOM.Matrix)oForm.Items.Item("mtxItensOs").Specific;
            DALConfiguracaoAutomacao dalConfAut = new global::IntegracaoSync.DAL.DALConfiguracaoAutomacao();
            DALDepositos dalDepositos = new DALDepositos();
            DALItens dalItem = new DALItens();
            BLLConferenciaOSHorItens bllOsHrItens = new BLLConferenciaOSHorItens();
            DALCartaoEquipamento dalCartaoEquip = new DALCartaoEquipamento();
            Recordset oRecCfgAut;

             // The service call has to load here, because its customer and technician codes are
             // read below and the same object is updated at the end.
             if (!oServiceCalls.GetByKey((ServiceCallId)))
            {
                throw new Exception(string.Format("OS {0} não encontrada", ServiceCallId));
            }

            oRecCfgAut = dalConfAut.RetornaDados();


            //confere DeDepOri na 001
            if ((oRecCfgAut.Fields.Item("U_DepOri").Value).ToString().Trim() == "")
            {
                throw new Exception("Depósito de origem não definido");
            }

            // Pushes edits typed into the matrix into the DtItemOs table, so the loop below reads
            // what the user sees rather than earlier values.
            oMatrix.FlushToDataSource();


            string WhsCodDestino = dalDepositos.RetornaDeposito(oServiceCalls.TechnicianCode.ToString());

            oStockTransfer.CardCode = oServiceCalls.CustomerCode;


            //Buscar conforme cadastro do cliente
            string DeOri = (oRecCfgAut.Fields.Item("U_DepOri").Value).ToString().Trim();
            // The origin warehouse is chosen in this order: the customer's own warehouse, then, in
            // a multi-branch setup, the branch warehouse found through the call, and finally the
            // configured U_DepOri. For example, a customer with no warehouse in a single-branch
            // setup keeps U_DepOri.
            string deOriCod = dalDepositos.RetornaDepositoCliente(oServiceCalls.CustomerCode);
            if (!string.IsNullOrWhiteSpace(deOriCod))
                DeOri = deOriCod;
            else
            {
                if (Utils.Funcoes.IsMultiFilial())
                {
                    int filialId = dalCartaoEquip.RetornaFilialByCall(oServiceCalls.ServiceCallID);
                    string deposito = dalDepositos.RetornaDepositoFilial(filialId.ToString());
                    // A blank lookup keeps the configured warehouse checked above.
                    if (!string.IsNullOrWhiteSpace(deposito))
                        DeOri = deposito;
                }

            }

            oStockTransfer.FromWarehouse = DeOri;


            // Each grid row fills the current transfer line, going from the origin warehouse to
            // the technician's warehouse, and Lines.Add then opens the next line.
            for (int i1 = 0; i1 < oDtGrid.Rows.Count; i1++)
            {
                oStockTransfer.Lines.ItemCode = dalItem.RetornaCodigoItem(oDtGrid.Columns.Item("colCdProd").Cells.Item(i1).Value.ToString().Trim());
                oStockTransfer.Lines.Quantity = BLLFuncoes.TropicalizaNumero(oDtGrid.Columns.Item("colQtdApn").Cells.Item(i1).Value.ToString().Trim());
                oStockTransfer.Lines.WarehouseCode = WhsCodDestino;
                oStockTransfer.Lines.FromWarehouseCode = oStockTransfer.FromWarehouse;
                oStockTransfer.Lines.Add();

            }

            RetCode = oStockTransfer.Add();
            if (RetCode != 0)
            {
                throw new Exception(B1WizardBase.B1Connections.diCompany.GetLastErrorDescription());
            }
            else
            {
                // Read right after Add, so the key belongs to the transfer just created.
                DocEntry = B1WizardBase.B1Connections.diCompany.GetNewObjectKey();
            }

            //Preenche o campo data de separação da transferência
            oServiceCalls.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Today.ToShortDateString();

            // The order is updated only after the transfer exists; the caller holds both in one
            // transaction, so if this update fails, its rollback takes the transfer back too.
            RetCode = oServiceCalls.Update();
            if (RetCode != 0)
            {
                throw new Exception(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", ServiceCallId, B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()));
            }

            return DocEntry;
        }
    }
}
