/*
 * Represents one ESI file offered for import. The constructor splits the given path into file
 * name, folder and full path, then reads the vendor name from the XML. Checking or unchecking the
 * item tells its EsiManager, which must be set before IsChecked changes, because the setter calls
 * it without a null check.
 */
using System;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    public class VPEsiImportItem : VPViewModelBase
    {
        private readonly string _file;
        private bool _isChecked;

        public bool IsEnable { get; set; }

        public bool IsInstalled { get; set; }

        public string InstallState { get; set; }

        public string Vendor { get; set; }

        public string Path { get; set; }

        public string File { get; set; }

        public string FullPath { get; set; }

        public VPEsiManager EsiManager { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // EsiManager is notified only when SetProperty reports a real change, so setting
                // the same value again raises nothing.
                if(this.SetProperty(ref _isChecked, value))
                {
                    this.EsiManager.OnSelectionChange();
                }
            }
        }

        public VPEsiImportItem(string file)
        {
            _file = file;
            this.File = System.IO.Path.GetFileName(_file);
            this.Path = System.IO.Path.GetDirectoryName(_file);
            this.FullPath = _file;

            ParseInfos();
        }

        private void ParseInfos()
        {
            try
            {
                // Any failure while loading or querying the file is swallowed, leaving Vendor
                // unset.
                var xN = new XPathDocument(_file);
                var xmlDocumentContentNode = xN.CreateNavigator().SelectSingleNode("EtherCATInfo");
                if (xmlDocumentContentNode != null)
                {
                    var n = xmlDocumentContentNode.SelectSingleNode("Vendor/Name");
                    if (n != null)
                    {
                        this.Vendor = n.Value;
                    }
                    else
                    {
                        // The placeholder is used only when the EtherCATInfo root exists but has
                        // no Vendor/Name; without the root, Vendor stays null.
                        this.Vendor = "Vendor not set";
                    }
                }
            }
            catch (Exception)
            {
                //Wrong EsiFile
            }
        }
    }
}
