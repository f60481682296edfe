/*
 * Builds the MRP parameter blocks from a domain UUID and media-redundancy data, and hands them out
 * as (type name, dictionary) pairs. The constructor fixes the order: SetDataFromGsdml picks the
 * block version first, so that SetDisabledData can stamp it into the PDInterfaceMrpDataAdjust it
 * creates with role "0x0000". ReturnDataTuples then flattens every non-null block through
 * VPSdbPropertiesHelper, which is the shape VPSdbDataConfiguration.CreateDataBlocks takes. Of the
 * four block properties, only PdInterfaceMrpDataAdjust is assigned in this class, so the result
 * holds one tuple.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks
{
    using System;
    using System.Collections.Generic;
    using Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects;

    /// <summary>
    /// This class holds the data for the MRP SDBs
    /// </summary>
    public class VPMrpPropertiesCollection
    {
        #region private vars

        private readonly Guid _mrpDomainUuid;
        private readonly VPMediaRedundancy _mediaRedundancy;

        #endregion private vars

        #region local properties

        /// <summary>
        /// The four blocks are private and are read only by ReturnDataTuples; a null block is
        /// simply left out of its result.
        /// </summary>
        private PDInterfaceMrpDataAdjust PdInterfaceMrpDataAdjust { get; set; }
        private PDInterfaceMrpDataCheck PdInterfaceMrpDataCheck { get; set; }
        private PDPortMrpDataAdjust PdPortMrpDataAdjust01 { get; set; }
        private PDPortMrpDataAdjust PdPortMrpDataAdjust02 { get; set; }

        private int _max_MrpInstances;
        private int _blockVersionLow;
        #endregion local properties

        #region constructor
        public VPMrpPropertiesCollection(Guid mrpDomainUuid, VPMediaRedundancy mediaRedundancy)
        {
            this._mrpDomainUuid = mrpDomainUuid;
            this._mediaRedundancy = mediaRedundancy;

            // SetDataFromGsdml must run before SetDisabledData, because the latter formats
            // _blockVersionLow into the block.
            this.SetDataFromGsdml();
            this.CreateBlocks();
            this.SetDisabledData();
        }

        private void SetDataFromGsdml()
        {
            //get data from gsdml file
            this._max_MrpInstances = this._mediaRedundancy.MaxMrpInstances;
            // Version 1 is chosen when the GSDML states MaxMrpInstances or lists the "Manager
            // (Auto)" role, and 0 otherwise.
            if (this._mediaRedundancy.MaxMrpInstancesInGsdmlPresent || this._mediaRedundancy.SupportedRoles.Contains("Manager (Auto)"))
            {
                this._blockVersionLow = 1;
            }
            else
            {
                this._blockVersionLow = 0;
            }
        }

        private void CreateBlocks()
        {
        }
        #endregion

        #region public functions

        /// <summary>
        /// Tuples come in a fixed order: interface adjust, interface check, then port adjust 01 and
        /// 02. Each tuple's name is the runtime type name, which the layout lookup uses as the
        /// block name.
        /// </summary>
        public List<Tuple<string, object>> ReturnDataTuples()
        {
            var returnCollection = new List<Tuple<string, object>>();
            if (this.PdInterfaceMrpDataAdjust != null)
            {
                returnCollection.Add(new Tuple<string, object>(this.PdInterfaceMrpDataAdjust.GetType().Name, VPSdbPropertiesHelper.ReturnPropertiesAsDictionary(this.PdInterfaceMrpDataAdjust)));
            }
            if (this.PdInterfaceMrpDataCheck != null)
            {
                returnCollection.Add(new Tuple<string, object>(this.PdInterfaceMrpDataCheck.GetType().Name, VPSdbPropertiesHelper.ReturnPropertiesAsDictionary(this.PdInterfaceMrpDataCheck)));
            }
            if (this.PdPortMrpDataAdjust01 != null)
            {
                returnCollection.Add(new Tuple<string, object>(this.PdPortMrpDataAdjust01.GetType().Name, VPSdbPropertiesHelper.ReturnPropertiesAsDictionary(this.PdPortMrpDataAdjust01)));
            }
            if (this.PdPortMrpDataAdjust02 != null)
            {
                returnCollection.Add(new Tuple<string, object>(this.PdPortMrpDataAdjust02.GetType().Name, VPSdbPropertiesHelper.ReturnPropertiesAsDictionary(this.PdPortMrpDataAdjust02)));
            }
            return returnCollection;
        }
        #endregion

        #region private functions
        private void SetDisabledData()
        {
            // The version becomes two hex digits, so 1 gives "0x01". GetBlock in
            // VPSdbDataConfiguration parses it back with base 16 to choose the XML block variant.
            this.PdInterfaceMrpDataAdjust = new PDInterfaceMrpDataAdjust(this._mrpDomainUuid)
            {
                BlockVersionLow = string.Format("0x{0:X2}", this._blockVersionLow),
                MRP_Role = "0x0000",
            };
        }
        #endregion
    }
}
