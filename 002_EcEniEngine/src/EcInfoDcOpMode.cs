using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using EcResources.Logger;

namespace EcEniEngine
{
    /// <summary>
    /// Serialized in ESI as OpMode element.<br/>
    /// ETG.2000 I 8.5 OpMode<br/>
    /// The OpMode element contains a list of CoE-PDO mappings which have to be configured during setup of a distributed clock operational mode. 
    /// Multiple <OpMode> elements with the same <Name> value shall not be defined on a single device. 
    /// This type of element might occur multiple times in a Device element. 
    /// Note that this element will be used for slave devices only. Defining a <OpMode> element without defining a <Dc> element is not allowed.
    /// </summary>
    public class EcInfoDcOpMode
    {
        private byte _regLatch;
        /// <summary>
        /// Together these two bytes hold the 16-bit AssignActivate value: the latch bits in the low
        /// byte and the sync control bits in the high byte.
        /// </summary>
        private byte _regSyncControl;


        /// <summary>
        /// A null factor means the Factor attribute was absent, and the ESI default of 1 applies.
        /// </summary>
        Nullable<int> _factorCycleTimeSync0;
        uint _cycleTimeSync0;
        Nullable<int> _factorShiftTimeSync0;
        bool _inputShiftTimeSync0;
        int _shiftTimeSync0;


        Nullable<int> _factorCycleTimeSync1;
        uint _cycleTimeSync1;
        Nullable<int> _factorShiftTimeSync1;
        bool _inputShiftTimeSync1;
        int _shiftTimeSync1;
        private List<Sm> _smList;


        public EcInfoDc InformationDc { get; set; }

        /// <summary> ETG.2000 I 8.5 Name<br/> This element defines the textual name of the OpMode. This name shall be handled case insensitive by master applications. <b>Name has to be unique in Dc.</b></summary>
        public string Name { get; set; }

        /// <summary> ETG.2000 I 8.5 Desc<br/> Describes what is activated by selecting the OpMode. In case there is no Desc element available, a master software might create such a text based on the information given by the pool of DC-칐P-Mode descriptions found elsewhere in the ESI document. </summary>
        public string Desc { get; set; }

        /// <summary> ETG.2000 I 8.5 Maps to RegLatch</summary>
        public byte RegLatch
        {
            get { return _regLatch; }
            set
            {
                // Every setter calls InformationDc.Update, so InformationDc must be set before any
                // property is assigned. A single DeserializeXml call triggers about a dozen
                // updates.
                _regLatch = value;
                InformationDc.Update();
            }
        }

        /// <summary> ETG.2000 I 8.5 Maps to RegSyncControl</summary>
        public byte RegSyncControl
        {
            get { return _regSyncControl; }
            set
            {
                _regSyncControl = value;    
                InformationDc.Update();
            }
        }

        /// <summary> 
        /// ETG.2000 I 8.5 CycleTimeSync0<b>[ns]</b> This element contains the value which is the distance between AssignActivate.RegSyncControl Sync0 edges. Ignored if the 'Sync0 active' bit is cleared in RegSyncControl. 
        /// The Factor attribute may be omitted if it is equal to '1'. Fractions of a nanosecond can be specified by entering a fractional number.
        /// Must be set if sync0 is enabled.</summary>
        public Nullable<Int32> FactorCycleTimeSync0
        {
            get { return _factorCycleTimeSync0; }
            set
            {
                _factorCycleTimeSync0 = value;
                InformationDc.Update();
            }
        }

        /// <summary>See <see cref="FactorCycleTimeSync0"/>. uint.Maxvalue means unset </summary>
        public uint CycleTimeSync0
        {
            get { return _cycleTimeSync0; }
            set
            {
                _cycleTimeSync0 = value;
                InformationDc.Update();
            }
        }
        
        /// <summary> ETG.2000 I 8.5 ShiftTimeSync0<b>[ns]</b> This element contains the default value which is the distance between AssignActivate.RegSyncControl Sync0 edge and the EtherCAT frame processing. 
        /// The Factor attribute may be omitted if it is equal to '1'. Fractions of a nanosecond can be specified by entering a fractional number. </summary>
        public Nullable<Int32> FactorShiftTimeSync0
        {
            get { return _factorShiftTimeSync0; }
            set
            {
                _factorShiftTimeSync0 = value;
                InformationDc.Update();
            }
        }

