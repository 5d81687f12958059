/*
 * Checks two screens by running the add-on on a seeded company: the cost-centre codes on the
 * equipment card (form 60150) with their picker form SPBZ_CENCUS, and the mechanic checkbox with
 * the responsible combo on the employee form (60100). Each test seeds through Company, scripts the
 * client with open, show, click, set and key commands, and asserts on the printed form dumps and
 * messages. It then reads the saved value back from the database, so those last asserts depend on
 * the save click near the end of each script.
 */
using System;
using Xunit;

namespace Tests
{
    /// <summary>Cost centres on the equipment card (60150) and the mechanic flag on the employee (60100).</summary>
    public class CardAndEmployeeTests
    {
        static string Company()
        {
            var db = AddOn.NewCompany();
            // Dimensions 1 and 2 are active and 3 is not; F01 and F02 belong to dimension 1, S01
            // and S02 to 2, and P01 to 3. Card 5 holds F01;S01 and card 6 holds none. Employees 1
            // and 3 are mechanics; employee 2 is not and names employee 1 as responsible.
            AddOn.Exec(db, "INSERT INTO ODIM VALUES(1,'D1','Filial','Y'),(2,'D2','Setor','Y'),(3,'D3','Projeto','N');" +
                "INSERT INTO OOCR VALUES('F01','Filial SP',1,'Y'),('F02','Filial RJ',1,'Y'),('S01','Oficina',2,'Y'),('S02','Vendas',2,'Y'),('P01','Obra',3,'Y');" +
                "INSERT INTO OINS(insID,customer,itemCode,internalSN,U_SOLVITIX_CnCus) VALUES(5,'C1','IT1','SN1','F01;S01'),(6,'C1','IT1','SN2',NULL);" +
                "INSERT INTO OHEM(empID,firstName,lastName,U_Mecanico,U_empID) VALUES(1,'Ana','Silva','Y',NULL),(2,'Bruno','Costa','N',1),(3,'Carla','Dias','Y',NULL);");
            return db;
        }

        static object CnCus(string db, int ins) => AddOn.Scalar(db, "SELECT U_SOLVITIX_CnCus FROM OINS WHERE insID = @p0", ins);

        [Fact]
        public void CardLinkOpensThePickerAndSavesTheJoinedCodes()
        {
            var db = Company();
            // The picker shows one row per active dimension, filled in order from the card's
            // codes. After row 2 is changed to S02, the first click 1 confirms the picker and
            // writes the joined codes into the card; the last click 1 saves the card, which the
            // database check depends on.
            var output = AddOn.Run(db, "open 60150 5", "show", "click lknCnCus", "show",
                "set mtxCnCus colCodRg 2 S02", "show", "click 1", "close", "show", "click 1", "quit");
            Assert.Contains("txtCnCus [edit] = F01;S01", output);
            Assert.Contains("lknCnCus [link]", output);
            Assert.Contains("form SPBZ_CENCUS", output);
            Assert.Contains("1: colCdDim=1 | colDim=Filial | colCodRg=F01 | colNmRg=Filial SP", output);
            Assert.Contains("2: colCdDim=2 | colDim=Setor | colCodRg=S01 | colNmRg=Oficina", output);
            Assert.Contains("2: colCdDim=2 | colDim=Setor | colCodRg=S02 | colNmRg=Vendas", output);
            Assert.DoesNotContain("Projeto", output); // inactive dimension
            Assert.Contains("txtCnCus [edit] = F01;S02", output);
            Assert.DoesNotContain("error:", output);
            Assert.Equal("F01;S02", CnCus(db, 5));
        }

        [Fact]
        public void TabOpensThePickerOnlyInAnEmptyFieldAndNamesFollowTheRowsDimension()
        {
            var db = Company();
            // Another key, or Tab in a filled field, opens nothing; Tab in the empty one opens the empty picker.
            var output = AddOn.Run(db, "open 60150 6", "key txtCnCus 65", "show", "key txtCnCus 9", "show",
                "set mtxCnCus colCodRg 1 F02", "set mtxCnCus colCodRg 2 F01", "show", "click 1", "close", "click 1",
                "key txtCnCus 9", "show", "quit");
            // Each dump begins with "form ", so parts[0] is what came before it and parts[1] to
            // parts[4] are the four dumps: the card after a non-Tab key, the picker opened by Tab,
            // the picker after the typed codes, and the card at the end.
            var parts = output.Split(new[] { "form " }, StringSplitOptions.None);
            Assert.StartsWith("60150 F_1", parts[1]);
            Assert.Contains("1: colCdDim=1 | colDim=Filial | colCodRg= | colNmRg=", parts[2]);
            Assert.Contains("2: colCdDim=2 | colDim=Setor | colCodRg= | colNmRg=", parts[2]);
            // A rule of dimension 1 typed in the row of dimension 2 gets no name.
            Assert.Contains("1: colCdDim=1 | colDim=Filial | colCodRg=F02 | colNmRg=Filial RJ", parts[3]);
            Assert.Contains("2: colCdDim=2 | colDim=Setor | colCodRg=F01 | colNmRg=", parts[3]);
            Assert.DoesNotContain("colNmRg=Filial SP", parts[3]);
            // The last Tab is pressed in a field that now holds F02;F01, so the final show still
            // dumps the card and not a picker.
            Assert.StartsWith("60150 F_1", parts[4]);
            Assert.Contains("txtCnCus [edit] = F02;F01", parts[4]);
            Assert.Equal(5, parts.Length);
            Assert.Equal("F02;F01", CnCus(db, 6));
        }

