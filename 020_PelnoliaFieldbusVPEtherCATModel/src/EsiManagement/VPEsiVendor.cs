/*
 * Wraps an ESI cache for building the device catalog. VPEsiVendor owns an EcEsiManager created
 * from its own EcEniEngineApp. It groups the filtered devices of every vendor in VendorSource into
 * VPEsiSlaveGroup lists by group description, and it can look up the newest cached revision of a
 * device. VPEsiSlave copies the display fields of a cache device row and pairs them with an icon.
 * GroupRowComparer lets Distinct treat group rows with the same description as one group.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using EcCore;
using EcEniEngine;
using EcViewModel;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement
{
    public class VPEsiVendor
    {
        private readonly EcEsiManager _esiManager;

        //needed so that EcEniEngine can fill the EcEsiManager contained in it
        private readonly EcEniEngineApp _eniEngine = new EcEniEngineApp();

        public IEnumerable<EcEsiCacheDb.VendorRow> VendorSource { get; set; }

        public List<VPEsiSlaveGroup> Groups { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="VPEsiVendor"/>.
        /// </summary>
        public VPEsiVendor()
        {
            // The field initializer has already created _eniEngine when the constructor body runs,
            // so the manager is bound to this instance's engine.
            _esiManager = EcEsiManager.Create(_eniEngine);
        }

        /// <summary>
        /// Builds the device and slave groups that will be shown in device catalog
        /// </summary>
        /// <param name="inputFilter"></param>
        /// <param name="outputfilter"></param>
        internal void BuildGroups(EcEniPortPhysics[] inputFilter, EcEniPortPhysics[] outputfilter = null)
        {
            // Groups is rebuilt on every call. With a null VendorSource it ends up empty.
            Groups = new List<VPEsiSlaveGroup>();

            VendorSource?.ForEach(delegate (EcEsiCacheDb.VendorRow vendor)
            {
                // ToList enumerates the filtered devices once, so they can be scanned again for
                // each group below.
                var devicesOfVendor = _esiManager.FilterDevices(vendor.VendorId, true, inputFilter, outputfilter, string.Empty).ToList();

                //extract slave groups from devices
                var slaveGroups = devicesOfVendor.Select(deviceRow => deviceRow.GroupRow).Where(groupRow => groupRow != null).Distinct(new GroupRowComparer());
                slaveGroups.ForEach(delegate (EcEsiCacheDb.GroupRow slaveGroup)
                {

                    // A device whose GroupRow is null never equals a group with a non-null
                    // description.
                    var devices = devicesOfVendor.Where(device => device.GroupRow?.Description == slaveGroup.Description).Select(device =>
                    {
                        // Picks the device image, then the group's, then the vendor's, with 0
                        // meaning none. For example, a device with 0 in a group with 7 uses image
                        // 7. If both are 0, the vendor image is used.
                        var img = EcIconCache.Instance.ArrayToImage(_esiManager.Devices.GetImageData(device.ImageId == 0 ? (slaveGroup.ImageId == 0 ? vendor.ImageId : slaveGroup.ImageId) : device.ImageId));
                        return new VPEsiSlave(device, img);
                    }).ToList();
                    //add the devices to the group
                    var esiSlaveGroup = Groups.FirstOrDefault(group => group.Name == slaveGroup.Description);
                    // Groups from different vendors with the same description are merged. Later
                    // devices are appended to the first group, which keeps the first vendor's
                    // icon.
                    if (esiSlaveGroup != null)
                        esiSlaveGroup.Devices.AddRange(devices);
                    else
                        Groups.Add(new VPEsiSlaveGroup(slaveGroup, EcIconCache.Instance.ArrayToImage(_esiManager.Devices.GetImageData(slaveGroup.ImageId)), devices));
                });
            });
        }

        /// <summary>
        /// The newest cached device of the vendor with the given product code, or null when the
        /// cache holds none.
        /// </summary>
        public VPEsiSlave GetFirstOrDefaultEsiSlaveForModule(uint vendorId, uint productCode)
        {
            // Returns null when the cache has no Devices. Otherwise the highest RevisionNo wins:
            // with revisions 1, 3 and 2, revision 3 is returned.
            var device = _esiManager.Devices?.Device.Where(d => d.VendorId == vendorId && d.ProductCode == productCode).OrderByDescending(d => d.RevisionNo).FirstOrDefault();
            return device == null ? null : new VPEsiSlave(device, EcIconCache.Instance.ArrayToImage(_esiManager.Devices.GetImageData(device.ImageId)));
        }

        public EcEsiCacheDb.VendorRow VendorRow { get; set; }

        public uint VendorId { get; set; }

        public string Name { get; set; }

        public BitmapImage Icon { get; set; }
    }
    public class VPEsiSlaveGroup
    {
        public VPEsiSlaveGroup(EcEsiCacheDb.GroupRow slaveGroup, BitmapImage bitmapImage, List<VPEsiSlave> devicesOfGroup)
        {
            Name = slaveGroup.Description;
            Icon = bitmapImage;
            Devices = devicesOfGroup;
        }

        /// <summary>
        /// Marks the group as last and leaves Icon null.
        /// </summary>
        public VPEsiSlaveGroup(string name, List<VPEsiSlave> devicesOfGroup)
        {
            Devices = devicesOfGroup;
            Name = name;
            IsLastGroup = true;
        }

        public bool IsLastGroup { get; }

        public string Name { get; set; }

        public BitmapImage Icon { get; set; }

        public List<VPEsiSlave> Devices { get; set; }
    }

    public class VPEsiSlave
    {
        /// <summary>
        /// DeviceRow stays null here, so FileVersion returns an empty string.
        /// </summary>
        public VPEsiSlave()
        {
            RevisionNo = 0;
            Name = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// The device row must not be null. The field values are read once here and are not updated
        /// if the row changes later.
        /// </summary>
        public VPEsiSlave(EcEsiCacheDb.DeviceRow device, BitmapImage bitmapImage)
        {
            DeviceRow = device;
            RevisionNo = device.RevisionNo;
            Name = device.Name;
            Description = device.Description;
            PortPhysics = device.Physics;
            Icon = bitmapImage;
        }

        private EcEsiCacheDb.DeviceRow _device;
        public EcEsiCacheDb.DeviceRow DeviceRow { get; set; }
        public uint RevisionNo { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public BitmapImage Icon { get; set; }
        public string PortPhysics { get; set; }
        /// <summary>
        /// Empty when there is no device row or no file row.
        /// </summary>
        public string FileVersion => DeviceRow?.FileRow == null ? string.Empty : DeviceRow.FileRow.FileVersion.ToString();
    }

    public class VPEsiModule
    {
        public VPEsiModule()
        {
        }
    }
    internal class GroupRowComparer : EqualityComparer<EcEsiCacheDb.GroupRow>
    {
        /// <summary>
        /// Two nulls are equal, and otherwise rows are equal when their Description strings are
        /// equal.
        /// </summary>
        public override bool Equals(EcEsiCacheDb.GroupRow x, EcEsiCacheDb.GroupRow y)
        {
            return x?.Description == y?.Description;
        }

        public override int GetHashCode(EcEsiCacheDb.GroupRow obj)
        {
            // Every non-null row gets the same hash, so equality between rows rests entirely on
            // Equals.
            return obj == null ? 0 : 1;
        }
    }
}
