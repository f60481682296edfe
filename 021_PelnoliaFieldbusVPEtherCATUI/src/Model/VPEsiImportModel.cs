/*
 * View model for a two-page dialog that finds ESI files in a chosen folder, lets the user check
 * them and installs the checked ones. OpenDialog runs Initialize, which creates the file manager,
 * the OK button and two group items, and GetDialogContent builds the matching search and
 * cached-list pages. BrowseFolder sets SearchPath. SearchFolder queues ParseEsiFiles, which swaps
 * the PropertyChanged subscriptions to the new import items so CheckAllFiles stays current, then
 * styles the grid rows of installed items as read-only. Execute drops those subscriptions and
 * clears the manager when the dialog closes.
 */
namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using global::Pelnolia.Controls;
    using global::Pelnolia.Controls.Implementations;
    using global::Pelnolia.VPSystem.VPManagement;
    using global::Pelnolia.VPSystem.VPManagement.DialogFactory;
    using global::Pelnolia.VPSystem.VPManagement.Language;
    using global::Pelnolia.VPSystem.VPTypes.BaseTypes;
    using global::Pelnolia.VPSystem.VPTypes.Enumeration;
    using global::Pelnolia.VPSystem.VPTypes.Extension;
    using Infragistics.Controls.Grids;
    using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;

    public class VPEsiImportModel : VPViewModelBase, IVPGroupDialogOwner
    {
        #region Fields

        private List<IVPDialogButton> _buttons;
        private List<IVPDialogGroupItem> _groupItems;

        private VPBackgroundWorker _parseWorker;
        /// <summary>
        /// Static, so the last chosen folder is shared by every instance and is still set when the
        /// dialog is opened again.
        /// </summary>
        private static string _searchPath;

        #endregion

        #region Properties

        public VPEsiManager FileManager { get; set; }

        #region Search Path

        public bool WithSubDirectories { get; set; }

        public string SearchPath
        {
            get
            {
                return _searchPath;
            }
            set
            {
                // CanParseStart is derived from SearchPath, so a bound start control only
                // re-evaluates if it is notified here as well.
                if (SetProperty(ref _searchPath, value, nameof(SearchPath)))
                {
                    RaisePropertyChanged(nameof(CanParseStart));
                }
            }
        }

        public bool CanParseStart
        {
            // Directory.Exists returns false for null, empty or inaccessible paths, so parsing
            // stays disabled until a real folder is chosen.
            get { return Directory.Exists(SearchPath); }
        }

        #endregion


        #region Check

        public bool CheckAllFiles
        {
            get
            {
                // A null list reports false, but All on an empty list returns true, so an empty
                // result reads as all checked.
                return FileManager?.ImportItems != null && FileManager.ImportItems.All(item => item.IsChecked);
            }
            set
            {
                if (FileManager?.ImportItems != null)
                {
                    // Each item's IsChecked change also reaches ImportItemPropertyChanged while
                    // items are subscribed, which raises CheckAllFiles again.
                    foreach (VPEsiImportItem item in FileManager.ImportItems)
                    {
                        item.IsChecked = value;
                    }
                }

                RaisePropertyChanged(nameof(CheckAllFiles));
            }
        }

        #endregion

        public Style ReadOnlyCellStyle { get; set; }
        public RowCollection DataRows { get; set; }

        #endregion

        #region IVPGroupDialogOwner

        public IVPDialogWindow DialogWindow { get; set; }

        public VPDelegateCommand<int> GroupItemChangedCommand { get { return null; } }

        public List<IVPDialogGroupItem> DialogGroupItems()
        {
            return _groupItems;
        }

        public List<IVPDialogButton> DialogButtons()
        {
            return _buttons;
        }
        #endregion

        #region Init

        public IVPLanguageManager LanguageManager
        {
            get
            {
                return VPEtherCATLanguageManager.Instance;
            }
        }

        public IVPLanguageManager EtherCATLanguageManager
        {
            get
            {
                return VPEtherCATLanguageManager.Instance;
            }
        }

        internal IVPDialogWindow OpenDialog()
        {
            // Initialize runs first so FileManager, _buttons and _groupItems exist before the
            // dialog is opened with this owner.
            Initialize();
            DialogWindow = VPDialogProviderFactory.OpenDialog(this);
            DialogWindow.CloseButtonVisibility = false;
            ((CVPDialogWindow)DialogWindow).DataContext = this;
            return DialogWindow;
        }

        /// <summary>
        /// Each call replaces FileManager with a new manager. The group item ids 0 and 1 match the
        /// indexes handled by GetDialogContent.
        /// </summary>
        private void Initialize()
        {
            // create filemanager
            FileManager = new VPEsiManager();

            // create Dialog
            WithSubDirectories = false;

            // create button
            _buttons = VPDialogButtonFactory.Instance.CreateDefaultButtons(EVPMessageButtons.Ok,
                CanExecute, Execute);

            // create groupItem
            _groupItems = new List<IVPDialogGroupItem>
            {
                new CVPDialogGroupItem(0)
                {
                    Caption = EtherCATLanguageManager.GetText((int)VPEtherCATUIText.IDS_ClickToView_SearchFiles),
                    IsSelected = true
                },
                new CVPDialogGroupItem(1)
                {
                    Caption = EtherCATLanguageManager.GetText((int)VPEtherCATUIText.IDS_ClickToView_CachedFilesList),
                }
            };
        }

        /// <summary>
        /// Generates a DialogContent. Returns null
        /// if index is higher than the count of existing DialogContents 
        /// </summary>
        /// <param name="index">position of DialogContent</param>
        /// <returns></returns>
        public IVPDialogContent GetDialogContent(int index = 0)
        {
            // Both pages use this model as DataContext, so they share the same FileManager,
            // SearchPath and row state.
            switch (index)
            {
                case 0:
                    return new Controls.VPEsiImportContent
                    {
                        MainContentHeader = EtherCATLanguageManager.GetText((int)VPEtherCATUIText.IDS_Esi_SearchFiles),
                        DataContext = this,
                    };
                case 1:
                    return new Controls.VPEsiCacheTableContent
                    {
                        MainContentHeader = EtherCATLanguageManager.GetText((int)VPEtherCATUIText.IDS_ClickToView_CachedFilesList),
                        DataContext = this,
                    };
                default:
                    return null;
            }
        }

        #endregion

        #region Dialog Methods

        public bool CanExecute(EVPDialogButtonTypes type)
        {
            return true;
        }

        private void Execute(EVPDialogButtonTypes type)
        {
            // Handlers are detached before the manager is cleared, so clearing the items cannot
            // feed CheckAllFiles notifications back into a closing dialog.
            FileManager.ImportItems?.ForEach(item => item.PropertyChanged -= ImportItemPropertyChanged);

            switch (type)
            {
                case EVPDialogButtonTypes.OkButton:
                    DialogWindow.Close();
                    break;
                case EVPDialogButtonTypes.CancelButton:
                    DialogWindow.Close();
                    break;
                default:
                    // Any other button type throws here, before FileManager.Clear runs.
                    throw new ArgumentOutOfRangeException(nameof(type));
            }

            FileManager.Clear();
        }
        #endregion


        #region Dialog methods 
        /// <summary>
        /// Always returns the current SearchPath. If the chosen folder equals FileManager.EsiPath,
        /// a warning is shown and SearchPath keeps its old value. A cancelled dialog also leaves it
        /// unchanged.
        /// </summary>
        internal string BrowseFolder()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog()
            {
                Description = EtherCATLanguageManager.GetText((int)VPEtherCATUIText.IDS_Esi_SearchFiles),
                SelectedPath = SearchPath
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (FileManager.EsiPath == dialog.SelectedPath)
                {
                    VPDialogProviderFactory.ShowUserRequestDialog(
                      string.Empty,
                      VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Esi_Directory_Is_Not_Changed),
                      null,
                      null,
                      EVPMessageButtons.Ok,
                      "/Pelnolia.Icons;component/Basic/Warning_128.png",
                      null,
                      0
                      );
                    return SearchPath;
                }

                SearchPath = dialog.SelectedPath;
                RaisePropertyChanged("SearchPath");
            }
            return SearchPath;
        }

        internal void SearchFolder()
        {
            if (!Directory.Exists(SearchPath))
            {
                return;
            }

            // Unchecks all existing items before a new search replaces them.
            CheckAllFiles = false;

            // A previous search that is still running is cancelled before a new worker replaces
            // the reference to it.
            if (_parseWorker != null && _parseWorker.Instance.IsBusy)
            {
                _parseWorker.Cancel();
            }

            _parseWorker = new VPBackgroundWorker();
            _parseWorker.Instance.WorkerReportsProgress = true;
            _parseWorker.Instance.WorkerSupportsCancellation = true;
            // DoWork only posts ParseEsiFiles to the UI dispatcher with BeginInvoke. The parse
            // itself therefore runs on the UI thread, and SearchPath is read when the posted call
            // runs, not when it is queued.
            _parseWorker.DoWork += arg =>
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ParseEsiFiles(SearchPath);
                }));
            };
            _parseWorker.Start();
        }

        internal void ParseEsiFiles(string path)
        {
            // Handlers are removed from the old items before ParseDirectory replaces them, so
            // stale items stop raising CheckAllFiles.
            FileManager.ImportItems?.ForEach(item => item.PropertyChanged -= ImportItemPropertyChanged);

            FileManager.ParseDirectory(path, WithSubDirectories, true);

            // No null check here, so ParseDirectory must leave ImportItems non-null.
            FileManager.ImportItems.ForEach(item => item.PropertyChanged += ImportItemPropertyChanged);

            // Reuses the stored DataRows. SetColumns dereferences them, so an earlier call must
            // already have supplied the grid's rows.
            SetReadOnlyStates(DataRows);
        }

        private void ImportItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked is relayed, because it is the only item property that CheckAllFiles
            // depends on.
            switch (e.PropertyName)
            {
                case "IsChecked":
                    RaisePropertyChanged("CheckAllFiles");
                    break;
            }
        }

        internal void DoInstallSelectedEsiFiles()
        {
            // The message, the restyling and the group change happen only when the manager reports
            // success. On failure nothing is shown from here.
            if (FileManager.DoInstallSelectedEsiFiles())
            {
                VPDialogProviderFactory.ShowUserRequestDialog(
                          string.Empty,
                          VPEtherCATLanguageManager.Instance.GetText((int)VPEtherCATUIText.IDS_Esi_Installation_Succeed),
                          null,
                          null,
                          EVPMessageButtons.Ok,
                          "/Pelnolia.Icons;component/Basic/Info_128.png",
                          null,
                          0
                          );

                // Newly installed items now have IsInstalled set, so their rows get the read-only
                // style.
                SetReadOnlyStates(DataRows);

                // Marks the cached-files group item, which is GetDialogContent index 1, as
                // selected.
                _groupItems[1].IsSelected = true;
            }
        }

        internal void SetReadOnlyStates(RowCollection rows)
        {
            // A stored collection is replaced only by a different non-null one. Passing null
            // reuses the rows stored earlier.
            if (DataRows == null || (rows != null && DataRows != rows))
            {
                DataRows = rows;
            }

            // The grid style is looked up once and cached. If the resource is missing, the style
            // stays null and installed cells receive a null style.
            if (ReadOnlyCellStyle == null)
            {
                var foundResource = System.Windows.Application.Current.TryFindResource("PELNOLIA_GridCellReadonlyStyle");
                if (foundResource != null)
                {
                    ReadOnlyCellStyle = (Style)foundResource;
                }
            }

            SetColumns(DataRows);

            foreach (Row row in DataRows)
            {
                VPEsiImportItem item = row.Data as VPEsiImportItem;
                // Rows whose data is not a VPEsiImportItem are skipped.
                if (item == null)
                {
                    continue;
                }

                foreach (CellBase cell in row.Cells)
                {
                    // Cells of rows that are not installed are left untouched, so a read-only
                    // style set earlier is never removed here.
                    if (item.IsInstalled)
                    {
                        cell.Style = ReadOnlyCellStyle;
                    }
                }
            }

        }

        internal void SetColumns(RowCollection rows)
        {
            // An empty collection is left as is. Otherwise every column of the first row sizes to
            // its content, and the last column takes the remaining width.
            if (rows.Count > 0)
            {
                var firstRow = rows[0];
                foreach (var cell in firstRow.Columns)
                {
                    cell.ColumnLayout.ColumnWidth = ColumnWidth.Auto;
                }
                firstRow.Columns.Last().ColumnLayout.ColumnWidth = ColumnWidth.Star;
            }
        }

        #endregion

    }
}
