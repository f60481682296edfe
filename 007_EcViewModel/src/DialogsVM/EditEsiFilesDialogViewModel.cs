/*
 * Shows a dialog that lists the installed ESI files grouped by vendor and lets the user add files,
 * whole folders or zip archives, delete selected files, or export one file. Additions go from Add
 * or AddFolder to AddFiles, then EnumerateEsiFiles (which unpacks archives into a temporary
 * folder), then AddEsiFiles. AddEsiFiles asks once about overwriting, backs up the files it will
 * replace and the read cache, and adds the files through the manager. It then removes rejected
 * files and either restores the backups and cache or rebuilds the cache. Every dialog and progress
 * window is opened through the resolved IDialogService with the same owner, and each change ends
 * with RebuildList refreshing the bound vendor list and count texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EcViewModel.DialogsVM
{
    /// <summary>
    /// Every add, delete and export goes straight through the ESI manager passed to the
    /// constructor, so changes take effect immediately rather than when the dialog closes.
    /// </summary>
    public class EditEsiFilesDialogViewModel : ViewModelBase
    {
        private ICommand _addCommand;
        private ICommand _addFolderCommand;
        private ICommand _deleteCommand;
        private ICommand _exportCommand;
        private ICommand _cancelCommand;
        private string _fileCount;
        private string _deviceCount;
        private readonly EcEniEngine.EcEsiManager _esiManager;
        /// <summary>
        /// Owner handed to every message box, file dialog and progress window; the constructor
        /// falls back to this instance when no owner is given.
        /// </summary>
        private readonly object _ownerViewModel;
        private IEnumerable<EditEsiFilesDialogVendor> _vendors;
        /// <summary>
        /// Set from the view's selection and may hold items of any type; GetSelectedFilesAsEsi
        /// filters it down to EditEsiFilesDialogFile items.
        /// </summary>
        private IEnumerable _selectedFiles;

            

        /// <summary>
        /// Display text, not a number: RebuildList fills it from a language-manager format string
        /// with the summed file count.
        /// </summary>
        public string FileCount
        {
            get { return _fileCount; }
            set
            {
                if(_fileCount != value)
                {
                    _fileCount = value;
                    OnPropertyChanged("FileCount");
                }
            }
        }


        /// <summary>
        /// Display text built by RebuildList from a format string and the total device count over
        /// all files.
        /// </summary>
        public string DeviceCount
        {
            get { return _deviceCount; }
            set
            {
                if(_deviceCount != value)
                {
                    _deviceCount = value;
                    OnPropertyChanged("DeviceCount");
                }
            }
        }


        /// <summary>
        /// Replaced as a whole by RebuildList; the check compares references, so each freshly built
        /// list raises PropertyChanged.
        /// </summary>
        public IEnumerable<EditEsiFilesDialogVendor> Vendors
        {
            get { return _vendors; }
            set
            {
                if(_vendors != value)
                {
                    _vendors = value;
                    OnPropertyChanged("Vendors");
                }
            }
        }


        /// <summary>
        /// The change check compares references, so reassigning the same collection instance raises
        /// no notification.
        /// </summary>
        public IEnumerable SelectedFiles
        {
            get { return _selectedFiles; }
            set
            {
                if(_selectedFiles != value)
                {
                    _selectedFiles = value;
                    OnPropertyChanged("SelectedFiles");
                }
            }
        }

        /// <summary>
        /// Adding files or folders is always enabled; the files are checked only after the user has
        /// picked something.
        /// </summary>
        protected bool CanAdd
        {
            get
            {
                return true;
            }
        }

        protected bool CanAddFolder
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Enabled when at least one selected item is an EditEsiFilesDialogFile; selected items of
        /// other types do not count.
        /// </summary>
        protected bool CanDelete
        {
            get
            {
                var esiFiles = GetSelectedFilesAsEsi();

                if (esiFiles != null &&
                    esiFiles.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Needs exactly one selected file, because Export writes a single file to a single save
        /// path.
        /// </summary>
        protected bool CanExport
        {
            get
            {
                var esiFiles = GetSelectedFilesAsEsi();

                if(esiFiles != null &&
                    esiFiles.Count == 1)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Collects the bare file names of files that the manager added with no result entries,
        /// over every addition made while the dialog is open; nothing here clears it.
        /// </summary>
        public List<string> UpdatedEsiFiles
        {
            get;
            private set;
        }


        /// <summary>
        /// The first RebuildList call fills Vendors and the count texts, so the dialog shows the
        /// manager's current state as soon as it opens.
        /// </summary>
        public EditEsiFilesDialogViewModel(EcEniEngine.EcEsiManager esiManager, object ownerViewModel = null)
        {
            _esiManager = esiManager;
            _ownerViewModel = ownerViewModel ?? this;

            UpdatedEsiFiles = new List<string>();
            RebuildList();
        }

        /// <summary>
        /// Each command is created on first access and then cached; the can-execute lambda re-reads
        /// the matching Can property every time it is queried.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return _addCommand ??
                                  (_addCommand =
                                      new RelayCommand(param => Add(), param => CanAdd));
            }
        }


        public ICommand AddFolderCommand
        {
            get
            {
                return _addFolderCommand ??
                                  (_addFolderCommand =
                                      new RelayCommand(param => AddFolder(), param => CanAddFolder));
            }
        }


        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                                  (_deleteCommand =
                                      new RelayCommand(param => Delete(), param => CanDelete));
            }
        }

         public ICommand ExportCommand
        {
            get
            {
                return _exportCommand ??
                                  (_exportCommand =
                                      new RelayCommand(param => Export(), param => CanExport));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ??
                                  (_cancelCommand =
                                      new RelayCommand(param => Cancel(), param => CanClose));
            }
        }


        /// <summary>
        /// Drops the cached commands; a later access to a command property would create a new one.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            _addCommand = null;
            _addFolderCommand = null;
            _deleteCommand = null;
            _cancelCommand = null;
        }


        /// <summary>
        /// Lists every file under the chosen folder, subfolders included, behind a progress dialog
        /// and hands the whole list to AddFiles, which keeps only zip archives and ESI xml files.
        /// </summary>
        private void AddFolder()
        {
            var tempModel = new EcViewModel.DialogService.FolderBrowserDialogViewModel();
            tempModel.Description = LangMan[828].Text;

            var dialogService = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();
            var result = dialogService.ShowFolderBrowserDialog(_ownerViewModel, tempModel);

            if (result)
            {
                string[] files = null;
                // files is assigned inside the lambda, so it stays null if the enumeration never
                // completes; the Any check also skips folders with no files.
                var resultRead = ProgressDialogViewModelHelper.Show(_ownerViewModel, LangMan[844].Text, () => files = System.IO.Directory.EnumerateFiles(tempModel.SelectedPath, "*.*", System.IO.SearchOption.AllDirectories).ToArray());

                if (resultRead && files != null && files.Any())
                {
                    AddFiles(files);
                }
            }
        }


        /// <summary>
        /// Opens a multi-select file dialog. A cancelled dialog or an empty selection adds nothing.
        /// </summary>
        private void Add()
        {
            var tempModel = new EcViewModel.DialogService.OpenFileDialogViewModel();
            tempModel.FileName = "";
            tempModel.Title = LangMan[821].Text;
            tempModel.Filter = LangMan[822].Text;
            tempModel.Multiselect = true;

            var dialogService = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>();
            var result = dialogService.ShowOpenFileDialog(_ownerViewModel, tempModel);

            if (result && tempModel.FileNames != null && tempModel.FileNames.Length > 0)
            {
                // A single xml pick is checked here so the user gets a specific warning that
                // includes the versions IsEsiFile reports. Multi-file picks and zip archives skip
                // this check and are filtered without messages in EnumerateEsiFiles.
                if (tempModel.FileNames.Length == 1)
                {
                    var file = new System.IO.FileInfo(tempModel.FileNames[0]);
                    if(file.Extension.ToLower().Equals(".xml"))
                    {
                        string esiFileName;
                        int esiRequiredFileVersion, esiRecommendetFileVersion;
                        var esiFilePath = tempModel.FileNames[0];

                        var isEsiFile = EcEniEngine.EcEsiManager.IsEsiFile(esiFilePath, out esiFileName, out esiRequiredFileVersion, out esiRecommendetFileVersion);
                        if (!isEsiFile)
                        {
                            dialogService.ShowMessageBox(_ownerViewModel, string.Format(EcResources.Language.EcLanguageManager.Instance[825].Text, Path.GetFileName(esiFilePath), esiRequiredFileVersion, esiRecommendetFileVersion, esiFileName), EcCore.EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                }

                AddFiles(tempModel.FileNames);
            }
        }


        /// <summary>
        /// Builds a folder under the system temp path, named from the current time as a file time,
        /// in the form &lt;temp&gt;\EC-Engineer_&lt;time&gt;\. The trailing backslash lets callers
        /// append a file name directly.
        /// </summary>
        private static string CreateTempPath()
        {
            var tempFolder = string.Format("{0}\\EC-Engineer_{1}\\", Path.GetTempPath().TrimEnd('\\'), DateTime.Now.ToFileTime());
            Directory.CreateDirectory(tempFolder);
            return tempFolder;
        }


        /// <summary>
        /// Recursive delete, so unpacked archives and exported backups are removed together with
        /// the folder.
        /// </summary>
        private static void DeleteTempPath(string tempPath)
        {
            Directory.Delete(tempPath, true);
        }


        /// <summary>
        /// Each call gets its own temporary folder for unpacked archives. The folder is deleted
        /// only after AddEsiFiles returns, because the collected paths may point into it. When the
        /// progress dialog reports false nothing is added, but the folder is still removed.
        /// </summary>
        private void AddFiles(IEnumerable<string> files)
        {
            var tempPath = CreateTempPath();
            var esiFiles = new List<string>();
            var result = ProgressDialogViewModelHelper.Show(_ownerViewModel, LangMan[843].Text, ()=>EnumerateEsiFiles(files, tempPath, esiFiles));

            if (result)
            {
                AddEsiFiles(esiFiles.ToArray());
            }

            DeleteTempPath(tempPath);
        }


        /// <summary>
        /// Walks the given paths. Zip files are unpacked into the first free numbered subfolder of
        /// tempFolder, and their contents are scanned by a recursive call, so archives inside
        /// archives are unpacked as well. Xml files are kept only if IsEsiFile accepts them, and
        /// other extensions are ignored. Extension tests are case-insensitive through ToLower.
        /// </summary>
        private void EnumerateEsiFiles(IEnumerable<string> files, string tempFolder, ICollection<string> esiFiles)
        {
            foreach (var fileName in files)
            {
                var file = new System.IO.FileInfo(fileName);
                if (file.Extension.ToLower().Equals(".zip"))
                {
                    string folder;
                    // Finds the first unused number. For example, if 0 and 1 already exist, the
                    // loop tries 0, 1 and then 2, stops with folder set to ...\2, and leaves cnt
                    // at 3.
                    var cnt = 0;
                    do
                    {
                        folder = string.Format("{0}\\{1}", tempFolder.TrimEnd('\\'), cnt++);
                    } while (Directory.Exists(folder));

                    EditEsiFilesDialogViewModel.ZipHelper.UnZipFile(fileName, folder);

                    // The same tempFolder is passed down, so nested archives get numbered sibling
                    // folders instead of folders inside the outer archive's folder.
                    EnumerateEsiFiles(Directory.EnumerateFiles(folder, "*.*", System.IO.SearchOption.AllDirectories).ToArray(), tempFolder, esiFiles);
                }
                else if (file.Extension.ToLower().Equals(".xml"))
                {
                    if (EcEniEngine.EcEsiManager.IsEsiFile(fileName))
                    {
                        esiFiles.Add(fileName);
                    }
                }
            }
        }


        /// <summary>
        /// Adds the collected ESI files to the manager and then rolls back each file the manager
        /// rejects. A rejected file is deleted again, and if it replaced an existing file, that
        /// older file is re-added from a backup. If anything was rolled back, the ESI cache is
        /// restored from an in-memory copy or rebuilt.
        /// </summary>
        private void AddEsiFiles(string[] files)
        {
            var overwriteExisitngEsi = false;

            // Asks at most once, at the first file the manager already knows. Yes turns on
            // overwrite mode for every file, No keeps the existing files and skips those names,
            // and Cancel returns before anything changes.
            foreach (var file in files)
            {
                var device = _esiManager.FindEsi(file);
                if (device != null)
                {
                    var res = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_ownerViewModel, LangMan[823].Text, EcCore.EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        overwriteExisitngEsi = true;
                        break;
                    }
                    if (res == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    break;
                }
            }

            // Holds exported copies of existing ESI files that are about to be replaced, so they
            // can be re-added if the new version is rejected.
            var exportFolder = CreateTempPath();

            var updatedFiles = new List<string>();
            foreach (var fileName in files)
            {
                // In overwrite mode an existing file is exported to the backup folder and the new
                // file is still added. Otherwise files the manager already knows are left out.
                if (overwriteExisitngEsi)
                {
                    var device = _esiManager.FindEsi(fileName);
                    if (device != null)
                    {
                        var d = _esiManager.FindEsi(fileName);
                        _esiManager.ExportEsi(d, exportFolder + Path.GetFileName(fileName));
                    }
                }
                else
                {
                    var device = _esiManager.FindEsi(fileName);
                    if (device != null)
                    {
                        continue;
                    }
                }

                updatedFiles.Add(fileName);
            }

            // The read cache is copied into memory before the add, so it can be written back if a
            // rollback happens; the stream is released to the global IO manager once the copy is
            // made.
            byte[] esiCache = null;
            var cache = _esiManager.IoManager.GetReadEsiCacheStream();
            if (cache != null)
            {
                using (var tempStr = new System.IO.MemoryStream())
                {
                    EcEniEngine.EcXmlUtility.CopyStream(cache, tempStr);
                    esiCache = tempStr.ToArray();
                }
                EcEniEngine.EcEniFile.GlobalIoManager.ReleaseStream(cache);
            }

            EcEniEngine.EcEsiManager.AddEsiResult addEsiResult = null;
            // addEsiResult is assigned inside the lambda. If it is still null afterwards, the
            // method returns without rolling anything back or rebuilding the list.
            ProgressDialogViewModelHelper.Show(_ownerViewModel, LangMan[841].Text, () => addEsiResult = _esiManager.AddEsiWithReferences(updatedFiles.ToArray(), LangMan.ActiveLanguageKey.Key.ToString(), false));
             
            if (addEsiResult == null)
            {
                return;
            }

            // cnt counts the files rolled back below; esiExportFilesToReAdd collects the backups
            // of those files.
            var cnt = 0;
            var esiExportFilesToReAdd = new List<string>();
            foreach (var file in addEsiResult.Files)
            {
                // A file with no result entries counts as added cleanly, and its name without
                // folder is recorded in UpdatedEsiFiles.
                if(file.Enties.Count == 0)
                {
                    var esiUpt = Path.GetFileName(file.Name);
                    if (!string.IsNullOrEmpty(esiUpt))
                    {
                        UpdatedEsiFiles.Add(esiUpt);
                    }
                    continue;
                }

                foreach (var entry in file.Enties)
                {
                    // Missing files and missing references cause no action; the loop moves on to
                    // the file's next entry.
                    if (entry.Type == EcEniEngine.EcEsiManager.AddEsiResult.EType.ERefNotFound ||
                        entry.Type == EcEniEngine.EcEsiManager.AddEsiResult.EType.ENotFound)
                    {
                        continue;
                    }

                    // The three known error types show a warning built from the entry's ArgList.
                    // Any other entry type reaches the removal below without a message.
                    if (entry.Type == EcEniEngine.EcEsiManager.AddEsiResult.EType.EInvalid)
                    {
                        DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_ownerViewModel, string.Format(EcResources.Language.EcLanguageManager.Instance[825].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2]), EcCore.EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (entry.Type == EcEniEngine.EcEsiManager.AddEsiResult.EType.ERefInvalid)
                    {
                        DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_ownerViewModel, string.Format(EcResources.Language.EcLanguageManager.Instance[845].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2], entry.ArgList[3]), EcCore.EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (entry.Type == EcEniEngine.EcEsiManager.AddEsiResult.EType.EDuplicateDevice)
                    {
                        var err = string.Format(EcResources.Language.EcLanguageManager.Instance[826].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2], Path.GetFileName((string)entry.ArgList[3]), entry.ArgList[4], entry.ArgList[5]);
                        DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_ownerViewModel, err, EcCore.EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    // The rejected file is removed from the manager. If the backup folder holds a
                    // file with the same name, that backup is queued for re-adding. The break
                    // means only the first such entry of each file is acted on.
                    var deleteEsiFile = _esiManager.FindEsi(file.Name);
                    _esiManager.DeleteEsi(deleteEsiFile);

                    if (System.IO.File.Exists(exportFolder + Path.GetFileName(file.Name)))
                    {
                        esiExportFilesToReAdd.Add(exportFolder + Path.GetFileName(file.Name));
                    }

                    cnt++;
                    break;
                }
            }

            // After any rollback, the backups are re-added, then the saved cache is written back
            // and reloaded. If there was no saved cache, no write stream, or LoadCache returns
            // false, the cache is rebuilt from scratch.
            if(cnt > 0)
            {
                if (esiExportFilesToReAdd.Count > 0)
                {
                    _esiManager.AddEsiWithReferences(esiExportFilesToReAdd.ToArray(), LangMan.ActiveLanguageKey.Key.ToString(), true);
                }

                bool cacheLoaded = false;
                if (esiCache != null)
                {
                    var cacheWrite = _esiManager.IoManager.GetWriteEsiCacheStream();
                    if (cacheWrite != null)
                    {
                        using (var tempStr = new System.IO.MemoryStream(esiCache))
                        {
                            EcEniEngine.EcXmlUtility.CopyStream(tempStr, cacheWrite);
                        }
                        EcEniEngine.EcEniFile.GlobalIoManager.ReleaseStream(cacheWrite);

                        cacheLoaded = _esiManager.LoadCache(LangMan.ActiveLanguageKey.Key.ToString(), false);
                    }
                }

                if (!cacheLoaded)
                {
                    RebuildCache();
                }
            }

            // The backup folder is deleted only after the backups have been re-added, since they
            // are read from it.
            DeleteTempPath(exportFolder);
            RebuildList();
        }


        /// <summary>
        /// The confirmation offers Yes, No and Cancel, but only Yes deletes. del counts the files
        /// for which DeleteEsi returned true, and the cache and list are rebuilt only when at least
        /// one file was removed.
        /// </summary>
        private void Delete()
        {
            var esiFiles = GetSelectedFilesAsEsi();
            if (esiFiles != null &&
                esiFiles.Count > 0)
            {
                var res = DialogService.ServiceLocator.Resolve<DialogService.IDialogService>().ShowMessageBox(_ownerViewModel, LangMan[831].Text, EcCore.EcDefaultSettings.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    var del = esiFiles.Count(esiFile => _esiManager.DeleteEsi(esiFile.Path));

                    if (del > 0)
                    {
                        RebuildCache();

                        RebuildList();
                    }
                }
            }
        }


        /// <summary>
        /// Returns a new collection every time, never null; an unset selection yields an empty
        /// collection.
        /// </summary>
        private ObservableCollection<EditEsiFilesDialogFile> GetSelectedFilesAsEsi()
        {
            var result = new ObservableCollection<EditEsiFilesDialogFile>();
            if (SelectedFiles != null)
            {
                foreach (var selectedFile in SelectedFiles)
                {
                    var esiFile = selectedFile as EditEsiFilesDialogFile;
                    if(esiFile != null)
                    {
                        result.Add(esiFile);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Suggests the selected file's current name and writes only when the dialog returns true
        /// with a non-empty path.
        /// </summary>
        private void Export()
        {
            var esiFiles = GetSelectedFilesAsEsi();
            if (esiFiles != null && esiFiles.Count == 1)
            {
                var par = new EcViewModel.DialogService.SaveFileDialogViewModel();
                par.FileName = esiFiles[0].FileName;
                par.Title = LangMan[824].Text;
                par.Filter = LangMan[822].Text;

                var dialogService = EcViewModel.DialogService.ServiceLocator.Resolve<EcViewModel.DialogService.IDialogService>();
                var result = dialogService.ShowSaveFileDialog(_ownerViewModel, par);

                if (result && !string.IsNullOrEmpty(par.FileName))
                {
                    _esiManager.ExportEsi(esiFiles[0].Path, par.FileName);
                }
            }
        }


        /// <summary>
        /// Only requests closing; additions and deletions were already applied to the manager when
        /// they were made.
        /// </summary>
        private void Cancel()
        {
            OnRequestClose();
        }


        /// <summary>
        /// Rebuilds the cache for the active language with a handler whose callbacks do nothing, so
        /// problems found during the rebuild produce no messages.
        /// </summary>
        private void RebuildCache()
        {
            ProgressDialogViewModelHelper.Show(_ownerViewModel, LangMan[841].Text, () => _esiManager.BuildCache(LangMan.ActiveLanguageKey.Key.ToString(), new EmptyReferenceHandler()));
        }


        public void RebuildList()
        {
            // When no devices are available, the vendor list is emptied and the counts show
            // zero.
            if(!_esiManager.IsAnyDeviceAvailable)
            {
                Vendors = new List<EditEsiFilesDialogVendor>();
                FileCount = string.Format(LangMan[816].Text, 0);
                DeviceCount = string.Format(LangMan[817].Text, 0);
                return;
            }

            // Each vendor becomes an EditEsiFilesDialogVendor built from the manager and the
            // vendor id, with its image data turned into an icon. ToList materializes the list, so
            // the sums below and the view reuse the same objects instead of re-running the
            // projection.
            Vendors = _esiManager.GetAllVendors().Select(vendor =>
                                                    new EditEsiFilesDialogVendor(_esiManager, vendor.Id)
                                                        {
                                                            Icon = EcUtility.ArrayToImage(vendor.ImageData),
                                                            Name = vendor.Name
                                                        }).ToList();

            // File count sums each vendor's Files, and device count sums the Devices of every
            // file. For example, vendors with 3 and 2 files give a file count of 5.
            FileCount = string.Format(LangMan[816].Text, Vendors.Sum(vendor => vendor.Files.Count));
            DeviceCount = string.Format(LangMan[817].Text, Vendors.Sum(editEsiFilesDialogVendor => editEsiFilesDialogVendor.Files.Sum(esiFilesDialogFile => esiFilesDialogFile.Devices.Count)));
        }


        /// <summary>
        /// Unpacks archives by writing a small VBScript that uses the Windows Shell.Application
        /// object and running it with cscript.
        /// </summary>
        static class ZipHelper
        {
            /// <summary>
            /// The script always goes to the same file name in the temp folder and replaces any
            /// earlier one. The //B option runs cscript in batch mode and //Nologo suppresses its
            /// banner. WaitForExit makes the call block until the script has finished.
            /// </summary>
            private static void RunWScript(string sLines)
            {
                var dir = Path.GetTempPath();
                dir += "ecengineer.installer.vbs";

                if (File.Exists(dir))
                {
                    File.Delete(dir);
                }

                File.WriteAllText(dir, sLines);

                var p = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = "cscript",
                        Arguments = "//B //Nologo " + "\"" + dir + "\"",
                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                    }
                };

                p.Start();
                p.WaitForExit();
                p.Close();
            }


            /// <summary>
            /// Recursively clears the read-only flag on every file under path, so the later
            /// recursive Directory.Delete of the temporary folder can remove files that came out of
            /// the archive marked read-only.
            /// </summary>
            private static void RemoveReadOnlyFlag(string path)
            {
                path = path.TrimEnd('\\') + "\\";

                foreach (var dir in Directory.GetDirectories(path))
                {
                    RemoveReadOnlyFlag(dir);
                }


                foreach (var file in Directory.GetFiles(path))
                {
                    var fileInfo = new System.IO.FileInfo(file);
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }
            }


            /// <summary>
            /// Creates the target folder if needed, copies the archive's items into it through the
            /// generated script, and then clears read-only flags on the unpacked files.
            /// </summary>
            public static void UnZipFile(string zipFile, string folder)
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                RunWScript(string.Format("set sa = CreateObject(\"Shell.Application\")\r\nset filesInzip=sa.NameSpace(\"{0}\").items\r\nsa.NameSpace(\"{1}\").CopyHere filesInzip, 4", zipFile, folder));

                RemoveReadOnlyFlag(folder);
            }
        }


        /// <summary>
        /// Every override is empty; RebuildCache passes this handler so that references, invalid
        /// files and duplicate devices found during a rebuild are ignored.
        /// </summary>
        public class EmptyReferenceHandler : EcEniEngine.EcEsiManagerEsiReferenceHandler
        {
            public override void OnEsiReferenceFound(string esiName, string reference)
            {
            }


            public override void OnInvalidEsiFound(string esiName, int line, int pos, string msg)
            {
            }


            public override void OnDuplicateDeviceFound(string esiName1, string esiName2, uint vendorId, uint productCode, uint revisionNo, string device1, string device2)
            {
            }


            public override void OnInvalidDeviceFound(string esiName, uint vendorId, uint productCode, uint revisionNo, string device1, string device2)
            {
            }


            public override void OnInvalidEsiReferenceFound(string esiName, string reference, int line, int pos, string msg)
            {
            }
        }

    }
}
