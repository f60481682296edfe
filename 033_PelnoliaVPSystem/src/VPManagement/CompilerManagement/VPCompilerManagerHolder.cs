/*
 * Keeps a process-wide registry of compiler managers keyed by Guid, reached through the static
 * Instance; the private constructor prevents other holders. Managers without an Id get a new one
 * on registration, and lookups of unknown ids return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects;

namespace Pelnolia.VPSystem.VPManagement.CompilerManagement
{
    public static class VPCompilerConstants
    {
        /// <summary>
        /// Created anew each time the type initialises, so the value differs between runs.
        /// </summary>
        public static Guid SystemCompilerManagerId = Guid.NewGuid();
    }

    public class VPCompilerManagerHolder : VPObject, IVPCompilerManagerHolder
    {
        public static VPCompilerManagerHolder Instance = new VPCompilerManagerHolder();

        private Dictionary<Guid, IVPCompilerManager> CompilerManagers { get; set; }
        public Guid Id { get; set; }

        public IVPCompilerManager this[Guid id]
        {
            get
            {
                return CompilerManagers.ContainsKey(id) ? CompilerManagers.FirstOrDefault(mgm => mgm.Key.Equals(id)).Value : null;
            }
        }

        private VPCompilerManagerHolder()
        {
            CompilerManagers = new Dictionary<Guid, IVPCompilerManager>();
        }

        public Guid RegisterCompilerManager(IVPCompilerManager manager)
        {
            // A different manager carrying an already registered Id is not stored; the existing Id
            // is returned as if it were.
            if (CompilerManagers.ContainsKey(manager.Id))
                return manager.Id;

            if (manager.Id == Guid.Empty)
                manager.Id = Guid.NewGuid();

            CompilerManagers.Add(manager.Id, manager);

            return manager.Id;
        }

        public bool UnRegisterCompilerManager(Guid id)
        {
            return CompilerManagers.ContainsKey(id) && CompilerManagers.Remove(id);
        }

        public bool IsRegistered(Guid id)
        {
            return this[id] != null;
        }
    }
}