        [Fact]
        public void CancellingThePickerLeavesTheCardsCodes()
        {
            var db = Company();
            // Click 2 cancels the picker after row 1 was changed to F02, so the card keeps F01;S01
            // and the last click 1 saves the codes unchanged.
            var output = AddOn.Run(db, "open 60150 5", "click lknCnCus", "set mtxCnCus colCodRg 1 F02", "click 2", "show", "click 1", "quit");
            Assert.Contains("form 60150 F_1", output);
            Assert.Contains("txtCnCus [edit] = F01;S01", output);
            Assert.DoesNotContain("F02;", output);
            Assert.Equal("F01;S01", CnCus(db, 5));
        }

        [Fact]
        public void TickingMechanicClearsAndDisablesTheResponsibleAndSaveStoresIt()
        {
            var db = Company();
            // Employee 1's form, opened first, is left alone.
            var output = AddOn.Run(db, "open 60100 1", "open 60100 2", "show", "click chkMec", "show", "set MecResp 3",
                "click chkMec", "show", "click chkMec", "click 1", "quit");
            // Three shows give four parts: employee 2's form as opened, after ticking, and after
            // the refused set and the untick. The error printed by the set falls in parts[2].
            var parts = output.Split(new[] { "form " }, StringSplitOptions.None);
            Assert.Equal(4, parts.Length);
            // The combo lists only the mechanics.
            Assert.Contains("chkMec [check] = N", parts[1]);
            Assert.Contains("MecResp [combo] = 1 (options: =, 1=Ana Silva, 3=Carla Dias)", parts[1]);
            Assert.Contains("chkMec [check] = Y", parts[2]);
            Assert.Contains("MecResp [combo] =  (options: =, 1=Ana Silva, 3=Carla Dias) (disabled)", parts[2]);
            Assert.Contains("error: Item MecResp is disabled", parts[2]);
            Assert.Contains("chkMec [check] = N", parts[3]);
            // The newline right after the option list shows that the line ends there, with no
            // (disabled) suffix; \r is removed so the check also holds on CRLF output.
            Assert.Contains("MecResp [combo] =  (options: =, 1=Ana Silva, 3=Carla Dias)\n", parts[3].Replace("\r", ""));
            Assert.Contains("status: Operação concluída com êxito", output);
            var row = AddOn.Query(db, "SELECT U_Mecanico, U_empID FROM OHEM WHERE empID = 2").Rows[0];
            Assert.Equal("Y", row[0]);
            // The box is ticked again before click 1 saves, so the stored flag is Y and the
            // cleared responsible may read back as NULL or 0.
            Assert.True(row[1] is DBNull || Convert.ToInt32(row[1]) == 0);
        }

        [Fact]
        public void UntickingMechanicEnablesTheResponsibleAndSaveStoresBoth()
        {
            var db = Company();
            // Employee 1 starts ticked; unticking enables the combo, and set picks option 3 by its
            // shown name, Carla Dias.
            var output = AddOn.Run(db, "open 60100 1", "show", "click chkMec", "set MecResp Carla Dias", "show", "click 1", "quit");
            Assert.Contains("chkMec [check] = Y", output);
            Assert.Contains("MecResp [combo] = 3 (options: =, 1=Ana Silva, 3=Carla Dias)\n", output.Replace("\r", ""));
            Assert.DoesNotContain("error:", output);
            var row = AddOn.Query(db, "SELECT U_Mecanico, U_empID FROM OHEM WHERE empID = 1").Rows[0];
            Assert.Equal("N", row[0]);
            Assert.Equal(3, Convert.ToInt32(row[1]));
        }
    }
}
