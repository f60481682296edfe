/*
 * Models one group of S7 parameters as a fixed-length byte block and as XML. The parameters come
 * from an XML definition or from an external module or station description. ExtractGroupHeader and
 * ExtractStream take the group's bytes out of a larger block and look up the matching definition
 * by group id. Initialize and then CreateParameters build the parameters from that definition, or
 * only re-read their values. CreateStream goes the other way: it lays down default bytes, lets
 * each parameter write its value and then adds the two-byte header. LoadFrom, SaveTo and
 * SerializeToXml move values between the parameters and XML, and value changes are passed on to
 * the owner and to event listeners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.S7System.S7Configuration.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    internal class VPS7ParameterGroup : VPObject, IVPS7ParameterGroup, IVPS7ParameterOwner
    {
        #region members

        /// <summary>
        /// Size of the group header: byte 0 holds the length and byte 1 the group id. It is also
        /// the default parameter start index and the margin for the start index in the bounds
        /// checks.
        /// </summary>
        public const int PARAMETEROFFSET = 2;

        /// <summary>
        /// Total byte count of the group, header included when there is one. It comes from the
        /// "byteLenght" attribute, the header's length byte, the length of the external HexParamer,
        /// or the fixed value 22 for one kind of system block.
        /// </summary>
        private int _byteLenght;

        /// <summary>
        /// Used to find the group's definition by id. It also picks the special cases in
        /// CreateParameters for ids 3, 7 and 13.
        /// </summary>
        private byte _groupIdentifier;

        /// <summary>
        /// Key into the language manager for Caption; without a captionId attribute it stays 0.
        /// </summary>
        private int _langKey;

        private bool _alwaysCreate;

        /// <summary>
        /// Raw bytes of this group. CreateParameters has parameters read their values only when
        /// this array is non-null and non-empty.
        /// </summary>
        private byte[] _stream;

        /// <summary>
        /// Set only when the definition has a parameterMaskDefinitions element. Without it
        /// ParameterMasks is never assigned and stays null.
        /// </summary>
        private VPS7ParameterMaskDefinitions _parameterMaskDefintions;

        /// <summary>
        /// Starts at PARAMETEROFFSET. CreateStream(bool) resets it to 0 or 2 on every call, and
        /// CreateStream() writes the header only while it is above 0.
        /// </summary>
        private int _parameterstartIndex = PARAMETEROFFSET;

        /// <summary>
        /// Holds only the fixed parameters; the Parameters getter merges in the parameters of the
        /// masks.
        /// </summary>
        private List<IVPS7Parameter> _parameters;

        #endregion

        #region events

        /// <summary>
        /// Raised by ChangeParameterValue with null event args after HexParameter has been reported
        /// as changed.
        /// </summary>
        public event EventHandler ChangeParameterValueEvent;

        #endregion events

        /// <summary>
        /// Gets or sets the always create switch.
        /// </summary>
        /// <value>
        /// TRUE if this parametergroup should still be created even when it only contains default parameters, otherwise FALSE.
        /// </value>
        public bool AlwaysCreate
        {
            get { return _alwaysCreate; }
            set { _alwaysCreate = value; }
        }

        /// <summary>
        /// Gets if all of the parameters in this parameter group are set to the default value.
        /// </summary>
        /// <value>
        /// TRUE if all parameters are default, otherwise FALSE.
        /// </value>
        public bool IsDefault => !_alwaysCreate && !IsOverrideParameter && Parameters?.Cast<VPS7Parameter>().All(param => param.IsDefault) != false;

        /// <summary>
        /// Gets or sets the flag indicating that this parameter group comes from
        /// the configuration folder "override" and should not be merged.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is override parameter; otherwise, <c>false</c>.
        /// </value>
        public bool IsOverrideParameter { get; set; }

        public IEnumerable<IVPS7Parameter> Parameters
        {
            get
            {
                // Without masks this returns the stored list itself, in creation order. With masks
                // it builds a new query on every read, sorted by Identifier. OrderBy is stable, so
                // for equal identifiers fixed parameters stay ahead of mask parameters.
                return ParameterMasks == null ? this._parameters : this._parameters.Concat(ParameterMasks.SelectMany(mask => mask.Parameters)).OrderBy(param => param.Identifier);
            }
            // Copies the given sequence into a new list, so later changes to the caller's
            // collection do not reach this group.
            set { _parameters = new List<IVPS7Parameter>(value); }
        }

        /// <summary>
        /// Null unless mask definitions exist; the Parameters getter uses that null to skip the
        /// merge.
        /// </summary>
        public List<IVPS7ParameterMask> ParameterMasks { get; private set; }

        public IEnumerable<IVPS7ParameterMaskDefinition> ParameterMaskDefinitions { get { return _parameterMaskDefintions; } }

        /// <summary>
        /// A list, not a query, so that a grid bound to it can edit its items.
        /// </summary>
        public IEnumerable<IVPS7Parameter> ConfigurableParameters { get { return Parameters.Where(param => param.Value.IsEditable).ToList(); } }

        public string Caption
        {
            // Reads the text fresh on each access, so the caption follows the language manager's
            // current entry for _langKey.
            get { return VPS7SystemConfigurationLanguageManager.Instance[_langKey].Text; }
        }

        public IVPS7BlockParameterGroupOwner Owner { get; set; }

        public byte GroupIdentifier
        {
            get { return _groupIdentifier; }
            set { _groupIdentifier = value; }
        }

        public int ByteLenght
        {
            get { return _byteLenght; }
            set { _byteLenght = value; }
        }

        /// <summary>
        /// CreateStream(bool) overwrites this on each call, so a value set here lasts only until
        /// the next such call.
        /// </summary>
        public int ParameterStartIndex
        {
            get { return _parameterstartIndex; }
            set { _parameterstartIndex = value; }
        }
        /// <summary>
        /// Each byte is shown as two hex digits; bytes after the first are preceded by ", ". For
        /// example the bytes 0x01 and 0xAB give "01 , AB ".
        /// </summary>
        public string HexParameter
        {
            get
            {
                var strBuilder = new StringBuilder();
                // Reading this property has side effects. It sets ParameterStartIndex to 0 and
                // replaces Stream with a newly built headerless block.
                var stream = CreateStream(false);

                if (stream != null)
                {
                    var first = true;
                    foreach (byte b in stream)
                    {
                        strBuilder.AppendFormat(first ? "{0:X2} " : ", {0:X2} ", b);
                        first = false;
                    }
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Bytes from the definition's "defaultParameters" attribute. They are copied to the start
        /// of a new stream before any parameter writes its value.
        /// </summary>
        public byte[] DefaultParameter { get; private set; }

        /// <summary>
        /// Returns the first parameter with that identifier in Parameters order, or null if there
        /// is none or Parameters is null.
        /// </summary>
        public IVPS7Parameter this[int parameterIdentifier] => Parameters?.FirstOrDefault(parameter => parameter.Identifier == parameterIdentifier);


        /// <summary>
        /// The XML parametergroup element. Initialize reads its "definition" child, and
        /// CreateParameters reads its "parameters/parameter" and "parameters/parameterMask"
        /// children.
        /// </summary>
        public XContainer Definition { get; set; }
        /// <summary>
        /// Item1 is an index into Item2.ParameterGroups that selects which of the module's groups
        /// this instance holds.
        /// </summary>
        public Tuple<int, IVPExternalDeviceModule> GsdModule { get; set; }
        public Tuple<int, IVPExternalDevice> GsdStation { get; set; }

        /// <summary>
        /// Holds the last block that was extracted or built; both CreateStream overloads overwrite
        /// it.
        /// </summary>
        public Byte[] Stream
        {
            get { return _stream; }
            set { _stream = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to ignore this whole group
        /// and not to write it into the data blocks.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ignore group]; otherwise, <c>false</c>.
        /// </value>
        public bool IgnoreGroup { get; set; }

        #region constructors

        /// <summary>
        /// Initialize must run before CreateParameters, because it sets the group id and the mask
        /// definitions that CreateParameters checks. With no definition, both are left for
        /// ExtractStream to run once a definition is found.
        /// </summary>
        public VPS7ParameterGroup(IVPS7BlockParameterGroupOwner owner = null, XContainer definition = null)
        {
            this.Owner = owner;
            this.Definition = definition;
            if (Definition != null)
            {
                Initialize();
                CreateParameters();
            }
        }

        /// <summary>
        /// With no Definition, CreateParameters takes the module branch. The module's HexParamer
        /// array itself becomes the stream and sets the length; when it is null, both stay at 0 and
        /// null.
        /// </summary>
        public VPS7ParameterGroup(IVPS7BlockParameterGroupOwner owner, Tuple<int, IVPExternalDeviceModule> gsdModule)
        {
            this.Owner = owner;
            this.GsdModule = gsdModule;

            if (this.GsdModule.Item2.HexParamer != null)
            {
                this._byteLenght = this.GsdModule.Item2.HexParamer.Length;
                this._stream = this.GsdModule.Item2.HexParamer;
            }
            CreateParameters();
        }

        /// <summary>
        /// Same as the module constructor, but the parameters come from the station's parameter
        /// group at index Item1.
        /// </summary>
        public VPS7ParameterGroup(VPS7ParameterConfiguration owner, Tuple<int, IVPExternalDevice> gsdStation)
        {
            this.Owner = owner;
            this.GsdStation = gsdStation;

            if (this.GsdStation.Item2.HexParamer != null)
            {
                this._byteLenght = this.GsdStation.Item2.HexParamer.Length;
                this._stream = this.GsdStation.Item2.HexParamer;
            }
            CreateParameters();
        }

        #endregion

        #region internal and private methods

        /// <summary>
        /// Each attribute of the "definition" child that is missing leaves its field unchanged. A
        /// malformed numeric or boolean attribute throws, because only the default-parameter
        /// parsing is inside a try block.
        /// </summary>
        private void Initialize()
        {
            if (Definition == null)
            {
                return;
            }
            //Parsen aller für diese Parametergruppe wichtigen Werte aus der Konfigurationsdatei
            var xdefinition = Definition.XPathSelectElement("definition");

            var attByteLenght = xdefinition.Attribute("byteLenght");
            if (attByteLenght != null)
            {
                _byteLenght = int.Parse(attByteLenght.Value);
            }
            var attAlwaysCreate = xdefinition.Attribute("alwaysCreate");
            if (attAlwaysCreate != null)
            {
                _alwaysCreate = bool.Parse(attAlwaysCreate.Value);
            }
            var attId = xdefinition.Attribute("id");
            if (attId != null)
            {
                _groupIdentifier = byte.Parse(attId.Value);
            }
            var attCaptionId = xdefinition.Attribute("captionId");
            if (attCaptionId != null)
            {
                _langKey = int.Parse(attCaptionId.Value);
            }
            var attParamStartIndex = xdefinition.Attribute("paramStartIndex");
            if (attParamStartIndex != null)
            {
                this._parameterstartIndex = int.Parse(attParamStartIndex.Value);
            }

            if (Definition.XPathSelectElement("definition/parameterMaskDefinitions") != null)
            {
                //Einlesen der ParameterMaskDefinition, die für dynamische Parameter verwendet werden.
                this._parameterMaskDefintions = new VPS7ParameterMaskDefinitions(this, Definition.XPathSelectElement("definition/parameterMaskDefinitions"));
            }

            //Einlesen der Default Parameter
            var attDefaultParameter = xdefinition.Attribute("defaultParameters");
            if (attDefaultParameter != null)
            {
                var strDefaults = attDefaultParameter.Value;
                try
                {
                    //Umwandeln des Strings
                    var arrayStrParams = strDefaults.Split(',');
                    this.DefaultParameter = new byte[arrayStrParams.Length];
                    for (var i = 0; i < arrayStrParams.Length; i++)
                    {
                        // "0x" is removed and the rest is read as hex; HexNumber allows
                        // surrounding spaces. For example "0x0A, 0xFF" splits into "0x0A" and "
                        // 0xFF" and gives the bytes 0x0A and 0xFF.
                        var value = arrayStrParams[i].Replace("0x", string.Empty);
                        this.DefaultParameter[i] = byte.Parse(value, NumberStyles.HexNumber);
                    }
                }
                catch (System.Exception ex)
                {
                    // On a parse error the array has already been created, so DefaultParameter
                    // keeps the bytes read so far and zeros after them.
                    VPLoggingFunctions.Error(this, "Fehler beim Einlesen der Default Parameter einer Baugruppe: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// On the first call with a definition it builds the parameters from XML. Later calls only
        /// re-read values from the stream. For module or station groups it copies the parameters of
        /// the selected external group.
        /// </summary>
        private void CreateParameters()
        {
            if (_parameters == null)
            {
                _parameters = new List<IVPS7Parameter>();
            }

            if (Definition != null)
            {
                //Bestehen noch keine Parameter kommt die Information aus der Konfigurationsdatei (Modulkatalog)
                if (this._parameters.Count == 0)
                {
                    //Erstellen der Parmeter
                    foreach (var parameter in Definition.XPathSelectElements("parameters/parameter").Select(xparam => VPS7Parameter.CreateInstance(this, xparam)))
                    {

                        // A group created without any bytes keeps whatever values the parameter
                        // factory gave each parameter.
                        if (this._stream != null && this._stream.Length != 0)
                        {
                            parameter.ReadValue();
                        }

                        _parameters.Add(parameter);
                    }

                    //Falls ParameterMasken hinzugekommen sind - Laden der Parameter
                    if (_parameterMaskDefintions != null)
                    {
                        // Each parameterMask element becomes a mask that is built against the
                        // shared mask definitions; the Parameters getter adds their parameters.
                        ParameterMasks =
                            Definition.XPathSelectElements("parameters/parameterMask").Select(xparamMask => new VPS7ParameterMask(_parameterMaskDefintions, xparamMask)).Cast<IVPS7ParameterMask>().ToList();
                    }

                    //Falls es sich um eine Profibusstation handelt sollen die Parameter "Reservierter Slave-Bereich" und 
                    // "Adresse / Länge" entsprechend der Konfiguration gesetzt werden
                    if (this.GroupIdentifier == 3 && this[21] != null && this._stream != null && this._stream.Length != 0)
                    {
                        // Abhängigen Wert bereichs Änderung weitergeben
                        ((VPS7Parameter)this[21]).SetValueFromDependencies();
                    }

                    // Timer parametergruppe: ParameterValue für Timer1Par konfigurieren
                    if (GroupIdentifier == 7)
                    {
                        // In group 7, parameter 2 becomes editable only while parameter 1's value
                        // is true as a boolean.
                        if (this[1] != null && this[2] != null)
                        {
                            // Feld Timer1Par für Steuern freigeben
                            if (this[2].Value.IsEditable != this[1].Value.ValueAsBool)
                            {
                                // Assigned only when it differs, so an unchanged state does not
                                // cause a needless write.
                                this[2].Value.IsEditable = this[1].Value.ValueAsBool;
                            }
                        }
                    }

                    //Die Abhängigkeiten aller Parameter werden aktualisiert, wenn Parametergruppe 13
                    if (GroupIdentifier == 13)
                    {
                        // Iterates Parameters, so mask parameters also refresh their dependencies.
                        foreach (var p in this.Parameters)
                        {
                            ((p as VPS7Parameter).Value as VPS7ParameterValue).SetDependencies();
                        }
                    }
                }
                else //Sind die Parameter bereits vorhanden müssen nur die Werte eingestellt werden
                {
                    // The filter does not look at the parameter. Either every parameter re-reads
                    // its value, when the stream has bytes, or none does.
                    foreach (var p in this.Parameters.Where(param => this._stream != null && this._stream.Length != 0))
                    {
                        //Einstellen der Werte für jeden einzelnen Parameter
                        p.ReadValue();
                    }
                }
            }
            else if (GsdModule != null) //Komm Parameter eines Moduls
            {
                // The check is Item1 < Count. For an out-of-range index no parameters are added
                // and the group stays empty.
                if (GsdModule.Item2.ParameterGroups.Count - 1 >= GsdModule.Item1)
                {
                    foreach (var parameter in this.GsdModule.Item2.ParameterGroups[this.GsdModule.Item1])
                    {
                        var param = new VPS7Parameter(this, parameter);
                        _parameters.Add(param);
                    }
                }
            }
            else if (GsdStation != null) // Komm Parameter einer Station
            {
                if (this.GsdStation.Item2.ParameterGroups.Count - 1 >= this.GsdStation.Item1)
                {
                    foreach (var parameter in this.GsdStation.Item2.ParameterGroups[this.GsdStation.Item1])
                    {
                        var param = new VPS7Parameter(this, parameter);
                        _parameters.Add(param);
                    }
                }
            }
        }

        #endregion

        #region IVPS7ParameterGroup Member

        /// <summary>
        /// Accepts startIndex from 0 to Length - 2, so both header bytes exist. For example, with a
        /// 10-byte stream, 8 is the highest valid start. It returns false without changing any
        /// field when that does not hold.
        /// </summary>
        public bool ExtractGroupHeader(byte[] stream, int startIndex)
        {
            if (stream == null || stream.Length == 0 || stream.Length - PARAMETEROFFSET < startIndex || startIndex < 0)
            {
                return false;
            }
            var index = startIndex;

            // Verifizierung des Setting-DBs gemäß PLK Gerätebeschreibung
            if (this.Owner is IVPS7SystemDataBlock && ((IVPS7SystemDataBlock)this.Owner).Identifier == 7)
            {
                // Die Längenangabe im Header ist bei DB 99 nicht vorhanden
                this._byteLenght = 22;
                //Da die Id in der Konfigurationssoftware auf 0 gesetzt werden muss,
                // findet hier eine Konvertierung statt
                this._groupIdentifier = 1;
            }
            else
            {
                // The length byte is read first and the group id second; ++index moves to
                // startIndex + 1.
                this._byteLenght = stream[index];
                this._groupIdentifier = stream[++index];
            }
            return true;
        }

        /// <summary>
        /// Uses the same bounds as ExtractGroupHeader, which is called only while no length is
        /// known yet. For example, with a 20-byte block, startIndex 4 and a length byte of 6, bytes
        /// 4 to 9, header included, become this group's stream.
        /// </summary>
        public bool ExtractStream(byte[] blockStream, int startIndex)
        {
            if (blockStream == null || blockStream.Length == 0 || blockStream.Length - PARAMETEROFFSET < startIndex || startIndex < 0)
            {
                return false;
            }

            if (this._byteLenght == 0)
            {
                ExtractGroupHeader(blockStream, startIndex);
            }

            // Rejects a group whose stated length runs past the end of the block. The existing
            // stream and parameters are left unchanged.
            if (blockStream.Length < this._byteLenght + startIndex)
            {
                return false;
            }

            this._stream = new byte[this._byteLenght];
            Array.Copy(blockStream, startIndex, this._stream, 0, this._byteLenght);
            // Without an owner definition only the bytes are stored and true is returned; no
            // parameters are built.
            if (this.Owner != null && this.Owner.Definition != null)
            {
                // Lade die Parameter Gruppe aus der Konfigurationsdatei, generiere die Parameter der Gruppe anhand um den Stream
                if (this.Definition == null)
                {
                    // The XPath finds the definition child whose id matches, and ".." moves up to
                    // its parametergroup element. That is the level from which Initialize and
                    // CreateParameters query. If nothing matches, Definition stays null and no
                    // parameters are created.
                    this.Definition = this.Owner.Definition.XPathSelectElement(string.Format("parametergroups/parametergroup/definition[@id='{0}']/..", this._groupIdentifier));
                    if (this.Definition != null)
                    {
                        Initialize();
                        CreateParameters();
                    }
                }
                else // Generiere die Parameter der Gruppe anhand um den Stream
                {
                    CreateParameters();
                }
            }

            return true;
        }

        /// <summary>
        /// Order matters. Defaults are copied first and clamped to the buffer, parameters then
        /// overwrite their own bytes, and the header is written last over bytes 0 and 1. For
        /// example, length 6 and id 3 give stream[0] = 6 and stream[1] = 3. This overload never
        /// starts from the stored _stream.
        /// </summary>
        public Byte[] CreateStream()
        {
            var stream = new byte[this._byteLenght];

            //Wenn es Default Parameter gibt sollen diese vor allen Weiteren Parametern geschrieben werden.
            if (this.DefaultParameter != null && this.DefaultParameter.Length != 0)
            {
                Array.Copy(this.DefaultParameter, 0, stream, 0, Math.Min(this.DefaultParameter.Length, stream.Length));
            }

            if (this.Parameters != null)
            {
                //Schreiben der Parameter in den Stream
                foreach (var parameter in Parameters)
                {
                    ((VPS7Parameter)parameter).WriteValue(stream);
                }
            }

            //Header
            if (this._byteLenght > 2 && this._parameterstartIndex > 0)
            {
                stream[0] = (byte)this._byteLenght;
                stream[1] = this._groupIdentifier;
            }

            this.Stream = stream;

            return stream;
        }

        /// <summary>
        /// With a header it delegates to CreateStream() at start index 2. Without one it sets start
        /// index 0 before any parameter writes.
        /// </summary>
        public Byte[] CreateStream(bool bWithHeader)
        {
            if (bWithHeader)
            {
                this.ParameterStartIndex = PARAMETEROFFSET;
                return this.CreateStream();
            }

            this.ParameterStartIndex = 0;
            // For module or station groups with a stored stream of the right length, stream refers
            // to that same array. Parameter writes then change _stream in place, and any bytes no
            // parameter covers are kept.
            var stream = new byte[this._byteLenght];
            // gen. Tgrid will use initial given Stream
            if (this._stream != null && this._stream.Length == this.ByteLenght && (this.GsdModule != null || this.GsdStation != null))
            {
                // Übernehmen des Streams und die Parameter neu setzten.
                // Problem: Default parameter von gen. Tgrid nicht überschreiben
                // da parameter Tgrid und eigentliche Parameter falsch ausfielen
                stream = this._stream;
            }
            else if (this.DefaultParameter != null && this.DefaultParameter.Length != 0)
            {
                // Unlike CreateStream(), this copy is not clamped, so DefaultParameter must not be
                // longer than ByteLenght.
                Array.Copy(this.DefaultParameter, 0, stream, 0, this.DefaultParameter.Length);
            }

            if (this.Parameters != null)
            {
                // Schreiben der Parameter in den Stream
                foreach (var parameter in Parameters)
                {
                    ((VPS7Parameter)parameter).WriteValue(stream);
                }
            }

            this.Stream = stream;

            return stream;
        }

        /// <summary>
        /// Every parameter, mask parameters included, writes itself into the same container that
        /// the caller passed in.
        /// </summary>
        public void SaveTo(ref XContainer xContainer)
        {
            foreach (var parameter in this.Parameters)
            {
                ((VPS7Parameter)parameter).SaveTo(ref xContainer);
            }
        }

        // Parameter mit abhängigen ValidValues sollen erst nach den anderen Parametern geladen werden
        // weil diese abhängig von ValueBasedValidValues angezeit werden können merke dazu die Id's die abhängig sind
        //  ordne die zu ladenden Parameter anhand der Ids so ein, daß die bestimmenden vor den abhängigen geladen werden
        //  parameter ohne abhängigkeit können dann in der ursprünglichen Reihenfolge geladen werden
        public void LoadFrom(XElement xElement)
        {
            if (xElement == null)
            {
                return;
            }

            var allElements = new List<Tuple<XElement, int, int>>();

            foreach (var element in xElement.XPathSelectElements("parameter"))
            {
                // The id attribute is required, because a missing or non-numeric id throws here.
                // Dependencies are looked up on parameters that already exist in this group.
                var paramId = int.Parse(element.Attribute("id").Value);
                var dependencies = this[paramId]?.Value?.DependencyIds;
                var minDependency = (dependencies != null && dependencies.Any(x => x < paramId))
                    ? dependencies.OrderBy(x => x).FirstOrDefault()
                    : paramId;
                allElements.Add(new Tuple<XElement, int, int>(element, paramId, minDependency));
            }

            // Sorts ascending by the key and breaks ties by descending parameter id.
            allElements = allElements.OrderBy(x => x.Item3).ThenByDescending(y => y.Item2).ToList();

            foreach (var element in allElements)
            {
                var paramId = int.Parse(element.Item1.Attribute("id").Value);
                var valueOffset = element.Item1.Attribute("bytePosition")?.Value;
                if (valueOffset == null)
                {
                    // Without a bytePosition the element goes to the first parameter with that id;
                    // ids with no matching parameter are skipped.
                    if (this[paramId] != null)
                        this[paramId].LoadFrom(element.Item1);
                }
                else
                {
                    if (int.TryParse(valueOffset, out var byteOffset))
                    {
                        // A bytePosition tells apart parameters that share an identifier. A value
                        // that is not an integer makes the element be skipped silently.
                        this.Parameters.FirstOrDefault(p => p.Identifier == paramId && p.Value.BytePosition == byteOffset)?.LoadFrom(element.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a caption line, then the id and length in hex, then one block of text per
        /// parameter. The raw bytes, eight per line, appear only when Parameters is null.
        /// </summary>
        public string ToExtendedString()
        {
            var strBuilder = new StringBuilder();
            strBuilder.AppendLine(Caption);
            strBuilder.AppendFormat("GroupIdentifier: 0x{0:X}  ", this._groupIdentifier);
            strBuilder.AppendFormat("ByteLenght: 0x{0:X}", this._byteLenght);
            strBuilder.AppendLine();

            if (this.Parameters != null)
            {
                foreach (VPS7Parameter parameter in this.Parameters)
                {
                    strBuilder.Append(parameter.ToExtendedString());
                }
            }
            else if (this._stream != null)
            {
                var count = 0;
                foreach (byte b in this._stream)
                {
                    strBuilder.AppendFormat(" 0x{0:X2} ", b);
                    count++;
                    // Starts a new line after every eighth byte, so 16 bytes give two full lines.
                    if (count == 8)
                    {
                        strBuilder.AppendLine();
                        count = 0;
                    }
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Builds a stand-alone document from the current values. The group id is written as "1"
        /// and the caption id as "-1" whatever the real values are; only the byte length is taken
        /// from the group.
        /// </summary>
        public XDocument SerializeToXml()
        {
            var doc = new XDocument();
            var groupContainer = new XElement("parametergroup");
            doc.Add(groupContainer);

            // Definitions
            var xmlDefinitionsContainer = new XElement("definition");
            xmlDefinitionsContainer.Add(new XAttribute("id", "1"));
            xmlDefinitionsContainer.Add(new XAttribute("captionId", "-1"));
            xmlDefinitionsContainer.Add(new XAttribute("byteLenght", $"{this._byteLenght}"));
            groupContainer.Add(xmlDefinitionsContainer);

            // Config
            var xmlConfigs = new XElement("configuration");
            // HexParameter rebuilds the headerless stream, so serializing also replaces Stream and
            // resets ParameterStartIndex to 0.
            xmlDefinitionsContainer.Add(new XAttribute("hexParameters", this.HexParameter));
            groupContainer.Add(xmlConfigs);

            // Parameters
            var xmlParamsContainer = new XElement("parameters");
            groupContainer.Add(xmlParamsContainer);

            // Parameters are numbered 1, 2, 3 in Parameters order, not by their own identifiers.
            var i = 0;
            foreach (VPS7Parameter p in this.Parameters)
            {
                var parameter = new XElement("parameter");
                var xelpdefinitions = new XElement("definition");
                xelpdefinitions.Add(new XAttribute("id", $"{++i}"));
                xelpdefinitions.Add(new XAttribute("caption", p.Caption));
                xelpdefinitions.Add(new XAttribute("dataType", p.Value.DataType.Tag));
                xelpdefinitions.Add(new XAttribute("bytePos", $"{p.Value.BytePosition}"));
                xelpdefinitions.Add(new XAttribute("bitPos", $"{p.Value.BitPosition}"));
                xelpdefinitions.Add(new XAttribute("minValue", $"{p.Value.MinValue}"));
                xelpdefinitions.Add(new XAttribute("maxValue", $"{p.Value.MaxValue}"));

                // The value is cast so that its active valid values can be read; a validValues
                // element is added only when there is at least one.
                var pv = p.Value as VPS7ParameterValue;
                if (pv.ActiveValidValues != null && pv.ActiveValidValues.Count > 0)
                {
                    var xelpvalidValues = new XElement("validValues");
                    foreach (var pvalidValue in pv.ActiveValidValues)
                    {
                        var xpvalidValue = new XElement("validValue");
                        xpvalidValue.Add(new XAttribute("value", pvalidValue.ValueAsString));
                        xpvalidValue.Add(new XAttribute("caption", pvalidValue.ValueCaption));
                        xelpvalidValues.Add(xpvalidValue);
                    }
                    xelpdefinitions.Add(xelpvalidValues);
                }
                var parameterConfig = new XElement("configuration");
                parameterConfig.Add(new XAttribute("defaultValue", p.Value.DefaultValueAsString));
                parameterConfig.Add(new XAttribute("actualValue", p.Value.ValueAsString));
                // The attribute is left out when no valid value is active.
                if (pv.ActiveValidValue != null)
                    parameterConfig.Add(new XAttribute("actualValidlValue", pv.ActiveValidValue.ValueCaption));
                parameter.Add(xelpdefinitions);
                parameter.Add(parameterConfig);
                xmlParamsContainer.Add(parameter);
            }
            return doc;
        }

        /// <summary>
        /// Replaces the station description and passes each fixed parameter its counterpart with
        /// the same identifier, or null when there is none. Mask parameters are not touched.
        /// </summary>
        public void ChangeGsdLanguage(Tuple<int, IVPExternalDevice> gsdStation)
        {
            if (gsdStation == null)
            {
                return;
            }
            else
            {
                this.GsdStation = gsdStation;
                _parameters.ForEach(param => {
                    // find corresponding parameter in external description
                    var newParam = gsdStation.Item2.ParameterGroups[gsdStation.Item1].FirstOrDefault(gsdParam => gsdParam.Identifier == param.Identifier);
                    // change its caption
                    param.ChangeGsdLanguage(newParam);
                });
            }
        }

        /// <summary>
        /// Same as the station overload, but against the module's parameter group at index Item1.
        /// </summary>
        public void ChangeGsdLanguage(Tuple<int, IVPExternalDeviceModule> gsdModule)
        {
            if (gsdModule == null)
            {
                return;
            }
            else
            {
                this.GsdModule = gsdModule;
                _parameters.ForEach(param => {
                    // find corresponding parameter in external description
                    var newParam = gsdModule.Item2.ParameterGroups[gsdModule.Item1].FirstOrDefault(gsdParam => gsdParam.Identifier == param.Identifier);
                    // change its caption
                    param.ChangeGsdLanguage(newParam);
                });
            }
        }

        /// <summary>
        /// Reports HexParameter as changed so that bound views read it again, which rebuilds the
        /// stream. It then informs event subscribers.
        /// </summary>
        internal void ChangeParameterValue(VPS7ParameterValue s7ParameterValue)
        {
            this.RaisePropertyChanged(p => p.HexParameter);

            // Raise event for listening configurations
            if (this.ChangeParameterValueEvent != null)
                this.ChangeParameterValueEvent.Invoke(this, null);
        }

        /// <summary>
        /// Passes the change up to the owner; without an owner nothing happens.
        /// </summary>
        public void OnChangedParamValue(IVPS7ParameterValue parameterValue)
        {
            if (Owner != null)
                Owner.OnChangedParamValue(parameterValue);
        }
        #endregion IVPS7ParameterGroup Member
    }
}
