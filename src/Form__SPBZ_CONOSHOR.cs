/*
 * Prepares an SPBZ_CONOSHOR form for use. InitializeForm creates three data tables, DtOs, DtItemOs
 * and DtHorOs, defines their typed columns and binds them column by column to the matrices mtxOs,
 * mtxItensOs and mtxHorOs. It also marks most bound columns read-only. It then puts new ItensOs
 * and HorimetroOs objects into the static fields of BLLConferenciaOSHorItens, which the btnCar,
 * btnProc and mtxOs handlers later reach through their own instances. The form is taken from
 * Forms.ActiveForm, so the call must happen while the new form is active.
 */
namespace IntegracaoSync
{
	using B1WizardBase;
	using SAPbobsCOM;
	using SAPbouiCOM;
	using SPBZ_Functions;
	using global::IntegracaoSync.BLL;
	using global::IntegracaoSync.Entidades;
	using global::IntegracaoSync.DAL;

	
	public class Form__SPBZ_CONOSHOR : B1WizardBase.B1Form
	{
		
		public Form__SPBZ_CONOSHOR()
		{
			this.FormType = "SPBZ_CONOSHOR";
		}
		

		public static void InitializeForm()
		{
			#region Globais
      var oForm = B1Connections.theAppl.Forms.ActiveForm;
      #endregion

      #region Tabelas de dados
      // All three tables are added first and then fetched by name to receive columns. Each Bind
      // below names a table and a column, so both must exist before a matrix is bound.
      oForm.DataSources.DataTables.Add("DtOs");
      oForm.DataSources.DataTables.Add("DtItemOs");
      oForm.DataSources.DataTables.Add("DtHorOs");
      DataTable DaTOs = oForm.DataSources.DataTables.Item("DtOs");
      // colLin and colOrd appear in all three tables. In DtOs, colAtu is a single character wide.
      DaTOs.Columns.Add("colLin", BoFieldsType.ft_Integer, 20);
      DaTOs.Columns.Add("colAtu", BoFieldsType.ft_AlphaNumeric, 1);
      DaTOs.Columns.Add("colOrd", BoFieldsType.ft_AlphaNumeric, 20);
      DaTOs.Columns.Add("colSit", BoFieldsType.ft_AlphaNumeric, 20);
      DaTOs.Columns.Add("colDtExec", BoFieldsType.ft_Date, 10);
      DaTOs.Columns.Add("colHrIni", BoFieldsType.ft_AlphaNumeric, 5);
      DaTOs.Columns.Add("colDtFin", BoFieldsType.ft_Date, 10);
      DaTOs.Columns.Add("colHrFin", BoFieldsType.ft_AlphaNumeric, 5);
      DaTOs.Columns.Add("colPau", BoFieldsType.ft_AlphaNumeric, 20);
      // colObs is a text column and colTec an alphanumeric one, both sized 64000, unlike the
      // 20-character columns above.
      DaTOs.Columns.Add("colObs", BoFieldsType.ft_Text, 64000);
      DaTOs.Columns.Add("colTec", BoFieldsType.ft_AlphaNumeric, 64000);
      DataTable DaTItem = oForm.DataSources.DataTables.Item("DtItemOs");
      DaTItem.Columns.Add("colLin", BoFieldsType.ft_Integer, 20);
      DaTItem.Columns.Add("colOrd", BoFieldsType.ft_AlphaNumeric, 20);
      DaTItem.Columns.Add("colCdProd", BoFieldsType.ft_AlphaNumeric, 20);
      DaTItem.Columns.Add("colDesc", BoFieldsType.ft_AlphaNumeric, 100);
      DaTItem.Columns.Add("colQtdApn", BoFieldsType.ft_Float, 20);
      DataTable DaTHor = oForm.DataSources.DataTables.Item("DtHorOs");
      DaTHor.Columns.Add("colLin", BoFieldsType.ft_Integer, 20);
      DaTHor.Columns.Add("colOrd", BoFieldsType.ft_AlphaNumeric, 20);
      DaTHor.Columns.Add("colMaq", BoFieldsType.ft_AlphaNumeric, 100);
      DaTHor.Columns.Add("colHor", BoFieldsType.ft_Float, 20);
      DaTHor.Columns.Add("colDtCol", BoFieldsType.ft_Date, 10);
      // In mtxOs, every bound column except colLin and colAtu is made read-only and sortable,
      // leaving those two as the only columns not locked here.
      Matrix mtxOs = (Matrix)oForm.Items.Item("mtxOs").Specific;
      mtxOs.Columns.Item("colLin").DataBind.Bind("DtOs", "colLin");
      mtxOs.Columns.Item("colAtu").DataBind.Bind("DtOs", "colAtu");
      mtxOs.Columns.Item("colOrd").DataBind.Bind("DtOs", "colOrd");
      mtxOs.Columns.Item("colSit").DataBind.Bind("DtOs", "colSit");
      mtxOs.Columns.Item("colDtExec").DataBind.Bind("DtOs", "colDtExec");
      mtxOs.Columns.Item("colHrIni").DataBind.Bind("DtOs", "colHrIni");
      mtxOs.Columns.Item("colDtFin").DataBind.Bind("DtOs", "colDtFin");
      mtxOs.Columns.Item("colHrFin").DataBind.Bind("DtOs", "colHrFin");
      mtxOs.Columns.Item("colPau").DataBind.Bind("DtOs", "colPau");
      mtxOs.Columns.Item("colObs").DataBind.Bind("DtOs", "colObs");
      mtxOs.Columns.Item("colTec").DataBind.Bind("DtOs", "colTec");
      mtxOs.Columns.Item("colOrd").Editable = false;
      mtxOs.Columns.Item("colSit").Editable = false;
      mtxOs.Columns.Item("colDtExec").Editable = false;
      mtxOs.Columns.Item("colHrIni").Editable = false;
      mtxOs.Columns.Item("colDtFin").Editable = false;
      mtxOs.Columns.Item("colHrFin").Editable = false;
      mtxOs.Columns.Item("colPau").Editable = false;
      mtxOs.Columns.Item("colObs").Editable = false;
      mtxOs.Columns.Item("colTec").Editable = false;
      mtxOs.Columns.Item("colOrd").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colSit").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colDtExec").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colHrIni").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colDtFin").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colHrFin").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colPau").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colObs").TitleObject.Sortable = true;
      mtxOs.Columns.Item("colTec").TitleObject.Sortable = true;

      // The same variable is reused for each matrix, so from here it refers to mtxItensOs, not
      // mtxOs. Only colOrd and colCdProd are made read-only, so colLin, colDesc and colQtdApn stay
      // as the form defines them, and no column is made sortable.
      mtxOs = (Matrix)oForm.Items.Item("mtxItensOs").Specific;
      mtxOs.Columns.Item("colLin").DataBind.Bind("DtItemOs", "colLin");
      mtxOs.Columns.Item("colOrd").DataBind.Bind("DtItemOs", "colOrd");
      mtxOs.Columns.Item("colCdProd").DataBind.Bind("DtItemOs", "colCdProd");
      mtxOs.Columns.Item("colDesc").DataBind.Bind("DtItemOs", "colDesc");
      mtxOs.Columns.Item("colQtdApn").DataBind.Bind("DtItemOs", "colQtdApn");
      mtxOs.Columns.Item("colOrd").Editable = false;
      mtxOs.Columns.Item("colCdProd").Editable = false;

      // From here the variable refers to mtxHorOs. Every column but colLin is set read-only, and
      // none is made sortable.
      mtxOs = (Matrix)oForm.Items.Item("mtxHorOs").Specific;
      mtxOs.Columns.Item("colLin").DataBind.Bind("DtHorOs", "colLin");
      mtxOs.Columns.Item("colOrd").DataBind.Bind("DtHorOs", "colOrd");
      mtxOs.Columns.Item("colMaq").DataBind.Bind("DtHorOs", "colMaq");
      mtxOs.Columns.Item("colHor").DataBind.Bind("DtHorOs", "colHor");
      mtxOs.Columns.Item("colDtCol").DataBind.Bind("DtHorOs", "colDtCol");
      mtxOs.Columns.Item("colOrd").Editable = false;
      mtxOs.Columns.Item("colMaq").Editable = false;
      mtxOs.Columns.Item("colHor").Editable = false;
      mtxOs.Columns.Item("colDtCol").Editable = false;
      #endregion

      #region Inicialização Classes estáticas
      // These static fields are shared by all BLLConferenciaOSHorItens instances and all open
      // forms, so opening a second form replaces the objects the first was using. The btnCar
      // handler resets them again before calling LerArquivoOs.
      BLLConferenciaOSHorItens.Itens = new ItensOs();
      BLLConferenciaOSHorItens.Horimetro = new HorimetroOs();
      #endregion

		}
	}
}
