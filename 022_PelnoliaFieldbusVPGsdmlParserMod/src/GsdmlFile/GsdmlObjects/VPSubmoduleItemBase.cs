using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Represent the SubModuleItem object.
    /// </summary>
    public abstract class VPSubmoduleItemBase : VPGsdmlObject
    {
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value> Parent object </value>
        public VPGsdmlObject Parent { get; set; }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value> module id string </value>
        public string ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the submodule ident number.
        /// </summary>
        /// <value>  submodule ident number string </value>
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Gets sub module ident number as integer value.
        /// </summary>
        /// <value> integer value of submoduleidentnumber </value>
        public uint SubmoduleIdentNumberAsValue
        {
            get
            {
                // Returns 0 for missing or unparsable ident numbers, so 0 cannot be told apart
                // from a real value of 0.
                if (string.IsNullOrEmpty(this.SubmoduleIdentNumber))
                {
                    return 0;
                }

                uint result = 0;
                // The "0x" prefix is case sensitive, so "0X…" drops to the decimal parse and gives
                // 0.
                if (this.SubmoduleIdentNumber.StartsWith("0x"))
                {
                    string hexValue = this.SubmoduleIdentNumber.Remove(0, 2);
                    // Leading zeros are stripped. "0x00000000" becomes an empty string, which
                    // fails the hex parse and then the decimal parse, giving 0.
                    while (hexValue.StartsWith("0"))
                    {
                        hexValue = hexValue.Remove(0, 1);
                    }

                    if (uint.TryParse(hexValue, System.Globalization.NumberStyles.HexNumber, null, out result))
                    {
                        return result;
                    }
                }

                // Reached for decimal strings and for hex strings whose digits failed to parse.
                if (uint.TryParse(this.SubmoduleIdentNumber, out result))
                {
                    return result;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the API.
        /// </summary>
        /// <value> API value </value>
        public uint Api { get; set; }

        /// <summary>
        /// Gets or sets the writeable I&amp;M records.
        /// </summary>
        /// <value> Contains the WriteableImRecords values. </value>
        public VPGsdmlValueList WriteableImRecords { get; set; }

        /// <summary>
        /// Gets or sets the max length of the IParameters.
        /// </summary>
        /// <value> value </value>
        public uint MaxIParameterSize { get; set; }

        /// <summary>
        /// Gets or sets the index of the SubsysModuleDir.
        /// </summary>
        /// <value> value </value>
        public UInt16 SubsysModuleDirIndex { get; set; }

        /// <summary>
        /// Gets or sets the supported substitution modes.
        /// </summary>
        /// <value> Contains the supported substitution modes. </value>
        public VPGsdmlValueList SupportedSubstitutionModes { get; set; }

        /// <summary>
        /// Gets the bit size of the input io data.
        /// </summary>
        /// <value> value </value>
        public UInt16 InputIoDataBitSize
        {
            get
            {
                UInt16 bitlenght = 0;
                if (!this.HasInputIoData())
                {
                    return bitlenght;
                }

                // Items used as bits with bit entries count one bit per entry, others count Length
                // * 8. For example, 2 bytes plus 3 bit items give 19. The sum wraps above 65535.
                this.IoData.InputSettings.DataItems.ForEach(dI => { bitlenght += (UInt16)((dI.UseAsBits && dI.BitDataItems.Count != 0) ? dI.BitDataItems.Count : dI.Length * 8); });
                return bitlenght;
            }
        }

        /// <summary>
        /// Gets the length of the input io data.
        /// </summary>
        /// <value> value </value>
        public UInt16 InputIoDataLength
        {
            get
            {
                // Counts bytes only, so bit items still add their full Length here.
                return (UInt16)(this.HasInputIoData() ? this.IoData.InputSettings.DataItems.Sum(dataItem => dataItem.Length) : 0);
            }
        }

        /// <summary>
        /// Gets the size of the bit of the output io data.
        /// </summary>
        /// <value> value </value>
        public UInt16 OutputIoDataBitSize
        {
            get
            {
                UInt16 bitlenght = 0;
                if (!this.HasOutputIoData())
                {
                    return bitlenght;
                }

                // Same bit count rule as the input side.
                this.IoData.OutputSettings.DataItems.ForEach(dI => { bitlenght += (UInt16)((dI.UseAsBits && dI.BitDataItems.Count != 0) ? dI.BitDataItems.Count : dI.Length * 8); });
                return bitlenght;
            }
        }

        /// <summary>
        /// Gets the length of the output io data.
        /// </summary>
        /// <value> value </value>
        public UInt16 OutputIoDataLength
        {
            get
            {
                return (UInt16)(this.HasOutputIoData() ? this.IoData.OutputSettings.DataItems.Sum(dataItem => dataItem.Length) : 0);
            }
        }

        /// <summary>
        /// Gets or sets the modul information.
        /// </summary>
        /// <value> value </value>
        public VPModulInfo ModulInfo { get; set; }

        /// <summary>
        /// Gets or sets the io data.
        /// </summary>
        /// <value> value </value>
        public VPIoData IoData { get; set; }

        /// <summary>
        /// Gets or sets the parameter record data items.
        /// </summary>
        /// <value> The parameter record data items. </value>
        public List<VPParameterRecordDataItem> ParameterRecordDataItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPSubmoduleItemBase" /> class.
        /// </summary>
        /// <param name="owner"> owner object </param>
        /// <param name="parent"> parent object </param>
        public VPSubmoduleItemBase(VPGsdmlFile owner, VPGsdmlObject parent)
            : base(owner)
        {
            this.Parent = parent;
        }

        /// <inheritdoc />
        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }

            if (this.RootObject == null)
            {
                return false;
            }

            this.ModuleId = GetAttribute(this.RootObject, "ID");
            this.SubmoduleIdentNumber = GetAttribute(this.RootObject, "SubmoduleIdentNumber");
            this.Api = HasAttribute(this.RootObject, "API") ? GetAttributeAsUint32(this.RootObject, "API") : 0;
            this.WriteableImRecords = new VPGsdmlValueList(GetAttribute(this.RootObject, "Writeable_IM_Records"));
            this.MaxIParameterSize = GetAttributeAsUint32(this.RootObject, "Max_iParameterSize");
            this.SubsysModuleDirIndex = GetAttributeAsUint16(this.RootObject, "SubsysModuleDirIndex");
            this.SupportedSubstitutionModes = new VPGsdmlValueList(GetAttribute(this.RootObject, "SupportedSubstitutionModes"));
            this.ModulInfo = new VPModulInfo(this.OwnerGsdmlFile)
            {
                RootObject = SelectElement(this.RootObject, "ModuleInfo")
            };
            // Without its own ModuleInfo, the submodule reuses the element of its access point or
            // module parent. For any other parent it parses a null root.
            if (this.ModulInfo.RootObject == null)
            {
                VPDeviceAccessPointItem item = this.Parent as VPDeviceAccessPointItem;
                if (item != null)
                {
                    this.ModulInfo.RootObject = item.ModulInfo.RootObject;
                }
                else
                {
                    VPModuleItem moduleItem = this.Parent as VPModuleItem;
                    if (moduleItem != null)
                    {
                        this.ModulInfo.RootObject = moduleItem.ModulInfo.RootObject;
                    }
                }
            }

            // Parse results of ModulInfo and IoData are ignored. A missing IOData element still
            // leaves an IoData object, with HasInputIoData reporting whether there is any data.
            this.ModulInfo.Parse();
            this.IoData = new VPIoData(this.OwnerGsdmlFile);
            this.IoData.RootObject = SelectElement(this.RootObject, "IOData");
            this.IoData.Parse();
            this.ParameterRecordDataItems = new List<VPParameterRecordDataItem>();
            XElement recordDataList = SelectElement(this.RootObject, "RecordDataList");
            if (recordDataList != null)
            {
                foreach (var an in recordDataList.Nodes().OfType<XElement>())
                {
                    // Only ParameterRecordDataItem children are parsed. Other record types in the
                    // list are skipped.
                    if (an.Name.LocalName != "ParameterRecordDataItem")
                    {
                        continue;
                    }

                    VPParameterRecordDataItem item = new VPParameterRecordDataItem(this.OwnerGsdmlFile);
                    item.RootObject = an;
                    item.Parse();
                    this.ParameterRecordDataItems.Add(item);
                }
            }

            return true;
        }

        public bool HasInputIoData()
        {
            return this.IoData?.InputSettings?.DataItems?.Any() == true;
        }

        public bool HasOutputIoData()
        {
            return this.IoData?.OutputSettings?.DataItems?.Any() == true;
        }
    }
}
