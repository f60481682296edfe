using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.UI.Model
{
  /// <summary>
  /// This is a helper class used to filter the configured devices.
  /// Currently this class is only used by the device navigation.
  /// </summary>
  class VPDeviceFilter
  {

    #region Properties

    /// <summary>
    /// Gets or sets the name of the master system, the device should belong to.
    /// An empty name will allow any system.
    /// </summary>
    /// <value>
    /// The name of the corresponding master system.
    /// </value>
    public string MasterSystemName { get; set; }

    /// <summary>
    /// Gets or sets the node ID of a slave, a device should belong to.
    /// A negative value (e.g. -1) will allow any node Id.
    /// </summary>
    /// <value>
    /// The node ID.
    /// </value>
    public int SlaveNodeId { get; set; }

    /// <summary>
    /// Gets or sets the slot of a module, a device should belong to.
    /// A negative value (e.g. -1) will allow any slot
    /// </summary>
    /// <value>
    /// The module slot.
    /// </value>
    public int ModuleSlot { get; set; }

    /// <summary>
    /// Gets a bool indicating, whether the master system filter is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is master system filter active; otherwise, <c>false</c>.
    /// </value>
    public bool IsMasterSystemFilterActive
    {
      // Returns true when the name is set; an empty name means the master filter allows any system.
      get
      {
        return !string.IsNullOrEmpty(MasterSystemName);
      }
    }

    /// <summary>
    /// Gets a bool indicating, whether the slave filter is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is slave filter active; otherwise, <c>false</c>.
    /// </value>
    public bool IsSlaveFilterActive
    {
      // Only exactly -1 disables this filter. Other negative values are compared as real node IDs,
      // so -2 matches only node -2.
      get { return -1 != SlaveNodeId; }
    }

    /// <summary>
    /// Gets a bool indicating, whether the module filter is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is module filter active; otherwise, <c>false</c>.
    /// </value>
    public bool IsModuleFilterActive
    {
      // As with the slave filter, only -1 disables the slot filter.
      get { return -1 != ModuleSlot; }
    }

    #endregion

    #region Construction

    public VPDeviceFilter()
    {
      MasterSystemName = string.Empty;
      SlaveNodeId = -1;
      ModuleSlot = -1;
    }

    #endregion

    #region Methods (public api)

    /// <summary>
    /// Checks the current filter condition against a given slave.
    /// If a filter doesn't apply (e.g. has no value, is negative), the slave will match it.
    /// </summary>
    /// <param name="masterSystemName">Name of the master system.</param>
    /// <param name="slaveNodeId">The slave node id.</param>
    /// <returns></returns>
    public bool SlaveMatchFilter(string masterSystemName, int slaveNodeId)
    {
      // An empty filter name matches any system, including a null argument. A set name needs an
      // equal, non-empty argument and compares case-sensitively.
      return
        ((string.IsNullOrEmpty(MasterSystemName)) || (!string.IsNullOrEmpty(masterSystemName) && MasterSystemName.Equals(masterSystemName))) &&
        (!IsSlaveFilterActive || (SlaveNodeId == slaveNodeId));
    }

    /// <summary>
    /// Checks the current filter condition against a given module.
    /// If a filter doesn't apply (e.g. has no value, is negative), the module will match it.
    /// </summary>
    /// <param name="masterSystemName">Name of the master system.</param>
    /// <param name="slaveNodeId">The slave node id.</param>
    /// <param name="moduleId">The module id.</param>
    /// <returns></returns>
    public bool ModuleMatchFilter(string masterSystemName, int slaveNodeId, int moduleId)
    {
      // The module must pass the master filter and the slave filter, and only then is its moduleId
      // compared with ModuleSlot.
      if ((string.IsNullOrEmpty(MasterSystemName) || (!string.IsNullOrEmpty(masterSystemName) && MasterSystemName.Equals(masterSystemName))))
      {
        if (((SlaveNodeId == slaveNodeId) || (!IsSlaveFilterActive)))
        {
          return ((moduleId == ModuleSlot) || (!IsModuleFilterActive));
        }
      }

      return false;
    }

    /// <summary>
    /// Clears this filter instance
    /// </summary>
    public void Clear()
    {
      // Resets to the same values as the constructor, so every filter matches.
      MasterSystemName = string.Empty;
      SlaveNodeId = -1;
      ModuleSlot = -1;
    }

    #endregion
  }
}
