/*
 * Keeps one online controller per item in a dictionary and exposes it through a shared Instance.
 * Register creates a controller of the requested type on first use and returns the existing one
 * afterwards. Unregister and UnregisterAll log out any communication object, disconnect the item
 * and drop it. Device queries walk each owner's ItemOwner chain up to its CPU.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPOnlineManagement.Controller;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.OnlineManagement
{
  public class VPS7OnlineFunctionControllerManager
  {
    /// <summary>
    /// The constructor is public, so other instances with their own separate registries can also be
    /// created.
    /// </summary>
    public static VPS7OnlineFunctionControllerManager Instance = new VPS7OnlineFunctionControllerManager();

    private readonly Dictionary<VPItem, VPS7OnlineControllerBase> _wcfFunctionList;

    /// <summary>
    /// Returns null, not an exception, for an item with no registered controller.
    /// </summary>
    public VPS7OnlineControllerBase this[VPItem owner]
    {
      get
      {
        return Exists(owner) ? _wcfFunctionList[owner] : null;
      }
    }

    public IEnumerable<T> GetRegisteredControllerOf<T>()
    {
      return _wcfFunctionList.Values.OfType<T>();
    }


    /// <summary>
    /// Only controllers whose runtime type is exactly T are returned, not subclasses of T. A null
    /// device yields an empty sequence, and the sequence is built lazily when it is enumerated.
    /// </summary>
    public IEnumerable<T> GetRegisteredControllerOfByDevice<T>(VPDevice device)
    {

      if (device == null)
      {
        yield break;
      }

      var controllerList = _wcfFunctionList
        .Where(owner => GetCpuDeviceOwner(owner.Key) == device)
        .ToList();

      if (controllerList.Any())
      {
        foreach (T item in controllerList.Where(item => item.Value.GetType() == typeof (T)).Select(item => item.Value).OfType<T>())
        {
          yield return item;
        }
      }
    }

    public VPS7OnlineFunctionControllerManager()
    {
      _wcfFunctionList = new Dictionary<VPItem, VPS7OnlineControllerBase>();
    }

    /// <summary>
    /// Starts at the owner's ItemOwner, not at the owner itself, and climbs until it finds a
    /// VPCpu300Device, reaches null, or hits an item that is its own owner. In the last two cases
    /// the result is null.
    /// </summary>
    static VPCpu300Device GetCpuDeviceOwner(VPItem owner)
    {
      if (owner != null)
      {
        IVPItem cpu = owner.ItemOwner;
        while (cpu != null && !(cpu is VPCpu300Device) && !cpu.Equals(cpu.ItemOwner))
        {
          cpu = cpu.ItemOwner;
        }

        return cpu as VPCpu300Device;
      }

      return null;
    }

    public bool Exists(VPItem owner)
    {
      return _wcfFunctionList.ContainsKey(owner);
    }

    /// <summary>
    /// If the item already has a controller of a different type, the cast throws
    /// InvalidCastException.
    /// </summary>
    public T Register<T>(VPItem owner) where T : VPS7OnlineControllerBase, new()
    {
      if (_wcfFunctionList.ContainsKey(owner) == false)
      {
        _wcfFunctionList.Add(owner, new T { ItemOwner = owner });
      }
      return (T)_wcfFunctionList[owner];
    }

    public void Unregister(VPItem owner)
    {
      if (_wcfFunctionList.ContainsKey(owner))
      {
        if (_wcfFunctionList[owner].CommunicationObject != null)
        {
          _wcfFunctionList[owner].CommunicationObject.GetCommand(EVPJobTypes.Logout).Execute();
        }
        VPBindingManager.Instance.CommunicationConnector.Disconnect(owner);
        _wcfFunctionList.Remove(owner);
      }
    }

    public void UnregisterAll()
    {
      // Keys are copied to an array first, since removing entries from the dictionary while
      // enumerating Keys would throw.
      VPItem[] controller = new VPItem[_wcfFunctionList.Count];
      _wcfFunctionList.Keys.CopyTo(controller,0);
      foreach (VPItem item in controller.Where(item => _wcfFunctionList.ContainsKey(item)))
      {
        if (_wcfFunctionList[item].CommunicationObject != null)
        {
          _wcfFunctionList[item].CommunicationObject.GetCommand(EVPJobTypes.Logout).Execute();
        }
        VPBindingManager.Instance.CommunicationConnector.Disconnect(item);
        _wcfFunctionList.Remove(item);
      }
    }
  }
}
