using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.VPSystem.VPObjects.VPProjectManagement
{
    /// <summary>
    /// Top-level container of projects. Exactly one ActiveProject is exposed at a time, and the
    /// solution is also a settings source.
    /// </summary>
    public interface IVPProjectSolution : IVPItem, IVPGlobalEventCacheOwner, IVPExchangeable, IVPSettingSource
    {
        /// <summary>
        /// The project that commands act on. The download object filter is set on this project's
        /// ExternalDownloadObjectProvider.
        /// </summary>
        IVPProject ActiveProject { get; set; }

        /// <summary>
        /// Version of the Engineering Tool in which the solution was created on.
        /// </summary>
        /// <value>
        /// The created on version.
        /// </value>
        string CreatedOnVersion { get; }

		/// <summary>
		/// All projects in the solution, including ActiveProject.
		/// </summary>
		IEnumerable<IVPProject> Projects { get; }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        void Init();

        /// <summary>
        /// Closes the solution.
        /// </summary>
        void CloseSolution();
    }
}
