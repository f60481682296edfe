using System;
using Pelnolia.VPSystem.VPManagement.ToolJunction;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Evaluates the command line arguments and keeps the resulting tool settings. IsToolMode has
    /// no setter, so it can only be derived during evaluation. The tool parameter, junction and
    /// device tool are filled when another application starts this one over IPC.
    /// </summary>
    public interface IVPStartupArgumentManager
    {
        /// <summary>
        /// Evalutes the startup arguments.
        /// </summary>
        /// <param name="eArgs">Arguments.</param>
        void EvaluateStartupArguments(String[] eArgs);

        /// <summary>
        /// Gets or sets the tool project base parameter.
        /// </summary>
        /// <value>
        /// The tool project base parameter.
        /// </value>
        IVPToolProjectBaseParameter ToolProjectBaseParameter { get; set; }

        /// <summary>
        /// Gets or sets the tool junction.
        /// </summary>
        /// <value>
        /// The tool junction.
        /// </value>
        IVPToolJunctionBase ToolJunction { get; set; }

        /// <summary>
        /// Gets or sets the device tool to start.
        /// </summary>
        /// <value>
        /// The device tool to start.
        /// </value>
        EVPDeviceTools DeviceToolToStart{get; set;}

        /// <summary>
        /// Gets a value indicating whether this application is requested from other application with existing IPC channel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is tool mode]; otherwise, <c>false</c>.
        /// </value>
        bool IsToolMode { get; }
    }
}
