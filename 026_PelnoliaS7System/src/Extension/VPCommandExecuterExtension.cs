using System;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.S7System.Extension {
  /// <summary>
  /// Provides extension methods for working with command executers.
  /// </summary>
  public static class VPCommandExecuterExtension {

    /// <summary>
    /// Finds a command based on the provided command parameter.
    /// </summary>
    /// <param name="executer">The command executer.</param>
    /// <param name="cmdParam">The command parameter.</param>
    /// <returns>The found command or null if not found.</returns>
    public static IVPCommand FindCommand(this IVPCommandExecuter executer, String cmdParam) {
      if (executer != null) {
        // Equals is the static object.Equals, so a null cmdParam matches a command whose parameter
        // is null. The first match wins when parameters are duplicated.
        return executer.Commands.FirstOrDefault(cmd => Equals(cmd.Parameter, cmdParam));
      }
      return null;
    }

    /// <summary>
    /// Finds a command based on the provided command parameter.
    /// </summary>
    /// <param name="source">The collection of commands.</param>
    /// <param name="cmdParam">The command parameter.</param>
    /// <returns>The found command or null if not found.</returns>
    public static IVPCommand FindCommand(this IVPCommands source, String cmdParam) {
      if (source != null) {
        // Same matching as the executer overload: a null executer or collection yields null.
        return source.FirstOrDefault(cmd => Equals(cmd.Parameter, cmdParam));
      }
      return null;
    }
  }
}
