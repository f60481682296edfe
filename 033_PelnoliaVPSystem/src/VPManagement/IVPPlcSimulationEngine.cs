using Pelnolia.VPSystem.VPTypes.Interfaces;
using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Contract for the PLC simulation engine. Call InitializePlcSimulationEngine before Start or
    /// Stop. The CanStartEngine, CanStopEngine and CanSettingEngine flags are settable so the
    /// engine can enable or disable the matching UI commands as PlcState changes.
    /// </summary>
    public interface IVPPlcSimulationEngine
    {
        /// <summary>
        /// Initialize the engine.
        /// </summary>
        void InitializePlcSimulationEngine();

        /// <summary>
        /// True, if start command is active, false if not.
        /// </summary>
        bool CanStartEngine { get; set; }

        /// <summary>
        /// True, if stop command is active, false if not.
        /// </summary>
        bool CanStopEngine { get; set; }

        /// <summary>
        /// True, if setting command is active, false if not.
        /// </summary>
        bool CanSettingEngine { get; set; }

        /// <summary>
        /// Start simulation engine. 
        /// </summary>
        void StartPlcSimulationEngine();

        /// <summary>
        /// Stop simulation engine.
        /// </summary>
        void StopPlcSimulationEngine();

        /// <summary>
        /// Gets the current ip address.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// Network adapter the simulation is bound to, used together with IpAddress. SettingsChange
        /// is the event that reports changes to these settings.
        /// </summary>
        IVPAdapterItem CurrentAdapter { get; set; }

        /// <summary>
        /// Gets the current plc engine state.
        /// </summary>
        EVPPlcSimulationEngineState PlcState { get; set; }

        /// <summary>
        /// Gets the name of the plc engine.
        /// </summary>
        string PlcEngineName { get; }

        /// <summary>
        /// Handler when any settings changed
        /// </summary>
        event EventHandler SettingsChange;

        /// <summary>
        /// Change the current ip settings of the plc simulation
        /// </summary>
        /// <param name="newIpAddress">
        /// The new IP-Address, if string is empty then nothing is changed
        /// </param>
        /// <param name="newPort">
        /// The new tcp port, if value is 0 then nothing is changed
        /// </param>
        void ChangeIpSettings(string newIpAddress, ushort newPort = 0);
    }
}
