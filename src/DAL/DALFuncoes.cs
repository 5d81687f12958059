/*
 * Returns one column of the first row from any table. The table, column and key column are placed
 * into the SQL text as given, and only the key value is quoted. No match throws "Nº do documento
 * não encontrado".
 */
using System;
using SAPbobsCOM;

namespace IntegracaoSync.DAL
{
    class DALFuncoes
    {
        public String RetornaDocNum(String Tabela, String Campo, String Chave, String DocEntry)
        {
            Recordset rs = (Recordset)B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);

            rs.DoQuery(String.Format("SELECT {0} FROM {1} WHERE {2} = '{3}'", Campo, Tabela, Chave, (DocEntry ?? "").Replace("'", "''")));

            if (!rs.EoF)
            {
                return rs.Fields.Item(0).Value.ToString().Trim();
            }
            else
            {
                throw new Exception("Nº do documento não encontrado");
            }
        }
    }
}
