/*
 * Tests the extras on service-call form 60110 and the corrective-items form it opens. `Company`
 * seeds calls 10 and 20, two deliveries, three items, an hour-meter reading, one stored item row
 * for order 110 and a SEPA activity for call 20. Scripts open call 10 or a new call and press
 * btnCarDesp, which adds deliveries to SCL3, or btnCadIten, which edits rows stored in
 * @SPBZ_ITENS_OS. Output is split on form headers so each piece holds one show, which ties the
 * asserts to the order of the commands.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The service call form 60110's extras and the corrective items form SPBZ_OSCORForm.</summary>
    public class ServiceCallTests
    {
        /// <summary>
        /// The table name starts with @, so it is quoted for SQL.
        /// </summary>
        const string Items = "\"@SPBZ_ITENS_OS\"";

        // Call 10 (order 110, machine SN1 with hour meter 1234, one stored item) with deliveries 5 (its
        // lines carry the call) and 6 (another call's); call 20 already sent to the collector.
        static string Company()
        {
            var db = AddOn.NewCompany();
            AddOn.Exec(db, @"INSERT INTO OSCL (callID, DocNum, subject, customer, internalSN) VALUES (10, 110, 'Quebra', 'C1', 'SN1'), (20, 120, 'Enviada', 'C1', 'SN2');
INSERT INTO ODLN (DocEntry, DocNum, CardCode) VALUES (5, 505, 'C1'), (6, 506, 'C1');
INSERT INTO DLN1 (DocEntry, LineNum, ItemCode, Quantity, U_SBZ_Os) VALUES (5, 0, 'P1', 1, '10'), (5, 1, 'P2', 1, '10'), (6, 0, 'P1', 1, '99');
INSERT INTO OITM (ItemCode, ItemName, CodeBars, ItemClass) VALUES ('P1', 'Filtro', '7891', 2), ('P2', 'Oleo', '7893', 2), ('S1', 'Revisao', '7892', 1);
INSERT INTO ""@HORIMETRO"" (Code, Name, U_Emp, U_Hor, U_Horim) VALUES ('1', '1', 'SN1', 1234, 16);
INSERT INTO ""@SPBZ_ITENS_OS"" (Code, Name, U_OSCode, U_CodeBars, U_ItemCode, U_ItemName, U_Quantity, U_ItemClass) VALUES ('110_0', '110_0', '110', '7891', 'P1', 'Filtro', 2, '2');
INSERT INTO OCLG (ClgCode, parentId, parentType, U_SBZ_Coletor) VALUES (1, 20, 191, 'SEPA');");
            return db;
        }

        /// <summary>
        /// Gives one comma-joined row per stored item, ordered by Code and joined with ";".
        /// InvariantCulture keeps the number format independent of the machine's culture.
        /// </summary>
        static string StoredItems(string db) => string.Join(";", AddOn.Query(db,
            "SELECT Code, U_OSCode, U_CodeBars, U_ItemCode, U_ItemName, U_Quantity, U_ItemClass FROM " + Items + " ORDER BY Code")
            .Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))));

        [Fact]
        public void ServiceCallFormShowsTheWorkTimePanelAttachesTheCallsDeliveriesAndAddsANewCallWithItsHourMeter()
        {
            var db = Company();
            // The first part works on call 10. The second part adds two new calls: one on SN1,
            // which has a reading, and one on SN7, which has none.
            var output = AddOn.Run(db, "open 60110 10", "show", "click Panel", "show", "click btnCarDesp", "show",
                "open 60110", "set 16 SN1", "set 22 Nova", "click 1", "set 16 SN7", "set 22 Sem leitura", "click 1");
            // Piece 0 holds the output before the first show.
            var shows = output.Split(new[] { "form 60110 " }, StringSplitOptions.None);
            Assert.Contains("btnCarDesp [button] = Despesas", shows[1]);
            Assert.Contains("btnCadIten [button] = Itens Corretivas", shows[1]);
            // Before "click Panel" the work-time fields are hidden.
            Assert.Contains("txtHoraIni [edit] =  (disabled) (hidden)", shows[1]);
            foreach (var f in new[] { "txtHoraIni", "txtHrIni", "txtHoraFim", "txtHrFim", "txtPausa", "txtTotal" })
                Assert.Contains(f + " [edit] =  (disabled)\n", shows[2].Replace("\r", ""));
            Assert.Contains("status: Despesas atribuídas", output);
            // Only delivery 5 carries the call; the form finds the call again and is back in OK mode.
            Assert.Equal("10,15,5,505", string.Join(";", AddOn.Query(db, "SELECT SrcvCallID, DocType, DocEntry, DocNumber FROM SCL3")
                .Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray))));
            Assert.StartsWith("F_1 fm_OK_MODE", shows[3]);
            // Field 12 holds call ID 10 again after the reload.
            Assert.Contains("12 [edit] = 10", shows[3]);
            Assert.DoesNotContain("error:", output);
            // SN1 matches the U_Emp of the @HORIMETRO row, so the new call stores its U_Hor of
            // 1234. SN7 has no row and gets 0.
            Assert.Equal(1234L, AddOn.Scalar(db, "SELECT U_HorCri FROM OSCL WHERE subject = 'Nova'"));
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT U_HorCri FROM OSCL WHERE subject = 'Sem leitura'"));
        }

        [Fact]
        public void NewServiceCallWarnsOnDespesasAndGetsItsHourMeterWithTheUserFieldsClosed()
        {
            var db = Company();
            // On a new call btnCarDesp only warns. The user-field side form F_1_UDF is then closed
            // and F_1 made active before the call is filled.
            var output = AddOn.Run(db, "open 60110", "click btnCarDesp", "form F_1_UDF", "close", "form F_1",
                "set 16 SN1", "set 22 Nova", "click 1");
            Assert.Contains("status: Finalize as alterações do formulario", output);
            Assert.DoesNotContain("error:", output);
            Assert.Equal(1234L, AddOn.Scalar(db, "SELECT U_HorCri FROM OSCL WHERE subject = 'Nova'"));
        }

        [Fact]
        public void DespesasAppendsTheDeliveriesAfterTheCallsExistingExpenses()
        {
            var db = Company();
            AddOn.Exec(db, "INSERT INTO SCL3 (SrcvCallID, Line, DocType, DocEntry, DocNumber) VALUES (10, 0, 15, 6, 506)");
            Assert.Contains("status: Despesas atribuídas", AddOn.Run(db, "open 60110 10", "click btnCarDesp"));
            Assert.Equal("6,506;5,505", string.Join(";", AddOn.Query(db, "SELECT DocEntry, DocNumber FROM SCL3 ORDER BY Line")
                .Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray))));
        }

        [Fact]
        public void ServiceCallButtonsRefuseWhileTheFormHasPendingEdits()
        {
            var db = Company();
            // The typed subject leaves the form with pending edits, so both buttons refuse.
            var output = AddOn.Run(db, "open 60110 10", "set 22 Outro assunto", "click btnCarDesp", "click btnCadIten", "show");
            Assert.Contains("status: Finalize as alterações do formulario", output);
            Assert.Contains("message: Atualize (Gravar) a tela antes de acessar itens!", output);
            Assert.DoesNotContain("Despesas atribuídas", output);
            Assert.DoesNotContain("SPBZ_OSCORForm", output);
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT COUNT(*) FROM SCL3"));
        }

        [Fact]
        public void CorrectiveItemsFormListsTheStoredItemsAndStoresThePickedRows()
        {
            var db = Company();
            // Choosing by barcode 7893 or by description "Filtro" fills the other item columns of
            // that row. Each "menu 1292" is followed by edits to the next row number.
            var output = AddOn.Run(db, "open 60110 10", "click btnCadIten", "show",
                "menu 1292", "choose mtxItem colBarCode 2 7893", "set mtxItem colQuantit 2 3",
                "menu 1292", "choose mtxItem colItemDes 3 Filtro", "set mtxItem colQuantit 3 1", "show", "click 1", "show");
            var shows = output.Split(new[] { "\nform " }, StringSplitOptions.None);
            Assert.StartsWith("SPBZ_OSCORForm", shows[1]);
            // The stored row loads as row 1 with colIndex 1; the added rows show an empty
            // colIndex.
            Assert.Contains("1: colIndex=1 | colBarCode=7891 | colItemCod=P1 | colItemDes=Filtro | colQuantit=2 | colItemCla=2", shows[1]);
            Assert.Contains("2: colIndex= | colBarCode=7893 | colItemCod=P2 | colItemDes=Oleo | colQuantit=3 | colItemCla=2", shows[2]);
            Assert.Contains("3: colIndex= | colBarCode=7891 | colItemCod=P1 | colItemDes=Filtro | colQuantit=1 | colItemCla=2", shows[2]);
            // After OK, the corrective form is gone and call 10's form is printed in OK mode.
            Assert.StartsWith("60110 F_1 fm_OK_MODE", shows[3]);
            Assert.DoesNotContain("message:", output);
            // Rows are stored under the order number 110 (DocNum, not call ID 10), with codes
            // 110_0, 110_1 and 110_2 taken from their row positions.
            Assert.Equal("110_0,110,7891,P1,Filtro,2,2;110_1,110,7893,P2,Oleo,3,2;110_2,110,7891,P1,Filtro,1,2", StoredItems(db));
        }

        [Fact]
        public void CorrectiveItemsAreRefusedWithAnEmptyFieldMixedClassesOrACallSentToTheCollector()
        {
            var db = Company();
            var stored = StoredItems(db);
            // Three refusals in turn: P2 without a quantity, service S1 next to product P1, and
            // call 20, which holds a SEPA activity.
            var output = AddOn.Run(db,
                "open 60110 10", "click btnCadIten", "menu 1292", "choose mtxItem colItemCod 2 P2", "click 1",
                "click btnCadIten", "menu 1292", "choose mtxItem colItemCod 2 S1", "set mtxItem colQuantit 2 1", "click 1",
                "open 60110 20", "click btnCadIten", "menu 1292", "choose mtxItem colItemCod 1 P2", "set mtxItem colQuantit 1 1", "click 1", "show");
            var messages = output.Split('\n').Where(l => l.StartsWith("message: ")).ToArray();
            Assert.Equal(new[] { "message: Todos os campos devem ser preenchidos", "message: Não é permitido informar produtos e serviços juntos!",
                "message: Alteração não permitida para OS já enviada ao coletor!" }, messages.Select(m => m.TrimEnd('\r')));
            // After the last refusal, the service-call form is the one printed.
            Assert.Contains("form 60110 F_", output.Substring(output.LastIndexOf("message:")));
            // None of the refused attempts changed the stored rows.
            Assert.Equal(stored, StoredItems(db));
        }

        [Fact]
        public void SelectedRowsAreRemovedByRemoverAndByTheDeleteRowMenu()
        {
            var db = Company();
            // Builds P1, P2, S1 and one empty row, selects rows 1 and 3, and removes them.
            var output = AddOn.Run(db, "open 60110 10", "click btnCadIten", "rclick mtxItem",
                "menu 1292", "choose mtxItem colItemCod 2 P2",
                "menu 1292", "choose mtxItem colItemCod 3 S1", "set mtxItem colQuantit 3 1", "menu 1292",
                "set mtxItem colQuantit 2 3", "click mtxItem # 1", "click mtxItem # 3", "click btnRemover", "show",
                "click mtxItem # 2", "menu 1293", "show", "click 1");
            var shows = output.Split(new[] { "\nform " }, StringSplitOptions.None);
            // Rows 1 (P1) and 3 (S1) go; P2 and the empty row stay, numbered again from 1.
            Assert.Contains("2 rows", shows[1]);
            Assert.Contains("1: colIndex=1 | colBarCode=7893 | colItemCod=P2", shows[1]);
            Assert.Contains("2: colIndex=2 | colBarCode= | colItemCod= ", shows[1]);
            // Selecting the empty row 2 and using menu 1293 leaves only P2.
            Assert.Contains("1 rows", shows[2]);
            Assert.DoesNotContain("error:", output);
            // S1 was removed before OK, so the mixed-class check did not fire, and P2 is saved
            // again under code 110_0.
            Assert.Equal("110_0,110,7893,P2,Oleo,3,2", StoredItems(db));
        }

        [Fact]
        public void TheDeleteRowMenuNumbersTheRemainingRowsAgain()
        {
            var db = Company();
            var output = AddOn.Run(db, "open 60110 10", "click btnCadIten", "menu 1292", "choose mtxItem colItemCod 2 P2",
                "set mtxItem colQuantit 2 3", "menu 1292", "choose mtxItem colItemCod 3 P1", "set mtxItem colQuantit 3 1",
                "click mtxItem # 1", "click mtxItem # 3", "menu 1293", "show", "click 1");
            // After rows 1 and 3 are selected and menu 1293 is used, only P2 remains.
            Assert.Contains("1 rows", output);
            Assert.Contains("1: colIndex=1 | colBarCode=7893 | colItemCod=P2 | colItemDes=Oleo | colQuantit=3", output);
            Assert.Equal("110_0,110,7893,P2,Oleo,3,2", StoredItems(db));
        }
    }
}
