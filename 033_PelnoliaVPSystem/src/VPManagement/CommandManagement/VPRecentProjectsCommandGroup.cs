/*
 * A command group whose commands open the five most recently accessed projects of a project
 * manager. The list is built in the constructor only when initCommands is true. After that it is
 * rebuilt each time the manager's last-projects event fires. OnDispose unregisters that handler
 * with the same owner, event id and delegate it was registered with.
 */
using System;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    public sealed class VPRecentProjectsCommandGroup : VPCommandGroup
    {
        /// <summary>
        /// RegisterHandler and UnregisterHandler both pass this id, so both calls must use the same
        /// value.
        /// </summary>
        private const string LastProjectsChangedEventId = "{76406C36-B14E-4ED4-876D-7A6E29A12A00}";

        private readonly IVPProjectManager _projectManager;

        /// <summary>
        /// Creates a new instance of VPRecentProjectsCommandGroup
        /// </summary>
        /// <param name="projectManager"></param>
        /// <param name="initCommands"></param>
        public VPRecentProjectsCommandGroup(IVPProjectManager projectManager, bool initCommands = false)
        {
            Title.CaptionId = 100000077;
            Title.ImageId = 3093;

            Identifier.Id = (int)EVPCommandGroupIdentifier.RECENT_PROJECTS;
            _projectManager = projectManager;
            if(initCommands)
                UpdateProjectCommands();

            // The project manager is cast to IVPGlobalEventCacheOwner for registration, and this
            // throws if the manager does not implement that interface.
            VPDynamicEventManager.Instance.RegisterHandler(
                (IVPGlobalEventCacheOwner)_projectManager,
                LastProjectsChangedEventId,
                (Action)UpdateProjectCommands);
        }

        /// <summary>
        /// Updates the projects commands
        /// </summary>
        private void UpdateProjectCommands()
        {
            // Entries are sorted newest AccessTime first, and at most five are kept, with fewer if
            // fewer exist. Each entry is stored in ActivParameters so that OpenProject can read it
            // back. Underscores are doubled because a single underscore in a WPF menu caption
            // marks an access key; "My_Plant" becomes "My__Plant" and displays as "My_Plant".
            var commands = _projectManager.LastProjects
                .OrderByDescending(p => p.AccessTime)
                .Take(5)
                .ToList()
                .Select(
                projectEntry =>
                    new VPCommand(OpenProject)
                    {
                        Title = new VPCommandTitle { CaptionId = -1, Caption = projectEntry.Name.Replace("_", "__"), ImageId = 3207 },
                        UiPlacement = new VPCommandUiPlacement { IsMainQuickCommand = false, IsMainMenu = true },
                        ActivParameters = projectEntry
                    })
                .ToList();

            // Clearing first makes each update replace the menu entries instead of appending to
            // them.
            Commands.Clear();
            Commands.AddRange(commands);
        }

        /// <summary>
        /// Opens the specified project.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        private void OpenProject(IVPCommand command, object parameter)
        {
            // This cast depends on UpdateProjectCommands having set ActivParameters to a
            // VPProjectListEntry.
            var projectEntry = (VPProjectListEntry)command.ActivParameters;

            _projectManager.OpenProject(projectEntry.ConnectorId, projectEntry.Id, projectEntry.Name,
                (errorMessageStringBuilder, success) =>
                {

                });
        }

        /// <summary>
        /// Disposes the current object
        /// </summary>
        protected override void OnDispose()
        {
            // A delegate built again from the same method and instance compares equal to the
            // registered one, so this call matches the handler added in the constructor.
            VPDynamicEventManager.Instance.UnregisterHandler(
                (IVPGlobalEventCacheOwner)_projectManager,
                LastProjectsChangedEventId,
                (Action)UpdateProjectCommands);

            base.OnDispose();
        }
    }
}
