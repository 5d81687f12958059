// The add-on's own helper library SPBZ_Functions (menus, forms from XML, next user-table key), written from its callers.
using System;
using System.IO;
using System.Xml;
using B1WizardBase;
using SAPbouiCOM;
using SAPbobsCOM;

namespace SPBZ_Functions
{
    public class UIFunctions
    {
        // Adds the entry under the parent menu unless a menu with that UID already exists.
        public void CreateSubMenu(string parentUID, BoMenuType type, string uid, string caption, int position)
        {
            SAPbouiCOM.Menus menus = B1Connections.theAppl.Menus;
            if (menus.Exists(uid))
                return;
            menus.Item(parentUID).SubMenus.Add(uid, caption, type, position);
        }
    }

    public class FormFunctions
    {
        private static int formCount;

        // Loads the form XML from the add-on's folder under a new unique UID and returns that form.
        public SAPbouiCOM.Form OpenForm(string xmlFile, string formType)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(System.Windows.Forms.Application.StartupPath, xmlFile));
            string uid = formType + "_" + (++formCount);
            XmlElement form = (XmlElement)doc.SelectSingleNode("//form");
            form.SetAttribute("uid", uid);
            form.SetAttribute("FormType", formType);
            string xml = doc.OuterXml;
            B1Connections.theAppl.LoadBatchActions(ref xml);
            return B1Connections.theAppl.Forms.Item(uid);
        }

        // Next numeric Code of a user table: the highest numeric Code plus one, 1 when the table is empty.
        public int GetNextKey(string table, BoUTBTableType tableType)
        {
            Recordset rs = (Recordset)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("SELECT COALESCE(MAX(CAST(Code AS int)), 0) FROM [" + table.Replace("]", "]]") + "]");
            return Convert.ToInt32(rs.Fields.Item(0).Value) + 1;
        }
    }
}
