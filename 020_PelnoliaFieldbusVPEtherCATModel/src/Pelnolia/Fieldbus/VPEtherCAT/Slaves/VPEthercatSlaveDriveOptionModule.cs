using System;
using System.Collections.Generic;
using System.Linq;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Drives;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Fieldbus.VPEtherCAT.Slaves
{
    public class VPEthercatSlaveDriveOptionModule : VPComponentDriveOptionModule, ICmpFieldbusSlave, ICmpIo,
        IElemVariables, IVPEthercatSlaveComponent, IVPEthercatAddressInitialization
    {
        #region Fields

        readonly string _moduleOrderInfo = "";

        private string _moduleShortInfo = "";
        #endregion
        #region Constructors
        /// <summary>
        /// this is the constructor for using the module by design-time
        /// </summary>
        /// <param name="owner">parentdevice</param>
        /// <param name="data">spezification data</param>
        /// <param name="ownerProject">owner project</param>
        internal VPEthercatSlaveDriveOptionModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            : base(owner, data, ownerProject)
        {
            // Identity values are copied from the parent drive device only; with any other owner
            // the slave elements keep their own values.
            var parent = owner as VPDriveDevice;
            if (parent != null)
            {
                _moduleOrderInfo = parent.ItemData.Name;
                foreach (var interFaceSlave in SubItems)
                {
                    if (interFaceSlave is VPEthercatSlaveElement)
                    {
                        uint temp;
                        // A definition value that is missing or not a valid unsigned number leaves
                        // that field of the slave element unchanged.
                        if (uint.TryParse(parent.ItemData.Definitions.GetValue("vendorId", "value"), out temp))
                        {
                            (interFaceSlave as VPEthercatSlaveElement).VendorId = temp;
                        }
                        if (uint.TryParse(parent.ItemData.Definitions.GetValue("productCode", "value"), out temp))
                        {
                            (interFaceSlave as VPEthercatSlaveElement).ProductCode = temp;
                        }
                        if (uint.TryParse(parent.ItemData.Definitions.GetValue("revisionNumber", "value"), out temp))
                           (interFaceSlave as VPEthercatSlaveElement).RevisionsNumber = temp;
                    }
                }
            }
        }
        #endregion

        #region EtherCatVisualisierungSlaveMehoden


        private EcSlave _slaveModel;
        public EcSlave Slave
        {
            get { 
                // Single() throws unless there is exactly one VPEthercatSlaveElement among the
                // sub-items; the result is cached after the first read.
                return _slaveModel??(_slaveModel =SubItems.OfType<VPEthercatSlaveElement>().Single().EcSlave); }
            set { _slaveModel = value; }
        }

        /// <summary>
        /// Methode wird vom ESI Subnet nach dem initialisieren der Subnetz  aufgerufen!
        /// </summary>
        public  void InitAddressValues()
        {
            if (Slave == null)
                return;

            // Rücksetzen der Eingangs- und Ausgangsgrößen des Modules
            ByteSizeOutput = BitSizeOutput = ByteSizeInput = BitSizeInput = 0;

            // Modul die Eingangsgrößen in Abhängigkeit der Pdo-Länge absteppen
            InitInputImage(Slave);

            // Modul die Ausgangsgrößen in Abhängigkeit der Pdo-Länge absteppen
            InitOutputImage(Slave);

            // Only a VPDevice owner gets its local module count updated.
            if (!(ItemOwner is VPDevice))
                return;

            // Fals das Slave Element ein MPD-File ist bekommt die CountOfLocalModuls
            // aus dem MDP-File ansonsen 1
            var eTherCatDevice = ItemOwner as VPEthercatEsiDevice;
            // The count is only recalculated while it is below 11, so a larger value set earlier
            // is kept.
            if (eTherCatDevice != null && ((VPDevice)eTherCatDevice).CountOfLocalModuls < 11 && Slave != null)
            {                
                eTherCatDevice.EcSlave = Slave;

                // When MDP slot/module pairs exist, the module count is taken from the MDP data
                // and the EBUS check is skipped.
                if (Slave.MdpData.SlotModulePairs != null)
                { 
                    //MDP-File initialisiert, wir holen hier die Anzahl der Module!
                   ((VPDevice)eTherCatDevice).CountOfLocalModuls = Slave.MdpData.Modules.Count;
                   return;
                }
                    
                // Anzahl der Lokalen Module, falls es einen EBUS-Anschluss gibt, ist die Anzahl
                // der Lokalen Module=1 sonst gibt keine IO Module, diese wird auf 0 gesetzt.
                ((VPDevice)eTherCatDevice).CountOfLocalModuls = Slave.Ports.Any(p => p.Type == EcCore.EcSlave.SlavePort.PortType.EEbus) ? 1 : 0;
            }
        }
        
        /// <summary>
        /// Initialisieren des Eingangsabbildes des EtherCAT IO Module!
        /// </summary>
        /// <param name="slave"></param>
        private void InitInputImage(EcCore.EcSlave slave)
        {
            // A missing or empty PDO list leaves the input sizes at the zero set in
            // InitAddressValues.
            if (slave.EniSlave.SlaveConfig.Information.InputPdos == null
                || slave.EniSlave.SlaveConfig.Information.InputPdos.Count <= 0)
                return;

           
            // BitSizeInput is the sum of raw bit lengths, while ByteSizeInput adds each PDO's
            // whole bytes, truncating any remainder.
            var bitCount = 0;
            foreach (var pdo in slave.EniSlave.SlaveConfig.Information.InputPdos)
            {
                // SM-Angaben überschreiben die Prozessdaten und wurden bereits bei der Parameterübergabe
                // berücksichtigt. Andernfalls gefundene Pdo's an dieser Stelle dürfen nicht angeptümpelt
                // werden! 
                if (!pdo.Sm.HasValue || pdo.OverwrittenByModule)
                    continue;
                // Truncation per PDO: a 4-bit and a 12-bit PDO give 0 + 1 = 1 byte but 16 bits.
                var pdoLen = pdo.BitLen;
                bitCount += (int)pdo.BitLen;
                if (pdoLen > 0)
                    pdoLen = pdoLen / 8;

                ByteSizeInput += (int)pdoLen;
            }

            BitSizeInput = bitCount;
            // An input image with bits that truncates to 0 bytes still gets the bytes its bits
            // need, for example 1 byte for a single 1-bit PDO.
            if (ByteSizeInput == 0 && bitCount > 0)
                ByteSizeInput = (bitCount + 7) / 8;
        }

        /// <summary>
        /// Initialisieren des Ausgangabbildes des EtherCAT IO Module!
        /// </summary>
        /// <param name="slave"></param>
        private void InitOutputImage(EcCore.EcSlave slave)
        {
            if (slave.EniSlave.SlaveConfig.Information.OutputPdos == null
                || slave.EniSlave.SlaveConfig.Information.OutputPdos.Count <= 0)
                return;

           
            // Same sizing rules as InitInputImage, applied to the output PDOs.
            var bitCount = 0;
            foreach (var pdo in slave.EniSlave.SlaveConfig.Information.OutputPdos)
            {
                // SM-Angaben überschreiben die Prozessdaten und wurden bereits bei der Parameterübergabe
                // berücksichtigt. Andernfalls gefundene Pdo's an dieser Stelle dürfen nicht angepfrimelt
                // werden! 
                if (!pdo.Sm.HasValue || pdo.OverwrittenByModule)
                    continue;
                var pdoLen = pdo.BitLen;
                bitCount += (int)pdo.BitLen;
                if (pdoLen > 0)
                    pdoLen = pdoLen / 8;

                ByteSizeOutput += (int)pdoLen;
            }

            BitSizeOutput = bitCount;
            // An output image with bits that truncates to 0 bytes still gets the bytes its bits need.
            if (ByteSizeOutput == 0 && bitCount > 0)
                ByteSizeOutput = (bitCount + 7) / 8;
        }

        #endregion

        /// <summary>
        /// Class witch create thi slave object
        /// </summary>
        private class VPEthercatDriveOptionModuleCreator : VPComponentFactoryCreator
        {           
            public override VPComponent Create(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
            {
                if (data == null)
                    return null;

                // Only data for the "component" class with type "optionModuleEtherCAT" and base
                // type "optionModule" creates this module; any other data yields null, so another
                // creator can handle it.
                if ( data.ItemClass.Value == "component" &&
                    data.ItemType.Value == "optionModuleEtherCAT" &&
                    data.ItemBaseType.Value == "optionModule")
                    return new VPEthercatSlaveDriveOptionModule(owner, data, ownerProject);

                return null;
            }
        }

        public static bool RegisterCreator()
        {

            return VPComponentFactory.Instance.RegisterCreator(new VPEthercatDriveOptionModuleCreator());
        }


        public IElemParameter ElemParameter
        {
            get { return null; }
        }

        public IElemVariables ElemVariables
        {
            get { return Elements.OfType<IElemVariables>().FirstOrDefault(); }
        }

        public bool HasExternalVariablesDefinition
        {
            get { return true; }
        }

        public IElemVariablesConfiguration VariablesConfiguration
        {
            // The setter does nothing; the configuration always comes from the first variables
            // element.
            get { return ElemVariables?.VariablesConfiguration; }
            set { }
        }

        public override string ModulOrderInfo
        {
            get { return _moduleOrderInfo; }
        }

        public override string ModulShortInfo
        {
            get { return _moduleShortInfo; }
        }

        public override IVPElemS7MotionControlMapping MotionControlMapping
        {
            get { return VPEthercatMotionAxis.Instance.GenerateMotionControlMapping(this); }
        }

        public override uint ProductCode
        {
            get
            {
                // Returns 0 when there is no slave element.
                return Elements.OfType<Model.Slaves.VPEthercatSlaveElement>().FirstOrDefault()?.ProductCode ?? 0;
            }
        }

        public override uint VendorId
        {
            get
            {
                return Elements.OfType<Model.Slaves.VPEthercatSlaveElement>().FirstOrDefault()?.VendorId ?? 0;
            }
        }

        public override EVPMcAxisPhysicalType PhysicalMotionControlAxisType
        {
            get
            {
                return DeviceDefinition != null
                    ? (EVPMcAxisPhysicalType) DeviceDefinition.DeviceType
                    : EVPMcAxisPhysicalType.Unknown;
            }
            set { /* read only */ }
        }

        private IVPMcDeviceDefinition _deviceSettings;

        public override IVPMcDeviceDefinition DeviceDefinition
        {
            get
            {
                // The device definition is loaded on first access and cached; setting it to null
                // makes the next read load it again.
                return _deviceSettings
                       ?? (_deviceSettings = VPEthercatMotionAxis.Instance.LoadDeviceDefinition(this));
            }
            set
            {
                _deviceSettings = value;
            }
        }

        public override bool MapMotionControlDefaultMapping()
        {
            return VPEthercatMotionAxis.Instance.MapMotionControlDefaultMapping(this);
        }

        public override bool CheckMotionControlMapping()
        {
            return VPEthercatMotionAxis.Instance.CheckMotionControlMapping(this);
        }
             
        public override string Caption
        {
            get
            {
                // A non-empty configured "captionName" takes precedence over the base caption.
                string slaveName = this.ItemData.Configurations.GetValue("captionName", "value");
                if (!string.IsNullOrEmpty(slaveName))
                    return slaveName;
                return base.Caption;
            }
        }

        #region Interface: ICmpFieldbusSlave

       
        IEnumerable<IElemFieldbusSlave> ICmpFieldbusSlave.SlaveElements
        {
           get
           {
               return base.SlaveElements;
           }
        }

        #endregion
    }
}
