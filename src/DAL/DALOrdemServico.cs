/*
 * Reads service calls, their kit items and procedures, technicians and related lookups from the
 * SAP Business One database through DI API Recordsets taken from the shared
 * B1Connections.diCompany connection. Each method runs one SQL query and either returns the open
 * Recordset for the caller to walk or reduces its first row to a single value. The tp_Os value
 * passed in picks the query. Separacao lists calls with no 'SEPA', 'TRAB' or 'CORR' activity yet.
 * Trabalho lists calls that have a 'SEPA' activity and a separation date but no 'TRAB' or 'CORR'
 * one, so logging a call's 'SEPA' activity moves it from the first list to the second.
 */
using System;
using SAPbobsCOM;
using SPBZ_Functions;
using B1WizardBase;
using System.Windows.Forms;
using System.Security.Cryptography;
using MessagingToolkit.QRCode.Codec;
using MessagingToolkit.QRCode.Codec.Data;
using System.Drawing.Imaging;

namespace IntegracaoSync.DAL
{
    /// <summary>
    /// Holds no state; every method builds a fresh Recordset on the shared company connection, so
    /// methods can be called in any order.
    /// </summary>
    class DALOrdemServico
    {
        /// <summary>
        /// Separacao is 1 and the others count up from it. Only Separacao and Trabalho have a case
        /// in the switch-based methods below, so any other value returns a Recordset on which no
        /// query was run.
        /// </summary>
        public enum tp_Os
        {
            Separacao = 1,
            Trabalho,
            Corretiva,
            Remessa,
            Transferencia,
            Esboco,
            Esboco_Alerta
        }
        /// <summary>
        /// Lists the problem types from OSCP, the same table RetornaRegraDistribuicao reads its
        /// distribution rule from.
        /// </summary>
        public Recordset RetornaTiposOs()
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery("SELECT T0.prblmTypID, T0.Descriptio FROM OSCP T0");

            return oRec;
        }
        public Recordset RetornaTiposChamados()
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery("SELECT T0.callTypeID, T0.Name, T0.Descriptio FROM OSCT T0");

