/*
 * Entry point and add-on class for a SAP Business One UI add-on. Main takes a connection string
 * from the first command-line argument, or from B1Connections.connStr when there is none, and
 * connects through B1Connections.Init. It then creates the user tables and fields with
 * IntegracaoSync_Db, instantiates the add-on, reports success on the status bar and runs a Windows
 * Forms message loop that keeps the process alive. Apart from the language handler, the event
 * overrides do nothing; the progress-bar hooks simply return true. GerarTransferenciaTeste posts a
 * fixed two-line stock transfer through the DI API and returns the new document key.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SAPbouiCOM;
using SAPbobsCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class IntegracaoSync : B1AddOn
    {
        public IntegracaoSync()
        {
        }

        #region B1 Implementation
        public override void OnShutDown()
        {
        }

        public override void OnCompanyChanged()
        {
        }

        /// <summary>
        /// Menus are built again by the base class method whenever the language changes.
        /// </summary>
        public override void OnLanguageChanged(BoLanguages language)
        {
            InitializeMenus();
        }

        public override void OnStatusBarErrorMessage(string txt)
        {
        }

        public override void OnStatusBarSuccessMessage(string txt)
        {
        }

        public override void OnStatusBarWarningMessage(string txt)
        {
        }

        public override void OnStatusBarNoTypedMessage(string txt)
        {
        }

        public override bool OnBeforeProgressBarCreated()
        {
            return true;
        }

        public override bool OnAfterProgressBarCreated()
        {
            return true;
        }

        public override bool OnBeforeProgressBarStopped(bool success)
        {
            return true;
        }

        public override bool OnAfterProgressBarStopped(bool success)
        {
            return true;
        }

        public override bool OnProgressBarReleased()
        {
            return true;
        }

        #endregion

        #region Principal
        /// <summary>
        /// Windows Forms and the COM UI objects used here need a single-threaded apartment on the
        /// main thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // << DECLARAÇÕES
            int iRetCod = 0;
            String sConnectionString = "";

            B1Connections.ConnectionType rtConnectionType = B1Connections.ConnectionType.cnUI;

            string UIConnectionCookie = null;
            // DECLARAÇÕES >>

            // Pega string de conexão do parâmetro
            if (System.Environment.GetCommandLineArgs().Length == 1)
            {
                sConnectionString = B1Connections.connStr;
            }
            else
            {
                sConnectionString = System.Environment.GetCommandLineArgs()[1];
            }

            // Conecta ao SBO
            try
            {
                iRetCod = B1Connections.Init(sConnectionString, UIConnectionCookie, rtConnectionType);
                // A nonzero return code means the connection failed; the reason comes from the DI
                // company object, and the add-on stops here.
                if (iRetCod != 0)
                {
                    MessageBox.Show("ERROR - Connection failed: " + B1Connections.diCompany.GetLastErrorDescription());
                    return;
                }

                #region Processamento dos Eventos DI API de Add-Ons
                // << Processa tabelas e campos de usuário e objetos de usuário
                if (rtConnectionType == B1Connections.ConnectionType.cnUI || rtConnectionType == B1Connections.ConnectionType.cnDSN)
                {
                    IntegracaoSync_Db oIntegracaoSync_Db = new IntegracaoSync_Db();
                    oIntegracaoSync_Db.Add(B1Connections.diCompany);
                }
                // Processa tabelas e campos de usuário e objetos de usuário >>
                #endregion

                IntegracaoSync oAddDRARORIO_Framework = new IntegracaoSync();
                B1Connections.theAppl.StatusBar.SetText("Add-On Integração Blink iniciado com sucesso!", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                // Application.Run without a form starts a message loop on this thread that returns
                // only when the application exits. This keeps the add-on running while SAP events
                // are dispatched.
                System.Windows.Forms.Application.Run();
            }
            catch (COMException oErr)
            {
                // Only COMException is caught here; any other exception propagates out of Main.
                MessageBox.Show("ERROR - Connection failed: " + oErr.Message);
            }
        }
        #endregion

        /// <summary>
        /// Builds a stock transfer with fixed codes. Two items, each with a quantity of 1, move
        /// from warehouse 01 to warehouse 27.
        /// </summary>
        public static string GerarTransferenciaTeste()
        {
            int iRet;

            string sRet;
            StockTransfer oStockTransfer = (StockTransfer)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oStockTransfer);
            oStockTransfer.CardCode = "C0919";
            oStockTransfer.FromWarehouse = "01";
            oStockTransfer.Lines.ItemCode = "042212045071";
            oStockTransfer.Lines.Quantity = 1;
            oStockTransfer.Lines.WarehouseCode = "27";
            oStockTransfer.Lines.FromWarehouseCode = "01";
            // In the DI API, Lines starts with one current line; Add appends a new line and makes
            // it current, so the next assignments fill the second item.
            oStockTransfer.Lines.Add();

            oStockTransfer.Lines.ItemCode = "042212047071";
            oStockTransfer.Lines.Quantity = 1;
            oStockTransfer.Lines.WarehouseCode = "27";
            oStockTransfer.Lines.FromWarehouseCode = "01";
            oStockTransfer.Lines.Add();

            iRet = oStockTransfer.Add();

            // On failure the error is shown in the client, but the method still continues and
            // returns the value of GetNewObjectKey.
            if (iRet != 0)
            {
                B1Connections.theAppl.MessageBox(B1Connections.diCompany.GetLastErrorDescription(), 1, "Ok", "", "");
            }

            sRet = B1Connections.diCompany.GetNewObjectKey();

            return sRet;
        }

    }

}
