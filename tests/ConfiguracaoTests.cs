/*
 * Drives the automation-settings and ideal-kit forms through `AddOn.Run` command scripts, then
 * checks the printed form dumps and the rows left in @SPBZ_DEFAUTO and @SPBZ_KITIDEAL. Each test
 * builds its own database with `Company()`, which seeds the tables that the forms' choices, combos
 * and name fields read from. `Dir` supplies empty folders to answer folder dialogs. A "show"
 * prints the form as it stands at that point in the script, so each assertion about a mode or a
 * field depends on where its show sits among the sets, choices and clicks.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Automation settings (menu mnuConfAuto) and ideal kits (menu mnuConfKits).</summary>
    public class ConfiguracaoTests
    {
        /// <summary>
        /// Every call makes a new company, so no test sees another's rows. The names asserted later
        /// come from these rows: warehouse 01 gives Central, and user 1 (code manager) gives
        /// Gerente.
        /// </summary>
        static string Company()
        {
            var db = AddOn.NewCompany();
            AddOn.Exec(db, "INSERT INTO OWHS(WhsCode, WhsName) VALUES ('01', 'Central'), ('02', 'Filial');"
                + "INSERT INTO OUSR(USERID, USER_CODE, U_NAME) VALUES (1, 'manager', 'Gerente'), (5, 'joao', 'João Silva');"
                + "INSERT INTO OACT(AcctCode, AcctName) VALUES ('1.1.01', 'Caixa');"
                + "INSERT INTO OUSG(ID, Usage) VALUES (9, 'Remessa'), (12, 'Venda');"
                + "INSERT INTO OSCT(callTypeID, Name) VALUES (1, 'Preventiva'), (2, 'Corretiva');"
                + "INSERT INTO OITB(ItmsGrpCod, ItmsGrpNam) VALUES (100, 'Filtros'), (101, 'Óleos');"
                + "INSERT INTO OITT(Code) VALUES ('KIT01'), ('KIT02');");
            return db;
        }

        /// <summary>
        /// A new Guid parent on each call keeps folders apart even when two calls pass the same
        /// name. The folder is created before it is handed to a "folder" command.
        /// </summary>
        static string Dir(string name)
        {
            var d = Path.Combine(Path.GetTempPath(), "conf-" + Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>
        /// Reads only the first row, and `Rows[0]` throws if the table is empty. The column order
        /// here is the order of the expected arrays in the first test.
        /// </summary>
        static object[] Settings(string db) => AddOn.Query(db,
            "SELECT Code, U_DepOri, U_UsrCont, U_UsrComp, U_CtTrans, U_UtiNf, U_HorMax, U_DirSai, U_DirRet, U_DirQrC FROM \"@SPBZ_DEFAUTO\"").Rows[0].ItemArray;

        [Fact]
        public void SettingsAreAddedThenLoadedInOkModeAndUpdatedWithTheFolderDialogs()
        {
            var db = Company();
            var first = Dir("first");
            // The user choices go by code "manager" and by ID 5, and both are stored as IDs.
            // "click btnBus1" followed by "folder <path>" answers the output-folder dialog. The
            // second show captures the filled names before OK adds the row.
            var output = AddOn.Run(db, "menu mnuConfAuto", "show",
                "choose txtDep 01", "choose txtUsrCon manager", "choose txtUsrCom 5", "choose txtCtTrans 1.1.01",
                "set cmbUtil 12", "set txtHrMax 250", "click btnBus1", "folder " + first, "show", "click 1");
            // The settings table starts empty, so the form opens in add mode.
            Assert.Contains("form SPBZ_DEFAUTO SPBZ_DEFAUTO fm_ADD_MODE", output);
            // The combo lists the OUSG rows and is blank until "set cmbUtil 12".
            Assert.Contains("cmbUtil [combo] =  (options: 9=Remessa, 12=Venda)", output);
            Assert.Contains("txtDepNam [edit] = Central (disabled)", output);
            Assert.Contains("txtUsuConN [edit] = Gerente (disabled)", output);
            Assert.Contains("txtUsuComN [edit] = João Silva (disabled)", output);
            Assert.Contains("txtCtTrans [edit] = 1.1.01", output);
            Assert.DoesNotContain("error:", output);
            Assert.DoesNotContain("message:", output);
            // U_UsrCont is "1", the ID of user manager. U_HorMax 250 comes back as a long. Only
            // the folder picked through btnBus1 is filled, and the other two folders stay empty
            // strings.
            Assert.Equal(new object[] { "1", "01", "1", "5", "1.1.01", "12", 250L, first, "", "" }, Settings(db));

            string sai = Dir("sai"), ret = Dir("ret"), qr = Dir("qr");
            // The row now exists, so this run opens in OK mode, and picking folders switches it to
            // update mode (asserted below).
            output = AddOn.Run(db, "menu mnuConfAuto", "show",
                "click btnBus1", "folder " + sai, "click btnBus2", "folder " + ret, "click btnBus3", "folder " + qr, "show", "click 1");
            Assert.Contains("form SPBZ_DEFAUTO SPBZ_DEFAUTO fm_OK_MODE", output);
            Assert.Contains("cmbUtil [combo] = 12 (options", output);
            Assert.Contains("txtUsuComN [edit] = João Silva (disabled)", output);
            Assert.Contains("dialog: ", output);
            Assert.Contains("txtDirRet [edit] = " + ret, output);
            Assert.Contains("form SPBZ_DEFAUTO SPBZ_DEFAUTO fm_UPDATE_MODE", output);
            Assert.DoesNotContain("error:", output);
            // The same row was updated, so the earlier fields survive and only the three folders
            // change. The count below rules out a second insert.
            Assert.Equal(new object[] { "1", "01", "1", "5", "1.1.01", "12", 250L, sai, ret, qr }, Settings(db));
            Assert.Equal(1L, AddOn.Scalar(db, "SELECT COUNT(*) FROM \"@SPBZ_DEFAUTO\""));
        }

        [Fact]
        public void TypedCodesFillTheirNamesAndTheFormModeDecidesBetweenUpdateAndNothing()
        {
            var db = Company();
            // A stored row with DirSai /tmp/a makes the form open in OK mode with that folder.
            AddOn.Exec(db, "INSERT INTO \"@SPBZ_DEFAUTO\"(Code, Name, U_DepOri, U_UsrCont, U_UsrComp, U_DirSai) VALUES ('1', '1', '01', '1', '1', '/tmp/a')");

            // Leaving a typed field fills its name, an unknown code empties it; a cancelled dialog
            // keeps the folder; OK in OK mode closes without writing.
            var output = AddOn.Run(db, "menu mnuConfAuto", "set txtDep 02", "set txtUsrCon 5", "set txtUsrCom 77",
                "click btnBus1", "folder", "show", "close", "menu mnuConfAuto", "click 1", "show");
            Assert.Contains("txtDepNam [edit] = Filial (disabled)", output);
            Assert.Contains("txtUsuConN [edit] = João Silva (disabled)", output);
            // User 77 has no OUSR row, so its name field is emptied.
            Assert.Contains("txtUsuComN [edit] =  (disabled)", output);
            Assert.Contains("txtDirSai [edit] = /tmp/a", output);
            // The last "show" comes after OK in OK mode has closed the form, so no form is active.
            Assert.Contains("error: No active form", output);
            // Neither the first form, closed with "close", nor OK on the unchanged second form
            // stored warehouse 02.
            Assert.Equal("01", AddOn.Scalar(db, "SELECT U_DepOri FROM \"@SPBZ_DEFAUTO\""));

            // A choice in OK mode puts the form in update mode, and OK then updates the one row.
            output = AddOn.Run(db, "menu mnuConfAuto", "choose txtDep 02", "choose txtCtTrans 1.1.01", "show", "click 1", "show");
            Assert.Contains("fm_UPDATE_MODE", output);
            // Searching only after the first fm_UPDATE_MODE proves the form returns to OK mode
            // after the update, not before it.
            Assert.Contains("form SPBZ_DEFAUTO SPBZ_DEFAUTO fm_OK_MODE", output.Substring(output.IndexOf("fm_UPDATE_MODE")));
            // COUNT(*) of 1 alongside the new values shows an update in place rather than an
            // insert.
            Assert.Equal("02|1.1.01|1", AddOn.Scalar(db, "SELECT U_DepOri || '|' || U_CtTrans || '|' || COUNT(*) FROM \"@SPBZ_DEFAUTO\""));
        }

        [Fact]
        public void KitsAreAddedUnderTheNextCode()
        {
            var db = Company();
            // The group combo is set by its name "Óleos" the first time and by its value 100 the
            // second time; both end up stored as group codes (101, 100). The second kit gets no
            // quantity or hour range.
            var output = AddOn.Run(db, "menu mnuConfKits", "show",
                "set cmbTpCha 2", "set cmbGrpItm Óleos", "choose txtItem KIT02", "set txtQtd 3", "set txtFaixHr 500", "show", "click 1",
                "set cmbTpCha 1", "set cmbGrpItm 100", "choose txtItem KIT01", "click 1", "show");
            Assert.Contains("cmbTpCha [combo] =  (options: 1=Preventiva, 2=Corretiva)", output);
            Assert.Contains("cmbGrpItm [combo] =  (options: 100=Filtros, 101=Óleos)", output);
            Assert.Contains("txtItem [edit] = KIT02", output);
            Assert.Contains("status: Operação concluída com êxito", output);
            Assert.DoesNotContain("error:", output);
            // Codes 1 and 2 follow the order of the adds. Quantity 3 reads back as 3.0. For the
            // second kit `'|' || NULL` is NULL, so COALESCE adds nothing after KIT01.
            Assert.Equal("1|2|101|KIT02|3.0|500;2|1|100|KIT01", AddOn.Scalar(db, "SELECT GROUP_CONCAT(k, ';') FROM (SELECT Code || '|' || U_TpCham || '|' || "
                + "U_GrpItm || '|' || U_Item || COALESCE('|' || U_Qtd || '|' || U_FaixHr, '') AS k FROM \"@SPBZ_KITIDEAL\" ORDER BY Code)"));
        }

        [Fact]
        public void FindModeIgnoresAChoiceAndACancelledChoiceKeepsTheItem()
        {
            var db = Company();
            // Stored kit with quantity 3, which the later find by quantity locates.
            AddOn.Exec(db, "INSERT INTO \"@SPBZ_KITIDEAL\"(Code, Name, U_TpCham, U_GrpItm, U_Item, U_Qtd) VALUES ('1', '1', '2', '101', 'KIT02', 3)");
            // A list closed without a pick (an unknown key) leaves the item, and an existing kit in OK mode.
            var output = AddOn.Run(db, "menu mnuConfKits", "menu 1281", "choose txtItem KIT01", "show",
                "menu 1282", "choose txtItem KIT01", "show", "choose txtItem NOPE", "show",
                "menu 1281", "set txtQtd 3", "click 1", "choose txtItem NOPE", "show", "click 1");
            // Splitting on the form header leaves one piece before the first show plus one piece
            // per show, so four shows give five pieces.
            var shows = output.Split(new[] { "form SPBZ_KITIDEAL" }, StringSplitOptions.None);
            Assert.Equal(5, shows.Length);
            Assert.Contains("fm_FIND_MODE", shows[1]);
            // In find mode the choice of KIT01 is ignored. The trailing "\n" pins the value as
            // empty, and "\r" is removed first so Windows line endings still match.
            Assert.Contains("txtItem [edit] = \n", shows[1].Replace("\r", ""));
            Assert.Contains("fm_ADD_MODE", shows[2]);
            Assert.Contains("txtItem [edit] = KIT01", shows[2]);
            Assert.Contains("fm_ADD_MODE", shows[3]);
            Assert.Contains("txtItem [edit] = KIT01", shows[3]);
            // Finding by quantity 3 loads the stored kit in OK mode, and the cancelled choice of
            // NOPE leaves KIT02 in place.
            Assert.Contains("fm_OK_MODE", shows[4]);
            Assert.Contains("txtItem [edit] = KIT02", shows[4]);
            // The closing OK in OK mode leaves the stored item unchanged.
            Assert.Equal("KIT02", AddOn.Scalar(db, "SELECT U_Item FROM \"@SPBZ_KITIDEAL\" WHERE Code = '1'"));
        }
    }
}
