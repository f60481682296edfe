/*
 * Singleton registry of consistency engines that registers and unregisters them and starts, stops
 * or suspends all of them together. Each operation except suspend calls PurgeList in a finally
 * block, so it runs even when an engine call throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelnolia.VPSystem.VPManagement.Consistency
{
	public class VPConsistencyEngineManager : IVPConsistencyManager
	{
		private static readonly object SyncLook = new object();

		public static VPConsistencyEngineManager Instance = new VPConsistencyEngineManager();

		internal IVPConsistencyEngineList Engines { get; private set; }

		/// <summary>
		/// Returns the first engine whose Id matches, or null when none does.
		/// </summary>
		public IVPConsistencyEngine this[System.Guid id] =>
			Engines.FirstOrDefault(eng => System.Guid.Equals(eng.Id, id));

		public VPConsistencyEngineManager()
		{
			Engines = new VPConsistencyEngineList();
		}

		#region Implementation of IVPConsistencyManager
		public bool Register(IVPConsistencyEngine engine)
		{
			try
			{
				// Duplicates are refused, and the method returns false for an engine already in
				// the list.
				if (!Engines.Contains(engine))
				{
					Engines.Add(engine);
					return true;
				}
			}
			finally
			{
				Engines.PurgeList();
			}

			return false;
		}

		public bool Unregister(IVPConsistencyEngine engine)
		{
			try
			{
				return Engines.Remove(engine);
			}
			finally
			{
				Engines.PurgeList();
			}
		}

		public void StartEngines()
		{
			try
			{
				// Engines already running are skipped; StartEngine would also return early for
				// them.
				foreach (var engine in Engines.Where(eng => !eng.IsRunning))
				{
					engine.StartEngine();
				}
			}
			finally
			{
				Engines.PurgeList();
			}
		}

		public void StopEngines()
		{
			try
			{
				foreach (var engine in Engines)
				{
					engine.StopEngine();
				}
			}
			finally
			{
				Engines.PurgeList();
			}
		}

		/// <summary>
		/// Only sets each engine's suspend flag, so every running engine waits its delay once
		/// before its next check.
		/// </summary>
		public void SuspendEngines()
		{
			foreach (var engine in Engines)
			{
				engine.SuspendEngine();
			}
		}
		#endregion
	}
}
