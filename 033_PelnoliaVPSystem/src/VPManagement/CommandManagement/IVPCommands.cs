/*
 * Describes an enumerable, list-like container of commands. It supports adding single commands or
 * ranges, index lookup, insertion at an index, removal that returns a success flag, clearing and
 * lookup by name.
 */
namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// This container represents a collection of commandls
    /// </summary>
    public interface IVPCommands : IEnumerable<IVPCommand>
    {
        void Add(IVPCommand command);

        void AddRange(IEnumerable<IVPCommand> list);

        int IndexOf(IVPCommand command);

        void Insert(int index, IVPCommand command);

        bool Remove(IVPCommand cmd);

        void Clear();

        IVPCommand GetCommandByName(string deleteCommandName);
    }
}
