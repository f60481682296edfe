/*
 * Writes an S7 symbol table. After a save dialog, every S7 variable of every slave held by the
 * address manager becomes one tab-separated ASCII line of address, name and comment. Returns false
 * after showing an error for an empty file name or any exception. Returns true both on success and
 * when the dialog is not confirmed.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI
{
    public class VPSymbolTableExport
    {
        private readonly IVPEtherCatAddressManager _addressManager;

        public VPSymbolTableExport(IVPEtherCatAddressManager addressManager)
        {
            this._addressManager = addressManager;
        }

        public bool Export(VPEcSlaveVm selectedSlave = null)
        {
            var fileDialog = new SaveFileDialog
            {
                Filter = "*.SEQ|*.seq",
            };

            if (DialogResult.OK == fileDialog.ShowDialog() )
            {
                string fileName = fileDialog.FileName;
                if (string.IsNullOrEmpty(fileName))
                {

                    MessageBox.Show(@"InvalidSelection, Abort", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                FileStream fs = null;
                try
                {
                    // FileMode.Create replaces any existing file, so an earlier export to the same
                    // name is overwritten.
                    fs = File.Open(fileName, FileMode.Create);

                    foreach (var slave in this._addressManager.Slaves)
                    {
                        // Null slaves and slaves without a variable collection are skipped without
                        // any message.
                        if (slave == null)
                        {
                            continue;
                        }
                        if (slave.S7VariablesCollection == null)
                        {
                            continue;
                        }
                        
                        foreach (var s7Variable in slave.S7VariablesCollection)
                        {
                            // Line breaks and tabs become spaces so each record stays on one line
                            // with three tab-separated fields; for example "a<tab>b<newline>c"
                            // becomes "a b c".
                            var comment = (s7Variable.Comment ?? string.Empty).Replace('\n', ' ');
                            comment = comment.Replace('\r', ' ');
                            comment = comment.Replace('\t', ' ');
                            comment = comment.Substring(0, Math.Min(comment.Length, 80)); // limit the export to 80 character, S7 limitation

                            // The leading tab leaves the first field empty, and each line ends
                            // with CRLF.
                            var check = $"\t{s7Variable.Address}\t{s7Variable.Name}\t{comment}\r\n";
                            // Encoding.ASCII turns characters outside ASCII into '?'.
                            var symbol = Encoding.ASCII.GetBytes(check);
                            fs.Write(symbol, 0, symbol.Length);
                        }
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    // Any exception is shown to the user and ends the
                    // export. Records already written stay in the file.
                    MessageBox.Show(exception.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    // fs is null when File.Open failed, so the close is skipped.
                    fs?.Close();
                }
            }

            // Reached when the dialog is not confirmed; the caller cannot tell this from a
            // successful export.
            return true;
        }
    }
}
