/*
 * Keeps a set of Ob6X settings that start from fixed defaults and are written to or read from an
 * item data object's Configurations as keyed entries with a "value" attribute. Save stores each
 * flag twice, as a bool and as a 1/0 state, and Load reads the bool and lets a state of 1 force it
 * true. The IsOb6XActive setter also sets IsLocalSliceBusSynchronizable, so the order of
 * assignments decides that flag's final value.
 */
using Pelnolia.VPSystem.VPObjects.VPData;


namespace Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents
{
  internal class VPOb61Settings : IVPOb61Settings
  {
    #region properties

    private bool _isOb6XActive;
    public bool IsOb6XActive
    {
      get
      {
        return _isOb6XActive;
      }
      set
      {
        _isOb6XActive = value;
        // This overwrites any earlier value, so loading an active configuration leaves the slice
        // bus flag true and an inactive one leaves it false.
        IsLocalSliceBusSynchronizable = _isOb6XActive;
      }
    }
    public byte Ob6XNumber { get; set; }
    public byte CyclicFactor { get; set; }
    public byte TiToModi { get; set; }
    public uint TimeTi { get; set; }
    public uint TimeTo { get; set; }
    public byte ObPriority { get; set; }
    public byte IoSystemNumber { get; set; }
    public byte TpaNumber { get; set; }
    public bool IsAutomaticSettingForNewLocalModules { get; set; }
    public bool IsLocalSliceBusSynchronizable { get; set; }
    public bool IsFixedSettings { get; set; }
    #endregion

    #region ctor

    public VPOb61Settings()
    {
      InitDefaultProperties();
    }
    #endregion

    #region public methods
    public void InitDefaultProperties()
    {
      IsOb6XActive = false;
      Ob6XNumber = 61;
      CyclicFactor = (byte)1;
      TiToModi = (byte)0;
      TimeTi = 0;
      TimeTo = 0;
      ObPriority = (byte)29;
      IoSystemNumber = 0;
      TpaNumber = 1;
      // Must stay after IsOb6XActive = false, which has just set this to false; the defaults
      // therefore end with it true.
      IsLocalSliceBusSynchronizable = true;
      IsAutomaticSettingForNewLocalModules = false;
    }

    /// <summary>
    /// A null item data object is ignored and nothing is written.
    /// </summary>
    public void Save(IVPItemDataObject itemData)
    {
      if (itemData == null) return;
      itemData.Configurations.SetValue("isOb6XActive", "value", (object)IsOb6XActive);
      itemData.Configurations.SetValue("isAutomaticSettingForNewLocalModules", "value", (object)IsAutomaticSettingForNewLocalModules);
      // The state copy is 1 for true and 0 for false, and Load reads it back.
      itemData.Configurations.SetValue("isOb6XState", "value", (object)(IsOb6XActive ? 1 : 0));
      itemData.Configurations.SetValue("isAutomaticSettingForNewLocalModulesState", "value", (object)(IsAutomaticSettingForNewLocalModules ? 1 : 0));
      itemData.Configurations.SetValue("Ob6XNumber", "value", (object)Ob6XNumber);
      itemData.Configurations.SetValue("CyclicFactor", "value", (object)CyclicFactor);
      itemData.Configurations.SetValue("TiToModi", "value", (object)TiToModi);
      itemData.Configurations.SetValue("TimeTi", "value", (object)TimeTi);
      itemData.Configurations.SetValue("TimeTo", "value", (object)TimeTo);
      itemData.Configurations.SetValue("ObPriority", "value", (object)ObPriority);
      itemData.Configurations.SetValue("IoSystemNumber", "value", (object)IoSystemNumber);
      itemData.Configurations.SetValue("TpaNumber", "value", (object)TpaNumber);
    }

    public void Load(IVPItemDataObject itemData)
    {
      if (itemData == null) return;
      // Skipped when Configurations holds no data or the isOb6XActive entry is missing or empty,
      // so current values stay; bool.Parse throws for text other than true or false.
      if (itemData.Configurations.Data.Count > 0 && !string.IsNullOrEmpty(itemData.Configurations.GetValue("isOb6XActive", "value")))
      {
        IsOb6XActive = bool.Parse(itemData.Configurations.GetValue("isOb6XActive", "value")); int result;
        // A state of 1 turns the flag on even when the bool entry said false; a missing or
        // non-numeric state keeps the parsed bool.
        if (int.TryParse(itemData.Configurations.GetValue("isOb6XState", "value"), out result) && result == 1) IsOb6XActive = true;

        // Numeric settings are read only when active; otherwise they keep their current values.
        // Each Parse throws if its entry is missing or out of range, for example 300 for a byte.
        if (IsOb6XActive)
        {
          Ob6XNumber = byte.Parse(itemData.Configurations.GetValue("Ob6XNumber", "value"));
          TiToModi = byte.Parse(itemData.Configurations.GetValue("TiToModi", "value"));
          TimeTi = uint.Parse(itemData.Configurations.GetValue("TimeTi", "value"));
          TimeTo = uint.Parse(itemData.Configurations.GetValue("TimeTo", "value"));
          ObPriority = byte.Parse(itemData.Configurations.GetValue("ObPriority", "value"));
          IoSystemNumber = byte.Parse(itemData.Configurations.GetValue("IoSystemNumber", "value"));
          TpaNumber = byte.Parse(itemData.Configurations.GetValue("TpaNumber", "value"));
        }
      }

      // The automatic-setting flag is read the same way, independent of whether the first block
      // ran.
      if (itemData.Configurations.Data.Count > 0 && !string.IsNullOrEmpty(itemData.Configurations.GetValue("isAutomaticSettingForNewLocalModules", "value")))
      {
        IsAutomaticSettingForNewLocalModules = bool.Parse(itemData.Configurations.GetValue("isAutomaticSettingForNewLocalModules", "value")); int result;
        if (int.TryParse(itemData.Configurations.GetValue("isAutomaticSettingForNewLocalModulesState", "value"), out result) && result == 1)
          IsAutomaticSettingForNewLocalModules = true;
      }
    }


    #endregion

  }
}
