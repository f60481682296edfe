using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;
using Pelnolia.S7System.S7Configuration;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.S7System.S7Datatype.Base;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.ModuleParameter.DataImport
{
  /// <summary>
  /// Reads drive parameters from the device object dictionary and maps each configurable S7
  /// parameter onto one or more EtherCAT object entries. ParameterBlock holds the raw bytes laid
  /// out by the ESI byte offsets.
  /// </summary>
  public abstract class VPParameterBase
  {
    /// <summary>
    /// The data list
    /// contains the mapping between the configuration S7Param and the ethercatModuleParameters
    /// </summary>
    private Dictionary<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>> _parameterMapping;

    /// <summary>
    /// static nonConfigured offset in hardware that depends on the Vendor id
    /// </summary>
    private const uint PelnoliaModuleGSDMLParameterByteOffset = 4;

    /// <summary>
    /// Byte length of the whole parameter object, built up in LoadParameterFromEsi as the highest
    /// start offset plus the size of each entry. It sizes ParameterBlock in LoadDefaultParameter.
    /// </summary>
    private long _parameterDataTypeSize;


    protected EcSlave OwnerSlave;

    #region Properties

    /// <summary>
    /// Gets or sets the parameter groups.
    /// </summary>
    /// <value>
    /// The parameter groups.
    /// </value>
    public abstract Collection<Collection<IVPExternalParameterDefinition>> ParameterGroups { get; protected set; }

    /// <summary>
    /// Gets the parameter configuration.
    /// </summary>
    /// <value>
    /// The parameter configuration.
    /// </value>
    public VPS7ParameterConfiguration ParameterConfiguration { get; private set; }

    protected abstract int DevicesVendorId { get; }

    public abstract VPParameterInitCommand ParameterInitCommand { get; }

    public IEnumerable<IVPEthercatDeviceParameterInfo> EsiParameter { get; private set; }

    public IEnumerable<KeyValuePair<string, uint>> ParameterOdIndex { get; private set; }

    /// <summary>
    /// Gets the parameter mapping.
    /// </summary>
    /// <value>
    /// The parameter mapping.
    /// </value>
    public IEnumerable<KeyValuePair<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>>> ParameterMapping
    {
      get { return _parameterMapping; }
    }

    /// <summary>
    /// Gets or sets the parameter block.
    /// </summary>
    /// <value>
    /// The parameter block.
    /// </value>
    public byte[] ParameterBlock { get; set; }

    public EcSlave Slave
    {
      get { return OwnerSlave; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Loads the parameter data.
    /// </summary>
    protected virtual bool LoadParameterData()
    {
      // The order matters and short-circuits: the mapping needs EsiParameter and the
      // configuration, so the first step that returns false stops the rest.
      return LoadDevicesGsdmlFile() && LoadParameterInfoFromGsdmlFile() && LoadParameterFromEsi() && InitializeParameterConfiguration();
    }

    /// <summary>
    /// Loads the default parameter.
    /// </summary>
    public bool LoadDefaultParameter()
    {
      // A fresh zeroed block, so entries without a default value stay zero.
      ParameterBlock = new byte[_parameterDataTypeSize];
      foreach (var p in EsiParameter)
      {
        var value = p.DefaultValue;
        if (value != null)
        {
          Array.Copy(value, 0, ParameterBlock, p.ByteOffset, value.Length);
        }
      }
      // Decodes the block into the S7 parameter values. It also copies each parameter's bytes back
      // onto ParameterBlock, which here is the same array.
      LoadParameterFromDataBlock(ParameterBlock);
      // set default value
      foreach (var para in _parameterMapping.Keys)
      {
        // The decoded value becomes the default, so defaults always come from the ESI values.
        para.Value.DefaultValueAsConvertedString = para.Value.ValueAsString;
      }
      return true;
    }

    /// <summary>
    /// Returns false when the command or its data is null. A complete-access command carries the
    /// whole object. Otherwise it carries a single subindex, read from offset 0.
    /// </summary>
    public bool LoadParameterValuesFromInitCommand(EcSlaveCfgCoe.InitCmd initCommand)
    {
      if (initCommand == null || initCommand.Data == null)
      {
        return false;
      }

      if (initCommand.CompleteAccess)
      {
        LoadParameterFromDataBlock(initCommand.Data);
        return true;
      }
      // initCommand.CompleteAccess == false
      foreach (var mapping in _parameterMapping.Where(m => m.Value.All(p => p.SubIndex == initCommand.SubIndex)))
      {
        LoadParameter(initCommand.Data, mapping, initCommand.CompleteAccess);
      }
      return true;
    }

    /// <summary>
    /// Takes out the c7PU parameter data and  copies the byte arrays accordingly.
    /// </summary>
    /// <param name="parameterBlock">The parameter block.</param>
    public void LoadParameterFromDataBlock(byte[] parameterBlock)
    {
      foreach (var item in _parameterMapping)
      {
        LoadParameter(parameterBlock, item, true);
      }
    }

    /// <summary>
    /// Decodes one S7 parameter from the block and writes its bytes into ParameterBlock at the
    /// first entry's ESI offset. With complete access the source offset is that same ESI offset;
    /// otherwise the data starts at 0.
    /// </summary>
    private void LoadParameter(byte[] parameterDataBlock, KeyValuePair<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>> parameterInfo, bool isCompleteAccess)
    {
      // Add length of all ethercatModuleParameter in KeyValuePair Value
      var length = parameterInfo.Value.Sum(ethercatModuleParameterInfo => (int)ethercatModuleParameterInfo.ByteSize);
      // swap because ETHERCAT use 'Little Endianness' and Pelnolia VPDrive use 'Big Endianness'
      var isValueSwapped = parameterInfo.Value.Count() > 1;
      // ElementAt(0) throws on an empty list. CreateParameterMapping always adds at least one
      // entry.
      var firstEthercatParameter = parameterInfo.Value.ElementAt(0);
      // if complete access is true, read all data else read only single data
      var parameterByteOffset = (isCompleteAccess) ? (int)firstEthercatParameter.ByteOffset : 0;
      var parameter = parameterInfo.Key;
      var parameterValue = parameter.Value;
      if (ReferenceEquals(parameterValue.DataType, S7DataTypeBaseDefinition.DT_GSD_BIT)
        || ReferenceEquals(parameterValue.DataType, S7DataTypeBaseDefinition.DT_GSD_BITAREA))
      {
        //ARRAY[0..1] OF BOOL --> ubit32
        var parameterValueAsByte = parameterDataBlock[parameterByteOffset];
        // Only the first byte is read, so bits must lie within it. Example: BitPosition 2 and
        // EndBit 3 gives mask 0b111, and byte 0x0C becomes 3.
        parameterValueAsByte >>= parameterValue.BitPosition;
        var boolBitMask = 1;
        for (var i = 0; i <= parameterValue.EndBit - parameterValue.BitPosition; i++)
        {
          boolBitMask |= 1 << i;
        }
        parameterValue.ValueAsString = (parameterValueAsByte & boolBitMask).ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        // Only these three types are signed; every other type decodes as unsigned.
        var isUnsigned = ! S7DataTypeBaseDefinition.DT_GSD_SIGNED8.EqualsType(parameterValue.DataType)
                         && ! S7DataTypeBaseDefinition.DT_INTEGER16.EqualsType(parameterValue.DataType)
                         && ! S7DataTypeBaseDefinition.DT_INTEGER32.EqualsType(parameterValue.DataType);
        // Any length other than 1 or 2 reads 4 bytes. A longer parameter is truncated, and a
        // shorter remaining block throws.
        switch (length)
        {
          case 1:
            if (isUnsigned)
            {
              parameterValue.ValueAsString = parameterDataBlock[parameterByteOffset].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
              var valueAsSignedInt8 = (sbyte)parameterDataBlock[parameterByteOffset];
              parameterValue.ValueAsString = valueAsSignedInt8.ToString(CultureInfo.InvariantCulture);
            }
            break;
          case 2:
            {
              var valueData = GetValueDataFromParameterBlock(parameterDataBlock, parameterByteOffset, sizeof(UInt16), isValueSwapped);
              if (isUnsigned)
              {
                var valueAsUInt16 = BitConverter.ToUInt16(valueData, 0);
                parameterValue.ValueAsString = valueAsUInt16.ToString(CultureInfo.InvariantCulture);
              }
              else
              {
                var valueAsInt16 = BitConverter.ToInt16(valueData, 0);
                parameterValue.ValueAsString = valueAsInt16.ToString(CultureInfo.InvariantCulture);
              }
            }
            break;
          default:
            // Reads 4 bytes even when length is 3, so it can run past the parameter's own bytes.
            var ulValueData = GetValueDataFromParameterBlock(parameterDataBlock, parameterByteOffset, sizeof(UInt32), isValueSwapped);
            if (isUnsigned)
            {
              var valueAsUInt32 = BitConverter.ToUInt32(ulValueData, 0);
              parameterValue.ValueAsString = valueAsUInt32.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
              var valueAsInt32 = BitConverter.ToInt32(ulValueData, 0);
              parameterValue.ValueAsString = valueAsInt32.ToString(CultureInfo.InvariantCulture);
            }
            break;
        }
      }
      // Copies length bytes, the sum of all the mapped entries, not the size that was decoded.
      UpdateParameterDataBlock(parameterDataBlock, parameterByteOffset, (int)firstEthercatParameter.ByteOffset, length);
    }

    /// <summary>
    /// Gets the value data from parameter data block.
    /// </summary>
    /// <param name="parameterDataBlock">The parameter data block from EtherCAT device.</param>
    /// <param name="parameterByteOffset">The parameter byte offset in parameter data block.</param>
    /// <param name="length">The length.</param>
    /// <param name="swapValue">if set to <c>true</c> [value swatted].</param>
    private byte[] GetValueDataFromParameterBlock(byte[] parameterDataBlock, int parameterByteOffset, uint length, bool swapValue)
    {
      var data = new byte[length];
      Array.Copy(parameterDataBlock, parameterByteOffset, data, 0, length);

      if (swapValue)
      {
        // EtherCAT uses 'Little Endianness' and Pelnolia VPDrive uses 'Big Endianness'
        var swapValueData = new byte[length];
        // Reverses the byte order. Example: 12 34 becomes 34 12, and on a little-endian host
        // ToUInt16 then gives 0x1234.
        var j = length - 1;
        for (var i = 0; i < length; i++)
        {
          swapValueData[i] = data[j--];
        }
        data = swapValueData;
      }
      return data;
    }

    /// <summary>
    /// Updates the data block.
    /// </summary>
    /// <param name="newData">The new data.</param>
    /// <param name="paremeterBlockOffset">The paremeter block offset.</param>
    /// <param name="length">The length.</param>
    private void UpdateParameterDataBlock(byte[] newData, int newDataBlockOffset, int paremeterBlockOffset, int length)
    {
      Array.Copy(newData, newDataBlockOffset, ParameterBlock, paremeterBlockOffset, length);
    }

    /// <summary>
    /// Creates the parameter mapping Between current S7Datatype parameter and the ethercat module parameter (parameter ESI + parameter VPD)
    /// </summary>
    private bool CreateParameterMapping()
    {
      // The dictionary is rebuilt on every call, so earlier mappings are discarded.
      _parameterMapping = new Dictionary<IVPS7Parameter, IEnumerable<IVPEthercatDeviceParameterInfo>>();
      // collect all changeable parameter from the VPD xml
      var parameterList = new List<VPParameterDataItemRef>();
      foreach (var parameterGroup in ParameterGroups)
      {
        // all changeable parameter are parameterDataItemRef but all parameterDataItemRef no longer changeable
        parameterList.AddRange(parameterGroup.Where(p => p is VPParameterDataItemRef && ((VPParameterDataItemRef)p).IsChangeable)
          .Select(p => p as VPParameterDataItemRef)
          .ToList());
      }
      // Sorted by GSDML byte offset so parameters are mapped in block order.
      parameterList.Sort((a, b) => (a.ByteOffset == b.ByteOffset) ? 0 : ((a.ByteOffset > b.ByteOffset) ? 1 : -1));

      var moduleParameterGroup = ParameterConfiguration.ParameterGroups[0];
      // For vendor id 45054 the GSDML offsets are 4 bytes ahead of the ESI offsets. Example: GSDML
      // offset 6 maps to ESI offset 2.
      var firstParameterByteOffset = (DevicesVendorId == 45054) ? PelnoliaModuleGSDMLParameterByteOffset : 0;
      foreach (var parameter in parameterList)
      {
        // First() throws if the configuration has no parameter with this identifier.
        var s7Parameter = moduleParameterGroup.Parameters.First(g => g.Identifier == parameter.Identifier);
        // search parameter at specific offsets, if nothing was found extend the area and search again
        var ethercatModuleParameter = EsiParameter.FirstOrDefault(entry => entry.ByteOffset == (parameter.ByteOffset - firstParameterByteOffset));
        if (ethercatModuleParameter == null)
        {
          // No entry starts at this offset, so it is treated as lying inside an earlier entry. The
          // search steps back one byte at a time, bounded by the largest ESI offset.
          var parameterOffset = firstParameterByteOffset + 1;
          var firstParameter = EsiParameter.FirstOrDefault(entry => entry.ByteOffset == (parameter.ByteOffset - parameterOffset));
          while ((firstParameter == null) && (parameterOffset < EsiParameter.Max(item => item.ByteOffset)))
          {
            parameterOffset++;
            firstParameter = EsiParameter.FirstOrDefault(entry => entry.ByteOffset == (parameter.ByteOffset - parameterOffset));
          }
          if (firstParameter == null)
          {
            continue;
          }
          var parameterSubOffset = parameterOffset - firstParameterByteOffset;
          // Skipped when the offset falls past the end of the entry found, so the parameter stays
          // unmapped.
          if (firstParameter.ByteSize <= parameterSubOffset)
          {
            continue;
          }
          // Wraps the containing entry with the sub-offset of the parameter inside it.
          ethercatModuleParameter = new VPParameterInfo(firstParameter, parameterSubOffset);
        }

        var mappingParameter = _parameterMapping
          .Keys.FirstOrDefault(k => k.Identifier == s7Parameter.Identifier);
        if (mappingParameter == null)
        {
          _parameterMapping.Add(s7Parameter, new List<IVPEthercatDeviceParameterInfo> { ethercatModuleParameter });
          // check that the size of the S7-Parameter is greater then the size of the first ESI-Parameter
          if (ethercatModuleParameter.ByteSize < s7Parameter.Value.DataType.SizeInByte)
          {
            // A parameter wider than its first entry takes the following entries by offset until
            // its size is covered. Example: a 4-byte parameter on 2-byte entries at 0 and 2.
            // First() throws if an entry is missing.
            for (var i = ethercatModuleParameter.ByteSize; i <= (s7Parameter.Value.DataType.SizeInByte - ethercatModuleParameter.ByteSize); )
            {
              var nextEthercatParameter = EsiParameter.First(entry => entry.ByteOffset == (parameter.ByteOffset + i - firstParameterByteOffset));
              ((List<IVPEthercatDeviceParameterInfo>)_parameterMapping[s7Parameter]).Add(nextEthercatParameter);
              i += nextEthercatParameter.ByteSize;
            }
          }
          continue;
        }
        ((List<IVPEthercatDeviceParameterInfo>)_parameterMapping[mappingParameter]).Add(ethercatModuleParameter);
      }
      return true;
    }

    /// <summary>
    /// Initializes the parameter configuration.
    /// </summary>
    private bool InitializeParameterConfiguration()
    {
      ParameterConfiguration = LoadParameterConfiguration();
      // Init must succeed before mapping, since the mapping reads ParameterGroups[0] of the
      // configuration.
      return ParameterConfiguration.Init() && CreateParameterMapping();
    }

    /// <summary>
    /// Update parameter configuration from ESI slave parameter
    /// </summary>
    private bool LoadParameterFromEsi()
    {
      var objectDictionary = LoadDevicesObjectDictionary();
      // the first object with data items of list 'ObjectList' -multiple instances of the same data type at different addresses
      var parameterOdEntry = objectDictionary.Objects.FirstOrDefault(o => o.Value.Info?.SubItems != null
                                                                          && o.Value.Info.SubItems.Count > 0
                                                                          && (o.Value.Index == 0x3000
                                                                               || o.Value.Index == 0x3100)
                                                                         ).Value;
      if (parameterOdEntry == null)
      {
        return false;
      }

      // ================ identify parameter link object  ============
      ParameterOdIndex = new Dictionary<string, uint> { { parameterOdEntry.Name, parameterOdEntry.Index } };

      // The cast throws if the object's type is not complex.
      var parameterOdEntryComplexDataType = (EcInfoOdDataTypeComplex)objectDictionary.DataTypes.First(type => type.Key == parameterOdEntry.TypeName).Value;
      var esiParameterList = new List<VPParameterInfo>();
      uint subIndexNullBitSize = 0;
      parameterOdEntryComplexDataType.SubItems.ForEach(i =>
      {
        // subIndex 0 will -optional- add informations about the bitOffset of the first subIndex = 0 is not valid
        // bit offset --> nothing available  (BitOffs = undefined
        if (i.Value.SubIndex == 0)
        {
          return;
        }
        // if subIndex 1 exist bitOffset will not re init 
        // take bit offset of current subIndex and save it for next subIndex  (BitOffs =->   BitSize =1)
        // bit offset --> 
        if (i.Value.SubIndex == 1)
        {
          // Subindex 1's bit offset is the base passed to every later entry.
          subIndexNullBitSize = i.Value.BitOffs;
        }
        var sizeOfSubindex = objectDictionary.DataTypes.First(type => type.Key == i.Value.TypeName).Value.BitSize;
        var esiparameter = new VPParameterInfo(i.Value, parameterOdEntry.Info, subIndexNullBitSize, sizeOfSubindex);
        var parameterSize = esiparameter.ByteOffset;
        // The size grows to the entry's offset if that is larger, then by the entry's size.
        // Example: entries at 0 and 4, each 2 bytes, give a size of 6.
        if (_parameterDataTypeSize < parameterSize)
        {
          _parameterDataTypeSize = parameterSize;
        }
        _parameterDataTypeSize += esiparameter.ByteSize;
        esiParameterList.Add(esiparameter);
      });
      EsiParameter = esiParameterList;
      return true;
    }

    /// <summary>
    /// Loads the parameter configuration.
    /// </summary>
    protected abstract VPS7ParameterConfiguration LoadParameterConfiguration();

    protected abstract EcInfoOd LoadDevicesObjectDictionary();
    #endregion

    /// <summary>
    /// Loads the device GSDML file.
    /// </summary>
    protected abstract bool LoadDevicesGsdmlFile();

    /// <summary>
    /// Loads the parameter info list from GSDML file.
    /// </summary>
    protected abstract bool LoadParameterInfoFromGsdmlFile();

    /// <summary>
    /// Load parameter description and parameter values.
    /// </summary>
    public abstract bool Load();
  }
}