        /// <summary> The Input attribute is optional. It defaults to "false" if not present. If this ShiftTime property shall be editable by a user this Input attribute shall be set to "true".</summary>
        public bool InputShiftTimeSync0
        {
            get { return _inputShiftTimeSync0; }
            set
            {
                _inputShiftTimeSync0 = value;
                InformationDc.Update();
            }
        }

        /// <summary> See <see cref="FactorShiftTimeSync0"/> <para/>The distance between Sync0 edge and frame processing might be positive or negative, so Int32.Maxvalue means unset.</summary>
        public int ShiftTimeSync0
        {
            get { return _shiftTimeSync0; }
            set
            {
                _shiftTimeSync0 = value;
                InformationDc.Update();
            }
        }

        /// <summary> 
        /// ETG.2000 I 8.5 CycleTimeSync1<b>[ns]</b> This element contains the value which is the distance between AssignActivate.RegSyncControl Sync1 edges. Ignored if the 'Sync1 active' bit is cleared in RegSyncControl.
        /// The Factor attribute may be omitted if it is equal to '1'. Fractions of a nanosecond can be specified by entering a fractional number.
        /// Must be set if sync1 is enabled.</summary>
        public Nullable<Int32> FactorCycleTimeSync1
        {
            get { return _factorCycleTimeSync1; }
            set
            {
                _factorCycleTimeSync1 = value;
                InformationDc.Update();
            }
        }

        /// <summary>See <see cref="FactorCycleTimeSync0"/>. uint.Maxvalue means unset </summary>
        public uint CycleTimeSync1
        {
            get { return _cycleTimeSync1; }
            set
            {
                _cycleTimeSync1 = value;
                InformationDc.Update();
            }
        }

        /// <summary> ETG.2000 I 8.5 ShiftTimeSync1[ns] This element contains the default value which is the distance between AssignActivate.RegSyncControl Sync1 edge and the EtherCAT frame processing. 
        /// The Factor attribute may be omitted if it is equal to '1'. Fractions of a nanosecond can be specified by entering a fractional number. </summary>
        public Nullable<Int32> FactorShiftTimeSync1
        {
            get { return _factorShiftTimeSync1; }
            set
            {
                _factorShiftTimeSync1 = value;
                InformationDc.Update();
            }
        }

        /// <summary> The Input attribute is optional. It defaults to "false" if not present. If this ShiftTime property shall be editable by a user this Input attribute shall be set to "true".</summary>
        public bool InputShiftTimeSync1
        {
            get { return _inputShiftTimeSync1; }
            set
            {
                _inputShiftTimeSync1 = value;
                InformationDc.Update();
            }
        }

        /// <summary> See <see cref="FactorShiftTimeSync1"/> <para/>The distance between Sync0 edge and frame processing might be positive or negative, so Int32.Maxvalue means unset.</summary>
        public int ShiftTimeSync1
        {
            get { return _shiftTimeSync1; }
            set
            {
                _shiftTimeSync1 = value;
                InformationDc.Update();
            }
        }

