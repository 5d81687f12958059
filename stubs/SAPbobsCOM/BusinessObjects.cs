// Stand-in for the DI API's business objects that the add-on uses (service calls with activities
// and expenses, activities, deliveries and drafts, stock transfers, equipment cards, user tables,
// UDO general services): each reads and writes its rows of the company database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SAPbobsCOM
{
    public class ServiceCalls
    {
        Rec rec = new Rec("OSCL", "callID");

        public ServiceCallActivities Activities { get; private set; } = new ServiceCallActivities(new List<int>());
        public ServiceCallExpenses Expenses { get; private set; } = new ServiceCallExpenses(new List<int[]>());
        public UserFields UserFields => new UserFields(rec);

        public int ServiceCallID => rec.I("callID");
        public string CustomerCode { get => rec.S("customer"); set => rec["customer"] = value; }
        public string ItemCode { get => rec.S("itemCode"); set => rec["itemCode"] = value; }
        public string InternalSerialNum { get => rec.S("internalSN"); set => rec["internalSN"] = value; }
        public string ManufacturerSerialNum { get => rec.S("manufSN"); set => rec["manufSN"] = value; }
        public string Subject { get => rec.S("subject"); set => rec["subject"] = value; }
        public int TechnicianCode { get => rec.I("technician"); set => rec["technician"] = value; }
        public int ProblemType { get => rec.I("problemTyp"); set => rec["problemTyp"] = value; }
        public int Status { get => rec.I("status"); set => rec["status"] = value; }

        public bool GetByKey(int serviceCallID)
        {
            rec = new Rec("OSCL", "callID");
            if (!rec.Load(serviceCallID)) return false;
            Activities = new ServiceCallActivities(CompanyDb.Query("SELECT ClgCode FROM OCLG WHERE parentId = @p0 AND parentType = 191 ORDER BY ClgCode", serviceCallID)
                .Rows.Cast<DataRow>().Select(r => (int)r[0]).ToList());
            Expenses = new ServiceCallExpenses(CompanyDb.Query("SELECT DocType, DocEntry, DocNumber FROM SCL3 WHERE SrcvCallID = @p0 ORDER BY Line", serviceCallID)
                .Rows.Cast<DataRow>().Select(r => new[] { (int)r[0], (int)r[1], (int)r[2] }).ToList());
            return true;
        }

        public int Add() => Company.Run(() =>
        {
            if (rec.Loaded) throw new DiException(-1, "Chamado já existe");
            if (CompanyDb.Scalar("SELECT 1 FROM OCRD WHERE CardCode = @p0", CustomerCode) == null)
                throw new DiException(-5002, "Cliente inválido: " + CustomerCode);
            int id = CompanyDb.NextKey("OSCL", "callID");
            rec["callID"] = id; rec["DocNum"] = id; rec["createDate"] = DateTime.Today; rec["status"] = -3;
            if (!rec.IsSet("custmrName")) rec["custmrName"] = CompanyDb.Scalar("SELECT CardName FROM OCRD WHERE CardCode = @p0", CustomerCode) as string;
            if (!rec.IsSet("insID"))
                rec["insID"] = CompanyDb.Scalar("SELECT insID FROM OINS WHERE internalSN = @p0 AND itemCode = @p1", InternalSerialNum, ItemCode);
            rec.Insert();
            SaveLines(id);
            return id;
        });

        public int Update() => Company.Run(() =>
        {
            rec.Update();
            SaveLines(ServiceCallID);
            return null;
        });

        // Linking an activity to the call sets OCLG.parentId/parentType 191, as the client does.
        void SaveLines(int id)
        {
            foreach (int code in Activities.Codes.Where(c => c != 0))
                if (CompanyDb.Execute("UPDATE OCLG SET parentId = @p0, parentType = 191 WHERE ClgCode = @p1", id, code) == 0)
                    throw new DiException(-5002, "Atividade não encontrada: " + code);
            CompanyDb.Execute("DELETE FROM SCL3 WHERE SrcvCallID = @p0", id);
            int line = 0;
            foreach (var e in Expenses.Lines.Where(l => l[1] != 0))
                CompanyDb.Execute("INSERT INTO SCL3 (SrcvCallID, Line, DocType, DocEntry, DocNumber) VALUES (@p0, @p1, @p2, @p3, @p4)", id, line++, e[0], e[1], e[2]);
        }
    }

    // Lines of a DI object: one empty line when there is none; Add appends a line and makes it current.
    public abstract class LineCollection<T>
    {
        internal readonly List<T> Lines;
        readonly Func<T> make;
        int current;

        internal LineCollection(List<T> lines, Func<T> make)
        {
            Lines = lines; this.make = make;
            if (Lines.Count == 0) Lines.Add(make());
        }

        internal T Current { get => Lines[current]; set => Lines[current] = value; }
        public int Count => Lines.Count;
        /// <summary>
        /// An index out of range is clamped to the first or last line in this stub, whereas the DI
        /// API raises an error for a line that does not exist.
        /// </summary>
        public void SetCurrentLine(int lineNum) => current = Math.Max(0, Math.Min(lineNum, Lines.Count - 1));
        public void Add() { Lines.Add(make()); current = Lines.Count - 1; }
    }

    public class ServiceCallActivities : LineCollection<int>
    {
        internal ServiceCallActivities(List<int> codes) : base(codes, () => 0) { }
        internal IEnumerable<int> Codes => Lines;
        public int ActivityCode { get => Current; set => Current = value; }
    }

    // Each line: document type, DocEntry, document number.
    public class ServiceCallExpenses : LineCollection<int[]>
    {
        internal ServiceCallExpenses(List<int[]> lines) : base(lines, () => new int[3]) { }
        public BoSvcEpxDocTypes DocumentType { get => (BoSvcEpxDocTypes)Current[0]; set => Current[0] = (int)value; }
        public int DocEntry { get => Current[1]; set => Current[1] = value; }
        public int DocumentNumber { get => Current[2]; set => Current[2] = value; }
    }

    public class Contacts
    {
        Rec rec = new Rec("OCLG", "ClgCode");
        static readonly string actions = "CMTNO", durations = "SMHD";

        public UserFields UserFields => new UserFields(rec);
        public BoActivities Activity { get => (BoActivities)Math.Max(0, actions.IndexOf((rec.S("Action") + "N")[0])); set => rec["Action"] = actions[(int)value].ToString(); }
        public int HandledBy { get => rec.I("AttendUser"); set => rec["AttendUser"] = value; }
        public string CardCode { get => rec.S("CardCode"); set => rec["CardCode"] = value; }
        public double Duration { get => rec.D("Duration"); set => rec["Duration"] = value; }
        public BoDurations DurationType { get => Dur(rec.S("DurType")); set => rec["DurType"] = durations[(int)value].ToString(); }
        public BoYesNoEnum Reminder { get => YesNo(rec.S("Reminder")); set => rec["Reminder"] = YesNo(value); }
        public int ReminderPeriod { get => rec.I("RemQty"); set => rec["RemQty"] = value; }
        public BoDurations ReminderType { get => Dur(rec.S("RemType")); set => rec["RemType"] = durations[(int)value].ToString(); }
        public BoMsgPriorities Priority { get => (BoMsgPriorities)rec.I("Priority"); set => rec["Priority"] = (int)value; }
        public int Location { get => rec.I("Location"); set => rec["Location"] = value; }
        public BoYesNoEnum Closed { get => YesNo(rec.S("Closed")); set => rec["Closed"] = YesNo(value); }
        public string Notes { get => rec.S("Notes"); set => rec["Notes"] = value; }
        public string Details { get => rec.S("Details"); set => rec["Details"] = value; }
        public int DocType { get => rec.I("DocType"); set => rec["DocType"] = value; }
        public string DocEntry { get => rec.S("DocEntry"); set => rec["DocEntry"] = value; }
        public int PreviousActivity { get => rec.I("prevActvty"); set => rec["prevActvty"] = value; }

        static BoDurations Dur(string s) => (BoDurations)Math.Max(0, durations.IndexOf((s + "D")[0]));
        internal static BoYesNoEnum YesNo(string s) => s == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
        internal static string YesNo(BoYesNoEnum v) => v == BoYesNoEnum.tYES ? "Y" : "N";

        public bool GetByKey(int contactCode)
        {
            rec = new Rec("OCLG", "ClgCode");
            return rec.Load(contactCode);
        }

        public int Add() => Company.Run(() =>
        {
            if (rec.Loaded) throw new DiException(-1, "Atividade já existe");
            int code = CompanyDb.NextKey("OCLG", "ClgCode");
            rec["ClgCode"] = code;
            if (!rec.IsSet("Recontact")) rec["Recontact"] = DateTime.Today;
            rec.Insert();
            return code;
        });

        public int Update() => Company.Run(() => { rec.Update(); return null; });
    }

    public class Documents
    {
        readonly string header, lines;
        readonly Rec rec;

        internal Documents(string header, string lines, BoObjectTypes type)
        {
            this.header = header; this.lines = lines;
            rec = new Rec(header, "DocEntry");
            Lines = new Document_Lines(lines);
            DocObjectCode = type;
        }

        public Document_Lines Lines { get; }
        public UserFields UserFields => new UserFields(rec);
        public BoObjectTypes DocObjectCode { get => (BoObjectTypes)int.Parse(rec.S("ObjType")); set => rec["ObjType"] = ((int)value).ToString(); }
        public string CardCode { get => rec.S("CardCode"); set => rec["CardCode"] = value; }
        public DateTime DocDate { get => (DateTime)rec["DocDate"]; set => rec["DocDate"] = value; }
        public int BPL_IDAssignedToInvoice { get => rec.I("BPLId"); set => rec["BPLId"] = value; }

        public int Add() => Company.Run(() =>
        {
            if (CompanyDb.Scalar("SELECT 1 FROM OCRD WHERE CardCode = @p0", CardCode) == null)
                throw new DiException(-5002, "Parceiro de negócios inválido: " + CardCode);
            var filled = Lines.Lines.Where(l => l.IsSet("ItemCode")).ToList();
            if (filled.Count == 0) throw new DiException(-5002, "Documento sem linhas");
            int entry = CompanyDb.NextKey(header, "DocEntry");
            rec["DocEntry"] = entry; rec["DocNum"] = entry;
            if (!rec.IsSet("DocDate")) rec["DocDate"] = DateTime.Today;
            rec.Insert();
            bool delivery = header == "ODLN";
            for (int i = 0; i < filled.Count; i++)
            {
                var l = filled[i];
                Stock.Check(l.S("ItemCode"));
                l["DocEntry"] = entry; l["LineNum"] = i;
                l.Insert();
                if (delivery) Stock.Move(l.S("ItemCode"), l.S("WhsCode"), -l.D("Quantity"));
            }
            return entry;
        });
    }

    public class Document_Lines : LineCollection<Rec>
    {
        internal Document_Lines(string table) : base(new List<Rec>(), () => new Rec(table)) { }
        public UserFields UserFields => new UserFields(Current);
        public string ItemCode { get => Current.S("ItemCode"); set => Current["ItemCode"] = value; }
        public double Quantity { get => Current.D("Quantity"); set => Current["Quantity"] = value; }
        public string WarehouseCode { get => Current.S("WhsCode"); set => Current["WhsCode"] = value; }
        public string Usage { get => Current.S("Usage"); set => Current["Usage"] = value; }
        public string CFOPCode { get => Current.S("CFOPCode"); set => Current["CFOPCode"] = value; }
        public string CostingCode { get => Current.S("OcrCode"); set => Current["OcrCode"] = value; }
        public string CostingCode2 { get => Current.S("OcrCode2"); set => Current["OcrCode2"] = value; }
        public string CostingCode3 { get => Current.S("OcrCode3"); set => Current["OcrCode3"] = value; }
        public string CostingCode4 { get => Current.S("OcrCode4"); set => Current["OcrCode4"] = value; }
    }

    public class StockTransfer
    {
        readonly Rec rec = new Rec("OWTR", "DocEntry");

        public StockTransfer_Lines Lines { get; } = new StockTransfer_Lines();
        public string CardCode { get => rec.S("CardCode"); set => rec["CardCode"] = value; }
        public string FromWarehouse { get => rec.S("Filler"); set => rec["Filler"] = value; }
        public DateTime DocDate { get => (DateTime)rec["DocDate"]; set => rec["DocDate"] = value; }

        public int Add() => Company.Run(() =>
        {
            var filled = Lines.Lines.Where(l => l.IsSet("ItemCode")).ToList();
            if (filled.Count == 0) throw new DiException(-5002, "Transferência sem linhas");
            int entry = CompanyDb.NextKey("OWTR", "DocEntry");
            rec["DocEntry"] = entry; rec["DocNum"] = entry;
            if (!rec.IsSet("DocDate")) rec["DocDate"] = DateTime.Today;
            rec.Insert();
            for (int i = 0; i < filled.Count; i++)
            {
                var l = filled[i];
                string from = l.IsSet("FromWhsCod") ? l.S("FromWhsCod") : FromWarehouse;
                Stock.Check(l.S("ItemCode"));
                if (CompanyDb.Scalar("SELECT 1 FROM OWHS WHERE WhsCode = @p0", l.S("WhsCode")) == null || CompanyDb.Scalar("SELECT 1 FROM OWHS WHERE WhsCode = @p0", from) == null)
                    throw new DiException(-5002, "Depósito inválido na linha " + i);
                l["DocEntry"] = entry; l["LineNum"] = i; l["FromWhsCod"] = from;
                l.Insert();
                Stock.Move(l.S("ItemCode"), from, -l.D("Quantity"));
                Stock.Move(l.S("ItemCode"), l.S("WhsCode"), l.D("Quantity"));
            }
            return entry;
        });
    }

    public class StockTransfer_Lines : LineCollection<Rec>
    {
        internal StockTransfer_Lines() : base(new List<Rec>(), () => new Rec("WTR1")) { }
        public string ItemCode { get => Current.S("ItemCode"); set => Current["ItemCode"] = value; }
        public double Quantity { get => Current.D("Quantity"); set => Current["Quantity"] = value; }
        public string WarehouseCode { get => Current.S("WhsCode"); set => Current["WhsCode"] = value; }
        public string FromWarehouseCode { get => Current.S("FromWhsCod"); set => Current["FromWhsCod"] = value; }
    }

    static class Stock
    {
        internal static void Check(string itemCode)
        {
            if (CompanyDb.Scalar("SELECT 1 FROM OITM WHERE ItemCode = @p0", itemCode) == null)
                throw new DiException(-5002, "Item inválido: " + itemCode);
        }

        /// <summary>
        /// This stub changes only OnHand in OITW, creating the row at zero first; the DI API also
        /// updates the item's totals and records the inventory transaction.
        /// </summary>
        internal static void Move(string itemCode, string whsCode, double quantity)
        {
            CompanyDb.Execute("INSERT OR IGNORE INTO OITW (ItemCode, WhsCode, OnHand) VALUES (@p0, @p1, 0)", itemCode, whsCode);
            CompanyDb.Execute("UPDATE OITW SET OnHand = OnHand + @p2 WHERE ItemCode = @p0 AND WhsCode = @p1", itemCode, whsCode, quantity);
        }
    }

    /// <summary>
    /// This stub has only GetByKey and Update, while the DI object can also add and remove
    /// equipment cards.
    /// </summary>
    public class CustomerEquipmentCards
    {
        Rec rec = new Rec("OINS", "insID");

        public UserFields UserFields => new UserFields(rec);
        public string CustomerCode { get => rec.S("customer"); set => rec["customer"] = value; }
        public string ItemCode { get => rec.S("itemCode"); set => rec["itemCode"] = value; }
        public string InternalSerialNum { get => rec.S("internalSN"); set => rec["internalSN"] = value; }
        public string ManufacturerSerialNum { get => rec.S("manufSN"); set => rec["manufSN"] = value; }
        public int DefaultTechnician { get => rec.I("technician"); set => rec["technician"] = value; }

        public bool GetByKey(int equipmentCardNum)
        {
            rec = new Rec("OINS", "insID");
            return rec.Load(equipmentCardNum);
        }

        public int Update() => Company.Run(() => { rec.Update(); return null; });
    }

    public class UserTables
    {
        public UserTable Item(object index) => new UserTable(index.ToString().TrimStart('@'));
    }

    // A row of the user table "@NAME", keyed by Code.
    public class UserTable
    {
        Rec rec;

        internal UserTable(string name)
        {
            TableName = name;
            if (CompanyDb.Columns("@" + name).Rows.Count == 0) throw new DiException(-1, "Tabela de usuário não existe: " + name);
            rec = new Rec("@" + name, "Code");
        }

        public string TableName { get; }
        public string Code { get => rec.S("Code"); set => rec["Code"] = value; }
        public string Name { get => rec.S("Name"); set => rec["Name"] = value; }
        public UserFields UserFields => new UserFields(rec);

        public bool GetByKey(string code)
        {
            rec = new Rec("@" + TableName, "Code");
            return rec.Load(code);
        }

        public int Add() => Company.Run(() =>
        {
            if (!rec.IsSet("Code")) throw new DiException(-1, "Código em branco");
            if (CompanyDb.Scalar($"SELECT 1 FROM {CompanyDb.Quote("@" + TableName)} WHERE Code = @p0", Code) != null)
                throw new DiException(-2035, "Registro já existe: " + Code);
            rec.Insert();
            return Code;
        });

        public int Update() => Company.Run(() => { rec.Update(); return null; });

        public int Remove() => Company.Run(() =>
        {
            if (!rec.Loaded) throw new DiException(-1, "Nenhum registro carregado");
            CompanyDb.Execute($"DELETE FROM {CompanyDb.Quote("@" + TableName)} WHERE Code = @p0", Code);
            return null;
        });
    }

    // The DI general service of a UDO over its table "@<TableName>" (from OUDO).
    public class GeneralService
    {
        readonly string table;

        internal GeneralService(string udoCode)
        {
            table = "@" + (CompanyDb.Scalar("SELECT TableName FROM OUDO WHERE Code = @p0", udoCode) as string
                ?? throw new DiException(-1, "Objeto não registrado: " + udoCode));
        }

        public object GetDataInterface(GeneralServiceDataInterfaces type) =>
            type == GeneralServiceDataInterfaces.gsGeneralData ? new GeneralData(new Rec(table, "Code")) : (object)new GeneralDataParams();

        public GeneralDataParams Add(GeneralData data)
        {
            var rec = data.Rec;
            if (CompanyDb.Scalar($"SELECT 1 FROM {CompanyDb.Quote(table)} WHERE Code = @p0", rec.S("Code")) != null)
                throw new DiException(-2035, "Registro já existe: " + rec.S("Code"));
            rec["DocEntry"] = CompanyDb.NextKey(table, "DocEntry");
            rec.Insert();
            var p = new GeneralDataParams();
            p.SetProperty("Code", rec.S("Code"));
            return p;
        }

        public void Delete(GeneralDataParams p) =>
            CompanyDb.Execute($"DELETE FROM {CompanyDb.Quote(table)} WHERE Code = @p0", p.GetProperty("Code"));
    }

    public class GeneralData
    {
        internal readonly Rec Rec;
        internal GeneralData(Rec rec) { Rec = rec; }
        public void SetProperty(string name, object value) => Rec[name] = value;
        public object GetProperty(string name) => Rec[name];
    }

    public class GeneralDataParams
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetProperty(string name, object value) => values[name] = value;
        public object GetProperty(string name) => values.TryGetValue(name, out object v) ? v : null;
    }
}
