using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.ProjectManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.SessionConfiguration;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using System.Text;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Interface for the project management.
    /// </summary>
    public interface IVPProjectManager
    {
        /// <summary>
        /// Gets the session configuration.
        /// </summary>
        /// <value>
        /// The session configuration.
        /// </value>
        IVPSessionConfiguration SessionConfiguration { get; }

        /// <summary>
        /// Gets the current project solution.
        /// </summary>
        /// <value>
        /// The project solution.
        /// </value>
        IVPProjectSolution ProjectSolution { get; }

        /// <summary>
        /// Gets and sets project tree provider for project tree view or window.
        /// </summary>
        /// <value>
        /// The project tree provider.
        /// </value>
        IVPProjectTreeProvider ProjectTreeProvider { get; set; }

        /// <summary>
        /// Gets the VPItems from the project tree view.
        /// Gets a evaluated list of tree item elements, which are IVPITem instances or 
        /// hierachy folder instances e.g ControllerFolderItem or catalog folder.
        /// All tree item entries like slots or any other instances are filtered
        /// and not in the list. Especially bus system entries are filtered.
        /// So e.g 'device' instances are only what you get,
        /// all the other object instances are not in the result list.
        /// </summary>
        /// <value>
        /// The tree business items.
        /// </value>
        IEnumerable<IVPItem> TreeBusinessItems { get; }

        /// <summary>
        /// Gets the last used projects.
        /// </summary>
        /// <value>
        /// The last used projects.
        /// </value>
        VPProjectList LastProjects { get; }

        /// <summary>
        /// Creates a new project solution with a new project.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        void CreateNewProject(string projectName);

        /// <summary>
        /// Saves the project solution.
        /// </summary>
        /// <returns>True if operation was successful, otherwise false.</returns>
        bool SaveSolution();

        /// <summary>
        /// Determines whether the project of this solution exists.
        /// </summary>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="projectId">The project identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified project identifier exists; otherwise, <c>false</c>.
        /// </returns>
        bool ProjectExists(Guid connectorId, Guid projectId);

        /// <summary>
        /// Opens the project by connector id and project id.
        /// </summary>
        /// <param name="connectorId">The connector identifier.</param>
        /// <param name="projectId">The project identifier.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>
        /// True, if open was successully, otherwise false.
        /// </returns>
        bool OpenProject(Guid connectorId, Guid projectId, string projectName, Action<StringBuilder, bool> callback);

        /// <summary>
        /// Closes this project solution.
        /// </summary>
        /// <param name="withQuestion">If set, a question dialog is shown if the project was modified.</param>
        /// <returns>
        /// <c>true</c> if this instance can be closed; otherwise, <c>false</c>.
        /// </returns>
        bool CloseProject(bool withQuestion = true);


        /// <summary>
        /// Expands the project tree to see all child elements of each parent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if expand; otherwise, <c>false</c>.
        /// </value>
        bool IsExpandedProjectTree { set; }

        /// <summary>
        /// Call if the application closed. This method should always called global 
        /// e.g. in application or ui level.
        /// </summary>
        /// <returns>True, is close application successfully canceled, otherwise false.</returns>
        bool OnExit();

        /// <summary>
        /// Shows a actual generated message.
        /// </summary>
        /// <param name="message">message text.</param>
        /// <param name="type">type of message</param>
        void MessageNotification(string message, EVPErrorTypes type = EVPErrorTypes.TRACE_ERROR);

        /// <summary>
        /// Registers the operating controls which has changes.
        /// </summary>
        /// <param name="item">The item.</param>
        void RegisterHasChangesItem(IVPProjectItemHasChanges item);

        /// <summary>
        /// Unegisters the operating controls which has changes.
        /// </summary>
        /// <param name="item">The item.</param>
        void UnegisterHasChangesItem(IVPProjectItemHasChanges item);

        /// <summary>
        /// Save tree view states e.g. expanded state of project.
        /// </summary>
        void OnSaveTreeViewStates();
    }
}
