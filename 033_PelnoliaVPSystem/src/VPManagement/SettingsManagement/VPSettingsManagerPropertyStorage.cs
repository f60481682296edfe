using System.Windows;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    /// <summary>
    /// Manages the persistent handling of application properties a user had used last time like window dimensions, expanding and selection behaviour of item lists etc. This is e.g. used by the Project View.
    /// </summary>
    public static class VPSettingsManagerPropertyStorage
    {
        /// <summary>
        /// Static constructor
        /// </summary>
        static VPSettingsManagerPropertyStorage()
        {
        }

        /// <summary>
        /// Saves changed members
        /// </summary>
        public static void Save()
        {
        }
    }
}