            return oRec;
        }
        /// <summary>
        /// Retorna os chamados de serviço para separação ou trabalho
        /// </summary>
        public Recordset RetornaOs(tp_Os TpOs)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Both cases prefix SET DATEFORMAT DMY so the creation-date cutoff literal is read as
            // day-month-year whatever the server's language setting is.
            switch (TpOs)
            {
                // Activities count for a call when parentId is its callID and parentType is '191'.
                // Calls with status -1 or 7, or created before the cutoff, are skipped, as are
                // calls whose U_SBZ_TpItem is 'S'; ISNULL lets calls with a NULL there pass. The
                // warehouse comes from technician to mechanic (OHEM.U_empID), then the mechanic's
                // branch, whose Name must equal a warehouse code. These inner joins drop a call
                // whenever any link is missing. OINS is a left join, so a call without an
                // equipment card still appears, with a NULL U_SBZ_BPLId.
                case tp_Os.Separacao:
                    oRec.DoQuery("SET DATEFORMAT DMY " +
                        "SELECT T0.CallId, T2.CardName, T0.ProblemTyp, T4.WhsCode, T0.Technician, T0.InternalSN, T0.itemCode, T0.customer, T5.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "INNER JOIN OCRD T2 ON T0.Customer = T2.CardCode " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T3 ON T3.Code = OHEMMEC.branch " +
                        "JOIN OWHS T4 ON T4.WhsCode = T3.Name " +
                        "LEFT JOIN OINS T5 ON T5.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                        "                  WHERE S0.parentId = T0.callID " +
                        "                    AND S0.parentType = '191' " +
                        "                    AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) " +
                        "  AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        "AND ISNULL(T0.U_SBZ_TpItem,'') <> 'S'");
                    break;
                // Same warehouse chain, but this case needs a 'SEPA' activity and a non-null
                // U_SBZ_DtSep, and it does not filter on U_SBZ_TpItem. The third column is the
                // problem-type name from OSCP instead of its id. Because that join is inner, a
                // call whose ProblemTyp has no OSCP row is dropped.
                case tp_Os.Trabalho:
                    oRec.DoQuery("SET DATEFORMAT DMY " +
                        "SELECT T0.CallId, T3.CardName, T2.Name, T4.WhsCode, T0.Technician, T0.InternalSN, T0.itemCode, T0.customer, T6.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "INNER JOIN OSCP T2 ON T0.ProblemTyp = T2.prblmTypID " +
                        "INNER JOIN OCRD T3 ON T0.Customer = T3.CardCode " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T5 ON T5.Code = OHEMMEC.branch " +
                        "JOIN OWHS T4 ON T4.WhsCode = T5.Name " +
                        "LEFT JOIN OINS T6 ON T6.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                        "                   WHERE S0.parentId = T0.callID " +
                        "                     AND S0.parentType = '191' " +
                        "                     AND S0.U_SBZ_Coletor IN ('TRAB', 'CORR')) " +
                        "  AND EXISTS (SELECT * FROM OCLG S0 " +
                        "              WHERE S0.parentId = T0.callID " +
                        "                AND S0.parentType = '191' " +
                        "                AND S0.U_SBZ_Coletor = 'SEPA') " +
                        "  AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        "  AND T0.U_SBZ_DtSep IS NOT NULL");
                    break;
            }
            return oRec;
        }
        public Recordset RetornaOsServico()
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery("SET DATEFORMAT DMY "+
                         "SELECT T0.CallId, T2.CardName, T0.ProblemTyp, T4.WhsCode, T0.Technician, T0.InternalSN, T0.itemCode "+
                         "FROM OSCL T0 INNER JOIN OCRD T2 ON T0.Customer = T2.CardCode "+
                         "JOIN OHEM ON T0.technician = OHEM.empID "+
                         "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID "+
                         "JOIN OUBR T3 ON T3.Code = OHEMMEC.branch "+
                         "JOIN OWHS T4 ON T4.WhsCode = T3.Name "+
                         "WHERE NOT EXISTS (SELECT * FROM OCLG S0 "+
                         "WHERE S0.parentId = T0.callID AND S0.parentType = '191' "+
                         "AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) "+
                         "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' "+
                         "AND EXISTS (SELECT * FROM [@SPBZ_ITENS_OS] WHERE U_OSCode=T0.DocNum AND U_ItemClass = 1) "+
                         "UNION "+ 
                         "SELECT T0.CallId, T8.CardName, T0.ProblemTyp, T7.WhsCode, T0.Technician, T0.InternalSN, T0.ItemCode "+ 
                           "FROM OSCL T0 " +
                            "INNER JOIN OCRD T8 ON T0.Customer = T8.CardCode " +
                           "INNER JOIN [@SPBZ_KITIDEAL] T1 ON T0.callType = T1.U_TpCham AND T0.itemGroup = T1.U_GrpItm " +
                           "INNER JOIN OITT T2 ON T1.U_Item = T2.Code " +
                           "INNER JOIN ITT1 T3 ON T2.Code = T3.Father " +
                            "INNER JOIN OITM T5 ON T3.Code = T5.ItemCode " +
                            "JOIN OHEM ON T0.technician = OHEM.empID " +
                            "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                            "JOIN OUBR T6 ON T6.Code = OHEMMEC.branch " +
                            "JOIN OWHS T7 ON T7.WhsCode = T6.Name " +
                            "WHERE " +
                            "NOT EXISTS (SELECT * FROM OCLG S0 " +
                            "WHERE S0.parentId = T0.callID " +
                            "AND S0.parentType = '191' " +
                            "AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) " +
                            "AND NOT EXISTS (SELECT S1.U_OSCode FROM [@SPBZ_ITENS_OS] S1 " +
                            "WHERE S1.U_OSCode = T0.DocNum ) " +
                            "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                            "AND T5.ItemClass = 1"
                );

            return oRec;
        }
        public Recordset RetornaItensOs(tp_Os TpOs)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            switch (TpOs)
            {
                case tp_Os.Separacao:
                    // Both branches keep only ItemClass 2. The Separacao column set includes
                    // customer and the Trabalho one does not, so code that reads columns by name
                    // must match the type it asked for.
                    oRec.DoQuery("SET DATEFORMAT DMY " +
                        "SELECT T0.CallId, T5.ItemCode, T3.Quantity, T0.Technician, T7.WhsCode, T5.U_Prateleira, T0.customer, T8.U_SBZ_BPLId " +
                        "FROM OSCL T0  " +
                        "INNER JOIN [@SPBZ_KITIDEAL] T1 ON T0.callType = T1.U_TpCham AND T0.itemGroup = T1.U_GrpItm  " +
                        "INNER JOIN OITT T2 ON T1.U_Item = T2.Code  " +
                        "INNER JOIN ITT1 T3 ON T2.Code = T3.Father  " +
                        "INNER JOIN OITM T5 ON T3.Code = T5.ItemCode " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T6 ON T6.Code = OHEMMEC.branch " +
                        "JOIN OWHS T7 ON T7.WhsCode = T6.Name " +
                        "LEFT JOIN OINS T8 ON T8.insID=T0.insID " +
                        "WHERE " +
                        "NOT EXISTS (SELECT * FROM OCLG S0 " +
                                    "WHERE S0.parentId = T0.callID " +
                                    "AND S0.parentType = '191' " +
                                    "AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) " +
                        "AND NOT EXISTS (SELECT S1.U_OSCode FROM [@SPBZ_ITENS_OS] S1 " +
                                       "WHERE S1.U_OSCode = T0.DocNum ) " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        " AND T5.ItemClass=2 "+
                        "UNION ALL " +
                        "SELECT  T0.CallId, T5.ItemCode, T2.U_Quantity AS Quantity, T0.Technician, T7.WhsCode, T5.U_Prateleira, T0.customer, T8.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "INNER JOIN [@SPBZ_ITENS_OS] T2 ON T2.U_OSCode = T0.DocNum " +
                        "INNER JOIN OITM T5 ON T2.U_ItemCode = T5.ItemCode "+
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T6 ON T6.Code = OHEMMEC.branch " +
                        "JOIN OWHS T7 ON T7.WhsCode = T6.Name " +
                        "LEFT JOIN OINS T8 ON T8.insID=T0.insID " +
                        "WHERE " +
                        "NOT EXISTS (SELECT * FROM OCLG S0 " +
                                    "WHERE S0.parentId = T0.callID " +
                                    "AND S0.parentType = '191' " +
                                    "AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' "+
                        "AND T2.U_ItemClass=2"
                );
                    break;
                case tp_Os.Trabalho:
                    // Uses the same gating as RetornaOs for Trabalho. Neither branch filters on
                    // item class, so every kit component and every explicit line is returned, not
                    // just class 2. Only the kit branch checks that no [@SPBZ_ITENS_OS] lines
                    // exist, so the two sources still exclude each other.
                    oRec.DoQuery("SET DATEFORMAT DMY " +
                        "SELECT T0.CallId, T5.ItemCode, T3.Quantity, T0.Technician, T7.WhsCode, T5.U_Prateleira, T8.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "INNER JOIN [@SPBZ_KITIDEAL] T1 ON T0.callType = T1.U_TpCham AND T0.itemGroup = T1.U_GrpItm " +
                        "INNER JOIN OITT T2 ON T1.U_Item = T2.Code " +
                        "INNER JOIN ITT1 T3 ON T2.Code = T3.Father " +
                        "INNER JOIN OITM T5 ON T3.Code = T5.ItemCode " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T6 ON T6.Code = OHEMMEC.branch " +
                        "JOIN OWHS T7 ON T7.WhsCode = T6.Name " +
                        "LEFT JOIN OINS T8 ON T8.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                                       "WHERE S0.parentId = T0.callID " +
                                       "AND S0.parentType = '191' " +
                                       "AND S0.U_SBZ_Coletor IN ('TRAB', 'CORR')) " +
                        "AND EXISTS (SELECT * FROM OCLG S0 " +
                                   "WHERE S0.parentId = T0.callID " +
                                   "AND S0.parentType = '191' " +
                                   "AND S0.U_SBZ_Coletor = 'SEPA') " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        "AND T0.U_SBZ_DtSep IS NOT NULL " +
                        "AND NOT EXISTS (SELECT S1.U_OSCode FROM [@SPBZ_ITENS_OS] S1 " +
                                       "WHERE S1.U_OSCode = T0.DocNum ) "+
                        "UNION ALL "+ 
                        "SELECT T0.CallId, T5.ItemCode, T2.U_Quantity AS Quantity, T0.Technician, T7.WhsCode, T5.U_Prateleira, T8.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "INNER JOIN [@SPBZ_ITENS_OS] T2 ON T2.U_OSCode = T0.DocNum " +
                        "INNER JOIN OITM T5 ON T2.U_ItemCode = T5.ItemCode " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T6 ON T6.Code = OHEMMEC.branch " +
                        "JOIN OWHS T7 ON T7.WhsCode = T6.Name " +
                        "LEFT JOIN OINS T8 ON T8.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                                       "WHERE S0.parentId = T0.callID " +
                                       "AND S0.parentType = '191' " +
                                       "AND S0.U_SBZ_Coletor IN ('TRAB', 'CORR')) " +
                        "AND EXISTS (SELECT * FROM OCLG S0 " +
                                   "WHERE S0.parentId = T0.callID " +
                                   "AND S0.parentType = '191' " +
                                   "AND S0.U_SBZ_Coletor = 'SEPA') " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        "AND T0.U_SBZ_DtSep IS NOT NULL");
                    break;
            }
            return oRec;
        }
        /// <summary>
        /// Returns each pending call's description text, under the same gating as RetornaOs for the
        /// same type. There is no OCRD join here, so a call whose customer has no business partner
        /// row still appears, although RetornaOs would drop it.
        /// </summary>
        public Recordset RetornaProcedimentos(tp_Os TpOs)
        {
            Recordset rsProc = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            switch (TpOs)
            {
                case tp_Os.Separacao:
                    rsProc.DoQuery("SET DATEFORMAT DMY "+
                        "SELECT T0.CallId, T0.Descrption, T0.Technician, T4.WhsCode, T0.customer, T5.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T3 ON T3.Code = OHEMMEC.branch " +
                        "JOIN OWHS T4 ON T4.WhsCode = T3.Name " +
                        "LEFT JOIN OINS T5 ON T5.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                                          "WHERE S0.parentId = T0.callID AND S0.parentType = '191' " +
                                          "AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')) " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' "+
                        "AND ISNULL(T0.U_SBZ_TpItem,'') <> 'S' "
                        );
                    break;
                case tp_Os.Trabalho:
                    rsProc.DoQuery("SET DATEFORMAT DMY "+
                        "SELECT T0.CallId, T0.Descrption, T0.Technician, T4.WhsCode, T5.U_SBZ_BPLId " +
                        "FROM OSCL T0 " +
                        "JOIN OHEM ON T0.technician = OHEM.empID " +
                        "JOIN OHEM OHEMMEC ON OHEMMEC.empID = OHEM.U_empID " +
                        "JOIN OUBR T3 ON T3.Code = OHEMMEC.branch " +
                        "JOIN OWHS T4 ON T4.WhsCode = T3.Name " +
                        "LEFT JOIN OINS T5 ON T5.insID=T0.insID " +
                        "WHERE NOT EXISTS (SELECT * FROM OCLG S0 " +
                                          "WHERE S0.parentId = T0.callID AND S0.parentType = '191' " +
                                          "AND S0.U_SBZ_Coletor IN ('TRAB', 'CORR')) " +
                        "AND EXISTS (SELECT * FROM OCLG S0 " +
                                   "WHERE S0.parentId = T0.callID " +
                                   "AND S0.parentType = '191' " +
                                   "AND S0.U_SBZ_Coletor = 'SEPA') " +
                        "AND T0.Status <> -1 AND T0.Status <> 7 AND T0.createDate >= '01/12/2015' " +
                        " AND T0.U_SBZ_DtSep IS NOT NULL"                        
                        );
                    break;
            }

            return rsProc;
        }
        /// <summary>
        /// Gives the equipment card id of a call. It throws when no call row matches or when insId
        /// is blank or "0". int.Parse would throw a FormatException if the column held non-numeric
        /// text.
        /// </summary>
        public int RetornaCartaoEquipamento(int ServiceCallId)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The id comes from an int, so the formatted text contains digits and an optional
            // minus sign only.
            oRec.DoQuery(string.Format("SELECT T0.insId FROM OSCL T0 WHERE T0.callId = '{0}'", ServiceCallId.ToString()));

            if (oRec.RecordCount > 0)
            {
                // A call without a card reads its empty insId as 0.
                if (string.IsNullOrEmpty(oRec.Fields.Item("insId").Value.ToString().Trim()) || oRec.Fields.Item("insId").Value.ToString().Trim() == "0")
                    throw new Exception("Cartão de equipamento não encontrado");

                return int.Parse(oRec.Fields.Item("insId").Value.ToString().Trim());
            }
            else
                throw new Exception("Cartão de equipamento não encontrado");
        }
        /// <returns>Retorna regra de distribuição de acordo com a Classificação da OS</returns>
        public string RetornaRegraDistribuicao(int tipo)
        {
            string retorno = "";
            try
            {
                Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRec.DoQuery("SELECT U_SBZ_RDist FROM OSCP WHERE prblmTypID=" + tipo.ToString());
                if (!oRec.EoF)
                {
                    if (!(string.IsNullOrWhiteSpace(oRec.Fields.Item("U_SBZ_RDist").Value.ToString().Trim())))
                        retorno = oRec.Fields.Item("U_SBZ_RDist").Value.ToString().Trim().Split('-')[0].Trim();
                }
            }
            catch { };

            return retorno;
        }
        /// <summary>
        /// Maps the business partner's U_SBZ_CCColetor to a label: "E" gives "Locação", any other
        /// non-blank value gives "Oficina", and a blank value, a missing partner or any exception
        /// gives "". A null cardCode is searched as empty, and single quotes are doubled so codes
        /// containing them still match.
        /// </summary>
        public string RetornaCentroCustoColetor(string cardCode)
        {
            string retorno = "";
            try
            {
                Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
                oRec.DoQuery(string.Format("select U_SBZ_CCColetor FROM OCRD WHERE CardCode='{0}'", (cardCode ?? "").Replace("'", "''")));
                if (!oRec.EoF)
                {
                    if (!(string.IsNullOrWhiteSpace(oRec.Fields.Item("U_SBZ_CCColetor").Value.ToString().Trim())))
                    {
                        if (oRec.Fields.Item("U_SBZ_CCColetor").Value.ToString().Trim() == "E")
                            retorno = "Locação";
                        else
                            retorno = "Oficina";
                    }
                        
                }
            }
            catch { };

            return retorno;
        }
        /// <summary>
        /// Lists the deliveries (ODLN) that have at least one line whose U_SBZ_Os equals the call
        /// id. GROUP BY collapses a delivery with several such lines into one row.
        /// </summary>
        public Recordset RetornaEntregas(int ServiceCallId)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            oRec.DoQuery(
                string.Format("SELECT T0.DocEntry, T0.DocNum FROM ODLN T0 " +
                              "INNER JOIN DLN1 T1 ON T0.DocEntry = T1.DocEntry " +
                              "WHERE T1.U_SBZ_Os = '{0}' " +
                              "GROUP BY T0.DocEntry, T0.DocNum", ServiceCallId));
            return oRec;
        }
        /// <summary>
        /// Pairs every technician with their mechanic through TEC.U_EmpID. Employees that no
        /// technician points to appear only as mechanics, and each technician row appears once per
        /// matching mechanic. The middleName columns are returned under the aliases Senha and
        /// SenhaMecanico. string.Format is given no arguments, so the text passes through
        /// unchanged.
        /// </summary>
        public Recordset RetornaMecanicos()
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            oRec.DoQuery(
                string.Format("SELECT MEC.EmpID AS CodMec, MEC.firstName + ' ' + MEC.LastName as NomeMecanico, " +
                            " TEC.EmpID AS CodTec, TEC.FirstName + ' ' + TEC.LastName as NomeTecnico, "+
                            " TEC.U_EmpID, TEC.middleName as Senha, MEC.middleName as SenhaMecanico"+
                            " FROM OHEM MEC "+
                            " INNER JOIN OHEM TEC ON(TEC.U_EmpID = MEC.EmpID) " +
                            " ORDER BY NomeMecanico, NomeTecnico "));
            return oRec;
        }
        /// <summary>
        /// Same pairing as RetornaMecanicos, limited to one technician id. The id is trimmed and
        /// its quotes are doubled, and a null pIdTecnico throws a NullReferenceException at Trim. A
        /// technician with no matching mechanic returns no rows.
        /// </summary>
        public Recordset RetornaMecanicoDoTecnico(string pIdTecnico)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            oRec.DoQuery(
                string.Format("SELECT MEC.EmpID AS CodMec, MEC.firstName + ' ' + MEC.LastName as NomeMecanico, " +
                            " TEC.EmpID AS CodTec, TEC.FirstName + ' ' + TEC.LastName as NomeTecnico, " +
                            " TEC.U_EmpID" +
                            " FROM OHEM MEC " +
                            " INNER JOIN OHEM TEC ON(TEC.U_EmpID = MEC.EmpID) " +
                            " WHERE TEC.EmpId = '" + pIdTecnico.Trim().Replace("'", "''") + "'" +
                             " ORDER BY NomeMecanico, NomeTecnico "));
            return oRec;
        }
        /// <summary>
        /// Reads the technician alone, with no mechanic join, so a technician without a valid
        /// U_EmpID still returns a row, with the raw U_EmpID and U_Mecanico values. A null
        /// pIdTecnico throws at Trim.
        /// </summary>
        public Recordset RetornaNomeTecnico(string pIdTecnico)
        {
            Recordset oRec = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            oRec.DoQuery(
                string.Format("SELECT TEC.EmpID AS CodTec, TEC.FirstName + ' ' + TEC.LastName as NomeTecnico, " +
                            " TEC.U_EmpID, U_Mecanico "+
                            " FROM OHEM TEC " +
                             " WHERE TEC.EmpId = '" + pIdTecnico.Trim().Replace("'", "''") + "'"));
            return oRec;
        }

    }
}
