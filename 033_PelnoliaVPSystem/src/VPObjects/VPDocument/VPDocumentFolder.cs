/*
 * Models a documents folder in the project tree that holds text documents and nested document
 * folders, and is built by a factory creator whenever item data matches its class, type and
 * category. On construction it sets its icons and name and registers its commands. A folder owned
 * directly by a project cannot be renamed, takes a fixed localized name and follows language
 * changes; disposal undoes these registrations. Tree commands arrive through ExecuteCommand, which
 * adds a subfolder from a template, deletes the folder after confirmation, renames it or forwards
 * the command to the event manager. Deletion and Exchange both recurse through subfolders before
 * handling documents.
 */
namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
  #region using
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Media.Imaging;
  using Pelnolia.VPSystem.VPFunctions;
  using Pelnolia.VPSystem.VPManagement;
  using Pelnolia.VPSystem.VPManagement.CommandManagement;
  using Pelnolia.VPSystem.VPManagement.DialogFactory;
  using Pelnolia.VPSystem.VPManagement.Language;
  using Pelnolia.VPSystem.VPManagement.Logging;
  using Pelnolia.VPSystem.VPObjects.VPActionObjects;
  using Pelnolia.VPSystem.VPObjects.VPData;
  using Pelnolia.VPSystem.VPObjects.VPElements;
  using Pelnolia.VPSystem.VPObjects.VPFolders;
  using Pelnolia.VPSystem.VPObjects.VPFactories;
  using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
  using Pelnolia.VPSystem.VPTypes.Enumeration;
  using Pelnolia.VPSystem.VPTypes.Extension;
  #endregion using

  public class VPDocumentFolder : VPElement, IVPDocumentOwner, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IVPTreeItemExtension, IVPFolderOwner, IVPExchangeable, IVPTreeItemRename, IVPTreeItemTooltipOwner, IVPTreeItemDelete
  {
    #region Fields
    /// <summary>
    /// ExecuteCommand's switch and the DeleteCommand lookup both use this name, so the two always
    /// refer to the same command.
    /// </summary>
    private const string DeleteCommandName = "deleteFolder";
    /// <summary>
    /// Filled on the first read of Commands and reused afterwards.
    /// </summary>
    private IVPCommands _commands;
    #endregion Fields

    #region Creator
    /// <summary>
    /// Until this runs, the factory has no creator for this data, so it cannot build a document
    /// folder from it; the factory's registration result is returned.
    /// </summary>
    public static bool RegisterCreator()
    {
      return VPItemFactory.Instance.RegisterCreator(new VPDocumentFolderCollectionCreator());
    }

    #endregion Creator

    #region Properties
    private IVPLanguageManager LanguageManager
    {
      get { return VPSystemLanguageManager.Instance; }
    }
    #endregion Properties

    #region Constructor
    /// <summary>
    /// Initialize runs after the base constructor, because CanRename reads ItemOwner, which that
    /// constructor sets.
    /// </summary>
    public VPDocumentFolder(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject) : base(owner, data, ownerProject)
    {
      Initialize();
    }

    private void Initialize()
    {
      ItemUI.ImageSource = "/Pelnolia.Icons;component/Environment/DokumentClosed_16.png";
      ItemUI.ExpandedImageSource = "/Pelnolia.Icons;component/Environment/DokumentOpen_16.png";
      ItemUI.ItemTree.IsVisible = true;
      ItemUI.ItemTree.HelpTopic = "s7s.FolderDocumentation";
      // A project-level folder always shows the localized fixed name, replacing any stored name; a
      // nested folder keeps its stored name unless it is empty.
      if (!CanRename)
      {
        ItemData.Configurations.Name = LanguageManager.GetText(5000021, "@Dokumentation");
      }

      if (string.IsNullOrEmpty(ItemData.Configurations.Name))
      {
        ItemData.Configurations.Name = LanguageManager.GetText(5000020, "@Text Dokumente");
      }

      // Balanced by UnregisterCommands in both OnDispose and DeleteFolder.
      VPBindingManager.Instance.ModelViewManager.CommandManager.RegisterCommands(this, null);
      if (!CanRename)
      {
        // Only the non-renamable folder follows language changes; OnDispose removes the handler
        // under the same CanRename test, so the owner must not change in between.
        VPDynamicEventManager.Instance.RegisterHandler(VPLanguageManager.Instance, "{6C4ED2A3-3299-4D65-98D5-C13877347063}", RefreshCaptions);
      }
    }
    #endregion Constructor

    #region DisposeAble member
    protected override void OnDispose()
    {
      UnregisterCommands();
      if (!CanRename)
      {
        VPDynamicEventManager.Instance.UnregisterHandler(VPLanguageManager.Instance, "{6C4ED2A3-3299-4D65-98D5-C13877347063}", RefreshCaptions);
      }

      base.OnDispose();
    }
    #endregion DisposeAble member

    #region Command Operation
    private void UnregisterCommands()
    {
      VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(this);
    }
    #endregion Command Operation

    #region Language Operation
    /// <summary>
    /// Called on a language change to reapply the localized fixed name.
    /// </summary>
    private void RefreshCaptions()
    {
      if (!CanRename)
      {
        ItemData.Configurations.Name = LanguageManager.GetText(5000021, "@Dokumentation");
      }
    }
    #endregion Language Operation


    #region Item Operation
    /// <summary>
    /// Adds an already-built element as a child: it marks the element as new, rewrites the relation
    /// keys of its whole data subtree and appends it to SubItems. It returns false for null, for
    /// example when the factory result was not a VPElement.
    /// </summary>
    private bool Append(VPElement symbolTable)
    {
      if (symbolTable != null)
      {
        symbolTable.SetObjectAsNew(true);
        // The owner keys are copied from this folder's own data, so the whole subtree shares this
        // folder's owner, while the parent keys point to this folder.
        EvaluateRelations(ItemData.Data.GetGuidValue("ownerid"), ItemData.Data.GetValue<int>("ownerlink"),
                          ItemData.DataGuid, ItemData.DataLink, symbolTable.ItemData, ItemData);
        SubItems.Add(symbolTable);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Walks the data tree depth first and stamps the same owner on every node, with each node's
    /// immediate parent as its parent. Example: folder F, owned by P, appends document D with child
    /// C; D gets owner P and parent F, and C gets owner P and parent D.
    /// </summary>
    private static void EvaluateRelations(Guid ownerId, int ownerLink, Guid parentId, int parentLink, IVPItemDataObject dataObj, IVPItemDataObject parent)
    {
      if (dataObj == null)
      {
        return;
      }

      dataObj.Parent = parent;
      dataObj.Data.SetValue("ownerid", ownerId);
      dataObj.Data.SetValue("ownerlink", ownerLink);
      dataObj.Data.SetValue("parentid", parentId);
      dataObj.Data.SetValue("parentlink", parentLink);
      foreach (IVPItemDataObject child in dataObj.SubObjects)
      {
        EvaluateRelations(ownerId, ownerLink, dataObj.DataGuid, dataObj.DataLink, child, dataObj);
      }
    }
    #endregion Item Operation

    #region IVPDocumentOwner member
    /// <summary>
    /// Obsolete items are left out, so deleted documents vanish from counts and Exchange; the query
    /// is evaluated again on each enumeration.
    /// </summary>
    public IEnumerable<IVPS7Document> Documents
    {
      get
      {
        return SubItems.OfType<IVPS7Document>().Where(item => item.ItemData.Status != EVPItemStatus.Obsolete).Select(item => item);
      }
    }
    #endregion

    #region IVPTreeItemExtension member
    public string TreeCaption
    {
      get
      {
        // A stored name of "documents" is shown as the localized default caption.
        if (ItemData != null && ItemData.Configurations.Name != "documents")
        {
          return ItemData.Configurations.Name;
        }

        return LanguageManager.GetText(5000020, "@Text Dokumente");
      }
    }

    public IEnumerable<object> TreeItems
    {
      get { return null; }
    }

    public IEnumerable<VPObject> TreeBusinessItems
    {
      get { return null; }
    }
    #endregion IVPTreeItemExtension member

    #region Folder operation
    /// <summary>
    /// The factory receives this folder as owner; null is returned when it yields no VPElement.
    /// </summary>
    public VPElement AddItem(IVPItemDataObject data)
    {
      var newItem = VPItemFactory.Instance.CreateItem(this, data, OwnerProject) as VPElement;
      return Append(newItem) ? newItem : null;
    }

    public bool AddItem(VPElement child)
    {
      return Append(child);
    }

    /// <summary>
    /// Accepts any data without checking it.
    /// </summary>
    public override bool TestAddItem(IVPItemDataObject data)
    {
      return true;
    }

    public bool TestAddItem(VPElement child)
    {
      return true;
    }
    #endregion Folder operation

    #region IVPCommandsProvider Member
    /// <summary>
    /// Null when no generated command is flagged as main.
    /// </summary>
    public IVPCommand MainCommand
    {
      get { return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
    }

    public IVPCommands Commands
    {
      get
      {
        return _commands ?? (_commands = VPBindingManager.Instance.ModelViewManager.CommandManager.Factory.GenerateCommands(this));
      }
    }
    #endregion

    #region IVPCommandExecuteProvider member
    /// <summary>
    /// Adding a folder or document is always allowed, as is a null command; every other command,
    /// such as delete or rename, is disabled for a folder owned directly by a project.
    /// </summary>
    public bool CanExecuteCommand(IVPCommand command, object parameter)
    {
      if (command != null)
      {
        switch (command.Identifier.Name)
        {
          case "addFolder":
          case "addDocument":
            return true;
          default:
            return !(ItemOwner is IVPProject);
        }
      }

      return true;
    }

    public void ExecuteCommand(IVPCommand command, object parameter)
    {
      if (command == null)
      {
        return;
      }

      switch (command.Identifier.Name)
      {
        case "addFolder":
          var folderTemplate = VPDocumentTemplateExtension.GetDocumentFolderTemplate(ItemData.DataManager, ItemData.Accessor.DataSource.ConnectorBase);
          // The template is cloned so that each new folder gets its own data; the default name is
          // set only after the append succeeds.
          var item = AddItem((IVPItemDataObject)folderTemplate.Clone(VPAccessorDataContext.EVPDataSourceBaseContext.Item, true));
          if (item != null)
          {
            item.ItemData.Configurations.Name = LanguageManager.GetText(100001501, "@Neuer Ordner");
          }

          break;
        case DeleteCommandName:

          // The folder and its whole content are deleted only when the user answers Yes.
          if (VPDialogProviderFactory.ShowUserRequestDialog(LanguageManager.GetText(5000022, "@Dokumentenordner löschen.."), 
            string.Format(LanguageManager.GetText(5000023, "@Möchten Sie den Dokumentenordner {0} löschen?"), TreeCaption),
            LanguageManager.GetText(5000024, "@Achtung! - Wenn Sie mit Ja bestätigen wird der Dokumentenordner mit allen Unterordner und Dokumenten persistent aus dem Projekt entfernt."),
            null,
            EVPMessageButtons.YES_NO, "/Pelnolia.Icons;component/Basic/Help_128.png") == EVPDialogButtonTypes.YesButton)
          {
            DeleteFolder();
          }
          break;
        case "rename":
          VPModelCommands.ProjectTreeNodeRename.Execute(this, null);
          break;
        default:
          // Every other command, including addDocument, is passed to the event manager; without
          // one it is silently ignored.
          if (VPBindingManager.Instance.ModelViewManager.EventManager != null)
          {
            VPBindingManager.Instance.ModelViewManager.EventManager.OnItemAction(this, command);
          }
          break;
      }
    }
    #endregion IVPCommandExecuteProvider member

    #region Delete Operation
    /// <summary>
    /// Marks this folder obsolete and deleted before cascading into its children, then detaches it
    /// from its owner and drops its command registration; the object itself is not disposed here.
    /// </summary>
    protected void DeleteFolder()
    {
      ItemData.Status = EVPItemStatus.Obsolete;
      this.SetObjectAsDeleted();
      DeleteContent();
      ItemOwner.SubItems.Remove(this);
      UnregisterCommands();
    }

    private void DeleteContent()
    {
      // The children are copied to arrays first, because a deleted child folder removes itself
      // from its owner's SubItems while the loop is running.
      foreach (var childFolder in SubItems.OfType<VPDocumentFolder>().ToArray())
      {
        childFolder.DeleteFolder();
      }

      foreach (var childDocument in SubItems.OfType<VPS7TextDocument>().ToArray())
      {
        childDocument.DeleteDocument();
      }
    }
    #endregion Delete Operation

    #region IVPTreeItemRename member

    /// <summary>
    /// False only when the owner is a project; this drives the fixed name, the language handler,
    /// the command availability and the F2 tooltip line.
    /// </summary>
    public bool CanRename
    {
      get { return !(ItemOwner is IVPProject); }
    }

    /// <summary>
    /// Returns false only when there is no data. An unchanged name returns true without raising a
    /// notification; otherwise the name is stored and the tree caption is refreshed.
    /// </summary>
    public bool Rename(string oldName, string newName)
    {
      if (ItemData == null)
      {
        return false;
      }

      if (!Equals(oldName, newName))
      {
        ItemData.Configurations.Name = newName;
        this.RaisePropertyChanged(p => p.TreeCaption);
      }

      return true;
    }
    #endregion  IVPTreeItemRename member

    #region IVPTreeItemDelete Member
    public IVPCommand DeleteCommand
    {
      get { return Commands.GetCommandByName(DeleteCommandName); }
    }
    #endregion

    #region IVPTreeItemTooltipOwner member
    public string TooltipHeader
    {
      get
      {
        return LanguageManager.GetText(5000020, "@Text Dokumente");
      }
    }

    public string TooltipMessage
    {
      get
      {
        return string.Format("{0} - {1}", LanguageManager.GetText(5000026, "@Ordner"), TreeCaption);
      }
    }

    public string TooltipDescription
    {
      get
      {
        // Counts only non-obsolete documents.
        return string.Format("{0}\t: {1}", LanguageManager.GetText(5000027, "@Anzahl der Dokumente:"), Documents.Count());
      }
    }

    public string TooltipRemark
    {
      get
      {
        // For a non-renamable folder, the line after the newline is empty.
        return string.Format("{0}\n{1}", LanguageManager.GetText(5000028, "@Rechte Maustaste - Öffnen des Kontextmenüs"), CanRename ? LanguageManager.GetText(5000029, "@F2 Taste - Ordner umbenennen") : string.Empty);
      }
    }

    public BitmapSource TooltipPreviewImage
    {
      get { return null; }
    }
    #endregion IVPTreeItemTooltipOwner member

    #region Exchange Operation
    /// <summary>
    /// Stops at the first failure, logs it and returns false, checking in this order: subfolders,
    /// then non-obsolete documents, then validation of this folder's data against its SubItems.
    /// </summary>
    public bool Exchange()
    {
      foreach (var folder in SubItems.OfType<IVPDocumentOwner>().Where(tables => !tables.Exchange()))
      {
        VPLoggingFunctions.Write(this, string.Format("Exchanging the folder content of document collection {0} is failed", folder.Name), VPLogCategory.ProjectLog);
        return false;
      }

      foreach (var document in Documents.Where(table => !table.Exchange()))
      {
        VPLoggingFunctions.Write(this, string.Format("Exchanging document data {0} is failed", document.Name), VPLogCategory.ProjectLog);
        return false;
      }

      if (!ItemData.Validate(SubItems))
      {
        VPLoggingFunctions.Write(this, string.Format("Validate of document collection {0} is failed", Name), VPLogCategory.ProjectLog);
        return false;
      }

      return true;
    }

    #endregion Exchange Operation

    #region VPDocumentFolderCollectionCreator
    private class VPDocumentFolderCollectionCreator : VPItemFactoryCreator
    {
      public override VPItem Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
      {
        if (data == null)
        {
          return null;
        }

        // All three values must match; any other data, or null data, makes this creator return
        // null.
        if (data.ItemClass.Value == "item" && data.ItemType.Value == "documents" && data.ItemCategory.Value == "elementCollection")
        {
          return new VPDocumentFolder(owner, data, ownerProject);
        }

        return null;
      }
    }
    #endregion VPDocumentFolderCollectionCreator
  }
}
