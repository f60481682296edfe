/*
 * Builds the system data blocks for one EtherCAT master and, when the master belongs to an S7
 * hardware configuration, adds them to that configuration's owning SDB manager. Register must run
 * first: it stores the master and, for a master that is not stand-alone, finds the owner and
 * registers with its factory. CheckConfiguration recalculates addresses, generates and compresses
 * the ENI file, then builds blocks 7001, 7002, 7003, optionally 7004, and 7000 last. Clear and
 * Deregister take the blocks and the registration back out of the owner.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.Fieldbus.VPEtherCAT.Languages;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.SystemDataBlocks.Implementations;
using Pelnolia.Fieldbus.VPEtherCAT.Packer;
using Pelnolia.S7System.Extension;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPException;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
  public class VPEthercatSdbManager: IVPSdbManager
  {
    private bool _isRegistred;
    private IVPEthercatMasterElement _masterElement;
    /// <summary>
    /// Null for a stand-alone master or when no S7 hardware configuration is found;
    /// CheckConfiguration then numbers blocks locally, and neither it nor Clear touches an owner.
    /// </summary>
    private VPSdbManager _ownerSdbManager;

    public Int32 SdbNumberMasterComponent { get; set; }

    public Collection<IVPS7SystemDataBlock> SystemDataBlocks { get; set; }

    /// <summary>
    /// Reads through to the owner manager and is null without one; the setter ignores its value.
    /// </summary>
    public VPS7HardwareConfiguration HardwareConfiguration
    {
      get { return _ownerSdbManager != null ? _ownerSdbManager.HardwareConfiguration : null; }
      set
      {
      }
    }

    public byte VersionOfSdb7001 { get; set; }

    public VPEthercatSdbManager()
    {
      this._isRegistred = false;
      VersionOfSdb7001 = 5;
    }

    private byte[] CompressEniFile(byte[] eniFile)
    {
      return VPXzConnectorExe.CompressEniFile(eniFile);
    }

    internal void Register(IVPEthercatMasterElement masterElement)
    {
      _masterElement = masterElement;

      // The master element is replaced on every call, but owner lookup and factory registration
      // happen only once until Deregister is called.
      if (this._isRegistred) return;

      if (!_masterElement.EthercatConfiguration.IsStandAlone)
      {
        // A master that is not stand-alone must be an IVPS7SEthercatMasterElement, because this
        // direct cast throws InvalidCastException otherwise.
        var s7MasterElement = (IVPS7SEthercatMasterElement)_masterElement;
        var hwConfig = s7MasterElement.OwnerProject.GetHWConfigProjectInstance(s7MasterElement.ItemOwner as VPComponent) as VPS7HardwareConfiguration;
        if (hwConfig != null)
        {
          this._ownerSdbManager = hwConfig.SdbManager as VPSdbManager;
          _ownerSdbManager.SdbManagerFactory.RegisterSdbManager(this);
        }
      }

      this._isRegistred = true;
    }

    /// <summary>
    /// This resets the registered flag, so a later Register call registers with the factory again.
    /// </summary>
    internal void Deregister()
    {
      if (this._ownerSdbManager != null)
      {
        _ownerSdbManager.SdbManagerFactory.DeregisterSdbManager(this);
      }
      this._isRegistred = false;
    }

    /// <summary>
    /// Returns false before any block is built when the address configuration is invalid or ENI
    /// generation fails. On success SystemDataBlocks becomes a new list, so blocks that an earlier
    /// run appended to the owner stay there unless Clear ran first.
    /// </summary>
    public bool CheckConfiguration(bool init = false)
    {
      // Check AdressManager

      try
      {
          if (!_masterElement.EthercatConfiguration.IsStandAlone)
          {
              _masterElement.EthercatConfiguration.AdressManager.CalcAddress();
          }
      }
      catch (VPSystemException exc)
      {
        // A VPSystemException from CalcAddress is shown and swallowed, so the validity check below
        // decides the result; any other exception is wrapped, shown and rethrown.
        exc.ShowError();
      }
      catch (System.Exception e)
      {
        var ex = new VPSystemException(this, "CalcAddress", VPFieldbusEtherCATLanguageManager.Instance.GetText(61750014), e);
        ex.ShowError();
        throw ex;
      }

      if (!_masterElement.EthercatConfiguration.AdressManager.IsAdressConfigurationValid)
      {
        EcResources.Logger.LogManager.GlobalLogger.LogError("Ungueltige AddressManager configuration");
        return false;
      }

      if (!_masterElement.EthercatConfiguration.GenerateEniFile())
      {
        return false;
      }

      // Compresses the file that GenerateEniFile has just produced, so it must come after that
      // call.
      _masterElement.EthercatConfiguration.ActualEniFileCompressed = CompressEniFile(_masterElement.EthercatConfiguration.ActualEniFile);

      SystemDataBlocks = new Collection<IVPS7SystemDataBlock>();

      // If the master is not an S7 master or has no owner project, Is7004Enabled is not set here
      // and keeps its earlier value.
      var s7MasterElement = _masterElement as IVPS7SEthercatMasterElement;
      if (s7MasterElement?.OwnerProject != null)
      {
        _masterElement.EthercatConfiguration.Is7004Enabled = true;

        var parentDevice = s7MasterElement.ItemOwner.ItemOwner as IVPCpuSlioDevice;

        if (parentDevice == null)
        {
          // With a project but no owner SDB manager, no virtual PN configuration is created.
          _ownerSdbManager?.CreateVirtualPnConfiguration(s7MasterElement);
        }
        else
        {
          // Only the first CPU component is searched. An empty element list counts as PN missing,
          // because All returns true when there are no elements.
          var cpCollectio = parentDevice.CpuComponents.First().Elements;

          bool pnMissing = cpCollectio.All(p => p.ItemData.ItemType.Value != "cpElementPN");
          if (pnMissing)
          {
            _ownerSdbManager?.CreateVirtualPnConfiguration(s7MasterElement);
          }
        }
      }
      
      // Without an owner the counter is pre-incremented, so 7001 gets 4001 and the 7002, 7003 and
      // 7004 blocks follow in order. For example, one 7002 and two 7003 blocks get 4002, 4003 and
      // 4004, and 7004 gets 4005. With an owner, ?. yields a value, the right side of ?? is
      // skipped, and the counter never moves.
      ushort virtualNumberDataBlock = 4000;
      var sdb7001 = new VPS7SystemDataBlock7001
      {
        MasterElement = _masterElement,
        Version = VersionOfSdb7001
      };
      sdb7001.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(4001) ?? ++virtualNumberDataBlock;
      SystemDataBlocks.Add(sdb7001);

      foreach (var sdbs in VPS7SystemDataBlock7002.GetSdbsForMasterElement(_masterElement))
      {
        sdbs.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(4002) ?? ++virtualNumberDataBlock;
        SystemDataBlocks.Add(sdbs);
      }

      foreach (var sdbs in VPS7SystemDataBlock7003.GetSdbsForMasterElement(_masterElement))
      {
        sdbs.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(4003) ?? ++virtualNumberDataBlock;
        SystemDataBlocks.Add(sdbs);
      }

      if (_masterElement.EthercatConfiguration.Is7004Enabled)
      {
          var sdb7004 = new VPS7SystemDataBlock7004() {MasterElement = _masterElement};
          if (_ownerSdbManager == null)
          {
            sdb7004.Header.BlockNumber = ++virtualNumberDataBlock;
          }
          else
          {
            sdb7004.Header.BlockNumber = _ownerSdbManager.GetFreeNumberOfSdbType(4004);
          }

          SystemDataBlocks.Add(sdb7004);
      }
      // SDB7000 should always be the last one
      var sdb7000 = new VPS7SystemDataBlock7000()
      {
        MasterElement = _masterElement
      };
      // The fallback is the fixed 4000, which lies below every counter value; adding the block
      // last keeps 7000 at the end of the list.
      sdb7000.Header.BlockNumber = _ownerSdbManager?.GetFreeNumberOfSdbType(4000) ?? 4000;
      SystemDataBlocks.Add(sdb7000);

      // Add Nested Block to Monitor
      if (_ownerSdbManager != null)
      {
        foreach (IVPS7SystemDataBlock sdb in SystemDataBlocks)
        {
          _ownerSdbManager.AppendNewSystemDataBlock(sdb);
        }
      }

      return true;
    }

    public void Clear()
    {
        // Without an owner nothing happens, and the list is not even emptied. Otherwise each block
        // is removed from the owner before the list is cleared.
        if (_ownerSdbManager != null && SystemDataBlocks != null)
        {
            foreach (IVPS7SystemDataBlock sdb in SystemDataBlocks)
            {
                _ownerSdbManager.RemoveSystemDataBlock(sdb);
            }
            SystemDataBlocks.Clear();
        }
    }
  }
}
