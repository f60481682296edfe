/*
 * Routes copy, paste, open and delete requests from project tree items to the object that owns
 * each item's UI, reached through ItemUI.ItemUIOwner. Each capability is probed by casting that
 * owner to a capability interface, and a null item, null ItemUI or owner without the interface
 * counts as not allowed. Deletion runs the owner's delete command through the shared command
 * manager, so the check and the action use the same command lookup. Deleting several items asks
 * the user once for the whole selection, then deletes each deletable item without further
 * questions.
 */
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using System.Linq;
using System.Collections.Generic;


namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Handler class for tree item actions like Delete Copy Move
  /// </summary>
  public class VPProjectTreeItemActionHandler : IVPProjectTreeItemActionHandler
  {
    #region Properties
    /// <summary>
    /// Gets or sets the global language manager.
    /// </summary>
    /// <value>
    /// The global language manager.
    /// </value>
    protected internal IVPLanguageManager GlobalLanguageManager = VPGlobalLanguageManager.Instance;
    /// <summary>
    /// Fetched from the binding manager on every access, so it follows whatever command manager the
    /// model view manager holds at that moment.
    /// </summary>
    protected internal IVPCommandManager CommandManager => VPBindingManager.Instance.ModelViewManager.CommandManager;

    #endregion

    #region IVPProjectTreeItemActionHandler implementations

    public bool CanNodeBeCopiedToClipboard(IVPTreeItem treeItem)
    {
      if (treeItem?.ItemUI?.ItemUIOwner is IVPTreeItemCopy copyable) return copyable.CanCopyItem();
      return false;
    }

    /// <summary>
    /// Returns true once at least one item is copyable and hands the whole selection, not just the
    /// copyable items, to the copy manager; a null list throws.
    /// </summary>
    public bool CopyNodesToClipboard(IList<IVPTreeItem> selectedItems)
    {
      if (selectedItems.Any(CanNodeBeCopiedToClipboard))
      {
        VPBindingManager.Instance.ProjectTreeActionManager?.ProjectTreeActionCopyManager?.CopyToClipboard(selectedItems);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Does not call CanPasteItem itself; that check is CanNodeBePastedFromClipboard.
    /// </summary>
    public void PasteNodeFromClipboard(IVPTreeItem treeItem)
    {
      if (treeItem?.ItemUI?.ItemUIOwner is IVPTreeItemPaste pasteable) pasteable.PasteItem();
    }

    public bool CanNodeBeOpened(IVPTreeItem treeItem)
    {
      if (treeItem?.ItemUI?.ItemUIOwner is IVPTreeItemOpen openable) return openable.CanOpenItem();
      return false;
    }

    public void OpenNode(IVPTreeItem treeItem)
    {
      if (treeItem?.ItemUI?.ItemUIOwner is IVPTreeItemOpen openable) openable.OpenItem();
    }

    /// <summary>
    /// Each item is checked again, so a mixed selection opens only the openable ones; if none
    /// qualifies, nothing opens and the result is false.
    /// </summary>
    public bool OpenNodes(IList<IVPTreeItem> selectedItems)
    {
      if (selectedItems.Any(CanNodeBeOpened))
      {
        foreach (var treeItem in selectedItems)
          if (CanNodeBeOpened(treeItem))
            OpenNode(treeItem);
        return true;
      }
      return false;
    }

    public bool CanNodeBePastedFromClipboard(IVPTreeItem treeItem)
    {
      if (treeItem?.ItemUI?.ItemUIOwner is IVPTreeItemPaste pasteable) return pasteable.CanPasteItem();
      return false;
    }

    /// <summary>
    /// Returns null for a missing ItemUI or an owner that is not IVPTreeItemDelete, which makes
    /// both delete methods treat the item as not deletable.
    /// </summary>
    private IVPCommand RetreiveDeleteCommand(IVPTreeItem treeItem)
    {
      if (treeItem != null && treeItem.ItemUI != null)
      {
        var deleteable = (treeItem.ItemUI.ItemUIOwner) as IVPTreeItemDelete;
        if (deleteable != null) return deleteable.DeleteCommand;
      }
      return null;
    }

    /// <summary>
    /// The command manager decides by the command's identifier name, with the owner passed as the
    /// executer.
    /// </summary>
    public bool CanNodeDelete(IVPTreeItem treeItem)
    {
      if (treeItem != null)
      {
        var command = RetreiveDeleteCommand(treeItem);

        if (command != null && treeItem.ItemUI != null)
          return CommandManager.CanExecuteCommand(treeItem.ItemUI.ItemUIOwner as IVPCommandExecuter, command.Identifier.Name);
      }

      return false;
    }

    /// <summary>
    /// Executes the command CanNodeDelete checks and passes the delete arguments on as its
    /// parameter; it does not test executability itself.
    /// </summary>
    public void DeleteNode(IVPTreeItem treeItem, IVPProjectTreeActionDeleteArguments projectTreeActionDeleteArguments)
    {
      if (treeItem != null)
      {
        var command = RetreiveDeleteCommand(treeItem);

        if (command != null && treeItem.ItemUI != null)
          CommandManager.ExecuteCommand(treeItem.ItemUI.ItemUIOwner as IVPCommandExecuter, command.Identifier.Name, projectTreeActionDeleteArguments);
      }
    }

    public bool DeleteNodes(IList<IVPTreeItem> selectedItems)
    {
      if (selectedItems.Any(CanNodeDelete))
      {
        // A single item is deleted with DeleteWithQuestion true and DeleteEverything false,
        // leaving confirmation to the command. Two or more share one dialog. The result is true
        // even if the user later cancels.
        if (selectedItems.Count == 1) DeleteNode(selectedItems.FirstOrDefault(), new VPProjectTreeActionDeleteArguments(true, false));
        if (selectedItems.Count > 1) DeleteNodesInternal(selectedItems);
        return true;
      }

      return false;
    }

    #endregion

    #region private methods

    private void DeleteNodesInternal(IList<IVPTreeItem> selectedTreeItems)
    {
      if (selectedTreeItems == null || !selectedTreeItems.Any())
      {
        return;
      }

      // With dependencies, a stronger warning is shown and the unused-content question is skipped,
      // so deleteEverythingWhichIsNotUsed stays false.
      var isBlockDependency = HasAnyBlockDependencies(selectedTreeItems);

      bool deleteEverythingWhichIsNotUsed = false;
      EVPDialogButtonTypes userRequestDialogResult;
      if (isBlockDependency)
      {
        userRequestDialogResult = VPDialogProviderFactory.ShowUserRequestDialog(GlobalLanguageManager.GetText(20501158, "@Delete elements.."),
          GlobalLanguageManager.GetText(20501163, "@The selection contains blocks which are called in other blocks!") + "\n" +
          GlobalLanguageManager.GetText(20501159, "@Do you want to delete all selected elements?"),
          GlobalLanguageManager.GetText(20501164, "@Caution! - confirming with \"Yes.\" will remove all selected elements from the project and the block calls become invalid."));
      }
      else
      {
        userRequestDialogResult = VPDialogProviderFactory.ShowUserRequestDialog(
         GlobalLanguageManager.GetText(20501158, "@Delete elements.."),
         GlobalLanguageManager.GetText(20501159, "@Do you want to delete all selected elements?"),
         GlobalLanguageManager.GetText(20501160, "@Caution! - confirming with \"Yes.\" will remove all selected elements from the project."));

        deleteEverythingWhichIsNotUsed = ShouldDeleteEveryThingWhichIsNotUsed(selectedTreeItems);
      }

      if (userRequestDialogResult == EVPDialogButtonTypes.YesButton)
      {
        foreach (var treeItem in selectedTreeItems)
        {
          // Undeletable items in the selection are skipped, and DeleteWithQuestion is false
          // because the user has already confirmed.
          if (CanNodeDelete(treeItem))
          {
            DeleteNode(treeItem, new VPProjectTreeActionDeleteArguments(false, deleteEverythingWhichIsNotUsed));
          }
        }
      }
    }

    /// <summary>
    /// Only the first item's content type counts: program blocks content triggers another dialog
    /// where Yes gives true; anything else gives false without asking.
    /// </summary>
    private bool ShouldDeleteEveryThingWhichIsNotUsed(IList<IVPTreeItem> selectedTreeItems)
    {
      var firstSelectedTreeItem = selectedTreeItems.FirstOrDefault();
      if (firstSelectedTreeItem != null)
      {
        var treeItemContent = firstSelectedTreeItem.ItemUI?.ItemUIOwner as IVPTreeItemContent;
        if (treeItemContent != null && treeItemContent.GetTypeOfElement() == EVPElementContentType.ProgramBlocksContent)
        {
          var userButtonType = VPGlobalLanguageManager.Instance.GetText(20500316);
          var beschreibungWarning = VPGlobalLanguageManager.Instance.GetText(20501124);
          var beschreibungInfo = VPGlobalLanguageManager.Instance.GetText(20501125);

          var dialogTypeResult = VPDialogProviderFactory.ShowUserRequestDialog(userButtonType, beschreibungWarning, beschreibungInfo);

          return dialogTypeResult == EVPDialogButtonTypes.YesButton;
        }
      }

      return false;
    }

    private bool HasAnyBlockDependencies(IList<IVPTreeItem> selectedTreeItems)
    {
      IList<IVPElement> vpElements = new List<IVPElement>();
      foreach (var selectedTreeItem in selectedTreeItems)
      {
        var treeItemBlock = selectedTreeItem?.ItemUI?.ItemUIOwner as IVPElement;
        if (treeItemBlock != null) vpElements.Add(treeItemBlock);
      }

      if (vpElements.Any())
      {
        // The first collected element, if it is an IVPBlockDependencyChecker, checks the whole
        // list; no elements or a non-checker first element means no dependencies.
        var blockDependencyChecker = vpElements.FirstOrDefault() as IVPBlockDependencyChecker;
        if (blockDependencyChecker != null) return blockDependencyChecker.HasBlockDependencies(vpElements);
      }
        
      return false;
    }
    #endregion
  }
}
