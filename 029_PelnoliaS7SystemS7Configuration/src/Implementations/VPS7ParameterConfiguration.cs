/*
 * Keeps the hardware-configuration parameters of an S7 element as a tree.
 * VPS7ParameterConfiguration owns a collection of parameter groups, and each VPS7Parameter sits
 * under a group or under a parent parameter, with sub-parameters for array values. Init chooses
 * the source of the groups: an XML template from VPS7ParameterTemplateFactory, or the parameter
 * groups of a GSD station or module. Save and Load persist each group as XML in the owner
 * element's configuration data, keyed by group identifier. ReadValue and WriteValue move values
 * between parameters and a byte stream at BytePosition plus the owner's ParameterStartIndex. Value
 * changes travel from parameter to owner and up to the configuration, which raises
 * OnParameterValueChanged and marks the owner element changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

using Pelnolia.S7System.S7Configuration.Data;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.S7System.S7Configuration.Implementations;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    /// <summary>
    /// Parameter configuration of one element. Its groups come from a template or from GSD data,
    /// and it persists them per group identifier in the owner element's configuration data.
    /// </summary>
    public class VPS7ParameterConfiguration : VPObject, IElemParameterConfiguration, IElementConfiguration, IVPExchangeable, IVPS7BlockParameterGroupOwner
    {
        /// <summary>
        /// Element whose ItemOwner type decides in Init, Load and Save which path is taken. It
        /// stays null when the station constructor receives a station that is not a VPElement.
        /// </summary>
        private IVPElement _ownerElement;
        /// <summary>
        /// Null until Init assigns it. Init can return true and still leave it null, for example on
        /// a non-coupler 200V component.
        /// </summary>
        private Collection<IVPS7ParameterGroup> _parameterGroups;

        #region Member-Properties

        public IVPElement OwnerElement
        {
            get { return _ownerElement; }
            set { _ownerElement = value; }
        }

        public byte[] Stream { get; set; }

        public XContainer Definition { get; set; }

        public IVPExternalDeviceModule GsdModule { get; set; }

        /// <summary>
        /// Set by the station constructor and by ChangeGsdLanguage(IVPExternalDevice). Init reads
        /// it for 200V couplers and as the last fallback source of groups.
        /// </summary>
        private IVPExternalDevice GsdStation { get; set; }
        #endregion

        /// <summary>
        /// Byte length of the group at position 0, not the group with identifier 0. Returns 0 when
        /// there are no groups, so callers need not check HasParameters first.
        /// </summary>
        public int GetParameterLengthFirsGroup() => HasParameters ? ParameterGroups[0].ByteLenght : 0;

        #region Constructors
        public VPS7ParameterConfiguration()
        { }

        public VPS7ParameterConfiguration(IVPElement ioElement)
            : this()
        {
            _ownerElement = ioElement;
        }

        public VPS7ParameterConfiguration(IVPExternalDeviceModule gsdModule)
            : this()
        {
            GsdModule = gsdModule;
        }

        /// <summary>
        /// The as-cast yields null when the station is not a VPElement, and OwnerElement then stays
        /// null. Init then skips the owner-based paths and builds groups from GsdStation.
        /// </summary>
        public VPS7ParameterConfiguration(IVPExternalDevice gsdStation)
            : this()
        {
            GsdStation = gsdStation;
            if (OwnerElement == null)
            {
                OwnerElement = gsdStation as VPElement;
            }
        }
        #endregion

        #region Interface IVPParameterConfiguration

        #region Properties
        /// <summary>
        /// The collection of parameter groups for this configuration.
        /// </summary>
        public Collection<IVPS7ParameterGroup> ParameterGroups
        {
            get { return _parameterGroups; }
            set { _parameterGroups = value; }
        }

        /// <summary>
        /// False both when Init has not created groups and when it created an empty collection.
        /// </summary>
        public bool HasParameters
        {
            get { return ParameterGroups != null && ParameterGroups.Count != 0; }
        }

        public int ParameterClass { get; set; }

        /// <summary>
        /// Looks a group up by its GroupIdentifier, not by its position. Returns null when there
        /// are no groups or no identifier matches. If several groups share an identifier, the first
        /// one wins.
        /// </summary>
        public IVPS7ParameterGroup this[int groupIdentifier]
        {
            get
            {
                if (_parameterGroups == null)
                    return null;
                if (_parameterGroups.Count == 0)
                    return null;

                return _parameterGroups.FirstOrDefault(grp => grp.GroupIdentifier == groupIdentifier);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The sources are tried in a fixed order: the owner element first, then GsdModule, then
        /// GsdStation. The result is false only when no source applies.
        /// </summary>
        public bool Init()
        {
            if (_ownerElement != null)
            {
                var ownerComponent = _ownerElement.ItemOwner as IVPComponent;
                // A 200V component is handled only by the GSD station. Without a station this
                // fails. With one, only a coupler gets groups, and any other 200V component
                // returns true with ParameterGroups left as it was.
                if (ownerComponent?.ItemData.ItemCategory.Value == "component200V")
                {
                    if (GsdStation == null)
                    {
                        return false;
                    }
                    if (ownerComponent.ItemData.ItemBaseType.Value == "componentCoupler")
                    {
                        ParameterGroups = new Collection<IVPS7ParameterGroup>();
                        foreach (var paramGroup in GsdStation.ParameterGroups)
                        {
                            // Each group receives its index in the station's list together with
                            // the station. ChangeGsdLanguage passes the same index pairing later,
                            // so the group order must match the station's list.
                            ParameterGroups.Add(new VPS7ParameterGroup(this, new Tuple<int, IVPExternalDevice>(GsdStation.ParameterGroups.IndexOf(paramGroup), GsdStation)));
                        }
                    }
                    return true;
                }

                // The factory sets both the groups and the XML document they came from, and the
                // document is kept in Definition.
                ParameterGroups = VPS7ParameterTemplateFactory.LoadParameterDefinition(this, out var doc);
                Definition = doc;
                // Only bus components and on-board IO with a loaded template return here. Other
                // owners fall through, so a template load can be replaced by GSD module or station
                // groups when either is set.
                if ((_ownerElement.ItemOwner is VPBusComponent || _ownerElement.ItemOwner is VPElementOnBoardIO)
                    && ParameterGroups != null)
                {
                    InitParameterValues();
                    return true;
                }
            }

            if (GsdModule != null)
            {
                // A fresh collection replaces any groups from the template step above. Each group
                // is tied to the module by its index in the module's list.
                ParameterGroups = new Collection<IVPS7ParameterGroup>();
                foreach (var paramGroup in GsdModule.ParameterGroups)
                {
                    ParameterGroups.Add(new VPS7ParameterGroup(this, new Tuple<int, IVPExternalDeviceModule>(GsdModule.ParameterGroups.IndexOf(paramGroup), GsdModule)));
                }
                return true;
            }

            if (GsdStation != null)
            {
                ParameterGroups = new Collection<IVPS7ParameterGroup>();
                foreach (var paramGroup in GsdStation.ParameterGroups)
                {
                    ParameterGroups.Add(new VPS7ParameterGroup(this, new Tuple<int, IVPExternalDevice>(GsdStation.ParameterGroups.IndexOf(paramGroup), GsdStation)));
                }
                return true;
            }

            // Reached when no owner path returned and no GSD module or station is set.
            return false;
        }

        /// <summary>
        /// Prepares default values and then overlays the stored values. Load runs last, so a value
        /// stored for a group overrides the type code written here.
        /// </summary>
        private void InitParameterValues()
        {
            var owner = _ownerElement.ItemOwner as VPBusComponent;
            var parameterGroup = ParameterGroups[0];

            // Sonderfall: S7 Baugruppe als DP-Teilnehmer
            if (parameterGroup[3].Value.DataType.Tag != "BOOL")
            {
                if (owner != null)
                    parameterGroup[3].Value.ValueAsString = owner.S7TypeCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            Load();
        }
        #endregion

        #region Load/Save
        /// <summary>
        /// Each stored configuration entry with a numeric key is loaded into the group whose
        /// identifier the key holds.
        /// </summary>
        public bool Load()
        {
            // Only CPU, IO and on-board IO owners, or an owner that is itself a parameter element,
            // take part. These are the same owners Save writes for, so Load and Save stay
            // symmetric.
            if ((_ownerElement.ItemOwner is ICmpCpu
                 || _ownerElement.ItemOwner is ICmpIo
                 || _ownerElement.ItemOwner is VPElementOnBoardIO
                 || _ownerElement is IElemParameter)
                && _ownerElement.ItemData != null)
            {
                if (ParameterGroups != null)
                {
                    // Entries with non-numeric keys, and numeric keys with no matching group, are
                    // skipped. For example, key "2" loads into the group whose GroupIdentifier is
                    // 2.
                    foreach (var group in _ownerElement.ItemData.Configurations.Data)
                    {
                        int id;
                        if (int.TryParse(group.Key, out id) && this[id] != null)
                        {
                            var xValue = group.Value.GetXmlValue("x_value");
                            this[id].LoadFrom(xValue);
                        }
                    }
                }
                // Returns true for an accepted owner even when there are no groups and nothing was
                // loaded.
                return true;
            }
            return false;
        }

        public bool Save()
        {
            // Having no owner counts as success, because there is nowhere to store anything.
            if (_ownerElement == null)
                return true;
            if ((_ownerElement.ItemOwner is ICmpCpu || _ownerElement.ItemOwner is ICmpIo || _ownerElement.ItemOwner is VPElementOnBoardIO || _ownerElement is IElemParameter)
                && _ownerElement.ItemData != null
                && ParameterGroups != null)
            {
                foreach (var group in ParameterGroups)
                {
                    // Each group is written into its own new "parameters" element, so groups never
                    // share one XML tree.
                    XContainer cadm = new XElement("parameters");
                    group.SaveTo(ref cadm);
                    // The key is the group identifier in invariant format, with the sub-key
                    // "x_value". This is the pair Load reads back with int.TryParse.
                    _ownerElement.ItemData.Configurations.SetValue(group.GroupIdentifier.ToString(System.Globalization.CultureInfo.InvariantCulture), "x_value", cadm);
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Download, Upload, Export and Import each return false without doing anything.
        /// </summary>
        public bool Download()
        {
            return false;
        }

        public bool Upload()
        {
            return false;
        }

        public bool Export()
        {
            return false;
        }

        public bool Import()
        {
            return false;
        }

        /// <summary>
        /// Compares only the runtime type, not the groups or values. A derived type never matches,
        /// because the types must be exactly equal.
        /// </summary>
        public bool Compare(IElementConfiguration config)
        {
            if (config == null)
                return false;

            return config.GetType() == typeof(VPS7ParameterConfiguration);
        }

        #endregion

        #region Interface IVPExchangeable

        public bool Exchange()
        {
            return true;
        }

        #endregion

        #region Events

        public delegate void VPParameterChanged(IVPS7ParameterValue parameterValue);
        public event VPParameterChanged OnParameterValueChanged;

        /// <summary>
        /// The finally block marks the owner element changed even when an event handler throws. The
        /// exception still reaches the caller.
        /// </summary>
        public void OnChangedParamValue(IVPS7ParameterValue parameterValue)
        {
            try
            {
                OnParameterValueChanged?.Invoke(parameterValue);
            }
            finally
            {
                OwnerElement?.SetObjectAsChanged();
            }
        }
        #endregion

        #region GSD Language change

        /// <summary>
        /// Replaces the station and resets OwnerElement to it, so a station that is not a VPElement
        /// leaves the owner null. Each group gets its list index, and that index must line up with
        /// the station's group order from Init.
        /// </summary>
        public void ChangeGsdLanguage(IVPExternalDevice gsdStation)
        {
            GsdStation = gsdStation;
            OwnerElement = gsdStation as VPElement;
            foreach (var parameterGroup in ParameterGroups)
            {
                parameterGroup.ChangeGsdLanguage(new Tuple<int, IVPExternalDevice>(ParameterGroups.IndexOf(parameterGroup), gsdStation));
            }
        }

        /// <summary>
        /// A null module is ignored and the current module is kept. Otherwise each group is rebound
        /// by index, as in Init.
        /// </summary>
        public void ChangeGsdLanguage(IVPExternalDeviceModule gsdModule)
        {
            if (gsdModule == null)
                return;
            GsdModule = gsdModule;
            foreach (var parameterGroup in ParameterGroups)
            {
                parameterGroup.ChangeGsdLanguage(new Tuple<int, IVPExternalDeviceModule>(ParameterGroups.IndexOf(parameterGroup), gsdModule));
            }
        }
        #endregion
    }

    /// <summary>
    /// One parameter node. Its owner is either a group or a parent parameter, and array parameters
    /// hold sub-parameters that address the parent's byte slice.
    /// </summary>
    public class VPS7Parameter : VPObject, IVPS7Parameter, IVPS7ParameterOwner, IVPS7HardwareConfigurationValue
    {
        /// <summary>
        /// Comes from the elementCount attribute. Any nonzero value makes the XML constructor build
        /// sub-parameters, and Read/WriteValue use the array branch only when it is positive.
        /// </summary>
        private int _countSubParameters = 0;
        /// <summary>
        /// -1 means no language key. Caption then comes from the parent parameter or from _caption.
        /// </summary>
        private int _langKey = -1;
        private string _caption = "";
        private bool _isInfoEnabled;

        #region IVPS7HardwareConfigurationValue

        public bool IsInfoEnabled
        {
            get { return _isInfoEnabled; }
            // The setting is pushed recursively through all sub-parameters, so one assignment
            // covers the whole subtree.
            set
            {
                _isInfoEnabled = value;
                if (SubParameters == null)
                    return;
                foreach (IVPS7Parameter param in SubParameters)
                {
                    param.IsInfoEnabled = value;
                }
            }
        }

        public string InfoText
        {
            // Builds a path such as "Grp.: 2, Param: 5". A sub-parameter with identifier 1 under
            // it recurses through its parent and gives "Grp.: 2, Param: 5, Param: 1".
            get
            {
                var owner = Owner as VPS7ParameterGroup;
                if (owner != null)
                {
                    return $"Grp.: {owner.GroupIdentifier}, Param: {this.Identifier}";
                }

                var param = Owner as VPS7Parameter;
                if (param != null)
                {
                    return $"{param.InfoText}, Param: {this.Identifier}";
                }

                return "Parameter InfoText";
            }
        }

        #endregion

        #region Member-Properties
        /// <summary>
        /// True only when this value and every sub-parameter, recursively, are at their defaults.
        /// </summary>
        public bool IsDefault => Value.IsDefault && (SubParameters==null || SubParameters.All(subParameter => subParameter.IsDefault));

        public int CountSubParameters
        {
            get { return _countSubParameters; }
            set { _countSubParameters = value; }
        }

        #region Interface IVPS7Parameter
        /// <summary>
        /// Property Caption of VPS7Parameter.
        /// If the language key is set it will return the caption text from default or given language.
        /// Else the cation string is returned.
        /// </summary>
        public string Caption
        {
            get
            {
                if (_langKey != -1)
                    return VPS7SystemConfigurationLanguageManager.Instance[_langKey].Text;
                // Without a language key, a parameter whose owner is another parameter shows the
                // parent's caption and ignores its own _caption. Array elements therefore share
                // the array's caption.
                VPS7Parameter parentParameter = Owner as VPS7Parameter;
                if (parentParameter == null)
                    return _caption;
                return parentParameter.Caption;
            }
            set
            {
                // Clearing the key makes the assigned text win over any language lookup.
                this._caption = value;
                this._langKey = -1;
            }
        }

        public bool IsVisible { get; set; } = true;
        public bool IsChangable { get; set; } = true;
        public int Identifier { get; set; }
        public IVPS7ParameterValue Value { get; set; }

        public string ValueAsString
        {
            get { return Value.ValueAsString; }
            set { Value.ValueAsString = value; }
        }
        public IVPS7ParameterOwner Owner { get; set; }

        public Collection<IVPS7Parameter> SubParameters { get; set; }

        /// <summary>
        /// Returns the first sub-parameter with the identifier, or null when there are none.
        /// LoadFrom also matches on byte position when identifiers repeat.
        /// </summary>
        public IVPS7Parameter this[int parameterIdentifier] =>
            this.SubParameters?.FirstOrDefault(parameter => parameter.Identifier == parameterIdentifier);

        /// <summary>
        /// Sub-parameters add this value to their own BytePosition when they read from or write
        /// into this parameter's Stream or byte slice.
        /// </summary>
        public int ParameterStartIndex { get; set; }

        /// <summary>
        /// Filled by the array branch of ReadValue with a copy of this parameter's bytes, which its
        /// sub-parameters then read from.
        /// </summary>
        public byte[] Stream { get; set; }

        public XContainer Definition { get; set; }

        public bool HasParentNode => !string.IsNullOrWhiteSpace(GsdParameter?.ParentTextId);
        public string ParentNodeText => GsdParameter?.ParentName ?? string.Empty;

        public IVPExternalParameterDefinition GsdParameter { get; set; }
        #endregion
        #endregion

        #region Constructors


        public VPS7Parameter() : base()
        { }

        public VPS7Parameter(int languageKey)
            : this()
        {
            this._langKey = languageKey;
        }

        public VPS7Parameter(IVPS7ParameterOwner owner)
            : this()
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Reads identity, caption key, element count and visibility from the "definition" child.
        /// int.Parse and bool.Parse throw on malformed attributes.
        /// </summary>
        public VPS7Parameter(IVPS7ParameterOwner owner, XContainer definition)
            : this()
        {
            this.Owner = owner;
            this.Definition = definition;

            if (this.Definition != null)
            {
                XElement defElement = definition.XPathSelectElement("definition");

                // Die Attribute für die Identifizierung der ParameterDefinition und der ggf. zu ladenden Übersetzung
                XAttribute id = defElement.Attribute("id");
                if (id != null)
                {
                    this.Identifier = int.Parse(id.Value);
                }
                XAttribute captionId = defElement.Attribute("captionId");
                if (captionId != null)
                {
                    this._langKey = int.Parse(captionId.Value);
                }
                XAttribute elementCount = defElement.Attribute("elementCount");
                if (elementCount != null)
                {
                    this._countSubParameters = int.Parse(elementCount.Value);
                }
                XAttribute visible = defElement.Attribute("visible");
                if (visible != null)
                {
                    this.IsVisible = bool.Parse(visible.Value);
                }

                // The count acts only as a switch. The number of sub-parameters is the number of
                // "parameters/parameter" elements, each created by CreateInstance, so some may be
                // dummies.
                if (this._countSubParameters != 0)
                {
                    this.SubParameters = new Collection<IVPS7Parameter>();

                    foreach (VPS7Parameter param in definition.XPathSelectElements("parameters/parameter")
                                                                    .Select(xparam => VPS7Parameter.CreateInstance(this, xparam)))
                    {
                        this.SubParameters.Add(param);
                    }
                }

                // The value is created after the sub-parameters, from the same definition.
                this.Value = VPS7ParameterValue.CreateInstance(this.Definition, this);
            }

            // Keeps Caption current when the language changes. OnDispose removes the handler, and
            // removing a handler that was never added does nothing.
            VPLanguageManager.Instance.PropertyChanged += OnLangloaderChanged;
        }

        /// <summary>
        /// Identity, name, visibility and changeability come from the GSD definition. No language
        /// key is set, so Caption returns the GSD name unless the owner is a parameter. This
        /// constructor does not subscribe to language changes; ChangeGsdLanguage updates it
        /// instead.
        /// </summary>
        public VPS7Parameter(IVPS7ParameterOwner owner, IVPExternalParameterDefinition gsdParameter)
            : this()
        {
            Owner = owner;
            GsdParameter = gsdParameter;
            Identifier = gsdParameter.Identifier;
            _caption = gsdParameter.Name;
            IsVisible = gsdParameter.Visible;
            IsChangable = gsdParameter.IsChangeable;

            this.Value = new VPS7ParameterValue(gsdParameter, this);
        }

        protected override void OnDispose()
        {
            VPLanguageManager.Instance.PropertyChanged -= OnLangloaderChanged;
            base.OnDispose();
        }
        #endregion

        /// <summary>
        /// Raising Caption lets bound views fetch the text again in the current language.
        /// </summary>
        private void OnLangloaderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(p => p.Caption);  // setzt wird aktuellen Namen setzten (mehrsprachig)
        }

        #region Member

        #region virtuellen SPS-Speicher setzten/lesen
        /// <summary>
        /// Reads this value from the owner's Stream. It returns quietly without an owner or
        /// definition, on an empty stream, or without a data type. Parameters built from GSD data
        /// have no Definition and never read here.
        /// </summary>
        public virtual void ReadValue()
        {
            if (this.Owner == null || this.Definition == null) return;
            if (this.Owner.Stream == null || this.Owner.Stream.Length == 0
                || Value?.DataType == null) return;

            if (this.Value.DataType.IsArray && this.Value.DataType.Tag != "STRING")
            {
                // Der aktuelle Parameter ist ein Array

                if (_countSubParameters <= 0 || this.SubParameters == null) return;
                // Example: BytePosition 4, owner ParameterStartIndex 10, ByteLenght 6. Owner bytes
                // 14 to 19 are copied into Stream, and each sub-parameter then reads from that
                // slice.
                int start = this.Value.BytePosition + this.Owner.ParameterStartIndex;
                int len = this.Value.ByteLenght;
                this.Stream = new byte[len];
                // If the owner stream is too short, an error is logged. Stream stays a zero-filled
                // buffer and the sub-parameters are not read.
                if (this.Owner.Stream.Length < start + len)
                {
                    Pelnolia.VPSystem.VPManagement.Logging.VPLoggingFunctions.Error(this, "Fehler beim einlesen der Parameter einer Parametergruppe!");
                    return;
                }
                Array.Copy(this.Owner.Stream, start, this.Stream, 0, len);

                foreach (VPS7Parameter param in this.SubParameters.Cast<VPS7Parameter>())
                {
                    param.ReadValue();
                }
            }
            else
            {

                byte[] buffer, castBuff;
                int start, len;

                switch (this.Value.DataType.Tag)
                {
                    case "STRING":
                        // Hinweis: DataType Byte ist die Bytelänge von String
                        start = this.Value.BytePosition + this.Owner.ParameterStartIndex;
                        // For strings only ByteLenght gives the length, without SizeInByte.
                        // BitPosition and EndBit are still passed to the conversion.
                        len = this.Value.ByteLenght;
                        buffer = new byte[len];

                        Array.Copy(this.Owner.Stream, start, buffer, 0, len);

                        this.Value.ValueAsString = this.Value.DataType.ByteToValueString(buffer, Value.BitPosition, Value.EndBit);
                        break;

                    case "TIME":
                    case "DATE":
                        // A negative byte position marks a value that is not mapped into the
                        // stream, so nothing is read.
                        if (Value.BytePosition < 0)
                        {
                            break;
                        }

                        start = this.Value.BytePosition + this.Owner.ParameterStartIndex;
                        // The length is the type size plus ByteLenght. For example, a 2-byte type
                        // with ByteLenght 0 copies 2 bytes.
                        len = this.Value.DataType.SizeInByte + Value.ByteLenght;
                        castBuff = new byte[len];

                        Array.Copy(this.Owner.Stream, start, castBuff, 0, len);

                        string str = this.Value.DataType.ByteToValueString(castBuff, Value.BitPosition, Value.EndBit);

                        switch (this.Value.DataType.Tag)
                        {
                            case "DATE":
                                // A date text that does not parse falls back to TimeStampBase90.
                                // The result is stored as a short date in the current culture.
                                if (!DateTime.TryParse(str, out DateTime dt))
                                    dt = VPBaseDateTimestamps.TimeStampBase90;
                                this.Value.ValueAsString = $"{dt:d}";
                                break;

                            case "TIME":
                                DateTime time = DateTime.Parse(str);
                                // The time is stored using the current culture's long time
                                // pattern.
                                this.Value.ValueAsString = $"{time:T}";
                                break;
                        }
                        break;

                    default:
                        if (Value.BytePosition < 0)
                        {
                            break;
                        }

                        start = this.Value.BytePosition + this.Owner.ParameterStartIndex;
                        len = this.Value.DataType.SizeInByte + Value.ByteLenght;
                        buffer = new byte[len];

                        Array.Copy(this.Owner.Stream, start, buffer, 0, len);

                        this.Value.ValueAsString = this.Value.DataType.ByteToValueString(buffer, Value.BitPosition, Value.EndBit);

                        // When valid values exist and all of them parse as numbers, their smallest
                        // and largest become MinValue and MaxValue. For example, "0", "5" and "10"
                        // give min 0 and max 10. If any entry is not numeric, the bounds are left
                        // unchanged.
                        if (this.Value.ActiveValidValues != null) // für UINT / INT 
                        {
                            double max = double.MinValue;
                            double min = double.MaxValue;
                            bool iparse = true;
                            foreach (var item in this.Value.ActiveValidValues)
                            {
                                if (double.TryParse(item.ValueAsString, out double val))
                                {
                                    if (val < min)
                                    {
                                        min = val;
                                    }
                                    if (val > max)
                                    {
                                        max = val;
                                    }
                                }
                                else
                                {
                                    iparse = false;
                                    break;
                                }
                            }

                            if (iparse)
                            {
                                // With a single entry, min and max are set to that same value.
                                if (this.Value.ActiveValidValues.Count == 1)
                                    max = min;

                                this.Value.MaxValue = max;
                                this.Value.MinValue = min;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The reverse of ReadValue. It writes this value into the caller's buffer at BytePosition
        /// plus the owner's ParameterStartIndex and changes the buffer in place.
        /// </summary>
        public virtual void WriteValue(byte[] binary)
        {
            if (binary == null) return;

            if (this.Value.DataType == null) return;

            if (this.Value.DataType.IsArray && this.Value.DataType.Tag != "STRING")
            {
                // Der aktuelle Parameter ist ein Array
                if (_countSubParameters <= 0 || this.SubParameters == null) return;

                // For arrays, the slice is copied out, each sub-parameter writes into it at its
                // own offset, and the slice is copied back to the same place.
                int start = this.Value.BytePosition + this.Owner.ParameterStartIndex;
                int len = this.Value.ByteLenght;
                byte[] stream = new byte[this.Value.ByteLenght];
                // The array slice is taken from and written back at the same offset.
                Array.Copy(binary, start, stream, 0, len);

                foreach (IVPS7Parameter param in this.SubParameters)
                {
                    param.WriteValue(stream);
                }
                Array.Copy(stream, 0, binary, start, len);

                return;
            }

            if (this.Value.BytePosition < 0) return;

            // Setzen der Werte in den übergebenen Stream
            int ParamStart = this.Value.BytePosition + this.Owner.ParameterStartIndex;
            int ParamLen = this.Value.DataType.SizeInByte + this.Value.ByteLenght;
            // Values that lie partly or wholly outside the buffer are skipped without any message.
            if (binary.Length < ParamStart + ParamLen || ParamStart >= binary.Length || ParamStart < 0)
            {
                return;
            }

            try
            {
                switch (this.Value.DataType.Tag)
                { // Einzelbit wird anders gehandelt
                    case "BOOL":
                    case "Bit":
                        byte b0 = binary[ParamStart];
                        // For a single bit, the current byte is passed to RawToByte with the bit
                        // position, and the byte it returns replaces the byte in the buffer.
                        binary[ParamStart] = Value.DataType.RawToByte(Value.ValueAsString, Value.BitPosition, b0);
                        break;

                    case "ENUM":
                        byte bb = binary[ParamStart];
                        // ENUM, BYTE_ENUM and BitArea make the same call. They cover the bit range
                        // BitPosition to EndBit within the one byte at ParamStart.
                        binary[ParamStart] = Value.DataType.RawToByte(Value.ValueAsString, Value.BitPosition, Value.EndBit, bb);
                        break;

                    case "BYTE_ENUM":
                    case "BitArea":
                        byte bc = binary[ParamStart];
                        binary[ParamStart] = Value.DataType.RawToByte(Value.ValueAsString, Value.BitPosition, Value.EndBit, bc);
                        break;

                    default:
                        byte[] data = Value.DataType.RawToByteStream(Value.ValueAsString);
                        // Copies the whole converted stream if it fits in the buffer, and
                        // otherwise ParamLen bytes. For example, ParamStart 8 with 2 data bytes in
                        // a 10-byte buffer fills bytes 8 and 9.
                        Array.Copy(data, 0, binary, ParamStart, binary.Length >= ParamStart + data.Length ? data.Length : ParamLen);
                        break;
                }
            }
            catch (System.Exception exc)
            {
                // A conversion failure is logged with a localized message that includes the
                // caption and the value text. Bytes already written stay in the buffer.
                Pelnolia.VPSystem.VPManagement.Logging.VPLoggingFunctions.Write(this, string.Format(VPS7SystemConfigurationLanguageManager.Instance.GetText(22007172), (Value.Owner as VPS7Parameter)?.Caption, Value.ValueAsString, Environment.NewLine, exc.Message), Pelnolia.VPSystem.VPManagement.VPLogCategory.Error);
            }
        }
        #endregion

        /// <summary>
        /// Applies the first dependency rule whose conditions all match the current values of
        /// sibling parameters, looked up through the owner by parameter id. Later rules are
        /// ignored, and if no rule matches the value is unchanged. A rule with no conditions always
        /// matches.
        /// </summary>
        internal void SetValueFromDependencies()
        {
            foreach (IVPS7ParameterValueDependency rule in ((VPS7ParameterValue)this.Value).Dependencies)
            {
                bool checkOk = true;
                foreach (IVPS7ParameterValueDependency dependence in rule.Dependencies)
                {
                    if (Owner[dependence.ParameterId] == null)
                    {
                        checkOk = false;
                        break;
                    }
                    if (Owner[dependence.ParameterId].Value.ValueAsString != dependence.NewValue)
                    {
                        checkOk = false;
                        break;
                    }
                }
                if (checkOk)
                {
                    this.Value.ValueAsString = rule.ParameterValue;
                    break;
                }
            }
        }

        #region Import/Export
        public void LoadFrom(XElement xElement)
        {
            // Wert des Parameters setzen
            string strValue = xElement.Attribute("value").Value;
            // LoadValue runs only when the stored text differs from the current value, so
            // reloading unchanged data triggers nothing.
            if (Value != null && Value.ValueAsString != strValue)
            {
                Value.LoadValue(strValue);
            }
            if (SubParameters == null)
            {
                return;
            }

            // Werte der ggf. vorhanden SubParameter setzen
            foreach (var parameterElement in xElement.XPathSelectElements("parameter"))
            {
                int paramId = int.Parse(parameterElement.Attribute(("id")).Value);
                string byteOffsetAttr = parameterElement.Attribute("bytePosition")?.Value;

                // Without a bytePosition attribute, the sub-parameter is found by identifier
                // alone. With one, identifier and byte position must both match, so repeated
                // identifiers in one group each get their own value.
                if (byteOffsetAttr == null)
                {
                    // Alte Datei Version habe ggf. keine Byte-Offset führende Parameter
                    if (this[paramId] != null)
                    {
                        this[paramId].LoadFrom(parameterElement);
                    }
                }
                else
                {
                    // Für Konfigurationsparameter, bei dem ein Parameter mehrmals unter der selben Parametergruppe liegt.
                    // Aktuell bekannte Ursache: aus der TIA-Bibliothek, FC-152 Drehzahlmesser.
                    if (int.TryParse(byteOffsetAttr, out int byteOffset))
                    {
                        var param = SubParameters.FirstOrDefault(p => p.Identifier==paramId && p.Value.BytePosition == byteOffset);
                        // A byte position that does not parse, or that matches no sub-parameter,
                        // is skipped.
                        param?.LoadFrom(parameterElement);
                    }
                }
            }


        }
        /// <summary>
        /// Writes a "parameter" element with id, bytePosition, defaultValue and value, and nests
        /// the sub-parameters recursively inside it. This is the layout LoadFrom reads back.
        /// </summary>
        public void SaveTo(ref XContainer xContainer)
        {
            XContainer root = new XElement("parameter", new[] {
                new XAttribute("id", Identifier),
                new XAttribute("bytePosition", this.Value.BytePosition),
                new XAttribute("defaultValue", this.Value.DefaultValueAsString),
                new XAttribute("value", this.Value.ValueAsString) });

            if (SubParameters != null)
            {
                foreach (var item in SubParameters)
                {
                    item.SaveTo(ref root);
                }
            }

            xContainer.Add(root);
        }

        #endregion

        /// <summary>
        /// One line per parameter, followed recursively by its sub-parameters. ENUM values also
        /// show the enum text before the raw value, as in "Parameter 3: Mode:  Fast [2 : Default:
        /// 1]".
        /// </summary>
        internal string ToExtendedString()
        {
            StringBuilder sb = new StringBuilder();
            if (Value.DataType != null && Value.DataType.Tag == "ENUM")
            {
                sb.AppendFormat("Parameter {0}: {1}:  {2} [{3} : Default: {4}]", Identifier, Caption, ((VPS7ParameterValue)Value).EnumValueAsString, Value.ValueAsString, Value.DefaultValueAsString);
            }
            else
            {
                sb.AppendFormat("Parameter {0}: {1}:  {2} [Default: {3}]", Identifier, Caption, Value.ValueAsString, Value.DefaultValueAsString);
            }
            sb.AppendLine();
            if (SubParameters != null)
            {
                foreach (VPS7Parameter param in SubParameters.Cast<VPS7Parameter>())
                {
                    sb.Append(param.ToExtendedString());
                }
            }
            return sb.ToString();
        }

        #region VPS7Parameter CreateInstance

        /// <summary>
        /// Method for creating an object of VPS7Parameter from a given XML-definition element.
        /// </summary>
        /// <param name="owner">the owner of the parameter</param>
        /// <param name="xparam">the XML-definition element</param>
        /// <returns>the new VPS7Parameter object</returns>
        public static VPS7Parameter CreateInstance(IVPS7ParameterOwner owner, XElement xparam)
        {
            if (xparam.Attribute("isDummy") != null)
            {
                return new VPS7ParameterDummy(owner, xparam);
            }

            return new VPS7Parameter(owner, xparam);
        }

        /// <summary>
        /// Method for creating an empty VPS7Parameter with a given parent.
        /// </summary>
        /// <param name="owner">the owner of the parameter</param>
        /// <returns>the new VPS7Parameter object</returns>
        public static VPS7Parameter CreateInstance(IVPS7ParameterOwner owner)
        {
            return new VPS7Parameter(owner);
        }
        #endregion

        #region Parameter Value Changed

        /// <summary>
        /// Passes the change up one level. The chain ends at the configuration, which raises the
        /// event. Without an owner the change is dropped.
        /// </summary>
        public void OnChangedParamValue(IVPS7ParameterValue parameterValue)
        {
            if (Owner == null)
                return;
            Owner.OnChangedParamValue(parameterValue);
        }
        #endregion

        #region GSD Language change

        /// <summary>
        /// Takes identifier and caption from the new GSD definition and refreshes the value. Every
        /// sub-parameter receives the same definition. _caption is set directly, so an existing
        /// language key is kept.
        /// </summary>
        public void ChangeGsdLanguage(IVPExternalParameterDefinition gsdParameter)
        {
            if (gsdParameter == null)
                return;
            GsdParameter = gsdParameter;
            Identifier = gsdParameter.Identifier;
            _caption = gsdParameter.Name;
            Value.ChangeGsdLanguage(gsdParameter);
            this.RaisePropertyChanged(p => p.Caption);
            SubParameters?.ForEach(subParam => subParam.ChangeGsdLanguage(gsdParameter));
        }

        /// <summary>
        /// From now on Caption is read from the language manager with this key. The change
        /// notification lets bound views pick it up.
        /// </summary>
        public void SetLanguageKey(int newLanguageKey)
        {
            _langKey = newLanguageKey;
            this.OnPropertyChanged(nameof(Caption));
        }
        #endregion
        #endregion Member
    }
}
