/*
 * Scans a folder for EtherCAT ESI XML files, marks which are already in the engine's ESI cache,
 * and installs the checked ones through the engine's ESI manager. ParseDirectory fills
 * ImportEsiFiles through the recursive SearchEsiFiles, then wraps each path in an import item
 * whose state comes from comparing its file name with CacheEntries. DoInstallSelectedEsiFiles
 * settles duplicates and overwrite questions, adds the files plus any referenced folder, rebuilds
 * the engine cache twice and reloads CacheEntries from the dialog view model's vendor list.
 * CacheEntries must be filled by the constructor before ParseDirectory or an install runs, since
 * both read it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using EcViewModel.DialogsVM;
using Pelnolia.Fieldbus.VPEtherCAT.Model;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.Fieldbus.VPEtherCAT.UI.Languages;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using EcResources;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPManagement;
using System.Collections.ObjectModel;
using System;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using DialogFactory = Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using System.Xml;
using System.Globalization;
using Pelnolia.VPSystem.VPManagement.Language;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
  /// <summary>
  /// Holds the state for picking ESI files to import and for listing installed ones, and raises
  /// property changes so bound views re-read that state.
  /// </summary>
  public class VPEsiManager : VPViewModelBase
  {
    /// <summary>
    /// Engine instance owned by this object; the ESI manager and both cache rebuilds in
    /// DoInstallSelectedEsiFiles work against it.
    /// </summary>
    private readonly EcEniEngine.EcEniEngineApp _eniEngine = new EcEniEngine.EcEniEngineApp();

    private readonly VPEthercatModel _ecModel;
    /// <summary>
    /// Supplies the vendor and file tree that ReadEsiCache flattens; it stays null when no global
    /// model exists at construction.
    /// </summary>
    private readonly EditEsiFilesDialogViewModel _ecViewModel;
    private readonly EcEniEngine.EcEsiManager _esiManager;

    /// <summary>
    /// Defaults to the path of the first cache entry; with an empty cache it stays null.
    /// </summary>
    public string EsiPath { get; set; }

    /// <summary>
    /// Folder last passed to ParseDirectory; it is also handed to the engine as the source
    /// directory on every AddEsi call.
    /// </summary>
    public string ActualDirectory { get; set; }

    public Collection<VPEsiImportItem> ImportItems { get; set; }

    /// <summary>
    /// Paths found by the last scan; ParseDirectory resets it and SearchEsiFiles only appends, so
    /// every recursion level collects into this one list.
    /// </summary>
    private List<string> ImportEsiFiles { get; set; }

    public Collection<VPEsiCacheEntry> CacheEntries { get; set; }

    /// <summary>
    /// True only when import items exist and at least one is checked; views are told to re-read it
    /// through OnSelectionChange.
    /// </summary>
    public bool IsValidToInstall
    {
      get
      {
        if (ImportItems == null)
        {
          return false;
        }
        if (ImportItems.Count == 0)
        {
          return false;
        }
        if (!ImportItems.Any(item => item.IsChecked))
        {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Re-filters ImportItems on every enumeration, so counting it and looping over it always
    /// reflect the checked items at that moment.
    /// </summary>
    public IEnumerable<VPEsiImportItem> SelectedItems
    {
      get
      {
        if (ImportItems == null)
        {
          yield break;
        }
        foreach (var item in ImportItems)
        {
          if (item.IsChecked)
          {
            yield return item;
          }
        }
      }
    }

    public VPEsiManager()
    {
      // The ESI manager is created first, so it exists even when no global model is available.
      _esiManager = EcEniEngine.EcEsiManager.Create(_eniEngine);
      _ecModel = VPEthercatInitializer.GlobalModelInstance;
      // Without a global model no dialog view model is built, the cache is not read, and
      // CacheEntries stays null.
      if (_ecModel == null)
      {
        return;
      }

      _ecViewModel = new EditEsiFilesDialogViewModel(_esiManager, _ecModel.EcMainDialogViewModel);
      ReadEsiCache();
      if (CacheEntries.Any())
      {
        EsiPath = CacheEntries[0].Path;
      }
    }

    /// <summary>
    /// Drops the cache list and, when this manager's model is no longer the current global
    /// instance, tells the model manager to kill that instance.
    /// </summary>
    internal void Clear()
    {
      if (CacheEntries != null)
      {
        CacheEntries.Clear();
        CacheEntries = null;
      }
      if (_ecModel != VPEthercatInitializer.GlobalModelInstance)
      {
        VPEthercatModelManager.Instance.KillInstance(_ecModel);
      }
    }

    public void OnSelectionChange()
    {
      RaisePropertyChanged("IsValidToInstall");
    }

    /// <summary>
    /// Flattens the vendor-to-file tree into one row per file with the device count as
    /// invariant-culture text; e.g. a vendor with two files of 3 and 5 devices gives two rows
    /// showing "3" and "5".
    /// </summary>
    private void ReadEsiCache()
    {
      CacheEntries = new Collection<VPEsiCacheEntry>();
      foreach (var vendor in _ecViewModel.Vendors)
      {
        foreach (var file in vendor.Files)
        {
          var item = new VPEsiCacheEntry
          {
            Vendor = vendor.Name,
            File = file.FileName,
            CountOfDevices = file.Devices.Count.ToString(CultureInfo.InvariantCulture),
            EsiFile = file
          };

          CacheEntries.Add(item);
        }
      }
      // The cache list page shows the new entries after an installation.
      RaisePropertyChanged("CacheEntries");
    }

    /// <summary>
    /// Replaces the import list with the ESI files found under path, optionally recursing and
    /// optionally showing a progress indicator refreshed once per file. A missing directory returns
    /// at once with empty lists and no change notifications; an exception during the scan is
    /// swallowed and items gathered so far are kept.
    /// </summary>
    internal void ParseDirectory(string path, bool withSubDirectories, bool withWaitInformations = false)
    {
      try
      {
        ActualDirectory = path;
        // Fresh collections are created before the existence check, so a bad path also clears the
        // previous results.
        ImportItems = new Collection<VPEsiImportItem>();
        ImportEsiFiles = new List<string>();

        if (!Directory.Exists(ActualDirectory))
        {
          return;
        }
        if (withWaitInformations)
        {
          DialogFactory.VPDialogProviderFactory.ShowProgress(ProgressAnimationColor.DarkBlue, VPEtherCATLanguageManager.Instance.GetText(100040013), 16, null, null);
        }
        SearchEsiFiles(ActualDirectory, withSubDirectories);
        foreach (var esiImportFile in ImportEsiFiles)
        {
          if (withWaitInformations)
          {
            DialogFactory.VPDialogProviderFactory.DoProgressRefresh();
          }
          var item = new VPEsiImportItem(esiImportFile) { EsiManager = this };
          // State is looked up in CacheEntries, which must already be loaded.
          SetItemState(item);
          ImportItems.Add(item);
        }
      }
      catch
      {
        // ignored
      }

      if (withWaitInformations)
      {
        DialogFactory.VPDialogProviderFactory.HideProgress();
      }
      RaisePropertyChanged("ActualDirectory");
      RaisePropertyChanged("ImportItems");
      RaisePropertyChanged("IsValidToInstall");
    }

    /// <summary>
    /// Installed items get IsEnable false plus the installed label, others the opposite; both
    /// branches set all three properties, so re-running this after an install overwrites stale
    /// state.
    /// </summary>
    private void SetItemState(VPEsiImportItem item)
    {
      if (IsItemInstalled(item))
      {
        item.IsEnable = false;
        item.IsInstalled = true;
        item.InstallState = VPEtherCATLanguageManager.Instance.GetText(100040017);
      }
      else
      {
        item.IsEnable = true;
        item.IsInstalled = false;
        item.InstallState = VPEtherCATLanguageManager.Instance.GetText(100040018);
      }
    }

    /// <summary>
    /// Matches on the File value alone, so the same name in a different folder counts as installed.
    /// </summary>
    private bool IsItemInstalled(VPEsiImportItem item)
    {
      foreach (var entry in CacheEntries)
      {
        if (entry.File == item.File)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Appends every file whose extension begins with .xml and whose XML root is EtherCATInfo, then
    /// recurses into subfolders when asked; folders that deny access are skipped instead of ending
    /// the scan.
    /// </summary>
    private void SearchEsiFiles(string path, bool withSubDirectories = true)
    {
      string[] files = null;
      try
      {
        files = Directory.GetFiles(path);
      }
      catch (UnauthorizedAccessException)
      {
      }
      if (files != null)
      {
        foreach (var filePath in files)
        {
          // The cheap extension check runs first so only XML-like files get fully parsed by
          // IsEsiFile.
          if (Path.GetExtension(filePath).ToLower().StartsWith(".xml") && IsEsiFile(filePath) && !string.IsNullOrEmpty(Path.GetFileName(filePath)))
          {
            ImportEsiFiles.Add(filePath);
          }
        }
      }
      if (withSubDirectories)
      {
        try
        {
          foreach (string directory in Directory.GetDirectories(path))
          {
            // Recursion always passes true, so once enabled the scan has no depth limit.
            this.SearchEsiFiles(directory, true);
          }
        }
        catch (UnauthorizedAccessException)
        {
        }
      }
    }

    /// <summary>
    /// Returns true when at least one file was handed to the engine and none of them produced a
    /// reported install problem.
    /// </summary>
    internal bool DoInstallSelectedEsiFiles()
    {
      var actionExecutedSuccessfully = false;

      // Grouping by bare file name catches the same name checked in two folders, e.g. a\x.xml and
      // b\x.xml give one group for two items, and the install is refused before anything changes.
      if (SelectedItems.GroupBy(p => Path.GetFileName(p.FullPath)).Count() != SelectedItems.Count())
      {
        DialogFactory.VPDialogProviderFactory.ShowUserRequestDialog(VPEtherCATLanguageManager.Instance.GetText(61500043, "Duplicate selections."), VPEtherCATLanguageManager.Instance.GetText(61500044, "The same file name under a different path has been selected at least twice in the list. Please unselect duplicates, and restart installation."), null, null, EVPMessageButtons.OK, "/Pelnolia.Icons;component/Basic/Warning_128.png", null, 0);
        return false;
      }

      var fileInstallForce = new List<VPEsiImportItem>();

      foreach (var item in SelectedItems)
      {
        // Already-installed files need confirmation; with several items selected the dialog gets a
        // context key so a stored "don't show anymore" answer is reused for the rest of this run.
        if (IsItemInstalled(item))
        {
          if (UserConfirmationDialog(SelectedItems.Count() > 1 ? "InstallEsi" : null, VPEtherCATLanguageManager.Instance.GetText(61500038, "Esi-file \"" + item.File + "\" already exists."),
                                      string.Format(VPEtherCATLanguageManager.Instance.GetText(61500039, "Esi-file '{0}' already exists. \nWould you like to replace the existing one with the one under \n'{1}'?"), Path.GetFileName(item.FullPath), item.Path)))
          {
            // The existing copy is looked up by bare file name and deleted before the new one is
            // added.
            var fileToDelete = _esiManager.FindEsi(Path.GetFileName(item.FullPath));
            if (!string.IsNullOrEmpty(fileToDelete))
            {
              // A read-only existing copy needs a second confirmation; declining skips this item
              // entirely.
              if (File.GetAttributes(fileToDelete).HasFlag(FileAttributes.ReadOnly))
              {
                if (!UserConfirmationDialog(SelectedItems.Count() > 1 ? "ReadOnlyFlagEsi" : null, VPEtherCATLanguageManager.Instance.GetText(61500041, "File is readonly."), string.Format(VPEtherCATLanguageManager.Instance.GetText(61500042, "File '{0}' is readonly. Do you want to overwrite anyway?"), Path.GetFileName(item.FullPath))))
                {
                  continue;
                }

                // get rid of any exception by setting the file attribute to archive (only if user was alerted before!)
                File.SetAttributes(fileToDelete, FileAttributes.Archive);
              }

              _esiManager.DeleteEsi(fileToDelete);
            }

            // Keeps at most one entry per file name in the install list, the latest confirmed item
            // winning.
            fileInstallForce.RemoveAll(p => Path.GetFileName(p.FullPath) == Path.GetFileName(item.FullPath));
            fileInstallForce.Add(item);
          }
        }
        else
        {
          fileInstallForce.Add(item);
        }
      }


      var filesToInstall = fileInstallForce.Select(esiImportItem => esiImportItem.FullPath).ToArray();

      // now install new Esi files
      AddEsiFiles(filesToInstall);

      // Success is provisional here; any file reported with problems below turns it back to false.
      if (filesToInstall.Any())
      {
        actionExecutedSuccessfully = true;
      }

      // Unchecking every item also empties SelectedItems, since it is evaluated lazily.
      ImportEsiFiles.Clear();
      SelectedItems.ForEach(p=>p.IsChecked = false);

      // clean dialog
      if(DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.ContainsKey("InstallEsi"))
        DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.Remove("InstallEsi");
      // Removing both context keys drops remembered answers, so the next install asks again.
      if (DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.ContainsKey("ReadOnlyFlagEsi")) 
        DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.Remove("ReadOnlyFlagEsi");

      // rebuild esi file cache
      EcEniEngine.EcEsiManager.AddEsiResult res = new EcEniEngine.EcEsiManager.AddEsiResult(filesToInstall);
      // The first rebuild passes a null reference handler; per-file problems are then read from
      // the result object built from the same paths.
      EcEniEngine.EcEsiCache.Instance.BuildCache(this._eniEngine, VPLanguageManager.Instance.ActiveLanguageKey.Key.ToString(CultureInfo.InvariantCulture), (EcEniEngine.EcEsiManagerEsiReferenceHandler)null);
      // Each file's entries are checked for three problem kinds, each formatting a localized
      // message with the entry's arguments; a later matching entry overwrites an earlier message.
      foreach (var file in res.Files)
      {
        var error = false;
        var errString = string.Empty;
        foreach (var entry in file.Enties)
        {
          switch (entry.Type)
          {
            case EcEniEngine.EcEsiManager.AddEsiResult.EType.OldImageFile:
              errString = string.Format(EcResources.Language.EcLanguageManager.Instance[825].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2]);
              error = true;
              break;
            case EcEniEngine.EcEsiManager.AddEsiResult.EType.ParameterSizeNotSpecified:
              errString = string.Format(EcResources.Language.EcLanguageManager.Instance[845].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2], entry.ArgList[3]);
              error = true;
              break;
            case EcEniEngine.EcEsiManager.AddEsiResult.EType.NotAllImagesLoaded:
              errString = string.Format(EcResources.Language.EcLanguageManager.Instance[826].Text, Path.GetFileName(file.Name), entry.ArgList[0], entry.ArgList[1], entry.ArgList[2], Path.GetFileName((string)entry.ArgList[3]));
              error = true;
              break;
          }
        }
        // A file with a problem is reported to the user, removed again from the engine, and makes
        // the whole call return false.
        if (error)
        {
          var exception = new VPSystemException(this, "VPEsiManager::DoInstallSelectedEsiFiles", errString);
          exception.ShowError();
          _esiManager.DeleteEsi(_esiManager.FindEsi(file.Name));
          actionExecutedSuccessfully = false;
        }
      }
      // second build to ensure we refresh the references in the EsiFile objects
      EcEniEngine.EcEsiCache.Instance.BuildCache(this._eniEngine, VPLanguageManager.Instance.ActiveLanguageKey.Key.ToString(CultureInfo.InvariantCulture), new EcViewModel.DialogsVM.EditEsiFilesDialogViewModel.EmptyReferenceHandler());
      // Refreshes the vendor tree from the rebuilt cache, then re-flattens it so IsItemInstalled
      // sees the new files.
      _ecViewModel.RebuildList();
      ReadEsiCache();

      VPEsiFileManager.Instance.GenerateCatalogItems();

      // Fires a registered dynamic event through the binding manager so other listeners can react
      // to the changed ESI set.
      VPDynamicEventManager.Instance.InvokeHandler(VPBindingManager.Instance, "{DA9E9210-4DA1-4CB6-8FC1-F236348080E2}");

      RaisePropertyChanged("ActualDirectory");
      RaisePropertyChanged("ImportItems");
      RaisePropertyChanged("IsValidToInstall");
      // Item states are recomputed after CacheEntries is reloaded, so newly installed files show
      // as installed.
      ImportItems.ForEach(SetItemState);

      return actionExecutedSuccessfully;
    }

    /// <summary>
    /// Each file is added first, then any folder it references.
    /// </summary>
    private void AddEsiFiles(IEnumerable<string> files)
    {
      foreach (var file in files)
      {
        this.AddEsiFile(file);
        this.AddAdditionalFiles(file);
      }
    }

    /// <summary>
    /// Throws on an empty name or a missing file; a file the engine already finds is left
    /// untouched.
    /// </summary>
    private void AddEsiFile(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        throw new ArgumentNullException("fileName");
      }
      if (!File.Exists(fileName))
      {
        throw new FileNotFoundException("File not found.", fileName);
      }
      if (!string.IsNullOrEmpty(_esiManager.FindEsi(fileName)))
      {
        return;
      }
      _esiManager.AddEsi(fileName, this.ActualDirectory);
    }

    /// <summary>
    /// Reads the ESI XML up to the first DictionaryFile or InfoReference element with text, keeps
    /// only that value's folder name, and adds every file in the same-named folder beside the ESI
    /// file; e.g. C:\esi\dev.xml referencing Info\dev.bin adds every file in C:\esi\Info.
    /// </summary>
    private void AddAdditionalFiles(string fileName)
    {
      if (string.IsNullOrWhiteSpace(fileName))
      {
        throw new ArgumentNullException("fileName");
      }
      if (!File.Exists(fileName))
      {
        throw new FileNotFoundException("File not found.", fileName);
      }
      var destinationDirPath = string.Empty;
      using (var reader = new XmlTextReader(fileName))
      {
        while (reader.Read())
        {
          var name = reader.Name;
          if (name == "DictionaryFile" || name == "InfoReference")
          {
            // ReadString returns the element's text content; the loop stops at the first non-empty
            // value.
            destinationDirPath = reader.ReadString();
          }
          if (!string.IsNullOrWhiteSpace(destinationDirPath))
          {
            break;
          }
        }
      }
      if (string.IsNullOrWhiteSpace(destinationDirPath))
      {
        return;
      }
      var info = new FileInfo(destinationDirPath);
      var master = new FileInfo(fileName);
      if (master.Directory == null || info.Directory == null)
      {
        return;
      }
      string[] files;
      try
      {
        files = Directory.GetFiles(Path.Combine(master.Directory.FullName, info.Directory.Name));
      }
      catch (Exception)
      {
        return;
      }
      if (!files.Any())
      {
        return;
      }
      foreach (var file in files)
      {
        _esiManager.AddEsi(file, this.ActualDirectory);
      }
    }

    /// <summary>
    /// Parses the whole file and accepts it only when its root element is EtherCATInfo; malformed
    /// or unreadable XML counts as not an ESI file.
    /// </summary>
    private bool IsEsiFile(string file)
    {
      try
      {
        var doc = new XPathDocument(file);
        return doc.CreateNavigator().SelectSingleNode("EtherCATInfo") != null;
      }
      catch (Exception)
      {
        // do nothing
      }
      return false;
    }

    /// <summary>
    /// Shows a Yes/No dialog unless the context holds a stored "don't show anymore" flag, in which
    /// case the stored answer is reused: Yes gives true, anything else false. A null context always
    /// shows the dialog.
    /// </summary>
    private bool UserConfirmationDialog(string context, string header, string text)
    {
      if (context == null || !DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) || DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) && !DialogFactory.VPDialogProviderFactory.ListOfDialogContexts[context].DontShowAnymore) 
      {
        if (DialogFactory.VPDialogProviderFactory.ShowUserRequestDialog(header, text, null, null, EVPMessageButtons.YesNo, "/Pelnolia.Icons;component/Basic/Help_128.png", context, 61500040) == EVPDialogButtonTypes.YesButton)
          return true;

        return false;
      }
      if (DialogFactory.VPDialogProviderFactory.ListOfDialogContexts.ContainsKey(context) && DialogFactory.VPDialogProviderFactory.ListOfDialogContexts[context].DontShowAnymore && DialogFactory.VPDialogProviderFactory.ListOfDialogContexts[context].DialogResult == EVPDialogButtonTypes.YesButton)
      {
        return true;
      }
      return false;
    }

  }
}
