/*
 * xUnit tests that start the add-on on a database file through the AddOn helpers, feed it console
 * commands and then check its metadata tables with SQL. They cover a first start that builds the
 * schema, a second start that adds nothing, a company's own activity field and data surviving, and
 * a collector field with only three values getting all six back.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        const string Started = "Add-On Integração Blink iniciado com sucesso!";

        /// <summary>
        /// The table name is joined straight into the SQL, so callers pass only fixed names; the
        /// count comes back as Int64.
        /// </summary>
        static long Count(string db, string table) => Convert.ToInt64(AddOn.Scalar(db, "SELECT COUNT(*) FROM " + table));

        [Fact]
        public void FirstStartCreatesTheSchemaAndASecondStartCreatesNothingAgain()
        {
            // A new GUID file name in the temp folder keeps each test's database separate.
            var db = Path.Combine(Path.GetTempPath(), "addon-start-" + Guid.NewGuid().ToString("N") + ".db");
            var output = AddOn.Run(db, "show", "quit");
            Assert.Contains(Started, output);
            foreach (var table in new[] { "SPBZ_SETUP", "SPBZ_DEFAUTO", "SPBZ_KITIDEAL", "SPBZ_ITENS_OS", "HORIMETRO" })
                Assert.Equal(1L, AddOn.Scalar(db, "SELECT COUNT(*) FROM OUTB WHERE TableName = @p0", table));
            Assert.Equal(6L, AddOn.Scalar(db, "SELECT COUNT(*) FROM UFD1 WHERE TableID = 'OCLG'"));
            Assert.Equal(2L, Count(db, "OUDO"));
            Assert.Equal(1L, Count(db, "OQCN"));
            // These counts are saved so that, after the second start, they can be compared to show
            // nothing was created again.
            var counts = new[] { Count(db, "CUFD"), Count(db, "OUQR"), Count(db, "CSHS") };
            Assert.True(counts[2] >= 3);

            // The second start runs on the same file, and its menu command must print SPBZ_GERARQ.
            output = AddOn.Run(db, "menu mnuGerArq", "show", "quit");
            Assert.Contains(Started, output);
            Assert.Contains("SPBZ_GERARQ", output);
            Assert.Equal(counts, new[] { Count(db, "CUFD"), Count(db, "OUQR"), Count(db, "CSHS") });
            Assert.Equal(2L, Count(db, "OUDO"));
        }

        [Fact]
        public void FirstStartKeepsTheCompanysOwnActivityField()
        {
            var db = Path.Combine(Path.GetTempPath(), "addon-start-" + Guid.NewGuid().ToString("N") + ".db");
            // The company's own Obs field and one activity row exist before the first start.
            AddOn.Exec(db, @"CREATE TABLE OCLG (ClgCode INTEGER PRIMARY KEY, U_Obs TEXT);
CREATE TABLE CUFD (TableID TEXT, FieldID INTEGER, AliasID TEXT, Descr TEXT, TypeID TEXT, EditType TEXT, EditSize INTEGER, Dflt TEXT);
INSERT INTO CUFD VALUES ('OCLG', 0, 'Obs', 'Observação', 'A', '', 50, '');
INSERT INTO OCLG (ClgCode, U_Obs) VALUES (1, 'Ligar depois');");
            Assert.Contains(Started, AddOn.Run(db, "quit"));
            Assert.Equal("Obs,SBZ_Coletor", string.Join(",", AddOn.Query(db, "SELECT AliasID FROM CUFD WHERE TableID = 'OCLG' ORDER BY AliasID")
                .Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
            Assert.Equal("Ligar depois", AddOn.Scalar(db, "SELECT U_Obs FROM OCLG WHERE ClgCode = 1"));
        }

        [Fact]
        public void StartRecreatesTheCollectorFieldOfAnEarlierVersionWithItsSixValues()
        {
            // An earlier version gave the activities' collector field three valid values.
            var db = AddOn.NewCompany();
            // Removing three of the six values recreates a field left by an earlier version.
            AddOn.Exec(db, "DELETE FROM UFD1 WHERE TableID = 'OCLG' AND FldValue IN ('REME', 'TRANSF', 'ESBO')");
            var fields = Count(db, "CUFD");
            var output = AddOn.Run(db, "quit");
            Assert.Contains(Started, output);
            Assert.DoesNotContain("Erro", output);
            Assert.Equal(6L, AddOn.Scalar(db, "SELECT COUNT(*) FROM UFD1 WHERE TableID = 'OCLG'"));
            // COUNT of a column skips nulls, so 0 means no activity holds a collector value.
            Assert.Equal(0L, AddOn.Scalar(db, "SELECT COUNT(U_SBZ_Coletor) FROM OCLG"));
            // An unchanged CUFD count shows the field was rebuilt, not added a second time.
            Assert.Equal(fields, Count(db, "CUFD"));
            Assert.Equal(2L, Count(db, "OUDO"));
        }
    }
}
