/*
 * A hidden helper form that lets a user pick a file or a folder and keeps the chosen path in
 * sFile, which callers read through SFile. Each method creates a second, temporary FormAuxiliar
 * that owns the dialogs, shows it invisible, runs one dialog and copies the result back to the
 * instance it was called on. Both methods end by aborting the current thread, so they must run on
 * a thread of their own, and SFile is read from this instance after that thread has ended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using B1WizardBase;
using SAPbobsCOM;
using SAPbouiCOM;
using System.ComponentModel;

namespace IntegracaoSync
{
    public class FormAuxiliar : System.Windows.Forms.Form
    {
        #region Propriedades
        /// <summary>
        /// Remains null when the user cancels, because it is written only on DialogResult.OK.
        /// </summary>
        private string sFile;
        public string SFile
        {
            get { return sFile; }
        }
        #endregion

        #region Construtores
        public FormAuxiliar()
        {
            InitializeComponent();
        }
        #endregion

        #region Eventos
        private void FormAuxiliar_Load(object sender, EventArgs e)
        {

        }
        #endregion

        #region Métodos
        public void OpenDialog()
        {
            // The dialogs run on a separate form instance, but the result is stored on this
            // instance, so the caller's object keeps the path after the temporary form is
            // disposed.
            FormAuxiliar oFormAuxiliar = new FormAuxiliar();

            // The temporary form is shown first so that its window exists, and is then hidden.
            oFormAuxiliar.Show();
            oFormAuxiliar.Visible = false;
            oFormAuxiliar.TopMost = true;
            if (oFormAuxiliar.opnDialog.ShowDialog() == DialogResult.OK)
            {
                sFile = oFormAuxiliar.opnDialog.FileName;
            }
            oFormAuxiliar.Dispose();

            // Aborting raises ThreadAbortException on this thread, so no code after the call on
            // the same thread runs.
            System.Threading.Thread.CurrentThread.Abort();
        }

        public void OpenFolderDialog()
        {
            FormAuxiliar oFormAuxiliar = new FormAuxiliar();

            oFormAuxiliar.Show();
            oFormAuxiliar.Visible = false;
            oFormAuxiliar.TopMost = true;
            // The New Folder button is hidden, so only folders that already exist can be chosen.
            oFormAuxiliar.fldDialog.ShowNewFolderButton = false;
            if (oFormAuxiliar.fldDialog.ShowDialog() == DialogResult.OK)
            {
                sFile = oFormAuxiliar.fldDialog.SelectedPath;
            }
            oFormAuxiliar.Dispose();
            System.Threading.Thread.CurrentThread.Abort();
        }
        #endregion

        #region Declara componentes
        private System.ComponentModel.IContainer components = null;
        public FolderBrowserDialog fldDialog;
        public OpenFileDialog opnDialog;
        #endregion

        #region Inicializa componentes
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.fldDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.opnDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // FormAuxiliar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "FormAuxiliar";
            this.Text = "FormAuxiliar";
            this.Load += new System.EventHandler(this.FormAuxiliar_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
