using Pelnolia.Fieldbus.VPGsdParser.Model.Entries;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;
using Pelnolia.VPSystem.VPManagement;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    /// <summary>
    /// A class, that encapsulates the parameters
    /// of a GSD file for dedicated devices
    /// </summary>
    public class VPGsdFile : IVPExternalDeviceDefinitionFile
    {
        /// <summary>
        /// Only space and tab are trimmed. A carriage return or other whitespace left in a line
        /// stays part of the value.
        /// </summary>
        private static readonly char[] TrimCharacters = {
            '\t', ' '
        };

        /// <summary>
        /// Normalizes a gsd file string value by trimming
        /// spaces an tab stops and deleting comment strings
        /// </summary>
        /// <param name="line">
        /// </param>
        /// <returns>
        /// normalized string
        /// </returns>
        public static string NormalizeString(string line)
        {
            // Null and empty input are returned unchanged, so a null line stays null rather than
            // becoming an empty string.
            if (string.IsNullOrEmpty(line))
            {
                return line;
            }
            // Everything from the first ';' onward is dropped, even a ';' inside quoted text. For
            // example, "Vendor_Name = \"A;B\"" becomes "Vendor_Name = \"A".
            var indexOfComment = line.IndexOf(';');
            // -1 from IndexOf means there is no comment. A ';' at position 0 leaves an empty
            // string.
            if (-1 < indexOfComment)
            {
                line = line.Substring(0, indexOfComment);
            }
            return line.Trim(VPGsdFile.TrimCharacters);
        }

        /// <summary>
        /// gets or sets the filename
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// gets or sets the file path
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// gets or sets the full file name consting of path and filename
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// gets or sets the modules collection
        /// </summary>
        public Collection<VPGsdModule> Modules { get; set; }

        /// <summary>
        /// gets or sets the simplevalue entries collection
        /// </summary>
        public Dictionary<string, VPGsdSimpleEntry> SimpleEntries { get; set; }

        /// <summary>
        /// gets or sets the complex entries
        /// </summary>
        public Collection<VPGsdStructureEntry> StructureEntries { get; set; }

        /// <summary>
        /// Holds entries whose key contains "ext_user_prm_data_ref", collected at station level
        /// outside any block.
        /// </summary>
        public Collection<IVPExternalParameterReferenceEntry>
            StationRefernceEntries { get; set; }

        /// <summary>
        /// Holds entries whose key contains "ext_user_prm_data_const", collected at station level
        /// outside any block.
        /// </summary>
        public Collection<VPGsdParamConstEntry> StationParamConstEntries
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by the reference number of each extuserprmdata block. A second block with the same
        /// number makes GenerateEntryDictionary throw.
        /// </summary>
        public Dictionary<int, VPGsdParamDataEntry> ParamDataEntries
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by the reference number of each prmtext block. A duplicate number throws, just as
        /// it does for ParamDataEntries.
        /// </summary>
        public Dictionary<int, IVPExternalParameterTextEntry> ParamTextEntries
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one entry per unitdiagtype block, in file order, with duplicates kept.
        /// </summary>
        public Collection<VPGsdDiagTypeEntry> UnitDiagTypeEntries
        {
            get;
            set;
        }

        /// <summary>
        /// Holds every simple entry whose key starts with "channel_diag", in file order.
        /// </summary>
        public Collection<VPGsdChannelDiagEntry> ChannelDiagEntries
        {
            get;
            set;
        }

        /// <summary>
        /// gets the slotdefinitions
        /// </summary>
        public VPGsdSlotDefinitions SlotDefinitions { get; private set; }

        /// <summary>
        /// gets or sets a value, that specifies if the file
        /// is user local or from unserverd place
        /// </summary>
        public bool IsLocalGsd { get; set; }

        /// <summary>
        /// gets or sets a parser state bool
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// gets or sets the read operation of the file
        /// </summary>
        public string[] GsdLines { get; set; }

        /// <summary>
        /// gets or sets the lines of the gsd file
        /// </summary>
        public int CountOfLines { get; set; }

        /// <summary>
        /// Returns the count of modules inside the gsd file
        /// 
        /// </summary>
        /// <value>
        /// he count of modules inside the gsd file
        /// 
        /// </value>
        public int CountOfModules
        {
            get
            {
                // Throws if StructureEntries is still null, meaning GenerateEntryDictionary has
                // not run or returned false before creating the collections. Only exact lowercase
                // "module" keys are counted.
                return StructureEntries.Where(
                    (entry) => entry.Key == VPGsdConstants.KEY_WORD_MODULE_STR
                ).Count();
            }
        }

        /// <summary>
        /// gets or sets a value that stands for the
        /// parse time of the gsd file
        /// </summary>
        public long ParseTime { get; set; }

        /// <summary>
        /// gets or sets the parse ticks
        /// </summary>
        public long ParseTicks { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPGsdFile"/> class.
        /// </summary>
        /// <param name="fullname">
        /// The fullname.
        /// </param>
        public VPGsdFile(string fullname)
        {
            // This constructor only stores names. No lines are read until ReadData is called, and
            // IsValid starts true.
            this.FilePath = Path.GetDirectoryName(fullname);
            this.FileName = Path.GetFileName(fullname);
            this.FullFileName = fullname;
            this.IsValid = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPGsdFile"/> class.
        /// </summary>
        /// <param name="lines">
        /// The lines.
        /// </param>
        public VPGsdFile(string[] lines)
        {
            // The caller's array is kept, not copied. NormalizeGsdLines trims it in place, so the
            // caller sees the trimmed lines. A null array throws on Length. IsValid stays false
            // with this constructor.
            this.GsdLines = lines;
            this.CountOfLines = GsdLines.Length;
            NormalizeGsdLines();
        }

        /// <summary>
        /// reads the gsd file
        /// </summary>
        /// <returns>
        /// success state
        /// </returns>
        internal bool ReadData()
        {
            // Lines that are already present, for example from the array constructor, are not read
            // again from disk.
            if (GsdLines != null && GsdLines.Length != 0)
                return true;

            // Read as Windows-1252, so bytes above 0x7F map to that code page rather than to
            // UTF-8. I/O errors propagate as exceptions, because this method never returns false.
            GsdLines = File.ReadAllLines(
                FullFileName, Encoding.GetEncoding("windows-1252")
            );
            CountOfLines = GsdLines.Length;
            NormalizeGsdLines();
            return true;
        }

        private void NormalizeGsdLines()
        {
            // This bound relies on CountOfLines matching GsdLines.Length. Setting CountOfLines
            // larger than the array would throw.
            for (var i = 0; i < CountOfLines; i++)
            {
                string line = GsdLines[i];
                if (!string.IsNullOrEmpty(line))
                {
                    // Comments are not removed here. Only leading and trailing spaces and tabs go,
                    // so later checks can test the first character for ';' or '#'.
                    GsdLines[i] = line.Trim(new char[] { ' ', '\t' });
                }
            }
        }

        /// <summary>
        /// Returns null, not an exception, for an unknown reference number. ParamDataEntries must
        /// already be filled by GenerateEntryDictionary.
        /// </summary>
        internal VPGsdParamDataEntry GetParamData(int number)
        {
            if (ParamDataEntries.ContainsKey(number))
            {
                return ParamDataEntries[number];
            }
            return null;
        }

        /// <summary>
        /// reads the lines and creates the entries
        /// </summary>
        /// <returns>
        /// </returns>
        internal bool GenerateEntryDictionary()
        {
            // Returning false here leaves all collections at their previous values, which are null
            // on a fresh instance.
            if (CountOfLines == 0)
            {
                return false;
            }
            // Every collection is recreated, so calling this method again discards the results of
            // the earlier run.
            SimpleEntries = new Dictionary<string, VPGsdSimpleEntry>();
            StructureEntries = new Collection<VPGsdStructureEntry>();
            Modules = new Collection<VPGsdModule>();
            StationRefernceEntries = new Collection<IVPExternalParameterReferenceEntry>();
            StationParamConstEntries = new Collection<VPGsdParamConstEntry>();
            ParamDataEntries = new Dictionary<int, VPGsdParamDataEntry>();
            ParamTextEntries = new Dictionary<int, IVPExternalParameterTextEntry>();
            UnitDiagTypeEntries = new Collection<VPGsdDiagTypeEntry>();
            ChannelDiagEntries = new Collection<VPGsdChannelDiagEntry>();

            string key = string.Empty;
            for (var index = 0; index < GsdLines.Length; index++)
            {
                string line = GsdLines[index];
                // The structure check gets a lowercased copy of the line, so block keywords match
                // whatever their case in the file. The simple check below gets the line as it
                // stands and lowercases only the key.
                if (IsStructureEntry(line.ToLower(), out key))
                {
                    VPGsdStructureEntry structureEntry;
                    // The returned count is the number of block lines minus one, and the loop's
                    // own increment adds the last one. Example: a block starting at index 10 that
                    // spans 5 lines moves the index to 14, and the next pass starts at 15.
                    index += BuildStructureEntry(
                        index, key, out structureEntry
                    );
                    StructureEntries.Add(structureEntry);
                    if (structureEntry.Key == VPGsdConstants.KEY_WORD_MODULE_STR)
                    {
                        Modules.Add(new VPGsdModule(this, structureEntry));
                    }
                    else if (structureEntry.Key ==
                        VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA)
                    {
                        var dataEntry = new VPGsdParamDataEntry(structureEntry);
                        // Dictionary.Add throws on a duplicate reference number. One repeated
                        // extuserprmdata number therefore aborts the whole parse.
                        ParamDataEntries.Add(
                            dataEntry.ReferenceNumber, dataEntry
                        );
                    }
                    else if (structureEntry.Key ==
                        VPGsdConstants.KEY_WORD_PRM_TEXT)
                    {
                        var dataEntry = new
                            VPGsdParamTextEntry(structureEntry);
                        ParamTextEntries.Add(
                            dataEntry.ReferenceNumber,  dataEntry
                        );
                    }
                    else if (structureEntry.Key ==
                        VPGsdConstants.KEY_WORD_UNIT_DIAG_TYPE)
                    {
                        var diagEntry = new
                            VPGsdDiagTypeEntry(structureEntry);
                        UnitDiagTypeEntries.Add(diagEntry);
                    }
                    else if (structureEntry.Key ==
                        VPGsdConstants.KEY_WORD_SLOT_DEFINITION)
                    {
                        // Only one slot definition is kept. If several appear, the last one wins.
                        SlotDefinitions =
                            new VPGsdSlotDefinitions(structureEntry);
                    }
                }
                else if (IsSimpleEntry(line, out key))
                {
                    // The reference test must come first. Each test looks for a substring anywhere
                    // in the key, and the first one that matches decides the collection.
                    if (IsReferenceEntry(line, key))
                    {
                        // The constructor receives the index by ref, so it can move the index past
                        // the lines it consumes.
                        StationRefernceEntries.Add(
                            new VPGsdParamDataRefEntry(
                                new VPGsdSimpleEntry(key, GsdLines, ref index)
                            )
                        );
                    }
                    else if (IsParamDataConstEntry(line, key))
                    {
                        StationParamConstEntries.Add(
                            new VPGsdParamConstEntry(
                                new VPGsdSimpleEntry(key, GsdLines, ref index)
                            )
                        );
                    }
                    else if (key.StartsWith(
                        VPGsdConstants.KEY_WORD_CHANNEL_DIAG))
                    {
                        ChannelDiagEntries.Add(
                            new VPGsdChannelDiagEntry(
                                new VPGsdSimpleEntry(key, GsdLines, ref index)
                            )
                        );
                    }
                    else if (!SimpleEntries.ContainsKey(
                        NormalizeString(key)))
                    {
                        // Keys are stored lowercase with spaces removed. The Get...Value lookups
                        // below must therefore be given keys in that form, such as the lowercase
                        // constants.
                        SimpleEntries.Add(
                            NormalizeString(key),
                            new VPGsdSimpleEntry(key, GsdLines, ref index)
                        );
                    }
                    else
                    {
                        // The first occurrence of a repeated key is kept. Later ones are only
                        // reported to the debug output and are not parsed.
                        VPDebugProvider.WriteLine(
                            "Key: " + key + " doppelt.");
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// bool value to specify if a entry is
        /// a user parameter constant
        /// </summary>
        /// <param name="line">
        /// The line.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// IsUserParameterConstant
        /// </returns>
        private bool IsParamDataConstEntry(string line, string key)
        {
            return key.IndexOf(
                VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA_CONST) != -1;
        }

        /// <summary>
        /// Check if a simple entry is a reference entry
        /// </summary>
        /// <param name="line">
        /// The line.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// IsReferenceEntry
        /// </returns>
        private bool IsReferenceEntry(string line, string key)
        {
            return key.IndexOf(
                VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA_REF) != -1;
        }

        /// <summary>
        /// Generates the structure entry from complex entry
        /// and resolves to the next index of lines
        /// </summary>
        /// <param name="lineIndex">
        /// The line index.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="structureEntry">
        /// The structure entry.
        /// </param>
        /// <returns>
        /// LineIndex
        /// </returns>
        private int BuildStructureEntry(int lineIndex, string key,
            out VPGsdStructureEntry structureEntry)
        {
            structureEntry = VPGsdStructureEntry.Create(
                lineIndex, GsdLines, key
            );
            // A block of one line returns 0, so the caller's loop moves on to the next line as
            // usual.
            return structureEntry.GsdLineCount - 1;
        }

        /// <summary>
        /// checks if the line is a structure entry and sets
        /// the key outparameter
        /// </summary>
        /// <param name="line">
        /// The line.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// IsStructureEntry
        /// </returns>
        private bool IsStructureEntry(string line, out string key)
        {
            key = string.Empty;
            if (line.Length == 0)
            {
                return false;
            }
            // Comment lines and '#' directives, such as the header line, are never structure
            // entries.
            if (line[0] == ';' || line[0] == '#')
            {
                return false;
            }
            else if (line == VPGsdConstants.KEY_WORD_SLOT_DEFINITION)
            {
                key = VPGsdConstants.KEY_WORD_SLOT_DEFINITION;
                return true;
            }
            int indexOfAssignment = line.IndexOf('=');
            // A line starting with '=' gives an index of 0 and is rejected, so an empty key is
            // never returned with true.
            if (indexOfAssignment <= 0)
            {
                return false;
            }
            key = line.Substring(0, indexOfAssignment);
            // Only outer spaces and tabs are removed. An inner space or an array suffix like "(1)"
            // stops the switch below from matching.
            key = key.Trim(new char[] { ' ', '\t' });
            var k = key;
            // The line is lowercased by the caller, so the lowercase constants match here.
            // Slotdefinition is absent from this switch because it is handled above.
            switch (k)
            {
                case VPGsdConstants.KEY_WORD_PRM_TEXT:
                case VPGsdConstants.KEY_WORD_EXT_USER_PRM_DATA:
                case VPGsdConstants.KEY_WORD_MODULE_STR:
                case VPGsdConstants.KEY_WORD_UNIT_DIAG_TYPE:
                case VPGsdConstants.KEY_WORD_X_UNIT_DIAG_AREA:
                    return true;
            }
            // On false, key still holds the parsed text. Callers must go by the return value, not
            // by whether key is empty.
            return false;
        }

        /// <summary>
        /// checks if the line is a simple entry and sets the
        /// key outparameter
        /// </summary>
        /// <param name="line">
        /// The line.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// IsSimpleEntry
        /// </returns>
        private bool IsSimpleEntry(string line, out string key)
        {
            key = string.Empty;
            if (line.Length == 0)
            {
                return false;
            }
            if (line[0] == ';' || line[0] == '#')
            {
                return false;
            }
            int indexOfAssignment = line.IndexOf('=');
            if (indexOfAssignment <= 0)
            {
                return false;
            }
            // All spaces are removed, including inner ones, so "Max User Prm Data Len" becomes
            // "maxuserprmdatalen". Tabs are kept.
            key = line.Substring(0, indexOfAssignment).ToLower();
            key = key.Replace(" ", string.Empty);
            if (VPGsdConstants.Instance.NotSimpleKeys.Contains(key))
            {
                return false;
            }
            else
            {
                // The index must be above 0, so a key that begins with '(' is not cut and counts
                // as simple unless it is listed.
                var indexOfArrayKey = key.IndexOf('(');
                if (indexOfArrayKey > 0)
                {
                    var trimmedKey = key.Substring(0, indexOfArrayKey);
                    if (VPGsdConstants.Instance.NotSimpleKeys.Contains(
                        trimmedKey))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// gets the int value of a gsd entry
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// int value of a gsd key
        /// </returns>
        internal int GetIntValue(string key)
        {
            // A missing key gives 0, which cannot be told apart from an entry whose value is 0.
            if (SimpleEntries.ContainsKey(key))
                return SimpleEntries[key].IntValue;
            return 0;
        }

        /// <summary>
        /// Get the byte value of a gsd file entry
        /// </summary>
        /// <param name="key">
        ///The key to search value for
        /// </param>
        /// <returns>
        /// A byte value of a found gsd value
        /// </returns>
        internal byte GetByteValue(string key)
        {
            // A missing key gives 0, just as in GetIntValue.
            if (SimpleEntries.ContainsKey(key))
                return SimpleEntries[key].ByteValue;
            return 0;
        }

        /// <summary>
        /// Get the byte array value of a gsd file entry
        /// </summary>
        /// <param name="key">
        ///The key to search value for
        /// </param>
        /// <returns>
        /// A byte array value of a found gsd key
        /// </returns>
        internal byte[] GetByteArrayValue(string key)
        {
            // A missing key gives null, so callers must check for it before indexing.
            if (SimpleEntries.ContainsKey(key))
                return SimpleEntries[key].ByteArrayValue;
            return null;
        }

        /// <summary>
        /// gets the uinsigned word value of a gsd key
        /// </summary>
        /// <param name="key">
        /// The key to search value
        /// </param>
        /// <returns>
        /// value of a found key
        /// </returns>
        internal ushort GetWordValue(string key)
        {
            // A missing key gives 0, just as in GetIntValue.
            if (SimpleEntries.ContainsKey(key))
                return SimpleEntries[key].WordValue;
            return 0;
        }

        /// <summary>
        /// Get the bool value of a gsd file entry
        /// </summary>
        /// <param name="key">
        /// The key to search value for
        /// </param>
        /// <returns>
        /// bool value of a found gsd key
        /// </returns>
        internal bool GetBoolValue(string key)
        {
            // A missing key reads as false, so an absent flag and a flag explicitly set to 0 look
            // the same.
            return (SimpleEntries.ContainsKey(key))
                    ? SimpleEntries[key].BoolValue
                    : false;
        }

        /// <summary>
        /// Get the string value of a gsd file entry
        /// </summary>
        /// <param name="key">
        /// The key to search value for
        /// </param>
        /// <returns>
        /// string value of a found gsd key
        /// </returns>
        internal string GetStringValue(string key)
        {
            // A missing key gives an empty string, not null.
            if (SimpleEntries.ContainsKey(key))
                return SimpleEntries[key].StringValueOnly;
            return string.Empty;
        }

        /// <summary>
        /// Returns the module by name or null
        /// </summary>
        /// <param name="name">
        ///the module name
        /// </param>
        /// <returns>
        /// the module
        /// </returns>
        public VPGsdModule GetModuleDefinition(string name)
        {
            var moduleName = string.Empty;
            // The first pass matches names ignoring case and all spaces, so "cpu 315" finds
            // "CPU315". Modules must be filled first, or this loop throws.
            foreach (var module in Modules)
            {
                var searchedModuleName = name.Replace(" ", string.Empty).ToUpper();
                moduleName = module.Name.Replace(" ", string.Empty);
                moduleName = moduleName.ToUpper();
                if (searchedModuleName == moduleName)
                {
                    return module;
                }
            }
            // The fallback compares the exact name, case included, against the first
            // space-separated word of each module name. For example, "315-4PN33" finds "315-4PN33
            // 315SN/PN".
            foreach (var module in Modules)
            {
                var names = module.Name.Split(new char[] { ' ' });
                if (names[0] == name)
                {
                    return module;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the internal siemens module definition
        /// </summary>
        /// <param name="stationName">
        /// The station name.
        /// </param>
        /// <returns>
        /// module definition
        /// </returns>
        public VPGsdModule GetInternalModuleDefinition(string stationName)
        {
            // "CPU " and "SLIO " are removed wherever they occur, not only as a prefix, and the
            // comparison here is case-sensitive.
            var moduleName = stationName.Replace("CPU ", string.Empty);
            moduleName = moduleName.Replace("SLIO ", string.Empty);
            // These three composite station names are reduced to the module name to look up. Any
            // other name reaches GetModuleDefinition unchanged, apart from the removals above.
            if (moduleName == "214-2BM03 214-DPM")
            {
                moduleName = "214-2BM03";
            }
            if (moduleName == "215-2BM03 215-DPM")
            {
                moduleName = "215-2BM03";
            }
            if (moduleName == "315-4PN33 315SN/PN ECO")
            {
                moduleName = "315-4PN33 315SN/PN";
            }
            return GetModuleDefinition(moduleName);
        }
    }
}
