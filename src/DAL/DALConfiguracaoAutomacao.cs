/*
 * Reads settings from the single row with Code '1' of the [@SPBZ_DEFAUTO] table, plus per-customer
 * and per-branch user fields, each through its own SAPbobsCOM recordset query. The string getters
 * return a trimmed field, or an empty string when the row is missing. The integer getters reading
 * the settings row throw "Usuario controle não definido" on a missing row or a non-numeric value.
 * The customer and branch lookups swallow every failure and return 0.
 */
using SAPbobsCOM;
using System;

namespace IntegracaoSync.DAL
{
    class DALConfiguracaoAutomacao
    {
        /// <summary>
        /// Returns the recordset still positioned on the settings row, so the caller reads the
        /// fields itself and gets no error when the row is absent.
        /// </summary>
        public Recordset RetornaDados()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT * FROM [@SPBZ_DEFAUTO] WHERE Code = '1'");

            return rs;
        }

        public String RetornaDiretorioSaida()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT U_DirSai FROM [@SPBZ_DEFAUTO] WHERE Code = '1'");

            if (!rs.EoF)
            {
                return rs.Fields.Item("U_DirSai").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        public String RetornaDiretorioRetorno()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT U_DirRet FROM [@SPBZ_DEFAUTO] WHERE Code = '1'");

            if (!rs.EoF)
            {
                return rs.Fields.Item("U_DirRet").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        public String RetornaHorimetro()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT U_HorMax FROM [@SPBZ_DEFAUTO] WHERE Code = '1'");

            if (!rs.EoF)
            {
                return rs.Fields.Item("U_HorMax").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        public String RetornaUtilizacao()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT U_UtiNf FROM [@SPBZ_DEFAUTO] WHERE Code = '1'");

            if (!rs.EoF)
            {
                return rs.Fields.Item("U_UtiNf").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Maps the user stored in U_UsrCont to the employee whose OHEM userId matches it and
        /// returns that empID. A user with no employee record leaves the joined query empty and so
        /// throws.
        /// </summary>
        public int RetornaUsuarioControleOHEM()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            Int32 Retorno = 0;

            rs.DoQuery("SELECT T1.empID FROM [@SPBZ_DEFAUTO] T0 INNER JOIN OHEM T1 ON T0.U_UsrCont = T1.userId WHERE T0.Code = '1'");

            if (!rs.EoF)
            {
                try
                {
                    Retorno = Int32.Parse(rs.Fields.Item("empID").Value.ToString().Trim());
                }
                catch
                {
                    throw new Exception("Usuario controle não definido");
                }
            }
            else
            {
                throw new Exception("Usuario controle não definido");
            }

            return Retorno;
        }


        /// <summary>
        /// Takes the part of the customer's U_SBZ_Oper before the first '-' as the number, e.g. "
        /// 12 - X" yields 12. A blank or non-numeric field, or an unknown customer, yields 0.
        /// </summary>
        public int RetornaUsuarioControleOHEMByCustomer(string customer)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            Int32 Retorno = 0;

            rs.DoQuery("select U_SBZ_Oper from OCRD where CardCode='" + (customer ?? "").Replace("'", "''") + "'");

            if (!rs.EoF)
            {
                try
                {
                    var splt = rs.Fields.Item("U_SBZ_Oper").Value.ToString().Trim().Split('-');
                    // splt[0] is the whole value when there is no '-'. An empty field makes
                    // Int32.Parse fail, and the empty catch keeps 0.
                    Retorno = Int32.Parse(splt[0].Trim());
                }
                catch
                {
                }

            }

            return Retorno;
        }

        /// <summary>
        /// Same parsing as the customer lookup, read from the OBPL row of the given branch id; 0
        /// again means not found or not parseable.
        /// </summary>
        public int RetornaUsuarioControleOHEMByFilial(string BPLId)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            Int32 Retorno = 0;

            rs.DoQuery("select U_SBZ_Oper from OBPL where BPLid='" + (BPLId ?? "").Replace("'", "''") + "'");

            if (!rs.EoF)
            {
                try
                {
                    var splt = rs.Fields.Item("U_SBZ_Oper").Value.ToString().Trim().Split('-');
                    Retorno = Int32.Parse(splt[0].Trim());
                }
                catch
                {
                }

            }

            return Retorno;
        }

        /// <summary>
        /// Returns the raw U_UsrCont value, the user id that RetornaUsuarioControleOHEM translates
        /// into an employee id.
        /// </summary>
        public int RetornaUsuarioControle()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            Int32 Retorno = 0;

            rs.DoQuery("SELECT U_UsrCont FROM [@SPBZ_DEFAUTO] T0 WHERE Code = '1'");

            if (!rs.EoF)
            {
                try
                {
                    Retorno = Int32.Parse(rs.Fields.Item("U_UsrCont").Value.ToString().Trim());
                }
                catch
                {
                    throw new Exception("Usuario controle não definido");
                }
            }
            else
            {
                throw new Exception("Usuario controle não definido");
            }

            return Retorno;
        }
    }
}
