using System.Diagnostics;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Controls framework startup and measures startup time. StartTimeCalc and FinishedTimeCalc
    /// bracket the measurement on ApplicationStartupWatch. The IsUsermanagementInitialize setter
    /// must only be called from inside the framework.
    /// </summary>
    public interface IVPFrameworkStartupMachine
    {
        /// <summary>
        /// Gets the application startup watch.
        /// </summary>
        /// <value>The application startup watch.</value>
        Stopwatch ApplicationStartupWatch { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is usermanagement initialize.
        /// IMPORTANT: DO NOT USE SETTER OUTSIDE THE FRAMEWORK
        /// </summary>
        /// <value><c>true</c> if this instance is usermanagement initialize; otherwise, <c>false</c>.</value>
        bool IsUsermanagementInitialize { get; set; }


        /// <summary>
        /// Starts the time calc.
        /// </summary>
        void StartTimeCalc();
        /// <summary>
        /// Fineds the time calc.
        /// </summary>
        void FinishedTimeCalc();

        /// <summary>
        /// Begins the startup.
        /// </summary>
        void BeginStartup();

        /// <summary>
        /// Initializes the user management.
        /// </summary>
        void InitializeUserManagement();
    }
}
