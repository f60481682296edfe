/*
 * Flags that say where a command appears: main menu, main quick bar, tree, context menu, quick
 * commands and the project, catalog and property-tree toolbars. All start false, and the group
 * queries filter children by them. Setters notify through PropertyChanged only on an actual
 * change, except IsQuickCommand.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Runtime.CompilerServices;

    public sealed class VPCommandUiPlacement : VPCommandPropertyChanged, IVPCommandUiPlacement
    {
         private bool _isMainMenu = false;
         private bool _isMainQuickCommand = false;
         private bool _isTree = false;
         private bool _isContextMenu = false;
         private bool _isQuickCommand = false;
         private bool _isProjectToolbarCommand = false;
         private bool _isCatalogToolbarCommand = false;
         private bool _isPropertyTreeToolbarCommand = false;

         /// <summary>
         /// Set by the separator constructor; MainMenuCommands filters a group's direct children on
         /// this flag.
         /// </summary>
         public bool IsMainMenu
         {
             get { return _isMainMenu; }
             set
             {
                 if (_isMainMenu == value)
                 {
                    return;
                 }

                 _isMainMenu = value;
                 RaisePropertyChanged("IsMainMenu");
             }
         }
         /// <summary>
         /// Read by MainQuickCommands and HasMainQuickCommands, and cleared by DisableComplete.
         /// </summary>
         public bool IsMainQuickCommand
         {
             get { return _isMainQuickCommand; }
             set
             {
                 if (_isMainQuickCommand == value)
                 {
                    return;
                 }
                 _isMainQuickCommand = value;
                 RaisePropertyChanged("IsMainQuickCommand");
             }
         }
         /// <summary>
         /// Cleared by DisableComplete along with the menu, context-menu and quick flags.
         /// </summary>
         public bool IsTree
         {
             get { return _isTree; }
             set
             {
                 if (_isTree == value)
                 {
                    return;
                 }
                 _isTree = value;
                 RaisePropertyChanged("IsTree");
             }
         }
         public bool IsContextMenu
         {
             get { return _isContextMenu; }
             set
             {
                 if (_isContextMenu == value)
                 {
                    return;
                 }

                 _isContextMenu = value;
                 RaisePropertyChanged("IsContextMenu");
             }
         }
         /// <summary>
         /// Selects entries for ProjectToolbarCommands; DisableComplete does not reset it.
         /// </summary>
         public bool IsProjectToolbarCommand
         {
             get { return _isProjectToolbarCommand; }
             set
             {
                 if (_isProjectToolbarCommand == value)
                 {
                    return;
                 }

                 _isProjectToolbarCommand = value;
                 RaisePropertyChanged("IsProjectToolbarCommand");
             }
         }
         /// <summary>
         /// Selects entries for CatalogToolbarCommands; DisableComplete also leaves it untouched.
         /// </summary>
         public bool IsCatalogToolbarCommand
         {
             get { return _isCatalogToolbarCommand; }
             set
             {
                 if (_isCatalogToolbarCommand == value)
                 {
                    return;
                 }
                 _isCatalogToolbarCommand = value;
                 RaisePropertyChanged("IsCatalogToolbarCommand");
             }
         }
         /// <summary>
         /// Raises PropertyChanged on every assignment, even when the value is unchanged, unlike
         /// the other flags here.
         /// </summary>
         public bool IsQuickCommand
         {
             get { return _isQuickCommand; }
             set
             {
                 _isQuickCommand = value;
                 RaisePropertyChanged("IsQuickCommand");
             }
         }
         /// <summary>
         /// Not reset by DisableComplete.
         /// </summary>
         public bool IsPropertyTreeToolbarCommand
         {
             get { return _isPropertyTreeToolbarCommand; }
             set
             {
                 if (_isPropertyTreeToolbarCommand == value)
                 {
                    return;
                 }
                 _isPropertyTreeToolbarCommand = value;
                 RaisePropertyChanged("IsPropertyTreeToolbarCommand");
             }
         }
    }
}
