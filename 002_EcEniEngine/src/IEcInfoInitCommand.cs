using System;
using System.Collections.Generic;

namespace EcEniEngine
{
  /// <summary>
  /// Interface to commands that 
  /// are part of the Dependency entry inside the EtherCAT subordinate information (ESI) file
  /// </summary>
  public interface IEcDependencyInitCommand
  {
    /// <summary>
    /// Gives access to the init command information held by a dependency entry.
    /// </summary>
    IEcInfoInitCommand GetInformation();
  }

  /// <summary>
  /// Init command in 'Dependency/Initcmd' in Cat file
  /// </summary>
  public interface IEcInfoInitCommand
  {
    #region Properties
    /// <summary>
    /// list of transitions in which or before the command will start to execute
    /// </summary>
    List<EcTransitionType> Transition { get; set; }
    /// <summary>
    /// Name of the program or name of the command.
    /// </summary>
    string DisplayName { get; }
    /// <summary>
    /// Data to transmit for a command.
    /// The length is passed per object for a write-command.
    /// The length is defined in the sync manager setting for a download in the corresponding slave
    /// </summary>
    byte[] Data { get; set; }
    /// <summary>
    /// Comment shall indicate what the init command is doing this initialization command
    /// </summary>
    string Comment { get; set; }
    /// <summary>
    /// Type name of IEcInfoInitCommand.
    /// </summary>
    string Type { get; }
    #endregion
  }
}
