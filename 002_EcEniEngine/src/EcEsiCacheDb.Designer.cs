using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace EcEniEngine
{
    [XmlRoot(ElementName="DevicesDataSet")]
    public class EcEsiCacheDb
    {
        [XmlElement(ElementName="Device")]
        public List<DeviceRow> Device
        {
            get;
            set;
        }

        [XmlElement(ElementName = "Vendor")]
        public List<VendorRow> Vendor
        {
            get;
            set;
        }

        [XmlElement(ElementName="Group")]
        public List<GroupRow> Group
        {
            get;
            set;
        }

        [XmlElement(ElementName="Image")]
        public List<ImageRow> Image
        {
            get;
            set;
        }

        [XmlElement(ElementName="Reference")]
        public List<ReferenceRow> Reference
        {
            get;
            set;
        }

        [XmlElement(ElementName="File")]
        public List<FileRow> File
        {
            get;
            set;
        }

        [XmlElement(ElementName = "General")]
        public List<GeneralRow> General
        {
            get;
            set;
        }
        
        [XmlElement(ElementName="SubDevice")]
        public List<SubDeviceRow> SubDevice
        {
            get;
            set;
        }

        [XmlElement(ElementName = "HideType")]
        public List<HideTypeRow> HideType
        {
            get;
            set;
        }

        public int UniqueDeviceId
        {
            get;
            set;
        }

        public int UniqueFileId
        {
            get;
            set;
        }

        public int UniqueReferenceId
        {
            get;
            set;
        }

        public int UniqueImageId
        {
            get;
            set;
        }

        public EcEsiCacheDb()
        {
            Device = new List<DeviceRow>();
            SubDevice = new List<SubDeviceRow>();
            Reference = new List<ReferenceRow>();
            File = new List<FileRow>();
            Vendor = new List<VendorRow>();
            Group = new List<GroupRow>();
            Image = new List<ImageRow>();
            General = new List<GeneralRow>();
            HideType = new List<HideTypeRow>();
        }

        private int GenerateDeviceId()
        {
            return ++UniqueDeviceId;
        }

        private int GenerateFileId()
        {
            return ++UniqueFileId;
        }

        private int GenerateReferenceId()
        {
            return ++UniqueReferenceId;
        }

        private int GenerateImageId()
        {
            return ++UniqueImageId;
        }

        public void ReadXml(Stream stream)
        {
            XmlSerializer serializer = XmlSerializer.FromTypes(new Type[]{typeof(EcEsiCacheDb)})[0];
            EcEsiCacheDb esiCacheDb = serializer.Deserialize(stream) as EcEsiCacheDb;
            if(null == esiCacheDb)
                return;
            Device = esiCacheDb.Device;
            SubDevice = esiCacheDb.SubDevice;
            Reference = esiCacheDb.Reference;
            File = esiCacheDb.File;
            Image = esiCacheDb.Image;
            Vendor = esiCacheDb.Vendor;
            Group = esiCacheDb.Group;
            General = esiCacheDb.General;
            HideType = esiCacheDb.HideType;
            UniqueDeviceId = esiCacheDb.UniqueDeviceId;
            UniqueFileId = esiCacheDb.UniqueFileId;
            UniqueReferenceId = esiCacheDb.UniqueReferenceId;
            UniqueImageId = esiCacheDb.UniqueImageId;
            //Restore the reference
            foreach(DeviceRow deviceRow in Device)
            {
                deviceRow.SetEcEsiCacheDb(this);
            }
        }
        public void WriteXml(Stream stream)
        {
            XmlSerializer serializer = XmlSerializer.FromTypes(new Type[]{typeof(EcEsiCacheDb)})[0];
            serializer.Serialize(stream, this);
        }

        public DeviceRow FindByDeviceId(int device)
        {
            return Device.FirstOrDefault(r => r.DeviceId == device);
        }

        public VendorRow FindByVendorId(uint vendor)
        {
            return Vendor.FirstOrDefault(r => r.VendorId == vendor);
        }

        public GroupRow FindByGroupIdVendorId(string groupId, uint vendorId)
        {
            return Group.FirstOrDefault(r => r.GroupId.Equals(groupId) && r.VendorId == vendorId);
        }

        public DeviceRow FindByVendorIdProductCodeRevisionNo(uint vendorId, uint productCode, uint revisionNo)
        {
            return Device.FirstOrDefault(r => r.VendorId == vendorId && r.ProductCode == productCode && r.RevisionNo == revisionNo);
        }

        public bool ContainsVendor(uint vendor)
        {
            return FindByVendorId(vendor) != null;
        }

        public bool ContainsGroup(string groupId, uint vendorId)
        {
            return FindByGroupIdVendorId(groupId, vendorId) != null;
        }

        public void AddGeneralRow(string key, string value)
        {
            GeneralRow row = new GeneralRow();
            row.Key = key;
            row.Value = value;
            General.Add(row);
        }

        public GroupRow NewGroupRow()
        {
            GroupRow row = new GroupRow();
            return row;
        }

        public void AddGroupRow(GroupRow row)
        {
            Group.Add(row);
        }

        public int AddImageRow(byte[] data)
        {
            if (data == null)
                return 0;
            ImageRow image = Image.FirstOrDefault(i => i.ImageData.SequenceEqual(data));
            if (image != null)
                return image.ImageId;
            int imageId = GenerateImageId();
            Image.Add(new ImageRow { ImageId = imageId, ImageData = data });
            return imageId;
        }

        public byte[] GetImageData(int imageId)
        {
            if(imageId <= 0)
                return null;
            ImageRow image = Image.FirstOrDefault(i => i.ImageId == imageId);
            if (image != null)
                return image.ImageData;
            return null;
        }

        public DeviceRow NewDeviceRow()
        {
            DeviceRow row = new DeviceRow(this);
            row.DeviceId = GenerateDeviceId();
            return row;
        }

        public void AddDeviceRow(DeviceRow row)
        {
            Device.Add(row);
        }

        public VendorRow NewVendorRow()
        {
            VendorRow row = new VendorRow();
            return row;
        }

        public void AddVendorRow(VendorRow row)
        {
            Vendor.Add(row);
        }

        public FileRow NewFileRow()
        {
            FileRow row = new FileRow();
            row.FileId = GenerateFileId();
            return row;
        }

        public void AddFileRow(FileRow row)
        {
            File.Add(row);
        }

        public void AddReferenceRow(int fileId, string referenceName)
        {
            ReferenceRow referenceRow = new ReferenceRow();
            referenceRow.ReferenceId = GenerateReferenceId();
            referenceRow.FileId = fileId;
            referenceRow.ReferenceName = referenceName;
            Reference.Add(referenceRow);
        }

        public HideTypeRow NewHideTypeRow()
        {
            HideTypeRow row = new HideTypeRow();
            return row;
        }

        public void AddHideTypeRow(HideTypeRow row)
        {
            HideType.Add(row);
        }

        public SubDeviceRow NewSubDeviceRow()
        {
            SubDeviceRow row = new SubDeviceRow();
            return row;
        }

        public void AddSubDeviceRow(SubDeviceRow row)
        {
            SubDevice.Add(row);
        }

        public class GeneralRow
        {

            [XmlElement(ElementName = "Key")]
            public string Key
            {
                get;
                set;
            }

            [XmlElement(ElementName = "Value")]
            public string Value
            {
                get;
                set;
            }

        }

        public class VendorRow
        {

            [XmlElement(ElementName="VendorID")]
            public uint VendorId
            {
                get;
                set;
            }

            [XmlElement(ElementName="VendorName")]
            public string VendorName
            {
                get;
                set;
            }

            [XmlElement(ElementName="ImageID")]
            public int ImageId
            {
                get;
                set;
            }
        }

        public class GroupRow
        {

            [XmlElement(ElementName="GroupID")]
            public string GroupId
            {
                get;
                set;
            }

            [XmlElement(ElementName="VendorID")]
            public uint VendorId
            {
                get;
                set;
            }

            [XmlElement(ElementName="ImageID")]
            public int ImageId
            {
                get;
                set;
            }

            [XmlElement(ElementName="Description")]
            public string Description
            {
                get;
                set;
            }
        }

        public class ImageRow
        {

            [XmlElement(ElementName="ImageID")]
            public int ImageId
            {
                get;
                set;
            }

            [XmlElement(ElementName="ImageData")]
            public byte[] ImageData
            {
                get;
                set;
            }
        }

        public class FileRow
        {

            [XmlElement(ElementName="FileID")]
            public int FileId
            {
                get;
                set;
            }

            [XmlElement(ElementName="FileName")]
            public string FileName
            {
                get;
                set;
            }

            [XmlElement(ElementName="FileVersion")]
            public int? FileVersion
            {
                get;
                set;
            }
        }

        public class ReferenceRow
        {

            [XmlElement(ElementName="ReferenceID")]
            public int ReferenceId
            {
                get;
                set;
            }

            [XmlElement(ElementName="FileID")]
            public int FileId
            {
                get;
                set;
            }

            [XmlElement(ElementName="ReferenceName")]
            public string ReferenceName
            {
                get;
                set;
            }
        }

        public class HideTypeRow
        {

            [XmlElement(ElementName="DeviceID")]
            public int DeviceId
            {
                get;
                set;
            }

            [XmlElement(ElementName="ProductCode")]
            public uint ProductCode
            {
                get;
                set;
            }

            [XmlElement(ElementName="RevisionNo")]
            public uint RevisionNo
            {
                get;
                set;
            }
        }

        public class SubDeviceRow
        {
            [XmlElement(ElementName="DeviceID")]
            public int DeviceId
            {
                get;
                set;
            }

            [XmlElement(ElementName="PreviousDevice")]
            public uint? PreviousDevice
            {
                get;
                set;
            }

            [XmlElement(ElementName="PreviousPortNo")]
            public uint? PreviousPortNo
            {
                get;
                set;
            }
            
            [XmlElement(ElementName="ProductCode")]
            public uint? ProductCode
            {
                get;
                set;
            }

            [XmlElement(ElementName="RevisionNo")]
            public uint RevisionNo
            {
                get;
                set;
            }

            public bool IsProductCodeNull()
            {
                return !ProductCode.HasValue;
            }

            public bool IsPreviousDeviceNull()
            {
                return !PreviousDevice.HasValue;
            }

            public bool IsPreviousPortNoNull()
            {
                return !PreviousPortNo.HasValue;
            }
        }

        public class DeviceRow
        {
            private EcEsiCacheDb _esiCacheDb;
            public DeviceRow()
            {
                _esiCacheDb = null;
            }

            public DeviceRow(EcEsiCacheDb esiCacheDb)
            {
                _esiCacheDb = esiCacheDb;
            }

            public void SetEcEsiCacheDb(EcEsiCacheDb esiCacheDb)
            {
                _esiCacheDb = esiCacheDb;
            }


            [XmlElement(ElementName="DeviceID")]
            public int DeviceId
            {
                get;
                set;
            }

            [XmlElement(ElementName="VendorID")]
            public uint VendorId
            {
                get;
                set;
            }

            [XmlElement(ElementName="ProductCode")]
            public uint ProductCode
            {
                get;
                set;
            }

            [XmlElement(ElementName="RevisionNo")]
            public uint RevisionNo
            {
                get;
                set;
            }

            [XmlElement(ElementName="Name")]
            public string Name
            {
                get;
                set;
            }

            [XmlElement(ElementName="FileID")]
            public int FileId
            {
                get;
                set;
            }

            [XmlElement(ElementName="DeviceIdx")]
            public uint DeviceIdx
            {
                get;
                set;
            }

            [XmlElement(ElementName="Description")]
            public string Description
            {
                get;
                set;
            }

            [XmlElement(ElementName="ImageID")]
            public int ImageId
            {
                get;
                set;
            }

            [XmlElement(ElementName="Physics")]
            public string Physics
            {
                get;
                set;
            }

            [XmlElement(ElementName="AggregatePhysics")]
            public string AggregatePhysics
            {
                get;
                set;
            }

            [XmlElement(ElementName="GroupID")]
            public string GroupId
            {
                get;
                set;
            }

            [XmlElement(ElementName="Url")]
            public string Url
            {
                get;
                set;
            }

            public VendorRow VendorRow
            {
                get
                {
                    return _esiCacheDb.Vendor.FirstOrDefault(r => r.VendorId == VendorId);
                }
            }

            public GroupRow GroupRow
            {
                get
                {
                    return _esiCacheDb.Group.FirstOrDefault( r => r.GroupId.Equals(GroupId) && r.VendorId == VendorId);
                }
            }

            public FileRow FileRow
            {
                get
                {
                    return _esiCacheDb.File.FirstOrDefault(r => r.FileId == FileId);
                }
            }

            public byte[] GetImageData(int imageId)
            {
                return _esiCacheDb.GetImageData(imageId);
            }

            public bool IsUrlNull()
            {
                return Url == null;
            }

            public bool IsAggregatePhysicsNull()
            {
                return AggregatePhysics == null;
            }
        }
    }
}
