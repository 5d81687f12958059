using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        const string Started = "Add-On Integração Blink iniciado com sucesso!";

        static long Count(string db, string table) => Convert.ToInt64(AddOn.Scalar(db, "SELECT COUNT(*) FROM " + table));

        [Fact]
        public void FirstStartCreatesTheSchemaAndASecondStartCreatesNothingAgain()
        {
            var db = Path.Combine(Path.GetTempPath(), "addon-start-" + Guid.NewGuid().ToString("N") + ".db");
            var output = AddOn.Run(db, "show", "quit");
            Assert.Contains(Started, output);
            foreach (var table in new[] { "SPBZ_SETUP", "SPBZ_DEFAUTO", "SPBZ_KITIDEAL", "SPBZ_ITENS_OS", "HORIMETRO" })
                Assert.Equal(1L, AddOn.Scalar(db, "SELECT COUNT(*) FROM OUTB WHERE TableName = @p0", table));
            Assert.Equal(6L, AddOn.Scalar(db, "SELECT COUNT(*) FROM UFD1 WHERE TableID = 'OCLG'"));
            Assert.Equal(2L, Count(db, "OUDO"));
            Assert.Equal(1L, Count(db, "OQCN"));
            var counts = new[] { Count(db, "CUFD"), Count(db, "OUQR"), Count(db, "CSHS") };
            Assert.True(counts[2] >= 3);

            output = AddOn.Run(db, "menu mnuGerArq", "show", "quit");
            Assert.Contains(Started, output);
            Assert.Contains("SPBZ_GERARQ", output);
            Assert.Equal(counts, new[] { Count(db, "CUFD"), Count(db, "OUQR"), Count(db, "CSHS") });
            Assert.Equal(2L, Count(db, "OUDO"));
        }
    }
}
