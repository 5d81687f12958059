/*
 * Exercises the file-generation form. Each test seeds one company from `Seed`, clicks btnArqBas,
 * btnArqSep, btnArqTrab or btnQrCG, and checks the status and message lines, the pipe-separated
 * files under the output folder and the OCLG activity rows. `Seed`'s @p0 and @p1 receive the `Out`
 * and `Qr` paths, so the settings row points each run at this instance's temporary folder, which
 * `Dispose` deletes afterwards. Separation and work files go into one subfolder per employee ID.
 * The work button only writes calls that carry a separation date: separation sets that date for
 * the service-item call, and the tests set it by hand for other calls.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The "Gerar arquivos" form (menu mnuGerArq) writes the collectors' files.</summary>
    public class GerarArquivosTests : IDisposable
    {
        // Settings: origin warehouse 01, control user 5 (employee 10). Technician 20 works with
        // mechanic 21, whose branch is named after warehouse 02. C1 has its own operator (30) and
        // warehouse (03); C2 has neither. Call 1 (C1) takes the ideal kit of its type and group,
        // call 2 (C2) has stored items with a service item, call 3 is closed, call 4 (C2) has an
        // equipment card of branch 7 (operator 40, warehouse 02).
        const string Seed = @"
INSERT INTO ""@SPBZ_DEFAUTO"" (Code, Name, U_DepOri, U_UsrCont, U_HorMax, U_DirSai, U_DirQrC) VALUES ('1','1','01','5',250,@p0,@p1);
INSERT INTO OUBR (Code, Name) VALUES (1,'02');
INSERT INTO OWHS (WhsCode, WhsName) VALUES ('01','Central'),('02','Oficina'),('03','Cliente');
INSERT INTO OHEM (empID, firstName, middleName, lastName, email, branch, userId, U_Mecanico, U_empID, U_LoginCol) VALUES
 (10,'Carla',NULL,'Controle',NULL,NULL,5,'N',NULL,NULL),(21,'Mario','m21','Mecanico','m@x',1,NULL,'Y',NULL,'mario'),
 (22,'Ana','a22','Auxiliar',NULL,NULL,NULL,'Y',NULL,NULL),(20,'Tiago','t20','Tecnico',NULL,1,NULL,'N',21,NULL);
INSERT INTO OITB (ItmsGrpCod, ItmsGrpNam, U_SOLVITIX_ItemColetor) VALUES (100,'Coletor','Y'),(200,'Outros','N');
INSERT INTO OITM (ItemCode, ItemName, CodeBars, ItemClass, ItmsGrpCod, U_SOLVITIX_QtdDig, U_Prateleira) VALUES
 ('P1','Filtro','7891',2,100,'N','A1'),('P2','Oleo','-',2,100,NULL,'A2'),('S1','Mao de obra','000',1,100,NULL,NULL),
 ('P3','Outro','7893',2,200,NULL,NULL),('P4','Graxa','.',2,100,'Y',NULL),('KIT','Kit',NULL,2,200,NULL,NULL);
INSERT INTO OITW (ItemCode, WhsCode, OnHand) VALUES ('P1','01',10),('P1','02',0),('P2','01',5),('P3','01',7);
INSERT INTO ""@HORIMETRO"" (Code, Name, U_Emp, U_Hor) VALUES ('1','1','P4',100);
INSERT INTO OITT (Code) VALUES ('KIT');
INSERT INTO ITT1 (Father, ChildNum, Code, Quantity) VALUES ('KIT',0,'P1',2),('KIT',1,'P2',1);
INSERT INTO ""@SPBZ_KITIDEAL"" (Code, Name, U_TpCham, U_GrpItm, U_Item, U_Qtd) VALUES ('1','1',1,100,'KIT',1);
INSERT INTO OSCP (prblmTypID, Name, Descriptio) VALUES (1,'Preventiva','Revisao preventiva');
INSERT INTO OCRD (CardCode, CardName, U_SBZ_Oper, U_SBZ_Dep) VALUES ('C1','Cliente Um','30 - Oper','03 - Cliente'),('C2','Cliente Dois',NULL,NULL);
INSERT INTO OINS (insID, customer, itemCode, U_SBZ_BPLId) VALUES (7,'C2','M4','7');
INSERT INTO OBPL (BPLId, BPLName, U_SBZ_Oper, U_SBZ_Dep) VALUES (7,'Filial','40 - Filial','02 - Oficina');
INSERT INTO OSCL (callID, DocNum, customer, itemCode, internalSN, technician, problemTyp, callType, itemGroup, status, createDate, Descrption, insID) VALUES
 (1,1,'C1','M1','SN1',20,1,1,100,-3,'2024-01-10','Revisar motor',NULL),(2,2,'C2','M2',NULL,20,1,2,100,-3,'2024-01-10','Trocar oleo',NULL),
 (3,3,'C2','M3',NULL,20,1,1,100,-1,'2024-01-10','Fechado',NULL),(4,4,'C2','M4',NULL,20,1,2,100,-3,'2024-01-10','Filial',7);
INSERT INTO ""@SPBZ_ITENS_OS"" (Code, Name, U_OSCode, U_ItemCode, U_Quantity, U_ItemClass) VALUES ('1','1','2','S1',1,'1'),('2','2','2','P1',3,'2');";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own Guid-named
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "gerarq-" + Guid.NewGuid().ToString("N"));
        string Out => Path.Combine(dir, "out");
        /// <summary>
        /// `Company()` does not create this folder; only the QR test creates it.
        /// </summary>
        string Qr => Path.Combine(dir, "qr");

        /// <summary>
        /// xUnit calls this after each test. It deletes the output and QR folders recursively.
        /// </summary>
        public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

        string Company()
        {
            Directory.CreateDirectory(Out);
            var db = AddOn.NewCompany();
            AddOn.Exec(db, Seed, Out, Qr);
            return db;
        }

        /// <summary>
        /// For example, `Run(db, "btnArqTrab", "btnArqTrab")` sends "menu mnuGerArq", "click
        /// btnArqTrab", "click btnArqTrab", "quit".
        /// </summary>
        string Run(string db, params string[] clicks) =>
            AddOn.Run(db, new[] { "menu mnuGerArq" }.Concat(clicks.Select(c => "click " + c)).Concat(new[] { "quit" }).ToArray());

        /// <summary>
        /// `File_("30", "Ordem_Servico.txt")` reads Out/30/Ordem_Servico.txt with "\r" removed, so
        /// expectations use "\n" only. A missing file throws, which is why absence is checked with
        /// `File.Exists` instead.
        /// </summary>
        string File_(params string[] path) => File.ReadAllText(Path.Combine(new[] { Out }.Concat(path).ToArray())).Replace("\r", "");

        static long Count(string db, string where, params object[] args) =>
            Convert.ToInt64(AddOn.Scalar(db, "SELECT COUNT(*) FROM OCLG WHERE " + where, args));

        [Fact]
        public void BasicFilesHoldTheCollectorRowsOfTheCompany()
        {
            var db = Company();
            var output = AddOn.Run(db, "menu mnuGerArq", "show", "click btnArqBas", "quit");
            Assert.Contains("txtCam [edit] = " + Out, output);
            // Seven is the number of files read below.
            Assert.Contains("status: 7 Arquivos gerados", output);
            // 250 is U_HorMax from the settings row.
            Assert.Equal("250\n", File_("Configuracoes.txt"));
            // Only collector groups; QtdDig N gives 0; Tipo 1 for hour-meter machines, 2 for services.
            Assert.Equal("P1|Filtro|7891|0|0\nP2|Oleo|-|1|0\nS1|Mao de obra|000|1|2\nP4|Graxa|.|1|1\n", File_("Produto.txt"));
            Assert.Equal("01|Central\n02|Oficina\n03|Cliente\n", File_("Deposito.txt"));
            // Mechanics only, warehouse from the branch name (none without a branch).
            Assert.Equal("02|21|Mario Mecanico|mario|m21|m@x\n|22|Ana Auxiliar|Ana|a22|\n", File_("Usuarios.txt"));
            Assert.Equal("1|Revisao preventiva\n", File_("Tipo_OS.txt"));
            // P1 in warehouse 02 with 0 on hand is absent, and so is P3, whose group is outside
            // the collector groups.
            Assert.Equal("P1|01|10\nP2|01|5\n", File_("Estoque.txt"));
            // Technician 20 is paired with mechanic 21 through U_empID, and the last two fields
            // are their middle names.
            Assert.Equal("21|Mario Mecanico|20|Tiago Tecnico|t20|m21\n", File_("Tecnicos.txt"));

            // A folder typed into txtCam is used instead of the settings' one.
            var typed = Path.Combine(dir, "typed");
            Directory.CreateDirectory(typed);
            Assert.Contains("status: 7 Arquivos gerados", AddOn.Run(db, "menu mnuGerArq", "set txtCam " + typed, "click btnArqBas", "quit"));
            // All seven files land directly in the typed folder.
            Assert.Equal(7, Directory.GetFiles(typed).Length);
        }

        [Fact]
        public void SeparationWritesOneFolderPerControlUserAndLinksOneSepaActivityPerCall()
        {
            var db = Company();
            // Call 6 takes an ideal kit with two service lines.
            AddOn.Exec(db, @"INSERT INTO OITM (ItemCode, ItemName, ItemClass, ItmsGrpCod) VALUES ('S2','Revisao',1,200); INSERT INTO OITT (Code) VALUES ('KIT2');
INSERT INTO ITT1 (Father, ChildNum, Code, Quantity) VALUES ('KIT2',0,'S1',1),('KIT2',1,'S2',1); INSERT INTO ""@SPBZ_KITIDEAL"" (Code, Name, U_TpCham, U_GrpItm, U_Item) VALUES ('2','2',2,200,'KIT2');
INSERT INTO OSCL (callID, DocNum, customer, itemCode, technician, problemTyp, callType, itemGroup, status, createDate) VALUES (6,6,'C2','M6',20,1,2,200,-3,'2024-01-10')");
            var output = Run(db, "btnArqSep");
            // The status reports 3 even though both folder 30 and folder 10 receive files.
            Assert.Contains("status: 3 Arquivos gerados", output);
            // C1: its own operator and warehouse; the kit lines of class 2 are picked.
            Assert.Equal("1|Cliente Um|Separacao|02|SN1|03\n", File_("30", "Ordem_Servico.txt"));
            // Call 1 has type 1 and group 100, which match kit 1. KIT's children give P1 × 2 on
            // shelf A1 and P2 × 1 on shelf A2.
            Assert.Equal("1|P1|2|A1|02\n1|P2|1|A2|02\n", File_("30", "Itens_OS.txt"));
            Assert.Equal("1|1|Revisar motor|02\n", File_("30", "Procedimentos.txt"));
            // C2 in a single-branch company: the settings' control user (employee 10) and origin warehouse.
            Assert.Equal("4|Cliente Dois|Separacao|02|M4|01\n", File_("10", "Ordem_Servico.txt"));
            // Call 4's branch operator 40 is not used in a single-branch company.
            Assert.False(File.Exists(Path.Combine(Out, "40", "Ordem_Servico.txt")));
            // Call 2 (service item) is marked S with today's date and leaves the files; call 3 is closed.
            Assert.DoesNotContain("\n2|", "\n" + File_("10", "Ordem_Servico.txt") + File_("10", "Procedimentos.txt"));
            var call2 = AddOn.Query(db, "SELECT U_SBZ_DtSep, U_SBZ_TpItem FROM OSCL WHERE callID = 2").Rows[0];
            Assert.Equal(DateTime.Today, call2[0]);
            Assert.Equal("S", call2[1]);
            Assert.Equal(DBNull.Value, AddOn.Scalar(db, "SELECT U_SBZ_DtSep FROM OSCL WHERE callID = 1"));
            // Each open call, including kit call 6, gets exactly one closed SEPA activity, and
            // closed call 3 gets none. AttendUser 5 is the settings' control user.
            foreach (var call in new[] { 1, 2, 4, 6 })
                Assert.Equal(1L, Count(db, "parentId = @p0 AND parentType = 191 AND U_SBZ_Coletor = 'SEPA' AND AttendUser = 5 AND Closed = 'Y'", call));
            Assert.Equal(4L, Count(db, "1 = 1"));

            // Calls that already hold a SEPA activity are not picked again, so the second run
            // finds nothing and adds no activity.
            output = Run(db, "btnArqSep");
            Assert.Contains("message: Não há ordens de serviços pendentes", output);
            Assert.Equal(4L, Count(db, "1 = 1"));
        }

        [Fact]
        public void InAMultiBranchCompanyTheBranchGivesFolderAndWarehouseUnlessTheCustomerHasThem()
        {
            var db = Company();
            // Turns on multiple branches and adds call 5, which has no equipment card and so no
            // branch.
            AddOn.Exec(db, "UPDATE OADM SET MltpBrnchs = 'Y'; INSERT INTO OSCL (callID, DocNum, customer, itemCode, technician, problemTyp, callType, itemGroup, createDate, Descrption) VALUES (5,5,'C2','M5',20,1,2,100,'2024-01-10','Sem filial')");
            Assert.Contains("status: 3 Arquivos gerados", Run(db, "btnArqSep"));
            Assert.Equal("1|Cliente Um|Separacao|02|SN1|03\n", File_("30", "Ordem_Servico.txt"));
            // C2 has no operator or warehouse of its own, so call 4 takes branch 7's operator 40
            // and warehouse 02.
            Assert.Equal("4|Cliente Dois|Separacao|02|M4|02\n", File_("40", "Ordem_Servico.txt"));
            // No branch on the call: the settings' control user (employee 10) and origin warehouse.
            Assert.Equal("5|Cliente Dois|Separacao|02|M5|01\n", File_("10", "Ordem_Servico.txt"));
            // A call without a branch does not produce a folder named 0.
            Assert.False(Directory.Exists(Path.Combine(Out, "0")));
            AddOn.Exec(db, "UPDATE OSCL SET U_SBZ_DtSep = '2024-02-01' WHERE callID = 5");
            Assert.Contains("status: 3 Arquivos gerados", Run(db, "btnArqTrab"));
            // Only calls 2 and 5 have separation dates, so only they reach technician 20's work
            // files; call 1 is left out.
            Assert.Equal("2|Cliente Dois|Preventiva|02|M2|01\n5|Cliente Dois|Preventiva|02|M5|01\n", File_("20", "Ordem_Servico.txt"));
        }

        [Fact]
        public void SeparationStopsWithoutOriginWarehouseOrControlUser()
        {
            var db = Company();
            // With an empty origin warehouse, the run stops with a message.
            AddOn.Exec(db, "UPDATE \"@SPBZ_DEFAUTO\" SET U_DepOri = ''");
            Assert.Contains("message: Depósito de origem não definido", Run(db, "btnArqSep"));
            Assert.False(File.Exists(Path.Combine(Out, "30", "Itens_OS.txt")));
            Assert.Equal(0L, Count(db, "parentId IN (1, 4)"));
            // Service-item call 2 still got its SEPA activity, while calls 1 and 4 got neither
            // activities nor files.
            Assert.Equal(1L, Count(db, "parentId = 2 AND U_SBZ_Coletor = 'SEPA'"));

            AddOn.Exec(db, "UPDATE \"@SPBZ_DEFAUTO\" SET U_DepOri = '01', U_UsrCont = '9'");
            // User 9 has no OHEM row, so the control user cannot be resolved. The count staying at
            // 1 shows nothing was added.
            Assert.Contains("message: Usuario controle não definido", Run(db, "btnArqSep"));
            Assert.Equal(1L, Count(db, "1 = 1"));
            Assert.False(File.Exists(Path.Combine(Out, "10", "Ordem_Servico.txt")));
        }

        [Fact]
        public void WorkFilesGoToTheTechnicianFolderForPickedCallsAndAddATrabActivity()
        {
            var db = Company();
            Assert.Contains("status: 3 Arquivos gerados", Run(db, "btnArqSep"));
            // Call 2 has its SEPA activity and a separation date, and gets a second P1 line equal to
            // its first; call 1 gets its date (the service-order check sets it) and technician 23, who works with mechanic 21 too.
            AddOn.Exec(db, "UPDATE OSCL SET U_SBZ_DtSep = '2024-02-01', technician = 23 WHERE callID = 1; INSERT INTO OHEM (empID, firstName, lastName, U_Mecanico, U_empID) VALUES (23,'Rui','Tecnico','N',21);"
                + "INSERT INTO \"@SPBZ_ITENS_OS\" (Code, Name, U_OSCode, U_ItemCode, U_Quantity, U_ItemClass) VALUES ('3','3','2','P1',3,'2')");
            // The second click finds no pending calls, because the first click already linked a
            // TRAB activity to each picked call.
            var output = Run(db, "btnArqTrab", "btnArqTrab");
            Assert.Contains("status: 3 Arquivos gerados", output);
            Assert.Contains("message: Não há ordens de serviços pendentes", output);
            Assert.Equal("2|Cliente Dois|Preventiva|02|M2|01\n", File_("20", "Ordem_Servico.txt"));
            // S1 has no shelf, so its fourth field is empty, and the two equal P1 rows both stay.
            Assert.Equal("2|S1|1||02\n2|P1|3|A1|02\n2|P1|3|A1|02\n", File_("20", "Itens_OS.txt"));
            Assert.Equal("2|1|Trocar oleo|02\n", File_("20", "Procedimentos.txt"));
            // Call 1 goes to the folder of its new technician 23, with its own operator's
            // warehouse 03.
            Assert.Equal("1|Cliente Um|Preventiva|02|SN1|03\n", File_("23", "Ordem_Servico.txt"));
            Assert.Equal("1|P1|2|A1|02\n1|P2|1|A2|02\n", File_("23", "Itens_OS.txt"));
            Assert.False(File.Exists(Path.Combine(Out, "Itens_OS.txt")));
            var sepa = AddOn.Scalar(db, "SELECT ClgCode FROM OCLG WHERE parentId = 2 AND U_SBZ_Coletor = 'SEPA'");
            // The TRAB activity's prevActvty holds the ClgCode of the call's SEPA activity.
            Assert.Equal(1L, Count(db, "parentId = 2 AND parentType = 191 AND U_SBZ_Coletor = 'TRAB' AND prevActvty = @p0", sepa));
            Assert.Equal(1L, Count(db, "parentId = 1 AND U_SBZ_Coletor = 'TRAB'"));
            // Call 4 has no separation date, so it gets no work activity.
            Assert.Equal(0L, Count(db, "parentId = 4 AND U_SBZ_Coletor = 'TRAB'"));
            // Three SEPA activities (calls 1, 2 and 4) plus two TRAB activities give 5.
            Assert.Equal(5L, Count(db, "1 = 1"));
        }

        [Fact]
        public void WorkStopsWithoutOriginWarehouseBeforeWritingAnyFile()
        {
            var db = Company();
            Assert.Contains("status: 3 Arquivos gerados", Run(db, "btnArqSep"));
            AddOn.Exec(db, "UPDATE \"@SPBZ_DEFAUTO\" SET U_DepOri = ''");
            Assert.Contains("message: Depósito de origem não definido", Run(db, "btnArqTrab"));
            Assert.False(File.Exists(Path.Combine(Out, "20", "Itens_OS.txt")));
            // The stop comes before any work file or TRAB activity is written.
            Assert.Equal(0L, Count(db, "U_SBZ_Coletor = 'TRAB'"));
        }

        [Fact]
        public void QrCodesAreWrittenPerBarcodeIntoTheQrFolderOrItAsksForTheFolder()
        {
            var db = Company();
            Directory.CreateDirectory(Qr);
            Assert.Contains("message: Processo Finalizado.", Run(db, "btnQrCG"));
            // Files are named after barcodes. Only 7891 (P1) and 7893 (P3, from a non-collector
            // group) give images; the barcodes "-", "000", "." and NULL give none.
            Assert.Equal(new[] { "7891.jpg", "7893.jpg" }, Directory.GetFiles(Qr).Select(Path.GetFileName).OrderBy(f => f));
            // More than 100 bytes shows that real image data was written.
            Assert.True(new FileInfo(Path.Combine(Qr, "7891.jpg")).Length > 100);

            AddOn.Exec(db, "UPDATE \"@SPBZ_DEFAUTO\" SET U_DirQrC = NULL");
            // With no QR folder in the settings, the button asks for one to be configured.
            Assert.Contains("message: Diretório QrCode não Configurado, configure-o na tela de Configuração da Automação!", Run(db, "btnQrCG"));
        }
    }
}
