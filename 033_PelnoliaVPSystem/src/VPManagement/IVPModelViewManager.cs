using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPManagement.Hmi.HmiLocalWebServer;
using Pelnolia.VPSystem.VPManagement.Hmi.HmiMovicon;
using Pelnolia.VPSystem.VPManagement.Hmi.PropertyTree;
using Pelnolia.VPSystem.VPManagement.Hmi.SimpleDynamics;
using Pelnolia.VPSystem.VPManagement.Logicanalyzer;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.CpuControlPanel;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Delegates requests from outside on the modelview singleton instance
    /// </summary>
    public interface IVPModelViewManager
    {
        /// <summary>
        /// Gets and sets the IVPModelViewOwner.
        /// </summary>
        IVPModelViewOwner ModelOwner { get; set; }

        /// <summary>
        /// Gets and sets the EventManager.
        /// </summary>
        IVPEventManager EventManager { get; set; }

        /// <summary>
        /// Gets the command manager.
        /// </summary>
        IVPCommandManager CommandManager { get; }

        /// <summary>
        /// Gets the project manager.
        /// </summary>
        IVPProjectManager ProjectManager { get; }

        /// <summary>
        /// Gets the ApplicationManager.
        /// </summary>
        IVPApplicationManager ApplicationManager { get; }

        /// <summary>
        /// Determines whether the specified specified window is active.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns><c>true</c> if the specified window is active; otherwise, <c>false</c>.</returns>
        bool IsActiv(object window);

        #region Blackboard

        /// <summary>
        /// Gets a value indicating whether this instance has copy item.
        /// </summary>
        /// <value><c>true</c> if this instance has copy item; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// Kandidate for VPClipboard visibility only
        /// </remarks>
        bool HasCopyItem { get; }

        /// <summary>
        /// Gets or Sets the copy item.
        /// </summary>
        /// <value>The copy item.</value>
        /// <remarks>
        /// Kandidate for VPClipboard visibility only
        /// </remarks>
        VPItem CopyItem { get; set; }

        /// <summary>
        /// Copy the specified item.
        /// </summary>
        /// <param name="item">Item to copy</param> 
        /// <remarks>
        /// Kandidate for VPClipboard visibility only
        /// </remarks> 
        void Copy (VPItem item);

        /// <summary>
        /// Data stack for dataTransmitts
        /// </summary>
        Collection<IVPItemDataObject> DataStack { get; set; }

        /// <summary>
        /// Gets or sets the data tag.
        /// </summary>
        /// <value>The data tag.</value>
        object DataTag { get; set; }

        /// <summary>
        /// Appends to data stack.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        void AppendToDataStack(IVPItemDataObject dataObject);

        /// <summary>
        /// Removes from data stack.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        void RemoveFromDataStack(IVPItemDataObject dataObject);

        /// <summary>
        /// Command Tag
        /// </summary>
        /// <remarks>
        /// Kandidate for CommandMagner visibility only
        /// CommandManager has its own blackboard mechanism for CommandTags created by ApplicationManager
        /// </remarks>
        object CommandTag { get; set; }

        /// <summary>
        /// Command stack to perfrom recurive actions
        /// </summary>
        Collection<IVPCommand> CommandStack { get; set; }


        /// <summary>
        /// Appends to command stack.
        /// </summary>
        /// <param name="command">The command.</param>
        void AppendToCommandStack(IVPCommand command);

        /// <summary>
        /// Removes from command stack.
        /// </summary>
        /// <param name="command">The command.</param>
        void RemoveFromCommandStack(IVPCommand command);

        /// <summary>
        /// Gets or sets the HMI movicon global simulation manager.
        /// Will be assigned by the Pelnolia.PlcSim.S7SimX plugin.
        /// Is used in the HMI editor and in the project tree.
        /// </summary>
        /// <value>The hmi simulation manager.</value>
        IVPHmiSimulationManager HmiSimulationManager { get; set; }        

        /// <summary>
        /// Holds the HMI controls SimpleDynamics model.
        /// </summary>
        IVPHmiSimpleDynamics GlobalSvgDynamicsModel { get; set; }

        /// <summary>
        /// Holds the HMI controls PropertyTree model.
        /// </summary>
        IVPHmiPropertyTree GlobalSvgPropertyTreeModel { get; set; }

        /// <summary>
        /// Gets the StackList model.
        /// </summary>
        IVPRecycleManager RecycleManager { get; }

        #endregion

        #region Statics

        /// <summary>
        /// Holds the PlcSimulationEngine.
        /// </summary>
        IVPPlcSimulationEngine PlcSimulationEngine { get; set; }

        #endregion

        /// <summary>
        /// This helper method handles possible HMI windows which are in a floated window.
        /// </summary>
        /// <param name="newState">if set to <c>true</c> [new state].</param>
        void ChangeEnabledStateInFloatedWindows(bool newState);

        #region HMI/Movicon
        /// <summary>
        /// Holds the global movicon hmi projeckt service instance. Is used for uri projektservice access
        /// </summary>
        IVPHmiMoviconProjectService HmiMoviconProjectService { get; set; }


        #endregion Movicon-HMI

        #region Logicanalyzer

        /// <summary>
        /// Gets or sets the logic analyzer view model.
        /// </summary>
        /// <value>The logic analyzer view model.</value>
        IVPLogicAnalyzerVariableProcessing LogicAnalyzerViewModel { get; set; }

        #endregion

        #region CPU Control Panel

        /// <summary>
        /// Gets or sets the plc control panel view model.
        /// </summary>
        /// <value>The plc control panel view model.</value>
        IVPPlcControlPanelViewModel PlcControlPanelViewModel { get; set; }
        #endregion
    }
}
