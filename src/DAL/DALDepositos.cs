/*
 * Looks up warehouses through SAPbobsCOM recordsets: full lists of warehouses and of employees
 * flagged U_Mecanico, and single warehouse codes for an employee, a customer or a branch. The
 * employee lookup links an employee to a warehouse whose code equals the name of the employee's
 * OUBR branch, and throws when none is found. The customer and branch lookups instead return an
 * empty string on a missing row, a blank field or any error.
 */
using System;
using SAPbobsCOM;

namespace IntegracaoSync.DAL
{
    class DALDepositos
    {
        public Recordset RetornaDepositos()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery("SELECT T0.WhsCode, T0.WhsName FROM OWHS T0");

            return rs;
        }

        public Recordset RetornaOperadores()
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            // Aliases columns to the names the caller reads. The login falls back to the first
            // name when U_LoginCol is null, and middleName is returned under the U_SOLVITIX_ColSen
            // alias.
            rs.DoQuery("SELECT T3.Name as WhsCode, T1.empID U_SOLVITIX_TecRes, T1.FirstName, T1.LastName, ISNULL(T1.U_LoginCol,T1.firstName) U_SOLVITIX_ColLog, T1.middleName U_SOLVITIX_ColSen, T1.Email FROM OHEM T1 LEFT JOIN OUBR T3 ON T3.Code = T1.branch WHERE T1.U_Mecanico = 'Y'");

            return rs;
        }

        public String RetornaDeposito(String Operador)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            // Through the self join, matches either the employee itself or any employee whose
            // U_empID points to it, and returns the first row's WhsCode. The inner joins drop
            // employees without a branch, or whose branch name matches no warehouse code.
            rs.DoQuery(String.Format("SELECT T0.WhsCode, T0.WhsName, OHEM.empID U_SOLVITIX_TecRes, OHEMTEC.EMPID , OHEMTEC.firstName FROM OHEM LEFT JOIN OHEM OHEMTEC ON OHEMTEC.U_empID = OHEM.empID JOIN OUBR T3 ON T3.Code = OHEM.branch JOIN OWHS T0 ON T0.WhsCode = T3.Name WHERE OHEM.empID = '{0}' OR OHEMTEC.empID = '{0}'", (Operador ?? "").Replace("'", "''")));

             if (!rs.EoF)
             {
                return rs.Fields.Item("WhsCode").Value.ToString().Trim();
             }
             else
             {
                throw new Exception(String.Format("Depósito não encontrado para o operador {0}", Operador));
             }
        }

        public String RetornaDepositoCliente(String CardCode)
        {
            String Retorno = "";
            try
            {
                Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            

                rs.DoQuery(String.Format("SELECT U_SBZ_Dep FROM OCRD WHERE CardCode='{0}'", (CardCode ?? "").Replace("'", "''")));

                if (!rs.EoF)
                {
                    // Keeps only the text before the first '-', e.g. "01 - Central" gives "01".
                    if (!String.IsNullOrWhiteSpace(rs.Fields.Item("U_SBZ_Dep").Value.ToString())) Retorno = rs.Fields.Item("U_SBZ_Dep").Value.ToString().Trim().Split('-')[0].Trim();
                }
            }
            catch 
            { 
            }

            return Retorno;
        }

        public String RetornaDepositoFilial(String BPLId)
        {
            String Retorno = "";
            try
            {
                Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

                rs.DoQuery(String.Format("SELECT U_SBZ_Dep FROM OBPL WHERE BPLId='{0}'", (BPLId ?? "").Replace("'", "''")));

                if (!rs.EoF)
                {
                    if (!String.IsNullOrWhiteSpace(rs.Fields.Item("U_SBZ_Dep").Value.ToString())) Retorno = rs.Fields.Item("U_SBZ_Dep").Value.ToString().Trim().Split('-')[0].Trim();
                }
            }
            catch
            {
            }

            return Retorno;
        }

        /// <summary>
        /// Gives an empty string when the code is unknown.
        /// </summary>
        public String RetornaNomeDeposito (String WhsCode)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT WhsName FROM OWHS WHERE WhsCode = '{0}'", (WhsCode ?? "").Replace("'", "''")));

            if (!rs.EoF)
            {
                return rs.Fields.Item("WhsName").Value.ToString().Trim();
            }
            else
            {
                return "";
            }
        }
    }
}
