/*
 * Builds the data model behind the mtxHor matrix of an SPBZ_CONFHOR form. InitializeForm creates a
 * form-level data table named ConfHor and gives it eight typed columns. It binds each matrix
 * column to the data table column of the same name, then sets which columns are read-only and
 * sortable. Because it takes Forms.ActiveForm, it has to run while that form is the active one.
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

	
	public class Form__SPBZ_CONFHOR : B1WizardBase.B1Form
	{
		
		public Form__SPBZ_CONFHOR()
		{
			this.FormType = "SPBZ_CONFHOR";
		}
		

		public static void InitializeForm()
		{
			  #region Globais
      var oForm = B1Connections.theAppl.Forms.ActiveForm;
      #endregion
      
      #region Tabelas de dados Oficina
      // The table must exist and carry its columns before the Bind calls below, which look up
      // columns by name in ConfHor.
      oForm.DataSources.DataTables.Add("ConfHor");
      DataTable oDaTHor = oForm.DataSources.DataTables.Item("ConfHor");
      oDaTHor.Columns.Add("colLin", BoFieldsType.ft_Integer, 20);
      // colAtu is sized for a single character, and colHr below for five.
      oDaTHor.Columns.Add("colAtu", BoFieldsType.ft_AlphaNumeric, 1);
      oDaTHor.Columns.Add("colMaq", BoFieldsType.ft_AlphaNumeric, 20);
      oDaTHor.Columns.Add("colHrAnt", BoFieldsType.ft_Integer, 20);
      oDaTHor.Columns.Add("colHrApon", BoFieldsType.ft_Float, 20);
      oDaTHor.Columns.Add("colDt", BoFieldsType.ft_Date, 10);
      oDaTHor.Columns.Add("colHr", BoFieldsType.ft_AlphaNumeric, 5);
      oDaTHor.Columns.Add("colTec", BoFieldsType.ft_AlphaNumeric, 150);

      Matrix mtxHor = (Matrix)oForm.Items.Item("mtxHor").Specific;
      mtxHor.Columns.Item("colLin").DataBind.Bind("ConfHor", "colLin");
      mtxHor.Columns.Item("colAtu").DataBind.Bind("ConfHor", "colAtu");
      mtxHor.Columns.Item("colMaq").DataBind.Bind("ConfHor", "colMaq");
      mtxHor.Columns.Item("colHrAnt").DataBind.Bind("ConfHor", "colHrAnt");
      mtxHor.Columns.Item("colHrApon").DataBind.Bind("ConfHor", "colHrApon");
      mtxHor.Columns.Item("colDt").DataBind.Bind("ConfHor", "colDt");
      mtxHor.Columns.Item("colHr").DataBind.Bind("ConfHor", "colHr");
      mtxHor.Columns.Item("colTec").DataBind.Bind("ConfHor", "colTec");
      // Only colLin, colAtu and colHrApon are left out of these read-only settings, so they are
      // the only columns this method does not lock.
      mtxHor.Columns.Item("colMaq").Editable = false;
      mtxHor.Columns.Item("colHrAnt").Editable = false;
      mtxHor.Columns.Item("colDt").Editable = false;
      mtxHor.Columns.Item("colHr").Editable = false;
      mtxHor.Columns.Item("colTec").Editable = false;

      // colLin and colAtu are the only bound columns not made sortable.
      mtxHor.Columns.Item("colMaq").TitleObject.Sortable = true;
      mtxHor.Columns.Item("colHrAnt").TitleObject.Sortable = true;
      mtxHor.Columns.Item("colDt").TitleObject.Sortable = true;
      mtxHor.Columns.Item("colHr").TitleObject.Sortable = true;
      mtxHor.Columns.Item("colTec").TitleObject.Sortable = true;
      mtxHor.Columns.Item("colHrApon").TitleObject.Sortable = true;

      #endregion
		}
	}
}
