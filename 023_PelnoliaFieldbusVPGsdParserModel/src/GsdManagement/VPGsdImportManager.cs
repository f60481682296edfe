/*
 * Scans a folder, and optionally its subfolders, for files with .gsd, .gsg or .gse extensions.
 * Each file is parsed into a station and becomes an import row, which is marked installed when a
 * cache entry of the GSD file manager has the same file name. ParseDirectory must run first,
 * because it creates ImportItems. The user then checks rows, and DoInstallSelectedGsdFiles copies
 * the checked files and their bitmaps into the manager's GsdPath, asking before it replaces
 * anything. After that it rebuilds the cache and recomputes every row's state. Subscribers to
 * ParseMessage are given each file and folder path as it is processed and can stop the running
 * loop by returning true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Pelnolia.Fieldbus.VPGsdParser.Language;
using Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Constants;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdManagement
{
    /// <summary>
    /// Implements the ImportManager for GSD-Import.
    /// </summary>
    public class VPGsdImportManager : VPObject
    {
        #region public Members

        #region Events

        /// <summary>
        /// The handler receives the file or folder path being processed; returning true asks the
        /// current loop to stop.
        /// </summary>
        public delegate bool VPParseMessageDelegate(string msg);

        #endregion

        #region Properties

        /// <summary>
        /// The Property returns the actual directory.
        /// </summary>
        public string ActualDirectory { get; set; }

        /// <summary>
        /// The Property returns the listed items which can possible be installed.
        /// </summary>
        public Collection<VPGsdImportItem> ImportItems { get; set; }

        /// <summary>
        /// The Property returns the Gsd-files which has been found during directory-search.
        /// </summary>
        public List<string> ImportGsdFiles { get; set; }

        /// <summary>
        /// Yields checked rows lazily, so each enumeration re-reads IsChecked; every Count() call
        /// in DoInstallSelectedGsdFiles walks the list again.
        /// </summary>
        public IEnumerable<VPGsdImportItem> SelectedItems
        {
            get
            {
                if (ImportItems == null) yield break;

                foreach (VPGsdImportItem importItemValue in ImportItems)
                {
                    if (importItemValue.IsChecked)
                        yield return importItemValue;
                }
            }
        }

        #endregion

        #region Event

        public event VPParseMessageDelegate ParseMessage;

        #endregion

        #region Methodes

        /// <summary>
        /// Returns a boolean value indicating whether the install option
        /// can set active ore not.
        /// </summary>
        public bool IsValidToInstall
        {
            get
            {
                // Installing is possible only when at least one row exists and is checked.
                if (ImportItems == null) return false;
                if (ImportItems.Count == 0) return false;
                if (!ImportItems.Any(item => item.IsChecked)) return false;
                return true;
            }
        }

        /// <summary>
        /// The method search for Gsd-files at the specified path. Additionally, you
        /// can add subdirectories to the search.
        /// </summary>
        /// <param name="path">The Path which should be searched for GSD-files</param>
        /// <param name="withSubDirectories">If foldings should also be recognized (true ore false)</param>
        /// <param name="withWaitInformations">Show wait dialog</param>
        public void ParseDirectory(string path, bool withSubDirectories = false, bool withWaitInformations = false)
        {
            // The result lists are replaced before the existence check, so a missing directory
            // leaves both empty and returns without any property-change notification.
            ActualDirectory = path;
            ImportItems = new Collection<VPGsdImportItem>();
            ImportGsdFiles = new List<string>();

            if (!Directory.Exists(ActualDirectory)) return;

            // The progress dialog is only shown when requested, and the same flag hides it again
            // after the loop.
            if (withWaitInformations)
                VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.Blue,
                    VPFieldbusGsdParserLanguageManager.Instance.GetText(100040013), 16.0, null, null);

            // Fills ImportGsdFiles with lowercased paths, which the extension checks below depend
            // on.
            SearchGsdFiles(ActualDirectory, withSubDirectories);

            // One parser instance is reused for every file.
            var parser = new global::Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile.VPGsdParser();

            foreach (string file in ImportGsdFiles)
            {
                try
                {
                    if (withWaitInformations)
                    {
                        VPDialogProviderFactory.DoProgressRefresh();
                    }

                    // Returning true stops parsing the remaining files; rows already built are
                    // kept, and the progress dialog is still hidden and the notifications still
                    // raised.
                    if (OnParseMessage(file))
                        break;

                    var gsdFile = new VPGsdFile(file);

                    // Invalid files are skipped without a row or a message.
                    if (!gsdFile.IsValid) continue;
                    parser.Parse(gsdFile);

                    VPGsdStation station = parser.GetStation(gsdFile);
                    var item = new VPGsdImportItem
                    {
                        ImportManager = this,
                        GsdStation = station,
                        Name = station.GsdType,
                        Order = station.OrderNumber,
                        Vendor = station.VendorName,
                        Type = station.StationType.ToString(),
                        Family = station.Slave_Family_Name,
                        GsdVersion = station.Description,
                        File = Path.GetFileName(file),
                        Path = Path.GetDirectoryName(file)
                    };

                    // The extension chooses the language text and LanguageId. Because the search
                    // only admits lowercase names starting with .gsd, .gsg or .gse, exactly one
                    // branch applies.
                    if (Path.GetExtension(file).StartsWith(".gsd"))
                    {
                        item.Language = VPFieldbusGsdParserLanguageManager.Instance.GetText(60500005);

                        item.LanguageId = 1000;
                    }
                    else if (Path.GetExtension(file).StartsWith(".gsg"))
                    {
                        item.Language = VPFieldbusGsdParserLanguageManager.Instance.GetText(60500007);
                        item.LanguageId = 1031;
                    }
                    else if (Path.GetExtension(file).StartsWith(".gse"))
                    {
                        item.Language = VPFieldbusGsdParserLanguageManager.Instance.GetText(60500006);
                        item.LanguageId = 1033;
                    }

                    // The station image is looked up beside the GSD file, first as .bmp, then as
                    // .dib; for ImageSource "abc" in folder D this tries D\abc.bmp, then
                    // D\abc.dib.
                    if (!string.IsNullOrEmpty(station.ImageSource))
                    {
                        string bitmapFile = item.Path + "\\" + station.ImageSource + ".bmp";
                        if (File.Exists(bitmapFile))
                        {
                            item.Image = System.Drawing.Image.FromFile(bitmapFile);
                        }
                        else
                        {
                            // ore check for .dib files
                            bitmapFile = item.Path + "\\" + station.ImageSource + ".dib";
                            if (File.Exists(bitmapFile))
                            {
                                item.Image = System.Drawing.Image.FromFile(bitmapFile);
                            }
                        }
                    }

                    // The installed state is set before the row becomes visible in ImportItems.
                    SetItemState(item);
                    ImportItems.Add(item);
                }
                catch (Exception e)
                {
                    // A failure on one file is reported and logged, and the loop continues with
                    // the next file.
                    new VPSystemException(this, "::GsdImportManager",
                        string.Format(
                            VPFieldbusGsdParserLanguageManager.Instance.GetText(60500009,
                                $"Error reading Gsd-file '{file}': {e.Message}"), file, e.Message)).Flush();

                    VPLoggingFunctions.Error(this, e.Message);
                    VPLoggingFunctions.Error(this, e.StackTrace);
                }
            }

            if (withWaitInformations)
                VPDialogProviderFactory.HideProgress();

            // Notifications are raised once after the whole scan, so bound views refresh a single
            // time.
            this.RaisePropertyChanged(p => p.ActualDirectory);
            this.RaisePropertyChanged(p => p.ImportItems);
            this.RaisePropertyChanged(p => p.IsValidToInstall);
        }

        public void ParseDirectoryAsynchron(string path, bool withSubDirectories = false)
        {
        }

        /// <summary>
        /// Installed rows get IsEnable false and the installed status text; all other rows are
        /// enabled and get the not-installed text.
        /// </summary>
        private void SetItemState(VPGsdImportItem item)
        {
            if (IsItemInstalled(item))
            {
                item.IsEnable = false;
                item.IsInstalled = true;
                item.InstallState = VPFieldbusGsdParserLanguageManager.Instance.GetText(100040017);
            }
            else
            {
                item.IsEnable = true;
                item.IsInstalled = false;
                item.InstallState = VPFieldbusGsdParserLanguageManager.Instance.GetText(100040018);
            }
        }

        /// <summary>
        /// Compares only file names, not folders, so a file with the same name in another folder
        /// counts as installed; the string comparison is exact, including case.
        /// </summary>
        private bool IsItemInstalled(VPGsdImportItem item)
        {
            if (VPGsdFileManager.Instance == null) return false;
            if (VPGsdFileManager.Instance.CacheEntries == null) return false;
            return
                VPGsdFileManager.Instance.CacheEntries.Any(cacheEntry => cacheEntry.File == item.File);
        }

        /// <summary>
        /// Runs recursively; ParseDirectory passes its own flag, and every nested call passes true,
        /// so the whole subtree below the start folder is searched.
        /// </summary>
        private void SearchGsdFiles(string path, bool withSubDirectories = true)
        {
            string[] arrAllFiles = null;
            // Get only files form the specified path.
            try
            {
                // A denied folder is reported and its files are skipped, but its subfolders are
                // still tried below.
                arrAllFiles = Directory.GetFiles(path);
            }
            catch (UnauthorizedAccessException ex)
            {
                new VPSystemException(this, "::GsdImportManager",
                    string.Format(VPFieldbusGsdParserLanguageManager.Instance.GetText(60500010,
                        $"Gsd-Import error: {ex.Message}"), ex.Message)).Flush();

                VPLoggingFunctions.Error(this, ex.Message);
                VPLoggingFunctions.Error(this, ex.StackTrace);
            }

            // Test the file name with all extensions.
            if (arrAllFiles != null)
            {
                foreach (string fileName in arrAllFiles)
                {
                    // Returning true ends only this folder's file loop; its subfolders are still
                    // visited, and each one is offered to the handler too.
                    if (OnParseMessage(fileName))
                        break;

                    string extension = Path.GetExtension(fileName);
                    if (extension == null) continue;
                    extension = extension.ToLower();
                    // Does the extension start with .GS we have found a Gsd-File.
                    if (!extension.StartsWith(".gs")) continue;
                    // Accepts extensions beginning with .gsd, .gsg or .gse; for example ".gse"
                    // passes and ".gsx" is rejected.
                    if (!extension.StartsWith(".gsd")
                        && !extension.StartsWith(".gsg")
                        && !extension.StartsWith(".gse")) continue;

                    // The full path is stored lowercased, and ParseDirectory later matches
                    // extensions on this form.
                    string tmp = fileName.ToLower();
                    string fileNameW = Path.GetFileName(tmp);
                    if (string.IsNullOrEmpty(fileNameW)) continue;
                    if (string.IsNullOrEmpty(fileNameW)) continue;

                    ImportGsdFiles.Add(tmp);
                }
            }

            // Also capture subdirectories.
            if (withSubDirectories)
            {
                string[] arrFolders = null;
                try
                {
                    arrFolders = Directory.GetDirectories(path);
                }
                catch (UnauthorizedAccessException ex)
                {
                    new VPSystemException(this, "::GsdImportManager",
                        string.Format(VPFieldbusGsdParserLanguageManager.Instance.GetText(60500011,
                            $"Error adding Gsd-file ({ex}) to list: {ex.StackTrace}"), ex, ex.StackTrace)).Flush();

                    VPLoggingFunctions.Error(this, ex.Message);
                    VPLoggingFunctions.Error(this, ex.StackTrace);
                }

                if (arrFolders != null)
                {
                    foreach (string folderName in arrFolders)
                    {
                        if (OnParseMessage(folderName))
                            break;

                        // Nested folders are searched depth-first, and their files are appended
                        // after the files of the current folder.
                        SearchGsdFiles(folderName, true);
                    }
                }
            }
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Returns false when nothing is subscribed, so scanning then always runs to the end.
        /// </summary>
        protected virtual bool OnParseMessage(string msg)
        {
            return ParseMessage != null && ParseMessage(msg);
        }

        #endregion

        /// <summary>
        /// Returns true only when no item threw, no target file was left in place, and at least one
        /// file was copied.
        /// </summary>
        public bool DoInstallSelectedGsdFiles()
        {
            bool success = true;
            int countInstalled = 0;

            VPLoggingFunctions.Debug(this, "Installing GSD files");
            string gsdPath = VPGsdFileManager.Instance.GsdPath;
            // Two checked rows with the same file name from different folders would copy to the
            // same target, so the method stops here before touching any file.
            if (SelectedItems.GroupBy(p => p.File).Count() != SelectedItems.Count())
            {
                VPDialogProviderFactory.ShowUserRequestDialog(
                    VPFieldbusGsdParserLanguageManager.Instance.GetText(60500024, "Duplicate selections."),
                    VPFieldbusGsdParserLanguageManager.Instance.GetText(60500025,
                        "The same file name under a different path has been selected at least twice in the list. Please unselect duplicates, and restart installation."),
                    null, null, EVPMessageButtons.Ok, "/Pelnolia.Icons;component/Basic/Warning_128.png");
                return false;
            }

            foreach (VPGsdImportItem item in SelectedItems)
            {
                try
                {
                    VPLoggingFunctions.Debug(this, "Install GSD file " + item.File);
                    string targetFile = Path.Combine(gsdPath, item.File);

                    // An installed file is only replaced after confirmation. With more than one
                    // row selected, the "InstallGsd" context lets a "don't show again" answer
                    // apply to the remaining rows.
                    if (IsItemInstalled(item))
                    {
                        if (UserConfirmationDialog(SelectedItems.Count() > 1 ? "InstallGsd" : null,
                            string.Format(
                                VPFieldbusGsdParserLanguageManager.Instance.GetText(60500012,
                                    "Gsd-file already exists.")),
                            string.Format(
                                VPFieldbusGsdParserLanguageManager.Instance.GetText(60500013,
                                    "Gsd-file '{0}' already exists. \nWould you like to replace the existing one with the one under \n'{1}'?"),
                                item.File, item.Path)))
                        {
                            bool overwriteReadOnly = false;
                            string targetImage = Path.Combine(gsdPath, item.GsdStation.ImageSource + ".bmp");
                            // Asks a second question when the installed GSD file, or its existing
                            // bitmap, is read-only.
                            if (File.GetAttributes(targetFile).HasFlag(FileAttributes.ReadOnly) ||
                                !string.IsNullOrEmpty(item.GsdStation.ImageSource) && File.Exists(targetImage) &&
                                File.GetAttributes(targetImage)
                                    .HasFlag(FileAttributes.ReadOnly))
                            {
                                if (UserConfirmationDialog(
                                    SelectedItems.Count() > 1 ? "ReadOnlyFlagGsd" : null,
                                    string.Format(
                                        VPFieldbusGsdParserLanguageManager.Instance.GetText(60500022,
                                            "File is readonly.")),
                                    string.Format(
                                        VPFieldbusGsdParserLanguageManager.Instance.GetText(60500023,
                                            "File(s) for Gsd '{0}' is readonly. Do you want to overwrite anyway?"),
                                        item.Name)))
                                {
                                    overwriteReadOnly = true;
                                }
                            }
                            // A read-only target without consent skips this row; with consent, its
                            // attributes are reset to Archive, which drops the read-only flag so
                            // the delete can succeed.
                            if (File.GetAttributes(targetFile).HasFlag(FileAttributes.ReadOnly))
                            {
                                if (overwriteReadOnly)
                                {
                                    File.SetAttributes(targetFile, FileAttributes.Archive);
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            // A read-only bitmap without consent skips the row before the GSD file
                            // is deleted, so nothing is removed.
                            if (!overwriteReadOnly && !string.IsNullOrEmpty(item.GsdStation.ImageSource) &&
                                File.Exists(targetImage) &&
                                File.GetAttributes(targetImage).HasFlag(FileAttributes.ReadOnly))
                            {
                                continue;
                            }
                            // Deleting the old file lets the copy branch below run for this row.
                            File.Delete(targetFile);
                            item.IsInstalled = false;

                            if (!string.IsNullOrEmpty(item.GsdStation.ImageSource) && File.Exists(targetImage))
                            {
                                if (File.GetAttributes(targetImage).HasFlag(FileAttributes.ReadOnly))
                                {
                                    if (overwriteReadOnly)
                                    {
                                        File.SetAttributes(targetImage, FileAttributes.Archive);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                File.Delete(targetImage);
                            }
                        }
                        else
                        {
                            // A declined replacement skips the row without changing success.
                            continue;
                        }
                    }

                    // When the target still exists, for example a same-named file that is not in
                    // the cache, nothing is copied and success becomes false.
                    if (!File.Exists(targetFile))
                    {
                        string sourceName = Path.Combine(item.Path, item.File);
                        VPLoggingFunctions.Debug(this,
                            $"Kopiere GSD Datei von {sourceName} nach {targetFile}");
                        // If a folder has the target's name, the file gets an "_01" suffix, e.g.
                        // "abc.gsd" becomes "abc_01.gsd", and item.File is updated to match.
                        if (Directory.Exists(targetFile))
                        {
                            string value = Path.GetFileNameWithoutExtension(targetFile);
                            value += "_01";
                            item.File = value + Path.GetExtension(targetFile);
                            targetFile = Path.Combine(gsdPath, item.File);
                        }
                        // Overwrites the target and then clears a copied read-only flag, so a
                        // later replacement can delete the file.
                        File.Copy(sourceName, targetFile, true);
                        if (File.GetAttributes(targetFile).HasFlag(FileAttributes.ReadOnly))
                        {
                            File.SetAttributes(targetFile, FileAttributes.Archive);
                        }

                        // Only a .bmp beside the source is copied; a .dib image found during the
                        // scan is not installed.
                        string baseBmpName = Path.Combine(item.Path, item.GsdStation.ImageSource + ".bmp");

                        if (File.Exists(baseBmpName))
                        {
                            string targetBmpName = Path.Combine(gsdPath, item.GsdStation.ImageSource + ".bmp");
                            File.Copy(baseBmpName, targetBmpName, true);
                            if (File.GetAttributes(targetBmpName).HasFlag(FileAttributes.ReadOnly))
                            {
                                File.SetAttributes(targetBmpName, FileAttributes.Archive);
                            }
                        }

                        item.IsInstalled = true;
                        countInstalled++;
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception ex)
                {
                    VPLoggingFunctions.Error(this,
                        "Error installing GSD Item " + item.File + " \n\r " + ex.Message + " \n\r " + ex.StackTrace);
                    new VPSystemException(this, "::DoInstallSelectedGsdmlFiles",
                        "Error installing GSD Item " + item.File + " \n\r " + ex.Message + " \n\r " + ex.StackTrace)
                        .Flush();
                    success = false;
                }
                finally
                {
                    // The image loaded during the scan is disposed after each row, whatever the
                    // outcome.
                    item.Image?.Dispose();
                }
            }

            // A run that copied no file reports failure even when nothing threw.
            if (countInstalled == 0)
                success = false;

            // Clears the checks and forgets the stored dialog answers, so the next install run
            // asks again.
            SelectedItems.ForEach(p => p.IsChecked = false);
            if (VPDialogProviderFactory.ListOfDialogContexts.ContainsKey("InstallGsd"))
            {
                VPDialogProviderFactory.ListOfDialogContexts.Remove("InstallGsd");
            }
            if (VPDialogProviderFactory.ListOfDialogContexts.ContainsKey("ReadOnlyFlagGsd"))
            {
                VPDialogProviderFactory.ListOfDialogContexts.Remove("ReadOnlyFlagGsd");
            }

            // The cache is rebuilt and reread so that IsItemInstalled and the catalog see the new
            // files; dependents are then notified through the dynamic event manager under a fixed
            // id.
            VPGsdFileManager.Instance.GenerateGsdCache();
            VPGsdFileManager.Instance.ReadGsdCache();

            VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, "{DA9E9210-4DA1-4CB6-8FC1-F236348080E2}");

            this.RaisePropertyChanged(p => p.ActualDirectory);
            this.RaisePropertyChanged(p => p.ImportItems);
            this.RaisePropertyChanged(p => p.IsValidToInstall);

            VPGsdFileManager.Instance.ActualCatalogItems();
            // States are recomputed after the cache refresh, so newly installed rows become
            // disabled.
            ImportItems.ForEach(SetItemState);

            return success;
        }

        /// <summary>
        /// Shows a yes/no dialog unless the context has a stored "don't show again" answer, in
        /// which case it returns true only if that stored answer was Yes. A null context always
        /// shows the dialog.
        /// </summary>
        private bool UserConfirmationDialog(string context, string header, string text)
        {
            if (context == null ||
                !VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) ||
                VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) &&
                !VPDialogProviderFactory.ListOfDialogContexts[context].DontShowAnymore)
            {
                if (VPDialogProviderFactory.ShowUserRequestDialog(header, text, null, null,
                    EVPMessageButtons.YesNo, "/Pelnolia.Icons;component/Basic/Help_128.png", context,
                    60500021) ==
                    EVPDialogButtonTypes.YesButton)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return
                                    VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) &&
                                    VPDialogProviderFactory.ListOfDialogContexts[context].DontShowAnymore &&
                                    VPDialogProviderFactory.ListOfDialogContexts[context].DialogResult ==
                                    EVPDialogButtonTypes.YesButton;
            }
        }

        #endregion
    }
}