        /// <summary> ETG.2000 I 8.5 Sm<br/> 
        /// These elements reference a list of SyncManagers from the SmCat element. The order of the elements is significant: the element that is opened last should get the lowest SyncManager number. 
        /// Assignment of SyncManagers, which are not defined in the Sm list, is not allowed. This type of element occurs multiple times in an OpMode element. Each of these elements generates a SmSyncPdoAssign entry in the slave.
        /// For slaves with DC the Sm elements are handled like this: PDOs within a certain Sm element are assigned to the Sm OK if the Sm is one of the 128 first SyncManagers. 
        /// If the Sm is one of the 128 last SyncManagers (sequentially counting all SyncManagers) the PDOs are assigned to the Sync and DC Pdo Assignment objects. If the slave has more than 
        /// 128 SyncManagers, the conditions can fulfilled by setting the No attribute appropriately<br/>
        /// Example for a slave with DC, 130 SyncManagers, and RxPDO1  to RxPDO8 and TxPDO1 to TxPDO8 defined in SM2 and SM3:<br/>
        /// &lt; OpMode &gt;<br/>
        ///   &lt; Sm No="130">2 &lt;/ Sm &gt;<br/>
        ///   &lt; Sm No="131">3 &lt;/ Sm &gt;<br/>
        /// &lt;/ OpMode &gt;<br/>
        /// In this case, the 128 SyncManagers SM2 to SM129 don't support PDOs, and the PDO assignment objects RxPDO1  to RxPDO8 and TxPDO1 to TxPDO8 are enabled.<br/>
        /// Let's assume a slave with DC that has 130 SyncManagers from physical to logical in relative linear order (i.e. SM0, SM1  to SM129), RxPDO1  to RxPDO8 are defined in SyncManager SM2 
        /// and TxPDO1 to TxPDO8 in SyncManager SM3 the definition would be as follows:<br/>
        /// &lt;OpMode&gt;<br/>
        ///   &lt;Sm No="2"&gt; 2 &lt;/Sm&gt;<br/>
        ///   &lt;Sm No="3"&gt; 3 &lt;/Sm&gt;<br/>
        /// &lt;/OpMode&gt;<br/>
        /// In this case, each of the SyncManagers SM2  to SM130 have only PDOs assigned (no PDO assigned) and the PDO assignment objects RxPDO1  to RxPDO 8 and TxPDO1 to TxPDO8 are enabled.
        /// </summary>
        public List<Sm> SmList
        {
            get { return _smList; }
            set
            {
                _smList = value;
                InformationDc.Update();
            }
        }

        public bool SyncOutEnabled
        {
            // Bit 0 of RegSyncControl. Each clear mask is the byte complement of its set mask, for
            // example 0xFE = ~0x01, so the other bits stay intact.
            get { return (RegSyncControl & 0x01) != 0; }
            set
            {
                // This goes through the RegSyncControl setter, so toggling a bit also calls
                // InformationDc.Update.
                if (value)
                    RegSyncControl |= 0x01;
                else
                    RegSyncControl &= 0xFE;
            }
        }
        /// <summary>
        /// Corresponds to _rEGSYNCCONTROLSync0 only!
        /// </summary>
        public bool Sync0Enabled
        {
            // Bit 1 of RegSyncControl, and 0xFD clears only that bit.
            get { return (RegSyncControl & 0x02) != 0; }
            set
            {
                if (value)
                    RegSyncControl |= 0x02;
                else
                    RegSyncControl &= 0xFD;
            }
        }
        /// <summary>
        /// Corresponds to _rEGSYNCCONTROLSync1 only!
        /// </summary>
        public bool Sync1Enabled
        {
            // Bit 2 of RegSyncControl, and 0xFB clears only that bit.
            get { return (RegSyncControl & 0x04) != 0; }
            set
            {
                if (value)
                    RegSyncControl |= 0x04;
                else
                    RegSyncControl &= 0xFB;
            }
        }

        /// <summary>
        /// Corresponds to _rEGLATCH Latch0 only!
        /// </summary>
        public bool Latch0Enabled
        {
            // Bit 4 of RegLatch, and 0xEF clears only that bit.
            get { return (RegLatch & 0x10) != 0; }
            set
            {
                if (value)
                    RegLatch |= 0x10;
                else
                    RegLatch &= 0xEF;
            }
        }

        /// <summary>
        /// Corresponds to _rEGLATCH Latch1 only!
        /// </summary>
        public bool Latch1Enabled
        {
            // Bit 5 of RegLatch, and 0xDF clears only that bit.
            get { return (RegLatch & 0x20) != 0; }
            set
            {
                if (value)
                    RegLatch |= 0x20;
                else
                    RegLatch &= 0xDF;
            }
        }

        public string SearchKey
        {
            get
            {
                // "UserDefined" is keyed on the name alone. Other modes combine name and
                // description, so "DC" with "Sync0" gives "DC.Sync0". A null Desc concatenates as
                // empty and gives "DC.". Name must not be null here.
                if (Name.Equals("UserDefined"))
                    return Name;
                return Name + "." + Desc;
            }
        }

