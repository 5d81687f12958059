using System;
using System.IO;
using System.Globalization;
using SAPbouiCOM;
using SAPbobsCOM;
using SPBZ_Functions;
using B1WizardBase;
using System.Windows.Forms;
using global::IntegracaoSync.DAL;
using MessagingToolkit.QRCode.Codec;
using System.Drawing.Imaging;

namespace IntegracaoSync.BLL
{
  class BLLFuncoes
    {
        /// <summary>
        /// Parses with a comma as the decimal separator after turning every dot into a comma when
        /// the text has no comma, so "2.5" gives 2.5; with a comma the dots are thousands
        /// separators, so "1.234,5" gives 1234.5.
        /// </summary>
        public static double TropicalizaNumero(String Num)
        {
            CultureInfo ci = new CultureInfo("");
            ci.NumberFormat.NumberDecimalSeparator = ",";
            ci.NumberFormat.NumberGroupSeparator = ".";

            if (!Num.Contains(","))
                Num = Num.Replace(".", ",");

            return double.Parse(Num, ci);
        }

        public static void Backup(string SourceFile)
        {
            string strPath;

            string strDiretorio = Path.GetDirectoryName(SourceFile);

            // The folder name is ddMMyyyy plus two-digit hour, minute and second, e.g. 5 March 2024
            // at 09:07:03 gives "05032024090703".
            strPath = string.Format("{0}{1}{2}{3}", DateTime.Today.Date.ToString("ddMMyyyy").Trim(),DateTime.Now.ToString("HH"), DateTime.Now.ToString("mm"), DateTime.Now.ToString("ss"));
            strPath = Path.Combine(strDiretorio, strPath);

            // Verificar se o diretório existe

            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }

            // Mover o arquivo para o backup

            File.Move(SourceFile, Path.Combine(strPath, Path.GetFileName(SourceFile)));

        }
    }
}
