using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Checking the collectors' return files: hour meters (menu mnuConfHor) and service orders (menu mnuConfOsHor).</summary>
    public class ConferenciaTests
    {
        // A company with settings whose return folder is a temp folder, machine SN1/SN2/SN3 (item code =
        // barcode = serial) with equipment cards and hour-meter rows read on 10/01/2026.
        static string Company(out string ret)
        {
            var db = AddOn.NewCompany();
            // Each company gets a folder of its own, so the files and archive subfolders a test
            // checks are only its own.
            ret = Path.Combine(Path.GetTempPath(), "conf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ret);
            // @p0 puts that folder in U_DirRet. The hour-meter rows start with U_Hor 400, 100 and
            // 0 and U_Horim 100, 150 and 250 for SN1, SN2 and SN3, all read on 2026-01-10. The
            // card's StreetNo is the name the grid shows as colTec (Joao for SN1).
            AddOn.Exec(db, @"INSERT INTO ""@SPBZ_DEFAUTO""(Code,Name,U_DepOri,U_UsrCont,U_UtiNf,U_DirRet) VALUES('1','1','01','1','9',@p0);
INSERT INTO OUSR(USERID,USER_CODE,U_NAME) VALUES(1,'manager','Manager');
INSERT INTO OWHS(WhsCode,WhsName) VALUES('01','Central'),('02','Carro');
INSERT INTO OUBR(Code,Name) VALUES(1,'02');
INSERT INTO OHEM(empID,firstName,lastName,branch,U_Mecanico,U_empID) VALUES(1,'Ana','Silva',1,'N',2),(2,'Beto','Souza',1,'Y',NULL);
INSERT INTO OCRD(CardCode,CardName) VALUES('C1','Cliente 1');
INSERT INTO OITM(ItemCode,ItemName,CodeBars) VALUES('SN1','T1','SN1'),('SN2','T2','SN2'),('SN3','T3','SN3'),('P1','Filtro','P1'),('P2','Oleo','P2');
INSERT INTO OINS(insID,customer,itemCode,internalSN,technician,StreetNo,status) VALUES(1,'C1','SN1','SN1',1,'Joao','A'),(2,'C1','SN2','SN2',1,'Rui','A'),(3,'C1','SN3','SN3',1,'Rui','A');
INSERT INTO ""@HORIMETRO""(Code,Name,U_Emp,U_Hor,U_Horim,U_Data) VALUES('1','1','SN1',400,100,'2026-01-10'),('2','2','SN2',100,150,'2026-01-10'),('3','3','SN3',0,250,'2026-01-10');", ret);
            return db;
        }

        /// <summary>
        /// SQLite's || joins the three columns, so SN1 as seeded reads "400 100 2026-01-10".
        /// </summary>
        static string Hor(string db, string emp) =>
            (string)AddOn.Scalar(db, @"SELECT U_Hor || ' ' || U_Horim || ' ' || U_Data FROM ""@HORIMETRO"" WHERE U_Emp = @p0", emp);

        /// <summary>
        /// Lines are split on \n only and may keep a trailing \r, which is why the lookups trim or
        /// match by prefix.
        /// </summary>
        static string[] Run(string db, params string[] commands) => AddOn.Run(db, commands).Split('\n');

        static string Line(string[] output, string start) => output.FirstOrDefault(l => l.Trim().StartsWith(start)) ?? "";

        /// <summary>
        /// Looks one level down into the archive subfolders and keeps each file name once, so an
        /// OS_Retorno.txt archived in several subfolders is listed a single time.
        /// </summary>
        static string[] Archived(string ret) => Directory.GetDirectories(ret).SelectMany(Directory.GetFiles).Select(Path.GetFileName).Distinct().OrderBy(f => f).ToArray();

        [Fact]
        public void HourMeterReadingsAreListedStoredAndTheFileArchived()
        {
            var db = Company(out var ret);
            // Fields are machine, reading, date as yyyyMMdd, and time.
            File.WriteAllText(Path.Combine(ret, "HORIMETRO.txt"), "SN1|600|20260115|10:00\r\n");
            // btnCar loads the file into mtxHor, clicking colAtu on row 1 ticks it, and btnProc
            // processes the ticked rows.
            var output = Run(db, "menu mnuConfHor", "click btnCar", "show", "click mtxHor colAtu 1", "click btnProc", "quit");

            // colHrAnt is the stored U_Hor of 400; colHrApon is the file's reading of 600.
            Assert.Contains("colMaq=SN1 | colHrAnt=400 | colHrApon=600 | colDt=20260115 | colHr=10:00 | colTec=Joao", Line(output, "1:"));
            Assert.Contains("status: Arquivo processado", output);
            // After processing, U_Hor holds the reading and U_Data its date, while U_Horim moves
            // from 100 to 150.
            Assert.Equal("600 150 2026-01-15", Hor(db, "SN1"));
            // With every line processed, the file leaves the folder and is found once in an
            // archive subfolder.
            Assert.False(File.Exists(Path.Combine(ret, "HORIMETRO.txt")));
            Assert.Equal(new[] { "HORIMETRO.txt" }, Archived(ret));
        }

        [Fact]
        public void SameDayReadingRollsBackTheBatchAndUnprocessedLinesStayInTheFile()
        {
            var db = Company(out var ret);
            var file = Path.Combine(ret, "HORIMETRO.txt");
            // SN2 has two lines: one on 20260110, the date already stored for it, and one on
            // 20260120.
            File.WriteAllText(file, "SN1|100|20260115|10:00\r\nSN2|700|20260110|11:00\r\nSN3|500|20260116|12:00\r\nSN2|300|20260120|08:00\r\n");

            // SN2 was already read on 10/01: the whole batch is rolled back, SN1 too, and the file stays.
            var output = Run(db, "menu mnuConfHor", "click btnCar", "click mtxHor colAtu 1", "click mtxHor colAtu 2", "click btnProc", "quit");
            Assert.Contains("message: Maquina SN2 já foi atualizada", output);
            // SN1, ticked together with SN2, still holds the seeded 400, which shows the rollback.
            Assert.Equal("400 100 2026-01-10", Hor(db, "SN1"));
            Assert.Equal(4, File.ReadAllLines(file).Length);

            // SN1 (100 -> 150 to the 250-hour service) and SN3 (500 -> 0) only
            output = Run(db, "menu mnuConfHor", "click btnCar", "click mtxHor colAtu 1", "click mtxHor colAtu 3", "click btnProc", "show", "quit");
            Assert.Equal("100 150 2026-01-15", Hor(db, "SN1"));
            Assert.Equal("500 0 2026-01-16", Hor(db, "SN3"));
            Assert.Equal("100 150 2026-01-10", Hor(db, "SN2"));
            // the processed lines leave the file; an unprocessed one of another day keeps it in place
            Assert.Equal(new[] { "SN2|700|20260110|11:00", "SN2|300|20260120|08:00" }, File.ReadAllLines(file));
            Assert.Empty(Directory.GetDirectories(ret));
            // The show after processing lists the first remaining line, SN2 at 700, against SN2's
            // stored 100.
            Assert.Contains("colMaq=SN2 | colHrAnt=100 | colHrApon=700", Line(output, "1:"));

            // an unknown machine stops the load with its message, keeping the rows read up to it
            File.AppendAllText(file, "SN9|10|20260117|08:00\r\nSN1|200|20260117|09:00\r\n");
            output = Run(db, "menu mnuConfHor", "click btnCar", "show", "quit");
            Assert.Contains("message: Horimetro para a maquina SN9 não encontrado", output);
            // Three rows: the two SN2 lines and SN9 with zero readings. The SN1 line after SN9 is
            // not loaded.
            Assert.Contains("mtxHor [matrix] 3 rows", Line(output, "mtxHor"));
            Assert.Contains("colMaq=SN9 | colHrAnt=0 | colHrApon=0", Line(output, "3:"));
        }

        [Fact]
        public void ShortLinesStayAndAFailedBatchOrAnEmptyGridLeavesTheFileAsItWas()
        {
            var db = Company(out var ret);
            var file = Path.Combine(ret, "HORIMETRO.txt");
            // The second line has only two fields.
            File.WriteAllText(file, "SN1|600|20260115|10:00\r\nSN2|700\r\n");
            var output = Run(db, "menu mnuConfHor", "click btnCar", "click mtxHor colAtu 1", "click btnProc", "quit");
            Assert.Contains("status: Arquivo processado", output);
            Assert.Equal("600 150 2026-01-15", Hor(db, "SN1"));
            // Only the processed line is removed; the short line is kept as written.
            Assert.Equal(new[] { "SN2|700" }, File.ReadAllLines(file));

            // an unknown machine in the grid refuses the batch after the file was matched: the file stays whole
            File.WriteAllText(file, "SN3|300|20260120|08:00\r\nSN9|10|20260117|08:00\r\n");
            output = Run(db, "menu mnuConfHor", "click btnCar", "click mtxHor colAtu 1", "click btnProc", "quit");
            Assert.Contains("message: Item SN9 não encontrado", output);
            // SN3, the ticked row, keeps its seeded 0 and 250.
            Assert.Equal("0 250 2026-01-10", Hor(db, "SN3"));
            Assert.Equal(2, File.ReadAllLines(file).Length);

            // Processing with no grid loaded still reports success and leaves the file as it was.
            output = Run(db, "menu mnuConfHor", "click btnProc", "quit");
            Assert.Contains("status: Arquivo processado", output);
            Assert.Equal(2, File.ReadAllLines(file).Length);
        }

        // Calls 10 (SEPA activity, to be separated), 11 (separated, SEPA activity) and 12 (separated) of
        // machine SN1 and technician 1, whose warehouse is 02 and whose mechanic is Beto.
        const string Calls = @"INSERT INTO OSCL(callID,DocNum,customer,itemCode,internalSN,insID,technician,U_SBZ_DtSep) VALUES
 (10,10,'C1','SN1','SN1',1,1,NULL),(11,11,'C1','SN1','SN1',1,1,'2026-01-12'),(12,12,'C1','SN1','SN1',1,1,'2026-01-12');
INSERT INTO OCLG(ClgCode,Details,parentId,parentType,U_SBZ_Coletor) VALUES(1,'',10,191,'SEPA'),(2,'',11,191,'SEPA');";

        /// <summary>
        /// Builds one order line with the given code and situation: two dates, start and end times,
        /// 15, a note and 1, ended by CRLF.
        /// </summary>
        static string Order(string code, string situation) => code + "|" + situation + "|20260115|20260115|08:00|10:30|15|obs|1\r\n";

        [Fact]
        public void OrdersAreListedEditedAndProcessedBySituation()
        {
            var db = Company(out var ret);
            AddOn.Exec(db, Calls);
            File.WriteAllText(Path.Combine(ret, "OS_Retorno.txt"), Order("10", "SEPARADA") + Order("11", "CONCLUIDO") + Order("12", "CORRETIVA"));
            // Item files hold order, item, quantity and description. 1,5 is written with a comma
            // and appears as 1.5 in the transfer below, matching the pt_BR locale that AddOn.Run
            // sets.
            File.WriteAllText(Path.Combine(ret, "10I.txt"), "10|P1|2|Filtro\r\n10|P2|1,5|Oleo\r\n");
            File.WriteAllText(Path.Combine(ret, "11I.txt"), "11|P1|3|Filtro\r\n");
            // Reading files hold machine, hours, date, x and order.
            File.WriteAllText(Path.Combine(ret, "11H.txt"), "SN1|600|20260115|x|11\r\n");
            File.WriteAllText(Path.Combine(ret, "12I.txt"), "12|P2|1|Oleo\r\n");
            File.WriteAllText(Path.Combine(ret, "12H.txt"), "SN1|650|20260116|x|12\r\n");

            // Opening the menu twice only reports that the form is already open. colLin clicks
            // pick the order whose items and readings the lower grids show. Quantity 5 is typed on
            // order 10's first item before switching to order 11 and back.
            var output = Run(db, "menu mnuConfOsHor", "menu mnuConfOsHor", "click btnCar", "click mtxOs colLin 2", "show",
                "click mtxOs colLin 1", "set mtxItensOs colQtdApn 1 5", "click mtxOs colLin 2", "click mtxOs colLin 1", "show",
                "click mtxOs colAtu 1", "click mtxOs colAtu 2", "click mtxOs colAtu 3", "click btnProc", "quit");
            Assert.Contains("status: Formulário já esta aberto", output);
            // Each output line is trimmed, so Contains over the collection asks for one exact
            // line.
            Assert.Contains("1: colLin=1 | colOrd=11 | colCdProd=P1 | colDesc=Filtro | colQtdApn=3", output.Select(l => l.Trim()));
            Assert.Contains("1: colLin=1 | colOrd=11 | colMaq=SN1 | colHor=600 | colDtCol=20260115", output.Select(l => l.Trim()));
            // the quantity typed for order 10 survives clicking order 11 and back
            Assert.Contains("1: colLin=1 | colOrd=10 | colCdProd=P1 | colDesc=Filtro | colQtdApn=5", output.Select(l => l.Trim()));
            Assert.Contains("status: Processo finalizado", output);

            // SEPARADA: transfer 01 -> 02 with the edited quantities, TRANSF activity linked to it, separation date
            Assert.Equal("P1 5.0 02 01;P2 1.5 02 01", Lines(db, "SELECT ItemCode || ' ' || Quantity || ' ' || WhsCode || ' ' || FromWhsCod FROM WTR1 ORDER BY LineNum"));
            Assert.Equal("10 TRANSF 67 1", Lines(db, "SELECT parentId || ' ' || U_SBZ_Coletor || ' ' || DocType || ' ' || DocEntry FROM OCLG WHERE U_SBZ_Coletor = 'TRANSF'"));
            // The separation date is the day the test runs, not a date taken from the file.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), AddOn.Scalar(db, "SELECT U_SBZ_DtSep || '' FROM OSCL WHERE callID = 10"));
            // CONCLUIDO: draft delivery, hour meter, REME activity, 08:00-10:30 less 15 = 135 minutes, mechanic
            Assert.Equal("11 REME", Lines(db, "SELECT parentId || ' ' || U_SBZ_Coletor FROM OCLG WHERE U_SBZ_Coletor = 'REME'"));
            // U_Mecanico names Beto, employee 2, who is the responsible set on technician 1.
            // U_hor_rev is the 600 from 11H.txt.
            Assert.Equal(new object[] { 135L, "02:15", "Beto Souza", 600L },
                AddOn.Query(db, "SELECT U_SBZ_TempTot, U_SBZ_TempTotHor, U_Mecanico, U_hor_rev FROM OSCL WHERE callID = 11").Rows[0].ItemArray);
            // CORRETIVA: new call 13 of the machine, CORR activity naming order 12, ESBO activity, draft delivery
            Assert.Equal("13 C1 SN1 3 2026-01-15", Lines(db, "SELECT callID || ' ' || customer || ' ' || internalSN || ' ' || problemTyp || ' ' || U_SBZ_DtSep FROM OSCL WHERE callID > 12"));
            Assert.Equal("13 CORR 12;13 ESBO ", Lines(db, "SELECT parentId || ' ' || U_SBZ_Coletor || ' ' || IFNULL(Details,'') FROM OCLG WHERE ClgCode > 4 ORDER BY ClgCode"));
            // Two drafts, both with usage 9 from the U_UtiNf setting. Order 11's draft is dated
            // from its 11H.txt reading; the corrective draft is dated 20260116 from 12H.txt and
            // filed under the new call 13.
            Assert.Equal("15 C1 2026-01-15 P1 3.0 02 9 11;15 C1 2026-01-16 P2 1.0 02 9 13",
                Lines(db, "SELECT ObjType || ' ' || CardCode || ' ' || DocDate || ' ' || ItemCode || ' ' || Quantity || ' ' || WhsCode || ' ' || Usage || ' ' || U_SBZ_Os FROM ODRF JOIN DRF1 USING (DocEntry) ORDER BY DocEntry"));
            // The last reading, 650 on 2026-01-16 from 12H.txt, is what the hour meter keeps.
            Assert.Equal("650 100 2026-01-16", Hor(db, "SN1"));
            // every processed line and file archived
            Assert.Equal("", File.ReadAllText(Path.Combine(ret, "OS_Retorno.txt")));
            Assert.Equal(new[] { "10I.txt", "11H.txt", "11I.txt", "12H.txt", "12I.txt", "OS_Retorno.txt" }, Archived(ret));
            // There is one subfolder per order, named by its number, each keeping that order's own
            // line in OS_Retorno.txt.
            Assert.Equal(new[] { "10", "11", "12" }, Directory.GetDirectories(ret).OrderBy(d => d)
                .SelectMany(d => File.ReadAllLines(Path.Combine(d, "OS_Retorno.txt"))).Select(l => l.Split('|')[0]));
        }

        [Fact]
        public void ARefusedOrderLetsTheNextOnesRunAndOnlyItsLineStaysInWindows1252()
        {
            var db = Company(out var ret);
            // Order 14 is a call with service items (U_SBZ_TpItem S) and an SEPA activity but no
            // item file. Order 20 has neither a call nor a file.
            AddOn.Exec(db, Calls + @"INSERT INTO OSCL(callID,DocNum,customer,itemCode,internalSN,insID,technician,U_SBZ_TpItem) VALUES(14,14,'C1','SN1','SN1',1,1,'S');
INSERT INTO OCLG(ClgCode,Details,parentId,parentType,U_SBZ_Coletor) VALUES(3,'',14,191,'SEPA');");
            var cp1252 = System.Text.Encoding.GetEncoding(1252);
            var refused = Order("20", "SEPARADA").Replace("obs", "revisão");
            // The file is written in Windows-1252, and the refused line carries a non-ASCII note.
            File.WriteAllText(Path.Combine(ret, "OS_Retorno.txt"), Order("10", "SEPARADA") + refused + Order("14", "SEPARADA") + Order("11", "CONCLUIDO"), cp1252);
            File.WriteAllText(Path.Combine(ret, "10I.txt"), "10|P1|2|Filtro\r\n");
            File.WriteAllText(Path.Combine(ret, "11I.txt"), "11|P1|3|Filtro\r\n");

            var output = Run(db, "menu mnuConfOsHor", "click btnCar", "click mtxOs colAtu 1", "click mtxOs colAtu 2", "click mtxOs colAtu 3",
                "click mtxOs colAtu 4", "click btnProc", "quit");
            // Only order 20 is refused; the three other orders go through.
            Assert.Equal(new[] { "message: O arquivo de separação para a OS 20 não foi gerado" }, output.Where(l => l.StartsWith("message:")));
            // 14 has service items, so its TRANSF activity names no transfer, not that of 10
            Assert.Equal("10 TRANSF 1;14 TRANSF ;11 REME ", Lines(db, "SELECT parentId || ' ' || U_SBZ_Coletor || ' ' || IFNULL(DocEntry,'') FROM OCLG WHERE ClgCode > 3 ORDER BY ClgCode"));
            // 11 has no readings file: its draft delivery is dated on the order's execution date
            Assert.Equal("2026-01-15 P1 11", Lines(db, "SELECT DocDate || ' ' || ItemCode || ' ' || U_SBZ_Os FROM ODRF JOIN DRF1 USING (DocEntry)"));
            Assert.Equal(new[] { "10I.txt", "11I.txt", "OS_Retorno.txt" }, Archived(ret));
            // The line left behind reads back unchanged in Windows-1252, so the rewrite keeps that
            // encoding.
            Assert.Equal(new[] { refused.Trim() }, File.ReadAllLines(Path.Combine(ret, "OS_Retorno.txt"), cp1252));

            // a blank last line is reported at load and stops no ticked order
            File.AppendAllText(Path.Combine(ret, "OS_Retorno.txt"), "\r\n");
            output = Run(db, "menu mnuConfOsHor", "click btnCar", "click mtxOs colAtu 1", "click btnProc", "quit");
            // Row 1 is order 20, so the last message is again its refusal, issued after the load.
            Assert.Equal("message: O arquivo de separação para a OS 20 não foi gerado", output.Last(l => l.StartsWith("message:")));
        }

        /// <summary>
        /// Joins the first column of every row with ";", giving "" when the query returns no rows.
        /// </summary>
        static string Lines(string db, string sql) =>
            string.Join(";", AddOn.Query(db, sql).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r[0], System.Globalization.CultureInfo.InvariantCulture)));

        [Fact]
        public void EachSituationsRefusalIsShownAndRolledBackAndOnlyProcessedLinesAreArchived()
        {
            var db = Company(out var ret);
            // Calls 20 to 27 have separation dates on 21, 23, 25 and 26 only. Activities: SEPA on
            // 21, 23, 24 and 27; REME on 23; CORR on 25, naming 25; and ESBO on 27, naming 28.
            AddOn.Exec(db, @"INSERT INTO OSCL(callID,DocNum,customer,itemCode,internalSN,insID,technician,U_SBZ_DtSep) VALUES
 (20,20,'C1','SN1','SN1',1,1,NULL),(21,21,'C1','SN1','SN1',1,1,'2026-01-12'),(22,22,'C1','SN1','SN1',1,1,NULL),(23,23,'C1','SN1','SN1',1,1,'2026-01-12'),
 (24,24,'C1','SN1','SN1',1,1,NULL),(25,25,'C1','SN1','SN1',1,1,'2026-01-12'),(26,26,'C1','SN1','SN1',1,1,'2026-01-12'),(27,27,'C1','SN1','SN1',1,1,NULL);
INSERT INTO OCLG(ClgCode,Details,parentId,parentType,U_SBZ_Coletor) VALUES(1,'',21,191,'SEPA'),(2,'',23,191,'SEPA'),(3,'',23,191,'REME'),(4,'',24,191,'SEPA'),
 (5,'25',25,191,'CORR'),(6,'',27,191,'SEPA'),(7,'28',27,191,'ESBO');");
            // Nine lines in grid order: 20, 21, 22, 23, 24, 25, 26, 28, 27. Only 26 and 27 get
            // item files.
            File.WriteAllText(Path.Combine(ret, "OS_Retorno.txt"), Order("20", "SEPARADA") + Order("21", "SEPARADA") + Order("22", "CONCLUIDO")
                + Order("23", "CONCLUIDO") + Order("24", "CONCLUIDO") + Order("25", "CORRETIVA") + Order("26", "TROCA DE PNEU") + Order("28", "CORRETIVA") + Order("27", "SEPARADA"));
            File.WriteAllText(Path.Combine(ret, "26I.txt"), "26|PX|1|X\r\n");
            File.WriteAllText(Path.Combine(ret, "26H.txt"), "SN1|650|20260116|x|26\r\n");
            File.WriteAllText(Path.Combine(ret, "27I.txt"), "27|P1|1|Filtro\r\n");

            // Rows 1 to 8 are each ticked, processed and unticked, so each refusal comes alone;
            // then row 9, order 27, is processed.
            var commands = new[] { "menu mnuConfOsHor", "click btnCar" }.Concat(Enumerable.Range(1, 8)
                .SelectMany(r => new[] { "click mtxOs colAtu " + r, "click btnProc", "click mtxOs colAtu " + r }))
                .Concat(new[] { "click mtxOs colAtu 9", "click btnProc", "quit" }).ToArray();
            var messages = Run(db, commands).Where(l => l.StartsWith("message:")).ToArray();
            // One message per row, in row order, each matching what that row's call lacks or
            // already has.
            Assert.Equal(new[] {
                "message: O arquivo de separação para a OS 20 não foi gerado",
                "message: Já foi gerada separação para a OS 21",
                "message: O arquivo de separação para a OS 22 não foi gerado",
                "message: OS 23 já foi concluída",
                "message: A data de separação da OS 24 esta em branco",
                "message: Já foi gerada correção para a OS 25",
                "message: Item PX não encontrado",
                "message: A data de separação da OS 28 esta em branco" }, messages);
            // the unknown item of order 26 rolls back its new call and CORR activity
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT COUNT(*) FROM OSCL WHERE callID > 27"));
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT COUNT(*) FROM OCLG WHERE U_SBZ_Coletor = 'CORR' AND parentId <> 25"));
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT COUNT(*) FROM ODRF"));
            // order 27 went through; only its line and file leave the return folder
            Assert.Equal("P1 1.0", Lines(db, "SELECT ItemCode || ' ' || Quantity FROM WTR1"));
            // Nine lines less order 27's leave eight.
            Assert.Equal(8, File.ReadAllLines(Path.Combine(ret, "OS_Retorno.txt")).Length);
            Assert.DoesNotContain(File.ReadAllLines(Path.Combine(ret, "OS_Retorno.txt")), l => l.StartsWith("27|"));
            Assert.Equal(new[] { "27I.txt", "OS_Retorno.txt" }, Archived(ret));
            // The only archive subfolder holds just order 27's line.
            Assert.Equal(Order("27", "SEPARADA").Trim(), File.ReadAllText(Directory.GetFiles(Directory.GetDirectories(ret)[0], "OS_Retorno.txt")[0]).Trim());
        }
    }
}
