// Part of the client stand-in: the user's hand on a Windows Forms folder dialog that the add-on
// opens (a real Mono FolderBrowserDialog under Xvfb). While such a dialog is open, the next typed
// line answers it: "folder <path>" picks that folder and presses OK, "folder" alone cancels.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using WF = System.Windows.Forms;

namespace SAPbouiCOM
{
    public partial class Application
    {
        // Runs one command on the UI thread and, while it waits on a dialog, feeds it lines from input.
        static void RunCommand(WF.Control ui, TextReader input, Action command)
        {
            var done = ui.BeginInvoke(command);
            while (!done.AsyncWaitHandle.WaitOne(50))
            {
                var dlg = OpenDialog();
                if (dlg == null) continue;
                Console.WriteLine("dialog: " + dlg.Text);
                while (dlg.Visible)
                {
                    string line = input.ReadLine();
                    var a = Take(line ?? "folder", 2);
                    if (a[0] != "folder") { Console.WriteLine("error: a folder dialog is open; type folder <path>, or folder alone to cancel"); continue; }
                    if (a[1] != "" && !Directory.Exists(a[1])) { Console.WriteLine("error: folder not found: " + a[1]); continue; }
                    dlg.Invoke((Action)(() =>
                    {
                        var owner = dlg.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(dlg);
                        if (a[1] != "") ((WF.FolderBrowserDialog)owner).SelectedPath = Path.GetFullPath(a[1]);
                        dlg.DialogResult = a[1] != "" ? WF.DialogResult.OK : WF.DialogResult.Cancel;
                    }));
                    break;
                }
                while (dlg.Visible && !done.IsCompleted) System.Threading.Thread.Sleep(20);
            }
            ui.EndInvoke(done);
        }

        // The visible form of an open folder dialog (Mono's CommonDialog.DialogForm), if any.
        static WF.Form OpenDialog()
        {
            try
            {
                return WF.Application.OpenForms.Cast<WF.Form>().ToList().FirstOrDefault(f => f.Visible && f.GetType().DeclaringType == typeof(WF.CommonDialog)
                    && f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(f) is WF.FolderBrowserDialog);
            }
            catch (InvalidOperationException) { return null; }
        }
    }
}