        public EcInfoDcOpMode(EcInfoDc dc)
        {
            InformationDc = dc;
            // This sets the field directly, so construction itself calls no Update.
            _smList = new List<Sm>();
        }


        /// <summary> Empty elements should be handeld by default, but do so after entering a value.<br/>Note: Infos in OpMode.Sm might be empty in ESI.<br/> LUT for ESIs without OpMode.Sm.Factor</summary>
        public static Nullable<int> LookupOsFacFirstOf(List<Sm.Pdo> pdos, EcInfoPdo pdo)
        {
            if (InternalError.AssertArgument(pdos != null, "LookupFirstOf: pdos is null!"))
                return null;

            if (InternalError.AssertArgument(pdo != null, "LookupFirstOf: pdo is null!"))
                return null;

            // Entries match by PDO index. The first match that carries an OsFac wins, and matches
            // without one are skipped, so a later duplicate can still supply the factor. Null
            // means no match or no factor.
            foreach (var sm in pdos)
            {
                if (sm.Index == pdo.Index)
                {
                    var osFac = sm.OsFac;
                    if (osFac != null)
                    {
                        osFac = sm.OsFac;
                        return osFac;
                    }
                }
            }

            return null;
        }

        public static bool LookupPdoFirstOf(List<Sm.Pdo> pdos, EcInfoPdo pdo)
        {
            if (InternalError.AssertArgument(pdos != null, "LookupFirstOf: pdos is null!"))
                return false;

            if (InternalError.AssertArgument(pdo != null, "LookupFirstOf: pdo is null!"))
                return false;

            // Returns true on the first entry with the same index. An empty list gives false.
            foreach (Sm.Pdo sm in pdos)
            {
                if (sm.Index == pdo.Index)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Builds an OpMode from an ESI OpMode node. Parse failures are reported through serInfo,
        /// the failure markers stay in the properties, and parsing continues with the next element.
        /// </summary>
        public static EcInfoDcOpMode DeserializeXml(EcSerializationInfo serInfo, XPathNavigator opmodeNode, EcInfoDc dc)
        {
            var opMode = new EcInfoDcOpMode(dc);
            
            XPathNavigator nameNode = opmodeNode.SelectSingleNode("Name");
            // Name is mandatory. Without it SelectSingleNode returns null and reading Value
            // throws.
            opMode.Name = nameNode.Value;

            XPathNavigator descNode = opmodeNode.SelectSingleNode("Desc");
            if(descNode!=null)
                opMode.Desc = descNode.Value;


            var assignActivateNode = opmodeNode.SelectSingleNode("AssignActivate");
            var assignActivate = EcXmlUtility.ParseHexInt(serInfo, assignActivateNode);
            // After a failed parse the error is reported but the value still flows on, so both
            // registers become 0xFF.
            if (assignActivate == uint.MaxValue)
            {
                EcXmlUtility.ReportEsiError(serInfo, assignActivateNode, "DC.AssignActivate");
            }

            // AssignActivate is split into two bytes: the low byte goes to RegLatch and the high
            // byte to RegSyncControl. For example, 0x0300 gives RegSyncControl 0x03 (SyncOut and
            // Sync0) and RegLatch 0x00.
            opMode.RegLatch = (byte) assignActivate;
            opMode.RegSyncControl = (byte)(assignActivate >> 8);



            // Cycle Time Sync0 Factor in
            XPathNavigator cycleTimeSync0Node = opmodeNode.SelectSingleNode("CycleTimeSync0");
            // Factor
            if (cycleTimeSync0Node != null)
            {
                // This is reached only when the element exists. Without it CycleTimeSync0 stays 0,
                // not the uint.MaxValue unset marker.
                string factor = cycleTimeSync0Node.GetAttribute("Factor", "");
                // The Factor attribute is parsed only when present. Otherwise the factor stays
                // null.
                if (factor != string.Empty)
                {
                    opMode.FactorCycleTimeSync0 = EcXmlUtility.ParseInt(factor, serInfo, cycleTimeSync0Node);
                    if (opMode.FactorCycleTimeSync0 == int.MaxValue)
                        EcXmlUtility.ReportEsiError(serInfo, cycleTimeSync0Node, "DC.FactorCycleTimeSync0");
                }
                // CycleTimeSync0
                opMode.CycleTimeSync0 = EcXmlUtility.ParseUint(cycleTimeSync0Node.Value, null, null);
                // The parse above receives no serialization info, so its failure marker
                // uint.MaxValue is reported here.
                if (opMode.CycleTimeSync0 == uint.MaxValue)
                    EcXmlUtility.ReportEsiError(serInfo, cycleTimeSync0Node, "DC.CycleTimeSync0");
            }


            XPathNavigator shiftTimeSync0Node = opmodeNode.SelectSingleNode("ShiftTimeSync0");
            if (shiftTimeSync0Node != null)
            {
                // Factor
                var factor = shiftTimeSync0Node.GetAttribute("Factor", "");
                if (factor != string.Empty)
                {
                    opMode.FactorShiftTimeSync0 = EcXmlUtility.ParseInt(factor, serInfo, shiftTimeSync0Node);
                    if (opMode.FactorShiftTimeSync0 == int.MaxValue)
                        EcXmlUtility.ReportEsiError(serInfo, shiftTimeSync0Node, "DC.FactorShiftTimeSync0");
                }
                // Input
                var input = shiftTimeSync0Node.GetAttribute("Input", "");
                // Input stays false unless the attribute is present.
                if (input != string.Empty)
                {
                    opMode.InputShiftTimeSync0 = EcXmlUtility.ParseBoolean(serInfo, input);
                }
                // ShiftTimeSync0
                opMode.ShiftTimeSync0 = EcXmlUtility.ParseInt(shiftTimeSync0Node.Value, serInfo, shiftTimeSync0Node);
                // A failed parse leaves int.MaxValue, the same value the property treats as unset.
                if (opMode.ShiftTimeSync0 == int.MaxValue)
                    EcXmlUtility.ReportEsiError(serInfo, shiftTimeSync0Node, "DC.ShiftTimeSync0");
            }

            // Cycle Time
            XPathNavigator cycleTimeSync1Node = opmodeNode.SelectSingleNode("CycleTimeSync1");
            // Factor
            if (cycleTimeSync1Node != null)
            {
                var factor = cycleTimeSync1Node.GetAttribute("Factor", "");
                if (factor != string.Empty)
                {
                    opMode.FactorCycleTimeSync1 = EcXmlUtility.ParseInt(factor, serInfo, cycleTimeSync1Node);
                    if (opMode.FactorCycleTimeSync1 == int.MaxValue)
                        EcXmlUtility.ReportEsiError(serInfo, cycleTimeSync1Node, "DC.FactorCycleTimeSync1");
                }
                // CycleTimeSync1
                opMode.CycleTimeSync1 = EcXmlUtility.ParseUint(cycleTimeSync1Node.Value, null, null);
                if (opMode.CycleTimeSync1 == uint.MaxValue)
                    EcXmlUtility.ReportEsiError(serInfo, cycleTimeSync1Node, "DC.CycleTimeSync1");
            }


            XPathNavigator shiftTimeSync1Node = opmodeNode.SelectSingleNode("ShiftTimeSync1");
            if (shiftTimeSync1Node != null)
            {
                // Factor
                var factor = shiftTimeSync1Node.GetAttribute("Factor", "");
                if (factor != string.Empty)
                {
                    opMode.FactorShiftTimeSync1 = EcXmlUtility.ParseInt(factor, serInfo, shiftTimeSync1Node);
                    if (opMode.FactorShiftTimeSync1 == int.MaxValue)
                        EcXmlUtility.ReportEsiError(serInfo, shiftTimeSync1Node, "DC.FactorShiftTimeSync1");
                }
                // Input
                var input = shiftTimeSync1Node.GetAttribute("Input", "");
                if (input != string.Empty)
                {
                    opMode.InputShiftTimeSync1 = EcXmlUtility.ParseBoolean(serInfo, input);
                }
                // ShiftTimeSync1
                opMode.ShiftTimeSync1 = EcXmlUtility.ParseInt(shiftTimeSync1Node.Value, serInfo, shiftTimeSync1Node);
                if (opMode.ShiftTimeSync1 == int.MaxValue)
                    EcXmlUtility.ReportEsiError(serInfo, shiftTimeSync1Node, "DC.ShiftTimeSync1");
            }

            // Sm elements are added in document order. The ESI defines that order as significant,
            // so SmList must keep it.
            var syncManagers = opmodeNode.Select("Sm");
            while (syncManagers.MoveNext())
            {
                Sm sm = DeserializeXmlOpModeSm(serInfo, syncManagers.Current);
                opMode.SmList.Add(sm);
            }
            return opMode;
        }

        /// <summary>
        /// Serialize to xml child node of Dc.
        /// </summary>
        /// <param name="writer"></param>
        public void SerializeToXml(XmlWriter writer)
        {
            writer.WriteStartElement("OpMode");
            writer.WriteElementString("Name", Name);
            writer.WriteStartElement("Desc");
            writer.WriteCData(Desc);
            writer.WriteEndElement();
            // This reverses the split in DeserializeXml: RegSyncControl 0x03 and RegLatch 0x00
            // recombine to 0x0300.
            UInt16 assignActivate = (UInt16) ((UInt16) this.RegSyncControl << 8 | this.RegLatch);
            writer.WriteElementString("AssignActivate", assignActivate.ToString());
            
            // All four timing elements are always written, even when the ESI had none, so a round
            // trip adds them with 0 or the MaxValue marker.
            writer.WriteStartElement("CycleTimeSync0");
            EcXmlUtility.WriteOptionalIntAttr(writer, "Factor", FactorCycleTimeSync0);
            writer.WriteValue(CycleTimeSync0);
            writer.WriteEndElement();

            writer.WriteStartElement("ShiftTimeSync0");
            EcXmlUtility.WriteOptionalIntAttr(writer, "Factor", FactorShiftTimeSync0);
            writer.WriteValue(ShiftTimeSync0);
            writer.WriteEndElement();

            writer.WriteStartElement("CycleTimeSync1");
            EcXmlUtility.WriteOptionalIntAttr(writer,"Factor", FactorCycleTimeSync1);
            writer.WriteValue(CycleTimeSync1);
            writer.WriteEndElement();

            writer.WriteStartElement("ShiftTimeSync1");
            EcXmlUtility.WriteOptionalIntAttr(writer, "Factor", FactorShiftTimeSync1);
            writer.WriteValue(ShiftTimeSync1);
            writer.WriteEndElement();

            // The entries are written back in list order, so the significant Sm order survives a
            // round trip.
            foreach (var opModeSm in SmList)
            {
                SerializeToXmlOpModeSm(writer, opModeSm);
            }
            writer.WriteEndElement(); // OpMode
        }


        /// <summary>
        /// Reads one Sm element of an OpMode: its No attribute and each Pdo child with an optional
        /// OSFac. A failed parse is reported and the entry is still kept.
        /// </summary>
        static Sm DeserializeXmlOpModeSm(EcSerializationInfo serInfo, XPathNavigator opmodeSmNode)
        {
            Sm sm = new Sm();

            string syncManager = opmodeSmNode.GetAttribute("No", "");
            sm.No = EcXmlUtility.ParseInt(syncManager, serInfo, opmodeSmNode);
            // A failed parse leaves int.MaxValue in No.
            if (sm.No == Int32.MaxValue)
            {
                EcXmlUtility.ReportEsiError(serInfo, opmodeSmNode, "DC.OpMode.Sm.No");
            }

            var pdos = opmodeSmNode.Select("Pdo");
            while (pdos.MoveNext())
            {
                if (pdos.Current != null)
                {
                    XPathNavigator pdoNavigator = pdos.Current;
                    Sm.Pdo pdo = new Sm.Pdo();
                    // The index is parsed as hex. uint.MaxValue marks a failure, which is reported
                    // below, but the PDO is still added.
                    pdo.Index = EcXmlUtility.ParseHexInt(pdoNavigator.Value, serInfo, pdoNavigator);
                    string osFac = pdoNavigator.GetAttribute("OSFac", "");

                    if (pdo.Index == UInt32.MaxValue)
                    {
                        EcXmlUtility.ReportEsiError(serInfo, pdos.Current, "DC.OpMode.Sm.Pdo.Index");
                    }

                    
                    // OSFac is optional, and without it OsFac stays null.
                    if (!string.IsNullOrEmpty(osFac))
                    {
                        pdo.OsFac = EcXmlUtility.ParseInt(osFac, serInfo, pdos.Current);
                        if (pdo.OsFac == Int32.MaxValue)
                        {
                            EcXmlUtility.ReportEsiError(serInfo, pdos.Current, "DC.OpMode.Sm.Pdo.OSFac");
                        }
                    }

                    sm.Pdos.Add(pdo);
                }
            }

            return sm;
        }

        void SerializeToXmlOpModeSm(XmlWriter writer, Sm sm)
        {
            writer.WriteStartElement("Sm");
            writer.WriteAttributeString("No", sm.No.ToString());
            foreach(var pdo in sm.Pdos)
            {
                writer.WriteStartElement("Pdo");
                
                EcXmlUtility.WriteOptionalIntAttr(writer, "OSFac", pdo.OsFac);
    
                writer.WriteValue(pdo.Index.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement(); // Sm
        }


        /// <summary> ETG.2000 I 8.5 Sm
        /// These elements reference a list of SyncManagers from the SmCat element. The order of the elements is significant: the element that is opened last should get the lowest SyncManager number. 
        /// Assignment of SyncManagers, which are not defined in the Sm list, is not allowed. This type of element might occur multiple times in an OpMode element. Each of these elements generates a 
        /// SmSyncPdoAssign entry in the slave.
        /// For slaves with DC the Sm elements are handled like this: PDOs within a certain Sm element are assigned to the Sm OK if the Sm is one of the 128 first SyncManagers. 
        /// If the Sm is one of the 128 last SyncManagers (sequentially counting all SyncManagers) the PDOs are assigned to the Sync and DC Pdo Assignment objects. If the slave has more than 
        /// 128 SyncManagers, the conditions can fulfilled by setting the No attribute appropriately
        /// Example for a slave with DC, 130 SyncManagers, and RxPDO1 to RxPDO8 and TxPDO1 to TxPDO8 defined in SM2 and SM3:
        /// &lt;OpMode&gt;
        ///   &lt;Sm No="130"&gt;2&lt;/Sm&gt;
        ///   &lt;Sm No="131"&gt;3&lt;/Sm&gt;
        /// &lt;/OpMode&gt;
        /// In this case, the 128 SyncManagers SM2 to SM129 don't support PDOs, and the PDO assignment objects RxPDO1 to RxPDO8 and TxPDO1 to TxPDO8 are enabled.
        /// Let's assume a slave with DC that has 130 SyncManagers from physical to logical in relative linear order (i.e. SM0, SM1 to SM129), RxPDO1 to RxPDO8 are defined in SyncManager SM2 
        /// and TxPDO1 to TxPDO8 in SyncManager SM3 the definition would be as follows:
        /// &lt;OpMode&gt;
        ///   &lt;Sm No="2"&gt;2&lt;/Sm&gt;
        ///   &lt;Sm No="3"&gt;3&lt;/Sm&gt;
        /// &lt;/OpMode&gt;
        /// In this case, each of the SyncManagers SM2 to SM130 have only PDOs assigned (no PDO assigned) and the PDO assignment objects RxPDO1 to RxPDO8 and TxPDO1 to TxPDO8 are enabled.
        /// </summary>
        public class Sm
        {
            public Sm()
            {
                // The list starts empty, so deserialization can Add to it directly.
                Pdos = new List<Pdo>();
            }
            public int No { get; set; }

            /// <summary>
            /// It is set in the constructor and never null. The protected setter means outside code
            /// edits the list but does not replace it.
            /// </summary>
            public List<Pdo> Pdos { get; protected set; }

            public class Pdo
            {
                /// <summary> ETG.2000 I 8.5 Index<br/>This element contains the index of the Pdo.</summary>
                public uint Index { get; set; }

                /// <summary> Index which is assigned in Sync/DC. Empty elements should be handeld by default, but do so after entering a value. Note: Infos in OpMode.Sm might be empty in ESI</summary>
                public Nullable<Int32> OsFac { get; set; }
            }
        }
    }
}
