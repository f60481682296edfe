/*
 * Records the results of many EtherCAT master calls against a live device into snapshots, stores
 * them as a serialized and gzip-compressed file, and later answers the same calls from that
 * recording through a replacement master. WriteToStream drives a capture: it queries the live
 * master, and each successful result goes through AddFunction, which turns the value into text by
 * reflection and files it under a name built from the call and its arguments. Save and Load
 * convert between the in-memory snapshots and a DiagConfig whose repeated strings are shortened
 * through an alias table. On replay, CaptureFileMaster rebuilds the same name from each incoming
 * call, takes the first matching entry of CurrentSnapshot and deserializes it into a template
 * object of the expected type. Calls addressed by slave address only resolve when the
 * GetSlaveIdBy... mapping entries for that address were recorded before them.
 */
namespace EcCore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using EcEniEngine;
    using EcMasterDotNet;
    using IMaster = EcCore.EcMasterUnit.IMaster;

    /// <summary>
    /// Holds the snapshot list and a CurrentSnapshot pointer. Every recording and lookup helper
    /// works on CurrentSnapshot only, so switching it changes what a CaptureFileMaster built on
    /// this instance replays.
    /// </summary>
    public class EcCaptureFile
    {
        #region Constants
        /// <summary>
        /// Save compresses whenever this is true; Load detects compression on its own, so it reads
        /// files written either way.
        /// </summary>
        private const bool CompressConfigFile = true;
        /// <summary>
        /// Nesting limit for SerializeObject: each nested call raises the level by one, and a value
        /// nested deeper than 50 levels fails that branch. It is also the default for
        /// CollectSettings.AutomaticMaxCount.
        /// </summary>
        private const int MaxSerializeLevel = 50;
        /// <summary>
        /// EEPROM reads always start at offset 0 and request EepromSize plus 4 bytes; with the
        /// default EepromSize of 134 that is 138 bytes. The replay master rebuilds its lookup name
        /// from the same sum.
        /// </summary>
        private const int EepromOffset = 0;
        private const int EepromLengthExtension = 4;
        /// <summary>
        /// Register reads start at offset 0 and request EscRegisterSize plus 16 bytes, 1040 bytes
        /// with the default size of 1024. The replay master uses the same sum in its lookup name
        /// and bounds checks.
        /// </summary>
        private const int EscRegOffset = 0;
        private const int EscRegLengthExtension = 16;
        #endregion

        #region Variables & Properties
        /// <summary>
        /// Cycle time in microseconds. WriteToStream sets it to at least 1000, and PatchTimeout
        /// doubles every timeout when it exceeds 4000.
        /// </summary>
        public int CycleTimeUs { get; set; }

        /// <summary>
        /// Maps notification codes to their display names; Notifications exposes only the names.
        /// </summary>
        internal static Dictionary<DN_NotifyCode, string> NotificationMap = new Dictionary<DN_NotifyCode, string>()
        {
            { DN_NotifyCode.STATECHANGED, "STATECHANGED" },
            { DN_NotifyCode.ETH_LINK_CONNECTED, "ETH_LINK_CONNECTED" },
            { DN_NotifyCode.ETH_LINK_NOT_CONNECTED, "ETH_LINK_NOT_CONNECTED" },
            { DN_NotifyCode.SLAVE_STATECHANGED, "SLAVE_STATECHANGED" },
            { DN_NotifyCode.SLAVE_PRESENCE, "SLAVE_PRESENCE" },
            { DN_NotifyCode.SLAVE_INITCMD_RESPONSE_ERROR, "SLAVE_INITCMD_RESPONSE_ERROR" },
            { DN_NotifyCode.STATUS_SLAVE_ERROR, "STATUS_SLAVE_ERROR" },
            { DN_NotifyCode.SLAVE_UNEXPECTED_STATE, "SLAVE_UNEXPECTED_STATE" },
            { DN_NotifyCode.DC_SLV_SYNC, "DC_SLV_SYNC" },
            { DN_NotifyCode.DCM_SYNC, "DCM_SYNC" },
        };

        /// <summary>
        /// Snapshots in file order. Load replaces the whole list, Append extends it, and the
        /// constructor starts it with one empty snapshot.
        /// </summary>
        public List<Snapshot> Snapshots { get; private set; }

        /// <summary>
        /// Target of AddFunction and source of every GetFunction lookup, including those of the
        /// replay master. Its CollectSettings also define the sizes used in EEPROM and register
        /// lookup names.
        /// </summary>
        public Snapshot CurrentSnapshot { get; set; }

        public EcAppInstance AppInstance { get; private set; }

        public EcConfiguration.Metadata ConfigInfo { get; private set; }

        /// <summary>
        /// Builds a new array of the names on each get, in the dictionary's enumeration order.
        /// </summary>
        public static string[] Notifications
        {
            get
            {
                return (NotificationMap
                    .Select(n => n.Value))
                    .ToArray();
            }
        }
        #endregion

        #region Methods

        #region Constructor
        /// <summary>
        /// Starts with one empty snapshot stamped with the current time and makes it current, so
        /// recording can begin at once; a null settings argument gets default CollectSettings. A
        /// null appInstance is reported through AssertArgument and then raises
        /// ArgumentNullException.
        /// </summary>
        public EcCaptureFile(EcAppInstance appInstance, CollectSettings settings = null)
        {
            if (EcResources.Logger.InternalError.AssertArgument(appInstance != null, "EcCaptureFile: appInstance is null!"))
            {
                throw new ArgumentNullException("appInstance");
            }
            AppInstance = appInstance;

            Snapshots = new List<Snapshot>();
            Snapshots.Add(new Snapshot() { DateTime = DateTime.Now, CollectSettings = settings ?? new CollectSettings() });
            CurrentSnapshot = Snapshots[0];
        }
        #endregion

        #region *** Load ***
        /// <summary>
        /// Opens the file and hands it to the stream overload. A missing file returns false without
        /// logging; any other exception is logged and also gives false. The finally block closes
        /// the file on every path, including a successful load.
        /// </summary>
        public bool Load(string fileName, uint idx = 0)
        {
            if (EcResources.Logger.InternalError.AssertArgument(fileName != null, "EcCaptureFile.Load: fileName is null!"))
            {
                return false;
            }
            Stream inStream = null;
            try
            {
                inStream = File.OpenRead(fileName);
                return Load(inStream, idx);
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception ex)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcCaptureFile.Load('" + fileName + "')", ex);
            }
            finally
            {
                if (inStream != null)
                {
                    inStream.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the input, detects compression, checks the metadata and only then replaces the
        /// snapshots. A wrong root type or file format version notifies and returns false; a
        /// different program build, computer name or product data only raises a notification and
        /// loading continues. Exceptions are logged and give false.
        /// </summary>
        public bool Load(Stream inStream, uint idx = 0)
        {
            if (EcResources.Logger.InternalError.AssertArgument(inStream != null, "EcCaptureFile.Load: inStream is null!"))
            {
                return false;
            }

            try
            {
                // The whole input is first copied into a temporary stream so it can be rewound
                // twice: once after the gzip probe and again before deserializing.
                EcEniEngine.TempFileStream tmpFileStream = new EcEniEngine.TempFileStream();
                EcEniEngine.EcXmlUtility.CopyStream(inStream, tmpFileStream);
                tmpFileStream.Position = 0;

                bool gzipped = EcConfiguration.IsStreamGzipCompressed(tmpFileStream);
                tmpFileStream.Position = 0;

                // When gzipped, the GZipStream wraps the temporary stream and disposing it also
                // closes that stream; otherwise the temporary stream itself is the one disposed.
                using (var c = gzipped ? new GZipStream(tmpFileStream, CompressionMode.Decompress) as Stream : tmpFileStream)
                {
                    DiagConfig diagConfig = EcTypeSerializer.Instance.SerializerFromType(typeof(DiagConfig)).Deserialize(c) as DiagConfig;
                    // A result that is not a DiagConfig is reported like a version mismatch, with
                    // 0 as the file version.
                    if (diagConfig == null)
                    {
                        AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, 0, EcDefaultSettings.CaptureFileVersionCurrent);
                        return false;
                    }

                    // Only an exact match of the format version is accepted, so older and newer
                    // files are both rejected before any snapshot is touched.
                    if (diagConfig.Metadata.GetFileFormatVersion() != EcDefaultSettings.CaptureFileVersionCurrent)
                    {
                        AppInstance.Notify(EcCoreCode.EErrInCompatibleConfigFileVersion, diagConfig.Metadata.GetFileFormatVersion(), EcDefaultSettings.CaptureFileVersionCurrent);
                        return false;
                    }

                    if (!diagConfig.Metadata.ProgramBuild.Equals(EcEniEngine.EcEniEngineDefaults.AssemblyVersionString))
                    {
                        AppInstance.Notify(EcCoreCode.EInfConfigFileVersion, diagConfig.Metadata.ProgramBuild);
                    }

                    if (!string.IsNullOrEmpty(diagConfig.Metadata.ComputerName))
                    {
                        if (!diagConfig.Metadata.ComputerName.Equals(Environment.MachineName)) AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherComputer);
                    }

                    // A missing OEM string in the file is treated as empty, and the application's
                    // product data is looked up for that file value; both sides are non-null when
                    // compared, so a missing value on either side still compares as text.
                    string fileOemData = diagConfig.Metadata.OemData ?? "";
                    string appOemData = EcEniEngineApp.GetProductVersionData(fileOemData) ?? "";
                    if (!fileOemData.Equals(appOemData))
                    {
                        AppInstance.Notify(EcCoreCode.EWrnConfigFileFromOtherProductVersion);
                    }

                    // Assigned only after the format check passed, so a rejected file leaves
                    // ConfigInfo from any earlier load in place.
                    ConfigInfo = diagConfig.Metadata;

                    // Replaces Snapshots entirely. A file with zero snapshots leaves the list
                    // empty while CurrentSnapshot still points at the previous object.
                    DeserializeSnapshots(diagConfig);

                    if (Snapshots.Count > 0)
                    {
                        CurrentSnapshot = Snapshots[0];
                        // idx chooses the snapshot to replay; 0 or an out-of-range value keeps the
                        // first. Example: with 3 snapshots, idx 2 selects the third, while idx 5
                        // stays on the first.
                        if (idx > 0 && idx < Snapshots.Count)
                        {
                            CurrentSnapshot = Snapshots[(int)idx];
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcCaptureFile.Load", ex);
                return false;
            }
        }
        #endregion

        #region *** Save ***
        /// <summary>
        /// Creates or truncates the file before any content is built, then hands it to the stream
        /// overload. Exceptions from opening or writing give false without logging, and the file is
        /// closed in every case.
        /// </summary>
        public bool Save(string filename)
        {
            if (EcResources.Logger.InternalError.AssertArgument(filename != null, "EcCaptureFile.Save: filename is null!"))
            {
                return false;
            }
            Stream outStream = null;
            try
            {
                outStream = File.Open(filename, FileMode.Create, FileAccess.Write);
                return Save(outStream);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// Builds the complete file in memory first and copies it to outStream only after
        /// serialization succeeded, so an exception during serialization writes nothing to
        /// outStream. outStream is left open for the caller.
        /// </summary>
        public bool Save(Stream outStream)
        {
            if (EcResources.Logger.InternalError.AssertArgument(outStream != null, "EcCaptureFile.Save: outStream is null!"))
            {
                return false;
            }
            try
            {
                int magic = CompressConfigFile ? 1 : 0;
                MemoryStream tmpStream = new MemoryStream();
                // The using block must end before tmpStream.ToArray: disposing the GZipStream
                // writes the remaining compressed data and the gzip trailer, and
                // MemoryStream.ToArray still works after the stream is closed.
                using (var c = (magic == 1) ? new GZipStream(tmpStream, CompressionMode.Compress) as Stream : tmpStream)
                {
                    // Metadata is created fresh with the current format version, so a loaded file
                    // saved again carries this program's metadata rather than the metadata it was
                    // loaded with.
                    DiagConfig diagConfig = new DiagConfig() { Metadata = EcConfiguration.CreateMetaData(EcDefaultSettings.CaptureFileVersionCurrent, false) };
                    SerializeSnapshots(diagConfig);

                    EcTypeSerializer.Instance.SerializerFromType(typeof(DiagConfig)).Serialize(c, diagConfig);
                }
                // Copies the finished bytes from a new MemoryStream positioned at 0, so the write
                // starts at the beginning of the content.
                EcEniEngine.EcXmlUtility.CopyStream(new MemoryStream(tmpStream.ToArray()), outStream);
                return true;
            }
            catch (Exception ex)
            {
                EcResources.Logger.LogManager.GlobalLogger.LogException("EcCaptureFile.Save", ex);
                return false;
            }
        }
        /// <summary>
        /// Rebuilds Snapshots from a loaded DiagConfig, expanding aliased names and arguments
        /// through the alias table stored in its Cache. Each snapshot and function is a new object,
        /// but CollectSettings objects are shared with the DiagConfig. Results are copied
        /// unchanged.
        /// </summary>
        private void DeserializeSnapshots(DiagConfig cfg)
        {
            Snapshots.Clear();
            if (cfg.Snapshots.Count == 0)
            {
                return;
            }
            FuncArgsCache cache = new FuncArgsCache();
            // The table must be filled before the loop, since every Get below depends on it.
            cache.Load(cfg.Cache);

            foreach (Snapshot snapshot1 in cfg.Snapshots)
            {
                Snapshot snapshot2 = new Snapshot();
                snapshot2.DateTime = snapshot1.DateTime;
                snapshot2.CollectSettings = snapshot1.CollectSettings;
                foreach (Function function1 in snapshot1.Functions)
                {
                    Function function2 = new Function();
                    // Get returns texts that do not start with @ or have no alias entry unchanged,
                    // so names and arguments stored without aliases still load.
                    function2.Name = cache.Get(function1.Name);
                    function2.Args = cache.Get(function1.Args);
                    function2.Result = function1.Result;
                    snapshot2.Functions.Add(function2);
                }
                Snapshots.Add(snapshot2);
            }
        }

        private void SerializeSnapshots(DiagConfig cfg)
        {
            cfg.Snapshots.Clear();
            FuncArgsCache cache = new FuncArgsCache();

            foreach (Snapshot snapshot1 in Snapshots)
            {
                Snapshot snapshot2 = new Snapshot();
                snapshot2.DateTime = snapshot1.DateTime;
                snapshot2.CollectSettings = snapshot1.CollectSettings;
                foreach (Function function1 in snapshot1.Functions)
                {
                    Function function2 = new Function();
                    function2.Name = cache.Add(function1.Name);
                    function2.Args = cache.Add(function1.Args);
                    function2.Result = function1.Result;
                    snapshot2.Functions.Add(function2);
                }
                cfg.Snapshots.Add(snapshot2);
            }
            // Runs after the loop so the saved table contains every alias handed out.
            cache.Save(cfg.Cache);
        }
        #endregion

        #region *** Append ***
        /// <summary>
        /// Appends the history stored in the given file to the current history.
        /// </summary>
        /// <param name="filename">Name of the history file to append.</param>
        /// <returns>True if successful otherwise false.</returns>
        public bool Append(string filename)
        {
            if (EcResources.Logger.InternalError.AssertArgument(filename != null, "EcCaptureFile.Append: filename is null!"))
            {
                return false;
            }
            Stream outStream = null;
            try
            {
                // Opens read-only; any exception gives false without logging, and the stream is
                // closed in the finally block.
                outStream = File.Open(filename, FileMode.Open, FileAccess.Read);
                return Append(outStream);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (outStream != null)
                {
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// Appends the given stream to the current history.
        /// </summary>
        /// <param name="outStream">The history data to append.</param>
        /// <returns>True if successful otherwise false.</returns>
        public bool Append(Stream outStream)
        {
            if (EcResources.Logger.InternalError.AssertArgument(outStream != null, "EcCaptureFile.Append: outStream is null!"))
            {
                return false;
            }
            // Loads into a separate instance so a failing or invalid file leaves this instance's
            // snapshots untouched; that instance's Load replaces its own default snapshot with the
            // file's snapshots.
            EcCaptureFile diagConfig = new EcCaptureFile(this.AppInstance);
            if (!diagConfig.Load(outStream))
            {
                return false;
            }
            // A file without snapshots counts as failure, so nothing is appended.
            if (diagConfig.Snapshots.Count == 0)
            {
                return false;
            }
            // The appended snapshots are the objects loaded by the temporary instance;
            // CurrentSnapshot does not move.
            Snapshots.AddRange(diagConfig.Snapshots);
            return true;
        }
        #endregion

        #region *** CreateMaster ***
        /// <summary>
        /// Builds a replay master bound to the capture file; every answer comes from whatever
        /// CurrentSnapshot is at the moment of each call.
        /// </summary>
        internal static CaptureFileMaster CreateMaster(EcCaptureFile captureFile, EcAppInstance appInstance, IMasterNotifier notifier)
        {
            return new CaptureFileMaster(captureFile);
        }
        #endregion

        #region *** Cache Function ***
        /// <summary>
        /// Records only successful calls: an rc other than EC_NOERROR, or a value that cannot be
        /// turned into text, is dropped silently. Entries are appended without a duplicate check;
        /// because GetFunction takes the first match, the earliest recording of a name is the one
        /// replayed.
        /// </summary>
        void AddFunction(string funcName, object funcData, ECError rc = ECError.EC_NOERROR)
        {
            if (rc != ECError.EC_NOERROR)
            {
                return;
            }
            string funcArgsStr;
            if (!SerializeObject(0, funcData, out funcArgsStr))
            {
                return;
            }
            Function function = new Function() { Name = funcName, Args = funcArgsStr };
            CurrentSnapshot.Functions.Add(function);
        }

        /// <summary>
        /// Resolves an address to a slave id through an already recorded GetSlaveIdByFixedAddr_ or
        /// GetSlaveIdByAutoIncAddr_ entry and then records under the id-based name. Without that
        /// mapping nothing is stored. Example: auto-increment address 65535 mapped to id 5 turns
        /// GetSlaveInfo into GetSlaveInfo_5.
        /// </summary>
        void AddFunctionBySlaveAddress(bool bStationAddress, uint wFixedAddr, string funcName, object funcData, ECError rc = ECError.EC_NOERROR)
        {
            // The lookup template is a uint because the mapping entries are recorded from uint
            // values; the result is cast back to uint below.
            object slaveId = 0u;
            if (bStationAddress)
            {
                if (!GetFunction(string.Format("GetSlaveIdByFixedAddr_{0}", wFixedAddr), ref slaveId))
                {
                    return;
                }
            }
            else
            {
                if (!GetFunction(string.Format("GetSlaveIdByAutoIncAddr_{0}", wFixedAddr), ref slaveId))
                {
                    return;
                }
            }
            AddFunctionBySlaveId((uint)slaveId, funcName, funcData, rc);
        }

        /// <summary>
        /// Naming rule shared by capture and replay: function name, an underscore, then the decimal
        /// slave id.
        /// </summary>
        void AddFunctionBySlaveId(uint slaveId, string funcName, object funcData, ECError rc = ECError.EC_NOERROR)
        {
            AddFunction(string.Format("{0}_{1}", funcName, slaveId), funcData, rc);
        }

        /// <summary>
        /// Replay counterpart of AddFunctionBySlaveAddress: resolves the address through the
        /// recorded mapping, then looks up the id-based name. Returns false when either the mapping
        /// or the value is missing. A ushort address formats to the same decimal text as the uint
        /// used during capture, so the names match.
        /// </summary>
        bool GetFunctionBySlaveAddress(bool bStationAddress, ushort wSlaveAddress, string funcName, ref object param)
        {
            object slaveId = 0u;
            if (bStationAddress)
            {
                if (!GetFunction(string.Format("GetSlaveIdByFixedAddr_{0}", wSlaveAddress), ref slaveId))
                {
                    return false;
                }
                return GetFunctionBySlaveId((uint)slaveId, funcName, ref param);
            }
            if (!GetFunction(string.Format("GetSlaveIdByAutoIncAddr_{0}", wSlaveAddress), ref slaveId))
            {
                return false;
            }
            return GetFunctionBySlaveId((uint)slaveId, funcName, ref param);
        }

        /// <summary>
        /// Builds the same name as AddFunctionBySlaveId, so capture and replay agree on it.
        /// </summary>
        bool GetFunctionBySlaveId(uint slaveId, string funcName, ref object param)
        {
            return GetFunction(string.Format("{0}_{1}", funcName, slaveId), ref param);
        }

        /// <summary>
        /// Linear search for the first entry with exactly this name in CurrentSnapshot. param is
        /// input and output: its incoming value is the template that collection and complex entries
        /// are rebuilt into, while plain values simply replace it. Returns false when the name is
        /// absent or the stored text cannot be turned back into a value.
        /// </summary>
        bool GetFunction(string funcName, ref object param)
        {
            Function function = CurrentSnapshot.Functions.FirstOrDefault(f => f.Name.Equals(funcName));
            if (function == null)
            {
                return false;
            }
            if (!DeserializeObject(function.Args, ref param))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tries three encodings in order: a non-empty IList as a StringCollection, then enums,
        /// primitives and strings as plain values, then any other object as a ComplexType of its
        /// public members. Example: a byte[4] at level 1 becomes a collection whose four elements
        /// are each serialized at level 2.
        /// </summary>
        static bool SerializeObject(int level, object value, out string text)
        {
            text = null;

            // The top-level call passes 0 and runs at level 1, so a value nested 50 levels deep
            // still serializes and the next level fails.
            if (++level > MaxSerializeLevel)
            {
                return false;
            }

            string collectionText;
            if (SerializeCollectionToStr(level, value, out collectionText))
            {
                text = collectionText;
                return true;
            }

            string valueText;
            if (SerializeObjectToStr(value, out valueText))
            {
                text = valueText;
                return true;
            }

            string complexText;
            if (SerializeComplexToStr(level, value, out complexText))
            {
                text = complexText;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enums are stored as their uint value. IntPtr and every other type that is neither
        /// primitive nor string are refused here, which sends SerializeObject on to the complex
        /// encoding.
        /// </summary>
        static bool SerializeObjectToStr(object value, out string text)
        {
            text = null;
            Type valueType = value.GetType();
            if (valueType.IsEnum)
            {
                uint enumValue = (uint)value;
                text = EcTypeSerializer.Instance.Serialize(enumValue);
                return true;
            }
            else if (valueType == typeof(IntPtr))
            {
                return false;
            }
            else if (!valueType.IsPrimitive && valueType != typeof(string))
            {
                return false;
            }

            text = EcTypeSerializer.Instance.Serialize(value);
            return true;
        }

        /// <summary>
        /// Encodes a non-empty list as a StringCollection named after the first element's runtime
        /// type, each element serialized on its own. An empty list or any failing element returns
        /// false so the caller tries the other encodings; in a mixed list every element is labelled
        /// with the first element's type name.
        /// </summary>
        static bool SerializeCollectionToStr(int level, object value, out string text)
        {
            text = null;
            System.Collections.IList list = value as System.Collections.IList;
            if (list == null || list.Count == 0)
            {
                return false;
            }

            // The element type name recorded here is matched by full name against the template's
            // element type on replay.
            StringCollection stringCollection = new StringCollection() { Name = list[0].GetType().FullName, Data = new List<string>() };
            foreach (object element in list)
            {
                string elementText;
                if (!SerializeObject(level, element, out elementText))
                {
                    return false;
                }
                stringCollection.Data.Add(elementText);
            }
            text = EcTypeSerializer.Instance.Serialize(stringCollection);
            return true;
        }

        /// <summary>
        /// Reflects public instance properties, inherited ones included, and public fields declared
        /// on the type itself. Each non-null member that serializes becomes a pair keyed by member
        /// name; null or failing members are left out. The method always succeeds, so an object
        /// with nothing serializable still yields an empty ComplexType.
        /// </summary>
        static bool SerializeComplexToStr(int level, object value, out string str)
        {
            ComplexType complexType = new ComplexType() { Name = value.GetType().FullName, Data = new List<EcConfiguration.KeyValue<string, string>>() };
            Type type = value.GetType();

            foreach (PropertyInfo property in type.GetProperties())
            {
                PropertyInfo namedProperty = type.GetProperty(property.Name);
                if (namedProperty != null)
                {
                    object memberValue = namedProperty.GetValue(value, null);
                    string memberText;
                    if (memberValue != null && SerializeObject(level, memberValue, out memberText))
                    {
                        complexType.Data.Add(new EcConfiguration.KeyValue<string, string>() { Key = property.Name, Value = memberText });
                    }
                }
            }

            // DeclaredOnly means public fields inherited from base classes are not recorded,
            // unlike inherited properties.
            foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
            {
                FieldInfo namedField = type.GetField(field.Name);
                if (namedField != null)
                {
                    object memberValue = namedField.GetValue(value);
                    string memberText;
                    if (memberValue != null && SerializeObject(level, memberValue, out memberText))
                    {
                        complexType.Data.Add(new EcConfiguration.KeyValue<string, string>() { Key = field.Name, Value = memberText });
                    }
                }
            }

            str = EcTypeSerializer.Instance.Serialize(complexType);
            return true;
        }

        /// <summary>
        /// Dispatches on what the text decodes to: a StringCollection rebuilds an array from val's
        /// element type, a ComplexType fills val's members in place, and any other value replaces
        /// val. A null result from the serializer counts as failure.
        /// </summary>
        static bool DeserializeObject(string str, ref object val)
        {
            object deserialized = EcTypeSerializer.Instance.Deserialize(str);
            if (deserialized == null)
            {
                return false;
            }

            StringCollection stringCollection = deserialized as StringCollection;
            if (stringCollection != null)
            {
                return DeserializeStringCollectionObject(stringCollection, ref val);
            }

            ComplexType complexType = deserialized as ComplexType;
            if (complexType != null)
            {
                return DeserializeComplexObject(complexType, ref val);
            }

            val = deserialized;
            return true;
        }

        /// <summary>
        /// Requires val to already be an array whose element type's full name equals the stored
        /// name; the template's length does not matter, since a new array sized to the stored data
        /// replaces it. Example: a ushort[0] template and a stored collection of two System.UInt16
        /// values yields a ushort[2]. Any failing element returns false with val unchanged.
        /// </summary>
        static bool DeserializeStringCollectionObject(StringCollection stringCollection, ref object value)
        {
            Array expected = value as Array;
            if (expected == null || stringCollection.Data == null)
            {
                return false;
            }
            Type elementType = expected.GetType().GetElementType();
            if (elementType == null || !string.Equals(elementType.FullName, stringCollection.Name, StringComparison.Ordinal))
            {
                return false;
            }
            System.Collections.IList array = Array.CreateInstance(elementType, stringCollection.Data.Count);
            int count = 0;
            foreach (string str in stringCollection.Data)
            {
                // Each element starts as a fresh instance of the element type so that complex
                // elements have an object to fill.
                object element = EcTypeSerializer.CreateInstanceByName(elementType.FullName);
                if (!DeserializeObject(str, ref element))
                {
                    return false;
                }
                array[count++] = element;
            }
            value = array;
            return true;
        }

        /// <summary>
        /// Writes stored members into the existing template object by reflection; members absent
        /// from the stored data keep the template's values. Read-only properties and IntPtr members
        /// are never set, a member that fails to deserialize is skipped, and the method always
        /// returns true.
        /// </summary>
        static bool DeserializeComplexObject(ComplexType complexType, ref object value)
        {
            Dictionary<string, string> storedValues = complexType.Data.ToDictionary(key => key.Key, key => key.Value);
            Type type = value.GetType();
            foreach (PropertyInfo property in type.GetProperties())
            {
                if (storedValues.ContainsKey(property.Name) && property.PropertyType != typeof(IntPtr))
                {
                    PropertyInfo namedProperty = type.GetProperty(property.Name);
                    if (namedProperty != null && namedProperty.CanWrite)
                    {
                        object memberValue = namedProperty.GetValue(value, null);
                        // A null array member gets an empty array of the right element type,
                        // because the collection branch needs an array template to learn the
                        // element type.
                        if (memberValue == null && namedProperty.PropertyType.IsArray)
                        {
                            memberValue = Array.CreateInstance(namedProperty.PropertyType.GetElementType(), 0);
                        }
                        if (DeserializeObject(storedValues[property.Name], ref memberValue))
                        {
                            namedProperty.SetValue(value, memberValue, null);
                        }
                    }
                }
            }

            foreach (FieldInfo fi in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
            {
                if (storedValues.ContainsKey(fi.Name) && fi.FieldType != typeof(IntPtr))
                {
                    FieldInfo fieldInfo = type.GetField(fi.Name);
                    if (fieldInfo != null)
                    {
                        object memberValue = fieldInfo.GetValue(value);
                        // Same seeding of null array fields as for properties above.
                        if (memberValue == null && fieldInfo.FieldType.IsArray)
                        {
                            memberValue = Array.CreateInstance(fieldInfo.FieldType.GetElementType(), 0);
                        }
                        if (DeserializeObject(storedValues[fi.Name], ref memberValue))
                        {
                            fieldInfo.SetValue(value, memberValue);
                        }
                    }
                }
            }

            return true;
        }
        #endregion

        #region *** WriteToStream ***
        /// <summary>
        /// Captures one diagnostic snapshot of a connected device and writes it to stream. It
        /// refuses when the device is disconnected or its master is already a CaptureFileMaster, so
        /// a replay is never recorded again. Master data and the master's address mappings come
        /// first, then each slave by bus position, with every slave's mapping entries recorded
        /// before anything stored by its address. Returns false on cancel through a progress bar,
        /// on EC_TIMEOUT for a slave, or when saving fails; the stream is left open.
        /// </summary>
        public static bool WriteToStream(EcDevice device, CollectSettings settings, Stream stream)
        {
            if (EcResources.Logger.InternalError.AssertArgument(device != null, "EcCaptureFile.WriteToStream: slave is null!"))
            {
                return false;
            }
            if (EcResources.Logger.InternalError.AssertArgument(settings != null, "EcCaptureFile.WriteToStream: settings is null!"))
            {
                return false;
            }
            if (EcResources.Logger.InternalError.AssertArgument(stream != null, "EcCaptureFile.WriteToStream: stream is null!"))
            {
                return false;
            }

            if (!device.IsConnected)
            {
                return false;
            }
            IMaster ecMaster = device.MasterUnit.GetEcMaster();
            if (ecMaster == null || ecMaster is CaptureFileMaster)
            {
                return false;
            }

            ECError rc = ECError.EC_NOMEMORY;

            EcCaptureFile captureFile = new EcCaptureFile(device.AppInstance, settings);
            // Clamped to at least 1000 µs; every timed call below goes through PatchTimeout, which
            // reads this value.
            captureFile.CycleTimeUs = (int)Math.Max(device.SettingsData.Settings.CycleTimeUs, 1000);

            // Process data is read only when registration results exist; they are recorded first
            // under RegisterClient so the replay master can register too.
            if (device.MasterUnit.RegisterResults != null)
            {
                captureFile.AddFunction("RegisterClient", device.MasterUnit.RegisterResults);

                REGISTERRESULTS regResults = device.MasterUnit.RegisterResults;
                uint inDataCount = regResults != null && regResults.dwPDInSize > 0 ? regResults.dwPDInSize : 0;
                uint outDataCount = regResults != null && regResults.dwPDOutSize > 0 ? regResults.dwPDOutSize : 0;

                byte[] inData = new byte[inDataCount];
                byte[] outData = new byte[outDataCount];
                // Each image is read from offset 0 with its full size; the size is part of the
                // name, so replay only answers requests of exactly that length.
                rc = ecMaster.GetProcessData(false, 0, inData, inDataCount, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
                // The name embeds the boolean as text, e.g. GetProcessData_False_0_64 for a
                // 64-byte input image; the replay master formats its arguments the same way.
                captureFile.AddFunction(string.Format("GetProcessData_{0}_{1}_{2}", false, 0, inDataCount), inData, rc);
                rc = ecMaster.GetProcessData(true, 0, outData, outDataCount, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitProcessDataTimeout));
                captureFile.AddFunction(string.Format("GetProcessData_{0}_{1}_{2}", true, 0, outDataCount), outData, rc);
            }

            // The master state is recorded unconditionally; on replay GetMasterState falls back to
            // PREOP when this entry is missing.
            DN_EC_T_STATE eState1 = ecMaster.GetMasterState();
            captureFile.AddFunction("GetMasterState", eState1);

            SB_STATUS_NTFY_DESC oDesc4;
            if (ecMaster.GetScanBusStatus(out oDesc4) == ECError.EC_NOERROR && oDesc4 != null)
            {
                captureFile.AddFunction("GetScanBusStatus", oDesc4);
            }

            // The master itself is recorded as a slave with fixed address 0 and auto-increment
            // address uint.MaxValue, so address-based helpers such as
            // GetProcessVariablesInt(device, 0) can resolve it. Mapping names use decimal text,
            // e.g. GetSlaveIdByAutoIncAddr_4294967295.
            uint slaveId = CEcMasterDotNet.s_MASTER_SLAVE_ID;
            uint slaveFixedAddress = 0;
            uint slaveAutoIncAddress = uint.MaxValue;
            captureFile.AddFunctionBySlaveId(slaveId, "GetSlaveFixedAddr", slaveFixedAddress);
            captureFile.AddFunctionBySlaveId(slaveId, "GetSlaveAutoIncAddr", slaveAutoIncAddress);
            captureFile.AddFunction(string.Format("GetSlaveIdByFixedAddr_{0}", slaveFixedAddress), slaveId);
            captureFile.AddFunction(string.Format("GetSlaveIdByAutoIncAddr_{0}", slaveAutoIncAddress), slaveId);
            // A second entry under the same name is appended; GetFunction returns the first match,
            // so the entry from the line above is the one used on replay.
            captureFile.AddFunction(string.Format("GetSlaveIdByFixedAddr_{0}", slaveFixedAddress), (uint)0);

            // A return of uint.MaxValue is treated below like zero slaves.
            uint numSlaves = ecMaster.GetNumConnectedSlaves();
            captureFile.AddFunction("GetNumConnectedSlaves", numSlaves);

            // One progress step for the master plus one per slave.
            using (EcEniEngine.EcProgressBar progressBar = EcEniEngine.EcProgressBar.Create((int)numSlaves + 1))
            {
                // Must come after the mapping entries above, because recording by fixed address 0
                // resolves through GetSlaveIdByFixedAddr_0.
                captureFile.GetProcessVariablesInt(device, 0);

                // Reads the master's own object dictionary through SDO information; false from
                // ReadCoeOd means the user cancelled.
                if (!captureFile.ReadCoeOd(ecMaster, new SdoInfoOdReader(ecMaster), slaveId))
                {
                    return false;
                }

                DN_ETHERNET_ADDRESS pMacSrc;
                rc = ecMaster.GetSrcMacAddress(out pMacSrc);
                captureFile.AddFunction("GetSrcMacAddress", pMacSrc, rc);

                DN_EC_T_OBJ2002 oCfgObj2002;
                // Master object dictionary entries are recorded only when the upload returns an
                // object of the expected type, under names such as SdoUploadMasterOd_0x2002 that
                // the replay master rebuilds from the index.
                oCfgObj2002 = device.MasterUnit.SdoUploadMasterOd(0x2002) as DN_EC_T_OBJ2002;
                if (oCfgObj2002 != null)
                {
                    captureFile.AddFunction("SdoUploadMasterOd_0x2002", oCfgObj2002);
                }
                // Uploads without complete access store their buffer under flag 0, e.g.
                // CoeSdoUpload_0x100A_00_0 followed by the master id.
                captureFile.SdoUpload(ecMaster, CEcMasterDotNet.s_MASTER_SLAVE_ID, 0x100A, 0, 32, false);
                captureFile.SdoUpload(ecMaster, CEcMasterDotNet.s_MASTER_SLAVE_ID, 0x2001, 0, COE_OBJ2001.SizeOf(), false);

                DN_EC_T_OBJ2200 objErrCounters;
                objErrCounters = device.MasterUnit.SdoUploadMasterOd(0x2200) as DN_EC_T_OBJ2200;
                if (objErrCounters != null)
                {
                    captureFile.AddFunction("SdoUploadMasterOd_0x2200", objErrCounters);
                }

                DN_EC_T_OBJ2020 objKeepAlive;
                objKeepAlive = device.MasterUnit.SdoUploadMasterOd(0x2020) as DN_EC_T_OBJ2020;
                if (objKeepAlive != null)
                {
                    captureFile.AddFunction("SdoUploadMasterOd_0x2020", objKeepAlive);
                }

                DN_EC_T_OBJF000 objOsDebug;
                objOsDebug = device.MasterUnit.SdoUploadMasterOd(0xF000) as DN_EC_T_OBJF000;
                if (objOsDebug != null)
                {
                    captureFile.AddFunction("SdoUploadMasterOd_0xF000", objOsDebug);

                    // The two counts reported by the F000 object bound how many consecutive
                    // objects starting at 0x9000 and 0x8000 are read; the object index is
                    // formatted with four hex digits in the name.
                    for (uint i = 0; i < objOsDebug.dwGeneralInfo; i++)
                    {
                        DN_EC_T_OBJ9XXX objDebugInfo = device.MasterUnit.SdoUploadMasterOd((ushort)(0x9000 + i)) as DN_EC_T_OBJ9XXX;
                        if (objDebugInfo != null)
                        {
                            captureFile.AddFunction(string.Format("SdoUploadMasterOd_0x{0:X4}", 0x9000 + i), objDebugInfo);
                        }
                    }

                    for (uint i = 0; i < objOsDebug.dwGeneralCfg; i++)
                    {
                        DN_EC_T_OBJ8XXX objDebugCfg = device.MasterUnit.SdoUploadMasterOd((ushort)(0x8000 + i)) as DN_EC_T_OBJ8XXX;
                        if (objDebugCfg != null)
                        {
                            captureFile.AddFunction(string.Format("SdoUploadMasterOd_0x{0:X4}", 0x8000 + i), objDebugCfg);
                        }
                    }
                }

                // Cancel check after the master part, before any slave is read.
                if (!progressBar.Update())
                {
                    return false;
                }

                if (numSlaves > 0 && numSlaves != uint.MaxValue)
                {
                    for (uint i = 0; i < numSlaves; i++)
                    {
                        // Auto-increment addresses count down from 0 and wrap in 16 bits: position
                        // 0 is 0, position 1 is 65535, position 2 is 65534.
                        ushort slaveAutoIncAddr = (ushort)(0 - i);
                        ushort slaveFixedAddr = 0;
                        uint currSlaveId = 0;

                        // Up to 10 attempts; only EC_BUSY retries, after 300 ms each, so a busy
                        // slave can delay the capture by about 3 seconds. Any other error leaves
                        // rc set and ends the attempts.
                        for (int retry = 0; retry < 10; retry++)
                        {
                            if (device.IsMasterVersionSmaller("02.06.00.00", true))
                            {
                                DN_EC_T_GET_SLAVE_INFO slaveInfo;
                                rc = ecMaster.GetSlaveInfo(false, slaveAutoIncAddr, out slaveInfo);
                                if (rc == ECError.EC_NOERROR)
                                {
                                    slaveFixedAddr = slaveInfo.wPhysAddress;
                                    currSlaveId = slaveInfo.dwSlaveId;
                                    // The id and address mappings are written before the info
                                    // record because AddFunctionBySlaveAddress resolves the
                                    // auto-increment address through them.
                                    captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlaveFixedAddr", (uint)slaveFixedAddr);
                                    captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlaveAutoIncAddr", (uint)slaveAutoIncAddr);
                                    captureFile.AddFunction(string.Format("GetSlaveIdByFixedAddr_{0}", slaveFixedAddr), currSlaveId);
                                    captureFile.AddFunction(string.Format("GetSlaveIdByAutoIncAddr_{0}", slaveAutoIncAddr), currSlaveId);
                                    captureFile.AddFunctionBySlaveAddress(false, slaveAutoIncAddr, "GetSlaveInfo", slaveInfo, rc);
                                    break;
                                }
                                else if (rc == ECError.EC_BUSY)
                                {
                                    Thread.Sleep(300);
                                    continue;
                                }
                                break;
                            }
                            else
                            {
                                DN_EC_T_BUS_SLAVE_INFO slaveInfo;
                                rc = ecMaster.GetBusSlaveInfo(false, slaveAutoIncAddr, out slaveInfo);
                                if (rc == ECError.EC_NOERROR)
                                {
                                    // Same ordering as the older branch: mappings first, then the
                                    // info record by auto-increment address.
                                    slaveFixedAddr = slaveInfo.wStationAddress;
                                    currSlaveId = slaveInfo.dwSlaveId;
                                    captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlaveFixedAddr", (uint)slaveFixedAddr);
                                    captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlaveAutoIncAddr", (uint)slaveAutoIncAddr);
                                    captureFile.AddFunction(string.Format("GetSlaveIdByFixedAddr_{0}", slaveFixedAddr), currSlaveId);
                                    captureFile.AddFunction(string.Format("GetSlaveIdByAutoIncAddr_{0}", slaveAutoIncAddr), currSlaveId);
                                    captureFile.AddFunctionBySlaveAddress(false, slaveAutoIncAddr, "GetBusSlaveInfo", slaveInfo, rc);
                                    break;
                                }
                                else if (rc == ECError.EC_BUSY)
                                {
                                    Thread.Sleep(300);
                                    continue;
                                }
                                break;
                            }
                        }

                        // Per-slave details need a successful info call and a non-zero fixed
                        // address; otherwise the slave only advances the progress bar.
                        if (rc == ECError.EC_NOERROR && slaveFixedAddr > 0)
                        {
                            captureFile.GetProcessVariablesInt(device, slaveFixedAddr);

                            ushort pwCurrDevState, pwReqDevState;
                            rc = ecMaster.GetSlaveState(currSlaveId, out pwCurrDevState, out pwReqDevState);
                            // The state is stored as a two-element array of current and requested
                            // state; replay reads indexes 0 and 1.
                            captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlaveState", new ushort[] { pwCurrDevState, pwReqDevState }, rc);

                            DN_EC_T_SLVSTATISTICS_DESC oSlaveStateStatistics;
                            rc = ecMaster.GetSlvStatistics(currSlaveId, out oSlaveStateStatistics);
                            captureFile.AddFunctionBySlaveId(currSlaveId, "GetSlvStatistics", oSlaveStateStatistics, rc);

                            #region *** EEPROM ***
                            EcEniSlave slave = null;
                            bool slaveHasCoe = false;

                            DN_EC_T_OBJ3XXX objIdentification;
                            // Identification objects are indexed by bus position starting at
                            // 0x3000. The vendor, product and revision found here select the ESI
                            // slave description used later for offline dictionary reading.
                            objIdentification = device.MasterUnit.SdoUploadMasterOd((ushort)(0x3000 + i)) as DN_EC_T_OBJ3XXX;
                            if (objIdentification != null && objIdentification.bEntryValid)
                            {
                                captureFile.AddFunction(string.Format("SdoUploadMasterOd_0x{0:X4}", 0x3000 + i), objIdentification);
                                uint vendorId = objIdentification.dwVendorID;
                                uint productCode = objIdentification.dwProductCode;
                                uint revisionNo = objIdentification.dwRevisionNo;

                                slave = device.EniFile.FindEsiSlave(vendorId, productCode, revisionNo, true);

                                // CoE = 0x4
                                if (objIdentification.bMailboxSupport)
                                {
                                    slaveHasCoe = ((objIdentification.wMbxSupportedProtocols & 0x4) != 0);
                                }
                            }

                            byte[] pwReadData;

                            // EEPROM
                            uint pdwNumOutData1;
                            // The buffer size comes from CollectSettings and appears in the name,
                            // e.g. ReadSlaveEeprom_0_138 plus the slave id with defaults; the
                            // replay master recomputes it from the settings of the snapshot it
                            // reads, which is why each snapshot stores its CollectSettings.
                            pwReadData = new byte[captureFile.CurrentSnapshot.CollectSettings.EepromSize + EepromLengthExtension];
                            rc = ecMaster.ReadSlaveEeprom(true, slaveFixedAddr, EepromOffset, pwReadData, (ushort)pwReadData.Length, out pdwNumOutData1, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitEepromTimeout));
                            captureFile.AddFunctionBySlaveId(currSlaveId, string.Format("ReadSlaveEeprom_{0}_{1}", 0, pwReadData.Length), pwReadData, rc);

                            byte[] pvData;
                            pvData = new byte[captureFile.CurrentSnapshot.CollectSettings.EscRegisterSize + EscRegLengthExtension];
                            // The register dump is recorded only when the read succeeds, and this
                            // read does not change rc.
                            if (device.MasterUnit.ReadSlaveRegister(slaveFixedAddr, EscRegOffset, ref pvData))
                            {
                                captureFile.AddFunctionBySlaveId(currSlaveId, string.Format("ReadSlaveRegister_{0}_{1}", EscRegOffset, pvData.Length), pvData);
                            }
                            #endregion
                            #region *** COE *** 
                            // The dictionary is read only for CoE slaves whose fixed address
                            // CollectCoeOdOfSlave selects. UseSdoInfoService asks the slave for
                            // its structure; otherwise the structure comes from the matched ESI
                            // description, and the slave is skipped when none was found. Values
                            // are uploaded from the live slave in both cases.
                            if (slaveHasCoe && captureFile.CurrentSnapshot.CollectSettings.CollectCoeOdOfSlave(slaveFixedAddr))
                            {
                                if (captureFile.CurrentSnapshot.CollectSettings.UseSdoInfoService)
                                {
                                    if (!captureFile.ReadCoeOd(ecMaster, new SdoInfoOdReader(ecMaster), currSlaveId))
                                    {
                                        return false;
                                    }
                                }
                                else if (slave != null && !captureFile.ReadCoeOd(ecMaster, new OfflineOdReader(slave), currSlaveId))
                                {
                                    return false;
                                }
                            }
                            #endregion
                        }
                        // rc holds the result of the last call made for this slave; a timeout
                        // aborts the whole capture without saving.
                        if (rc == ECError.EC_TIMEOUT)
                        {
                            return false;
                        }

                        if (!progressBar.Update())
                        {
                            return false;
                        }
                    }
                }
            }
            // Reached only when every slave was processed; the snapshot is written compressed to
            // stream.
            return captureFile.Save(stream);
        }
        #endregion

        #region *** CoE OD ***
        /// <summary>
        /// Walks a slave's object dictionary: the index list, a description of each object, then a
        /// description and value of each subindex. odReader supplies the structure, while values
        /// always come from ecMaster.CoeSdoUpload. Every step is passed to the recorder, which
        /// keeps only successes. Returns false only when the user cancels; a failed list is not an
        /// error.
        /// </summary>
        bool ReadCoeOd(IMaster ecMaster, IOdReader odReader, uint dwSlaveId)
        {
            EcCaptureFile captureFile = this;
            ushort[] pList;
            uint pdwOutLen;
            // The requested list length 4096 is part of the name, so a replay call must pass the
            // same length to find it.
            ECError rc = odReader.CoeGetOdList(dwSlaveId, DN_EC_T_COE_ODLIST_TYPE.ALL, out pList, 1024 * 4, out pdwOutLen, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
            captureFile.AddFunctionBySlaveId(dwSlaveId, string.Format("CoeGetOdList_0x{0:X4}_{1}", 1024 * 4, (uint)DN_EC_T_COE_ODLIST_TYPE.ALL), pList, rc);

            if (rc != ECError.EC_NOERROR)
            {
                return true;
            }

            IntPtr pMbxTfer;
            // Without a mailbox transfer no object is read, yet the method still succeeds. The
            // replay master creates a zero handle successfully, so replay walks the dictionary as
            // well.
            if (ecMaster.MbxTferCreate(256, out pMbxTfer) == ECError.EC_NOERROR)
            {
                // Index 0 entries are dropped from the list before reading.
                List<ushort> indicies = pList.Where(e => e > 0).ToList();
                using (EcEniEngine.EcProgressBar progressBar = EcEniEngine.EcProgressBar.Create(indicies.Count))
                {
                    foreach (ushort wIndex in indicies)
                    {
                        DN_EC_T_COE_OBDESC oObjDesc;
                        rc = odReader.CoeGetObjectDescReq(pMbxTfer, dwSlaveId, wIndex, out oObjDesc, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
                        captureFile.AddFunctionBySlaveId(dwSlaveId, string.Format("CoeGetObjectDescReq_0x{0:X4}", wIndex), oObjDesc, rc);

                        if (rc == ECError.EC_NOERROR)
                        {
                            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new MemoryStream()))
                            {
                                // The combined value is recorded only for objects with at least
                                // one subindex beyond 0 and only when every entry description
                                // could be read.
                                bool allAttributesRead = oObjDesc.byMaxNumSubIndex > 0;

                                for (uint bySubIndex = 0; bySubIndex <= oObjDesc.byMaxNumSubIndex; bySubIndex++)
                                {
                                    DN_EC_T_COE_ENTRYDESC oEntryDesc;
                                    // Value info type 15 is passed through unchanged; the offline
                                    // reader does not use it.
                                    rc = odReader.CoeGetEntryDescReq(pMbxTfer, dwSlaveId, wIndex, (byte)bySubIndex, 15, out oEntryDesc, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout));
                                    captureFile.AddFunctionBySlaveId(dwSlaveId, string.Format("CoeGetEntryDescReq_0x{0:X4}_{1:D2}", wIndex, bySubIndex), oEntryDesc, rc);

                                    if (rc != ECError.EC_NOERROR)
                                    {
                                        allAttributesRead = false;
                                        break;
                                    }
                                    // Entries shorter than 8 bits are neither uploaded nor added
                                    // to the combined buffer, and the byte count uses integer
                                    // division, so 12 bits give 1 byte.
                                    if (oEntryDesc.wBitLen >= 8)
                                    {
                                        uint pdwOutDataLen;
                                        byte[] value = new byte[oEntryDesc.wBitLen / 8];
                                        rc = ecMaster.CoeSdoUpload(dwSlaveId, wIndex, (byte)bySubIndex, value, (uint)value.Length, out pdwOutDataLen, captureFile.PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), 0x00000000);
                                        captureFile.AddFunctionBySlaveId(dwSlaveId, string.Format("CoeSdoUpload_0x{0:X4}_{1:D2}_{2}", wIndex, bySubIndex, 0), value, rc);

                                        if (rc != ECError.EC_NOERROR)
                                        {
                                            // A failed upload still adds zero bytes of the
                                            // expected length so later subindexes keep their
                                            // offsets in the combined buffer.
                                            writer.Write(new byte[oEntryDesc.wBitLen / 8]);
                                        }
                                        else
                                        {
                                            writer.Write(value);
                                            // After a successful subindex 0 one zero byte follows,
                                            // so an 8-bit count with value 3 occupies two bytes, 3
                                            // then 0, in the combined buffer.
                                            if (bySubIndex == 0)
                                            {
                                                writer.Write(new byte[1]);
                                            }
                                        }
                                    }
                                }

                                if (allAttributesRead)
                                {
                                    byte[] combinedValue = ((MemoryStream)writer.BaseStream).ToArray();
                                    // Stored under subindex 0 with flag 1, the name a
                                    // complete-access upload builds on replay.
                                    captureFile.AddFunctionBySlaveId(dwSlaveId, string.Format("CoeSdoUpload_0x{0:X4}_{1:D2}_{2}", wIndex, 0, 1), combinedValue);
                                }
                            }
                        }

                        // On cancel the mailbox transfer is deleted before returning, just as on
                        // the normal path after the loop.
                        if (!progressBar.Update())
                        {
                            ecMaster.MbxTferDelete(pMbxTfer);
                            return false;
                        }
                    }
                }
                ecMaster.MbxTferDelete(pMbxTfer);
            }

            return true;
        }

        /// <summary>
        /// Doubles a timeout when the cycle time exceeds 4000 µs: at 5000 µs a 1000 ms timeout
        /// becomes 2000 ms, at 4000 µs it stays 1000 ms.
        /// </summary>
        uint PatchTimeout(uint timeout)
        {
            return (this.CycleTimeUs > 4000) ? timeout * 2 : timeout;
        }

        /// <summary>
        /// Reads one object with a minimum buffer and retries once with 512 bytes on a size error.
        /// On success the whole buffer is recorded under a name holding index, subindex and access
        /// flag, and a copy trimmed to the reported length is returned; any error returns null and
        /// records nothing. Example: a 32-byte buffer with 10 bytes reported stores all 32 bytes
        /// and returns 10.
        /// </summary>
        byte[] SdoUpload(IMaster ecMaster, uint slaveId, ushort index, byte subidx, uint minSizeToRead, bool completeAccess = true)
        {
            uint pdwOutDataLen1;
            byte[] pbyData = new byte[minSizeToRead];
            uint dwFlags = (uint)(completeAccess ? 0x1 : 0);
            ECError rc = ecMaster.CoeSdoUpload(slaveId, index, subidx, pbyData, (uint)pbyData.Length, out pdwOutDataLen1, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), dwFlags);
            if (rc == ECError.EC_MBXERR_INVALIDSIZE || rc == ECError.EC_MBXERR_SIZETOOSHORT)
            {
                pbyData = new byte[512];
                rc = ecMaster.CoeSdoUpload(slaveId, index, subidx, pbyData, (uint)pbyData.Length, out pdwOutDataLen1, PatchTimeout(EcDefaultSettings.MasterUnitMailboxTimeout), dwFlags);
            }
            if (rc != ECError.EC_NOERROR)
            {
                return null;
            }
            AddFunctionBySlaveId(slaveId, string.Format("CoeSdoUpload_0x{0:X4}_{1:D2}_{2}", index, subidx, dwFlags), pbyData);
            if (pdwOutDataLen1 > 0 && pdwOutDataLen1 != pbyData.Length)
            {
                byte[] data = new byte[pdwOutDataLen1];
                Array.Copy(pbyData, data, pdwOutDataLen1);
                return data;
            }
            return pbyData;
        }

        /// <summary>
        /// Records input variables before output variables for one fixed address.
        /// </summary>
        void GetProcessVariablesInt(EcDevice device, ushort slaveStationAddr)
        {
            GetProcessVariablesInt(device, slaveStationAddr, true);
            GetProcessVariablesInt(device, slaveStationAddr, false);
        }

        void GetProcessVariablesInt(EcDevice device, ushort slaveStationAddr, bool isInput)
        {
            IMaster ecMaster = device.MasterUnit.GetEcMaster();
            ushort wSlaveProcVarInfoNumOf;
            ECError rc = isInput ? ecMaster.GetSlaveInpVarInfoNumOf(true, slaveStationAddr, out wSlaveProcVarInfoNumOf) :
                                   ecMaster.GetSlaveOutpVarInfoNumOf(true, slaveStationAddr, out wSlaveProcVarInfoNumOf);
            if (rc != ECError.EC_NOERROR)
            {
                return;
            }
            string direction = isInput ? "Inp" : "Outp";
            AddFunctionBySlaveAddress(true, slaveStationAddr, "GetSlave" + direction + "VarInfoNumOf", wSlaveProcVarInfoNumOf);

            if (wSlaveProcVarInfoNumOf == 0)
            {
                return;
            }
            ushort pwReadEntries;
            if (device.MasterUnit.IsMasterVersionSmaller("02.06.00.04", true))
            {
                DN_EC_T_PROCESS_VAR_INFO[] slaveProcVarInfoEntries;
                rc = isInput ? ecMaster.GetSlaveInpVarInfo(true, slaveStationAddr, wSlaveProcVarInfoNumOf, out slaveProcVarInfoEntries, out pwReadEntries) :
                               ecMaster.GetSlaveOutpVarInfo(true, slaveStationAddr, wSlaveProcVarInfoNumOf, out slaveProcVarInfoEntries, out pwReadEntries);
                if (rc != ECError.EC_NOERROR)
                {
                    return;
                }
                AddFunctionBySlaveAddress(true, slaveStationAddr, "GetSlave" + direction + "VarInfo", slaveProcVarInfoEntries);
            }
            else
            {
                DN_EC_T_PROCESS_VAR_INFO_EX[] slaveProcVarInfoEntriesEx;
                rc = isInput ? ecMaster.GetSlaveInpVarInfoEx(true, slaveStationAddr, wSlaveProcVarInfoNumOf, out slaveProcVarInfoEntriesEx, out pwReadEntries) :
                               ecMaster.GetSlaveOutpVarInfoEx(true, slaveStationAddr, wSlaveProcVarInfoNumOf, out slaveProcVarInfoEntriesEx, out pwReadEntries);
                if (rc != ECError.EC_NOERROR)
                {
                    return;
                }
                AddFunctionBySlaveAddress(true, slaveStationAddr, "GetSlave" + direction + "VarInfoEx", slaveProcVarInfoEntriesEx);
            }
        }
        #endregion

        #endregion

        #region Nested Types
        /// <summary>
        /// Implements IMaster by answering queries from the capture file's CurrentSnapshot. Each
        /// query method rebuilds the name WriteToStream used, passes a template of the expected
        /// type to GetFunction, and returns EC_NOERROR on a hit and EC_NOTFOUND otherwise. Writes
        /// and transfers return EC_NOTFOUND, while lifecycle calls such as InitMaster,
        /// SetMasterState or ScanBus succeed without doing anything. A real CEcMasterDotNet serves
        /// only error texts and string conversion.
        /// </summary>
        internal class CaptureFileMaster : IMaster, IDisposable
        {
            private readonly EcCaptureFile _captureFile;
            private CEcMasterDotNet _ecMasterDotNet;

            #region Methods
            public CaptureFileMaster(EcCaptureFile captureFile)
            {
                _captureFile = captureFile;
                _ecMasterDotNet = new CEcMasterDotNet();
                // Initialized with instance 0 and no parameters; only GetErrorText and
                // ConvertMasterString use it.
                _ecMasterDotNet.InitMaster(0, null, null, false);
            }
            /// <summary>
            /// After Dispose the inner master is null, so GetErrorText and ConvertMasterString can
            /// no longer be used.
            /// </summary>
            public void Dispose()
            {
                _ecMasterDotNet.DeinitMaster();
                _ecMasterDotNet.Dispose();
                _ecMasterDotNet = null;
            }

            #region *** Master ***
            public ECError InitMaster(uint dwMasterInstanceId, DN_EC_T_INIT_MASTER_PARMS oInitMaster, DN_EC_T_INITRASPARAMS oRasParms, bool bUseAuxClock)
            {
                return ECError.EC_NOERROR;
            }

            public ECError DeinitMaster()
            {
                return ECError.EC_NOERROR;
            }

            public void SetCyclicTasks(EcMasterUnit.CyclicTask[] cyclicTasks)
            {
            }

            /// <summary>
            /// No version is recorded, so none is reported.
            /// </summary>
            public ECError GetVersion(out uint pdwVersion)
            {
                pdwVersion = 0;
                return ECError.EC_NOTFOUND;
            }

            /// <summary>
            /// Takes the text from the inner master and replaces it by a translation when the text
            /// manager has one loaded.
            /// </summary>
            public string GetErrorText(ECError eErrorCode)
            {
                string str = _ecMasterDotNet.GetErrorText(eErrorCode);
                if (EcResources.EcTextManager.Instance.IsLoaded)
                {
                    EcResources.EcTextManager.Instance.TranslateMessage((uint)eErrorCode, ref str);
                }
                return str;
            }

            public ECError IoControl(uint dwCode, byte[] pbyInBuf, uint dwInBufSize, out byte[] pbyOutBuf, uint dwOutBufSize, out uint pdwNumOutData)
            {
                pbyOutBuf = null;
                pdwNumOutData = 0;
                return ECError.EC_NOTFOUND;
            }

            public string ConvertMasterString(byte[] abyData, int dwOffset, int dwLen)
            {
                return _ecMasterDotNet.ConvertMasterString(abyData, dwOffset, dwLen);
            }

            public void EnablePerformanceMeasuring(bool bEnable)
            {
            }

            public void JobTask(bool useRemoteMaster)
            {
            }

            /// <summary>
            /// The object index picks the template type; indexes outside the listed values and
            /// ranges return EC_NOTFOUND without any lookup. Example: 0x3005 uses DN_EC_T_OBJ3XXX
            /// and looks up SdoUploadMasterOd_0x3005.
            /// </summary>
            public ECError SdoUploadMasterOd(ushort wObIndex, uint dwTimeout, out object pobjMasterOd)
            {
                pobjMasterOd = null;
                ECError rc = ECError.EC_NOTFOUND;
                string funcName = string.Format("SdoUploadMasterOd_0x{0:X4}", wObIndex);
                if (wObIndex == 0xF000)
                {
                    pobjMasterOd = new DN_EC_T_OBJF000();
                }
                else if (wObIndex == 0x2002)
                {
                    pobjMasterOd = new DN_EC_T_OBJ2002();
                }
                else if (wObIndex == 0x2200)
                {
                    pobjMasterOd = new DN_EC_T_OBJ2200();
                }
                else if (wObIndex == 0x2020)
                {
                    pobjMasterOd = new DN_EC_T_OBJ2020();
                }
                else if (wObIndex >= 0x3000 && wObIndex <= 0x3FFF)
                {
                    pobjMasterOd = new DN_EC_T_OBJ3XXX();
                }
                else if (wObIndex >= 0x8000 && wObIndex <= 0x8FFF)
                {
                    pobjMasterOd = new DN_EC_T_OBJ8XXX();
                }
                else if (wObIndex >= 0x9000 && wObIndex <= 0x9FFF)
                {
                    pobjMasterOd = new DN_EC_T_OBJ9XXX();
                }
                if (pobjMasterOd != null)
                {
                    if (_captureFile.GetFunction(funcName, ref pobjMasterOd))
                    {
                        rc = ECError.EC_NOERROR;
                    }
                }
                else
                {
                    rc = ECError.EC_NOTFOUND;
                }
                return rc;
            }
            #endregion

            #region *** Slave ***
            #region *** NoSupport ***
            /// <summary>
            /// Operations in this group are not replayed and report EC_NOTFOUND, except
            /// configuration and statistics calls that succeed without effect.
            /// </summary>
            public ECError SoeWrite(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData, uint dwDataLen, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError SoeRead(uint dwSlaveId, byte byDriveNo, byte[] pbyElementFlags, ushort wIdn, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout)
            {
                pdwOutDataLen = 0;
                return ECError.EC_NOTFOUND;
            }

            /// <summary>
            /// Accepts any configuration without reading it, so a caller can run its normal
            /// start-up sequence.
            /// </summary>
            public ECError ConfigureMaster(DN_EC_T_CNF_TYPE tConfigType, Stream oConfigData)
            {
                return ECError.EC_NOERROR;
            }

            public ECError DcmConfigure(ref DN_EC_T_DCM_CONFIG pDcmConfig, uint dwInSyncTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError GetCyclicConfigInfo(out DN_EC_T_CYC_CONFIG_DESC[] oCyclicConfigInfo)
            {
                oCyclicConfigInfo = null;
                return ECError.EC_NOTFOUND;
            }

            /// <summary>
            /// Returns the recorded registration results; EC_NOTFOUND when the capture had none.
            /// </summary>
            public ECError RegisterClient(out REGISTERRESULTS pRegRes)
            {
                pRegRes = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new REGISTERRESULTS();
                if (_captureFile.GetFunction("RegisterClient", ref funcData))
                {
                    pRegRes = funcData as REGISTERRESULTS;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError UnregisterClient()
            {
                return ECError.EC_NOERROR;
            }

            public ECError SetSlaveState(uint dwSlaveId, ushort wNewReqDevState, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError SetMasterState(uint dwTimeout, DN_EC_T_STATE eReqState)
            {
                return ECError.EC_NOERROR;
            }

            public ECError EoeInstallEndpoint(bool bCreateTxEvent, string strInterfaceName, string strInterfaceGuid)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError EoeUninstallEndpoint()
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError MbxTferCopy(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError MbxTferCopy2(IntPtr pMbxTfer, byte[] abyData, uint dwDataLen, out uint pdwOutDataLen)
            {
                pdwOutDataLen = 0;
                return ECError.EC_NOTFOUND;
            }

            public ECError MbxTferWait(IntPtr pMbxTfer)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError MbxTferAbort(IntPtr pMbxTfer)
            {
                return ECError.EC_NOTFOUND;
            }

            public void MbxTferDelete(IntPtr pMbxTfer)
            {
            }

            /// <summary>
            /// The name holds index, two-digit subindex and flags, so only uploads with the flags
            /// used during capture are found. The recorded bytes must fit the caller's buffer, else
            /// EC_NOMEMORY; pdwOutDataLen is the recorded length, which for SdoUpload entries is
            /// the whole recorded buffer.
            /// </summary>
            public ECError CoeSdoUpload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwTimeout, uint dwFlags)
            {
                pdwOutDataLen = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new byte[0];
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, string.Format("CoeSdoUpload_0x{0:X4}_{1:D2}_{2}", wObIndex, byObSubIndex, dwFlags), ref funcData))
                {
                    byte[] value = (byte[])funcData;
                    if (value.Length > pbyData.Length)
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    pdwOutDataLen = (uint)value.Length;
                    Array.Copy(value, pbyData, value.Length);
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError CoeSdoDownload(uint dwSlaveId, ushort wObIndex, byte byObSubIndex, byte[] pbyData, uint dwDataLen, uint dwTimeout, uint dwFlags)
            {
                return ECError.EC_NOTFOUND;
            }

            /// <summary>
            /// The requested length is part of the name, so only a call with the length used at
            /// capture, 4096, finds the list.
            /// </summary>
            public ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout)
            {
                pList = null;
                pdwOutLen = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new ushort[0];
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, string.Format("CoeGetOdList_0x{0:X4}_{1}", dwLen, (uint)eListType), ref funcData))
                {
                    pList = (ushort[])funcData;
                    pdwOutLen = (uint)pList.Length;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout)
            {
                oObjDesc = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_EC_T_COE_OBDESC();
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, string.Format("CoeGetObjectDescReq_0x{0:X4}", wIndex), ref funcData))
                {
                    oObjDesc = (DN_EC_T_COE_OBDESC)funcData;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex, byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout)
            {
                oEntryDesc = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_EC_T_COE_ENTRYDESC();
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, string.Format("CoeGetEntryDescReq_0x{0:X4}_{1:D2}", wIndex, bySubIndex), ref funcData))
                {
                    oEntryDesc = (DN_EC_T_COE_ENTRYDESC)funcData;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError FoeFileUpload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, out uint pdwOutDataLen, uint dwPassWd, uint dwTimeout)
            {
                pdwOutDataLen = 0;
                return ECError.EC_NOTFOUND;
            }

            public ECError FoeUploadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError FoeFileDownload(uint dwSlaveId, string achFileName, uint dwFileNameLen, byte[] pbyData, uint dwDataLen, uint dwPassWd, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError FoeDownloadReq(IntPtr pMbxTfer, uint dwSlaveId, string achFileName, uint dwFileNameLen, uint dwPassword, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError TferSingleRawCmd(uint dwSlaveId, byte byCmd, uint dwMemoryAddress, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError ForceSlvStatCollection()
            {
                return ECError.EC_NOERROR;
            }

            public ECError ReadSlaveIdentification(bool bFixedAddress, ushort wSlaveAddress, ushort wAdo, ref ushort pwValue, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError WriteSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError WriteSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwWriteData, uint dwWriteLen, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError SetBusCnfReadProp(DN_EC_T_eEEPENTRY eEepromEntry, uint dwTimeout)
            {
                return ECError.EC_NOERROR;
            }

            public ECError ScanBus(uint dwTimeout)
            {
                return ECError.EC_NOERROR;
            }

            public ECError RescueScan(uint dwTimeout)
            {
                return ECError.EC_NOERROR;
            }

            public ECError AoeGetSlaveNetId(uint dwSlaveId, out DN_EC_T_AOE_NETID poAoeNetId)
            {
                poAoeNetId = null;
                return ECError.EC_NOTFOUND;
            }

            public ECError AoeRead(uint dwSlaveId, ref DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                pdwDataOutLen = 0;
                pdwErrorCode = 0;
                pdwCmdResult = 0;
                return ECError.EC_NOTFOUND;
            }

            public ECError AoeWrite(uint dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwDataLength, byte[] pbyData, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                pdwErrorCode = 0;
                pdwCmdResult = 0;
                return ECError.EC_NOTFOUND;
            }

            public ECError AoeReadWrite(uint dwSlaveId, DN_EC_T_AOE_NETID poTargetNetId, ushort wTargetPort, uint dwIndexGroup, uint dwIndexOffset, uint dwReadDataLen, uint dwWriteDataLen, byte[] pbyData, out uint pdwDataOutLen, out uint pdwErrorCode, out uint pdwCmdResult, uint dwTimeout)
            {
                pdwDataOutLen = 0;
                pdwErrorCode = 0;
                pdwCmdResult = 0;
                return ECError.EC_NOTFOUND;
            }
            #endregion
            #region *** Available ***
            /// <summary>
            /// Returns the recorded source MAC address; EC_NOTFOUND when none was recorded.
            /// </summary>
            public ECError GetSrcMacAddress(out DN_ETHERNET_ADDRESS pMacSrc)
            {
                pMacSrc = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_ETHERNET_ADDRESS();
                if (_captureFile.GetFunction("GetSrcMacAddress", ref funcData))
                {
                    pMacSrc = funcData as DN_ETHERNET_ADDRESS;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            /// <summary>
            /// The ushort[0] template is replaced by the recorded two-element array of current and
            /// requested state.
            /// </summary>
            public ECError GetSlaveState(uint dwSlaveId, out ushort pwCurrDevState, out ushort pwReqDevState)
            {
                pwCurrDevState = 0;
                pwReqDevState = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new ushort[0];
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, "GetSlaveState", ref funcData))
                {
                    ushort[] states = (ushort[])funcData;
                    pwCurrDevState = states[0];
                    pwReqDevState = states[1];
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            /// <summary>
            /// Falls back to PREOP when no state was recorded; UNKNOWN only serves as the type
            /// template.
            /// </summary>
            public DN_EC_T_STATE GetMasterState()
            {
                DN_EC_T_STATE eState = DN_EC_T_STATE.PREOP;
                object funcData = DN_EC_T_STATE.UNKNOWN;
                if (_captureFile.GetFunction("GetMasterState", ref funcData))
                {
                    eState = (DN_EC_T_STATE)funcData;
                }
                return eState;
            }

            /// <summary>
            /// The name holds direction and length, and the caller's buffer must have exactly the
            /// recorded size, else EC_NOMEMORY; dwLength bytes are then copied.
            /// </summary>
            public ECError GetProcessData(bool bOutputData, uint dwOffset, byte[] pbyData, uint dwLength, uint dwTimeout)
            {
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new byte[0];
                if (_captureFile.GetFunction(string.Format("GetProcessData_{0}_{1}_{2}", bOutputData, dwOffset, dwLength), ref funcData))
                {
                    byte[] data = (byte[])funcData;
                    if (pbyData.Length != data.Length)
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    Array.Copy(data, pbyData, dwLength);
                    return ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError SetProcessDataBits(bool bOutputData, uint dwBitOffsetPd, byte[] pbyDataSrc, uint dwBitLengthSrc, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError ForceProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd, ushort wBitLength, byte[] abyData, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError ReleaseProcessDataBits(uint dwClientId, bool bOutputData, uint dwBitOffsetPd, ushort wBitLength, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }

            public ECError ReleaseAllProcessDataBits(uint dwClientId, uint dwTimeout)
            {
                return ECError.EC_NOTFOUND;
            }
            #endregion
            #region *** Statistics ***
            public ECError GetSlvStatistics(uint dwSlaveId, out DN_EC_T_SLVSTATISTICS_DESC oStatistics)
            {
                oStatistics = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_EC_T_SLVSTATISTICS_DESC();
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, "GetSlvStatistics", ref funcData))
                {
                    oStatistics = funcData as DN_EC_T_SLVSTATISTICS_DESC;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }
            #endregion
            #region *** NVRAM ***
            /// <summary>
            /// One full register dump per slave is recorded at offset 0 and requests are served as
            /// slices of it; the name's size comes from the current snapshot's CollectSettings.
            /// With the default 1040 bytes, offset 1000 and length 40 succeeds, while offset 1039
            /// and length 2 returns EC_NOMEMORY. The caller's buffer length must equal wLen.
            /// </summary>
            public ECError ReadSlaveRegister(bool bFixedAddress, ushort wSlaveAddress, ushort wRegisterOffset, byte[] pvData, ushort wLen, uint dwTimeout)
            {
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new byte[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, string.Format("ReadSlaveRegister_{0}_{1}", 0, _captureFile.CurrentSnapshot.CollectSettings.EscRegisterSize + EscRegLengthExtension), ref funcData))
                {
                    byte[] data = (byte[])funcData;
                    if (pvData.Length != wLen)
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    if (wRegisterOffset >= (_captureFile.CurrentSnapshot.CollectSettings.EscRegisterSize + EscRegLengthExtension))
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    if ((wRegisterOffset + wLen) > (_captureFile.CurrentSnapshot.CollectSettings.EscRegisterSize + EscRegLengthExtension))
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    Array.Copy(data, wRegisterOffset, pvData, 0, wLen);
                    return ECError.EC_NOERROR;
                }
                return rc;
            }
            #endregion
            #region *** EEPROM ***
            /// <summary>
            /// Serves slices of the single EEPROM recording at offset 0, with the same bounds rules
            /// as register reads; with the default 138 bytes, offset 130 and length 8 succeeds.
            /// pdwNumOutData equals the requested length.
            /// </summary>
            public ECError ReadSlaveEeprom(bool bFixedAddressing, ushort wSlaveAddress, ushort wEepromStartOffset, byte[] pwReadData, uint dwReadLen, out uint pdwNumOutData, uint dwTimeout)
            {
                pdwNumOutData = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new byte[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddressing, wSlaveAddress, string.Format("ReadSlaveEeprom_{0}_{1}", 0, _captureFile.CurrentSnapshot.CollectSettings.EepromSize + EepromLengthExtension), ref funcData))
                {
                    byte[] data = (byte[])funcData;
                    if (pwReadData.Length != dwReadLen)
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    if (wEepromStartOffset >= (_captureFile.CurrentSnapshot.CollectSettings.EepromSize + EepromLengthExtension))
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    if ((wEepromStartOffset + dwReadLen) > (_captureFile.CurrentSnapshot.CollectSettings.EepromSize + EepromLengthExtension))
                    {
                        return ECError.EC_NOMEMORY;
                    }
                    pdwNumOutData = dwReadLen;
                    Array.Copy(data, wEepromStartOffset, pwReadData, 0, dwReadLen);
                    return ECError.EC_NOERROR;
                }
                return rc;
            }
            #endregion
            #region *** Clock Settings ***
            /// <summary>
            /// Recorded as a uint, so the value is converted to ushort.
            /// </summary>
            public ECError GetSlaveFixedAddr(uint dwSlaveId, out ushort pwFixedAddr)
            {
                pwFixedAddr = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = (uint)0;
                if (_captureFile.GetFunctionBySlaveId(dwSlaveId, "GetSlaveFixedAddr", ref funcData))
                {
                    pwFixedAddr = Convert.ToUInt16(funcData);
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }
            /// <summary>
            /// Found only when the capture used GetSlaveInfo, that is for masters older than
            /// 02.06.00.00.
            /// </summary>
            public ECError GetSlaveInfo(bool bFixedAddress, ushort wSlaveAddress, out DN_EC_T_GET_SLAVE_INFO pGetSlaveInfo)
            {
                pGetSlaveInfo = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_EC_T_GET_SLAVE_INFO();
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveInfo", ref funcData))
                {
                    pGetSlaveInfo = funcData as DN_EC_T_GET_SLAVE_INFO;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError GetCfgSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out DN_EC_T_CFG_SLAVE_INFO pSlaveInfo)
            {
                pSlaveInfo = null;
                return ECError.EC_NOTFOUND;
            }

            /// <summary>
            /// Found only when the capture used GetBusSlaveInfo, that is for newer masters.
            /// </summary>
            public ECError GetBusSlaveInfo(bool bStationAddress, ushort wSlaveAddress, out DN_EC_T_BUS_SLAVE_INFO pSlaveInfo)
            {
                pSlaveInfo = null;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = new DN_EC_T_BUS_SLAVE_INFO();
                if (_captureFile.GetFunctionBySlaveAddress(bStationAddress, wSlaveAddress, "GetBusSlaveInfo", ref funcData))
                {
                    pSlaveInfo = funcData as DN_EC_T_BUS_SLAVE_INFO;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }
            #endregion

            #region *** IO ***
            /// <summary>
            /// Reuses the id-suffix helper to build GetSlaveIdByFixedAddr_ followed by the address,
            /// which is the mapping name WriteToStream records; returns 0 when the address is
            /// unknown.
            /// </summary>
            public uint GetSlaveId(ushort wStationAddress)
            {
                uint pdwSlaveId = 0;
                object funcData = (uint)0;
                if (_captureFile.GetFunctionBySlaveId(wStationAddress, "GetSlaveIdByFixedAddr", ref funcData))
                {
                    pdwSlaveId = (uint)funcData;
                }
                return pdwSlaveId;
            }

            /// <summary>
            /// Returns 0 when no count was recorded.
            /// </summary>
            public uint GetNumConnectedSlaves()
            {
                uint pdwNumConnSlaves = 0;
                object funcData = (uint)0;
                if (_captureFile.GetFunction("GetNumConnectedSlaves", ref funcData))
                {
                    pdwNumConnSlaves = (uint)funcData;
                }
                return pdwNumConnSlaves;
            }

            /// <summary>
            /// The count is looked up by address, so the address mapping recorded during capture
            /// must exist.
            /// </summary>
            public ECError GetSlaveInpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveInpVarInfoNumOf)
            {
                pwSlaveInpVarInfoNumOf = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = (ushort)0;
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveInpVarInfoNumOf", ref funcData))
                {
                    pwSlaveInpVarInfoNumOf = (ushort)funcData;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            public ECError GetSlaveOutpVarInfoNumOf(bool bFixedAddress, ushort wSlaveAddress, out ushort pwSlaveOutpVarInfoNumOf)
            {
                pwSlaveOutpVarInfoNumOf = 0;
                ECError rc = ECError.EC_NOTFOUND;
                object funcData = (ushort)0;
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveOutpVarInfoNumOf", ref funcData))
                {
                    pwSlaveOutpVarInfoNumOf = (ushort)funcData;
                    rc = ECError.EC_NOERROR;
                }
                return rc;
            }

            /// <summary>
            /// These four calls return EC_NOERROR even when nothing was recorded, with a null array
            /// and zero entries; wNumOfVarsToRead is not compared with the recorded length.
            /// </summary>
            public ECError GetSlaveInpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                pSlaveProcVarInfoEntries = null;
                pwReadEntries = 0;
                ECError rc = ECError.EC_NOERROR;
                object funcData = new DN_EC_T_PROCESS_VAR_INFO_EX[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveInpVarInfoEx", ref funcData))
                {
                    pSlaveProcVarInfoEntries = (DN_EC_T_PROCESS_VAR_INFO_EX[])funcData;
                    pwReadEntries = (ushort)pSlaveProcVarInfoEntries.Length;
                }
                return rc;
            }
            public ECError GetSlaveOutpVarInfoEx(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO_EX[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                pSlaveProcVarInfoEntries = null;
                pwReadEntries = 0;
                ECError rc = ECError.EC_NOERROR;
                object funcData = new DN_EC_T_PROCESS_VAR_INFO_EX[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveOutpVarInfoEx", ref funcData))
                {
                    pSlaveProcVarInfoEntries = (DN_EC_T_PROCESS_VAR_INFO_EX[])funcData;
                    pwReadEntries = (ushort)pSlaveProcVarInfoEntries.Length;
                }
                return rc;
            }
            public ECError GetSlaveInpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                pSlaveProcVarInfoEntries = null;
                pwReadEntries = 0;
                ECError rc = ECError.EC_NOERROR;
                object funcData = new DN_EC_T_PROCESS_VAR_INFO[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveInpVarInfo", ref funcData))
                {
                    pSlaveProcVarInfoEntries = (DN_EC_T_PROCESS_VAR_INFO[])funcData;
                    pwReadEntries = (ushort)pSlaveProcVarInfoEntries.Length;
                }
                return rc;
            }

            public ECError GetSlaveOutpVarInfo(bool bFixedAddress, ushort wSlaveAddress, ushort wNumOfVarsToRead, out DN_EC_T_PROCESS_VAR_INFO[] pSlaveProcVarInfoEntries, out ushort pwReadEntries)
            {
                pSlaveProcVarInfoEntries = null;
                pwReadEntries = 0;
                ECError rc = ECError.EC_NOERROR;
                object funcData = new DN_EC_T_PROCESS_VAR_INFO[0];
                if (_captureFile.GetFunctionBySlaveAddress(bFixedAddress, wSlaveAddress, "GetSlaveOutpVarInfo", ref funcData))
                {
                    pSlaveProcVarInfoEntries = (DN_EC_T_PROCESS_VAR_INFO[])funcData;
                    pwReadEntries = (ushort)pSlaveProcVarInfoEntries.Length;
                }
                return rc;
            }
            #endregion

            #region *** Mailbox ***
            /// <summary>
            /// Always succeeds with a zero handle; the replay methods never use the handle.
            /// </summary>
            public ECError MbxTferCreate(uint dwBufferSize, out IntPtr pMbxTfer)
            {
                pMbxTfer = IntPtr.Zero;
                return ECError.EC_NOERROR;
            }
            #endregion

            #region *** Scan Bus ***
            /// <summary>
            /// Succeeds even without a recording, then reporting one slave and a successful scan.
            /// </summary>
            public ECError GetScanBusStatus(out SB_STATUS_NTFY_DESC oSbStatus)
            {
                oSbStatus = new SB_STATUS_NTFY_DESC();
                oSbStatus.dwSlaveCount = 1;
                oSbStatus.eResultCode = ECScanBus.SUCCESS;

                ECError rc = ECError.EC_NOERROR;
                object funcData = new SB_STATUS_NTFY_DESC();
                if (_captureFile.GetFunction("GetScanBusStatus", ref funcData))
                {
                    oSbStatus = funcData as SB_STATUS_NTFY_DESC;
                    rc = ECError.EC_NOERROR;
                }
                 return rc;
            }
            #endregion
            #endregion
            #endregion
        }

        /// <summary>
        /// Source of object dictionary structure for ReadCoeOd: SdoInfoOdReader asks the slave
        /// through the master, OfflineOdReader derives it from an ESI slave description.
        /// </summary>
        interface IOdReader
        {
            ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout);
            ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout);
            ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex, byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout);
        }

        /// <summary>
        /// Forwards each call unchanged to the master it was built with.
        /// </summary>
        class SdoInfoOdReader : IOdReader
        {
            private readonly IMaster _ecMaster;

            public SdoInfoOdReader(IMaster ecMaster)
            {
                _ecMaster = ecMaster;
            }

            public ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout)
            {
                return _ecMaster.CoeGetOdList(dwSlaveId, eListType, out pList, dwLen, out pdwOutLen, dwTimeout);
            }

            public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout)
            {
                return _ecMaster.CoeGetObjectDescReq(pMbxTfer, dwSlaveId, wIndex, out oObjDesc, dwTimeout);
            }

            public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex, byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout)
            {
                return _ecMaster.CoeGetEntryDescReq(pMbxTfer, dwSlaveId, wIndex, bySubIndex, byValueInfoType, out oEntryDesc, dwTimeout);
            }
        }

        class OfflineOdReader : IOdReader
        {
            private readonly EcEniCoeOd _coeOd;

            /// <summary>
            /// Builds the dictionary once at construction; when creation yields null every query
            /// returns EC_NOTFOUND.
            /// </summary>
            public OfflineOdReader(EcEniSlave slave)
            {
                EcEniCoeOdCreator coeOdCreator = new EcEniCoeOdCreator(slave);
                _coeOd = coeOdCreator.CreateOd(false);
            }

            public ECError CoeGetOdList(uint dwSlaveId, DN_EC_T_COE_ODLIST_TYPE eListType, out ushort[] pList, uint dwLen, out uint pdwOutLen, uint dwTimeout)
            {
                pList = null;
                pdwOutLen = 0;
                if (_coeOd == null)
                {
                    return ECError.EC_NOTFOUND;
                }

                // Lists every object index of the description in its enumeration order, without
                // filtering by list type or requested length.
                List<ushort> list = new List<ushort>();
                foreach (var kvp in _coeOd.Objects)
                {
                    list.Add((ushort)kvp.Key);
                }
                pList = list.ToArray();
                pdwOutLen = (uint)list.Count;

                return ECError.EC_NOERROR;
            }

            public ECError CoeGetObjectDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, out DN_EC_T_COE_OBDESC oObjDesc, uint dwTimeout)
            {
                oObjDesc = null;
                if (_coeOd == null || !_coeOd.Objects.ContainsKey(wIndex))
                {
                    return ECError.EC_NOTFOUND;
                }

                var obj = _coeOd.Objects[(uint)wIndex];

                oObjDesc = new DN_EC_T_COE_OBDESC();
                // The highest subindex is the entry count minus one, so an object with 5 entries
                // reports 4. Category, code and data type are zeros.
                oObjDesc.byMaxNumSubIndex = (byte)(obj.Entries.Count - 1);
                oObjDesc.byObjCategory = 0;
                oObjDesc.byObjCode = 0;
                oObjDesc.pchObName = obj.Name;
                oObjDesc.wDataType = 0;
                oObjDesc.wObIndex = (ushort)obj.Index;

                return ECError.EC_NOERROR;
            }

            public ECError CoeGetEntryDescReq(IntPtr pMbxTfer, uint dwSlaveId, ushort wIndex, byte bySubIndex, byte byValueInfoType, out DN_EC_T_COE_ENTRYDESC oEntryDesc, uint dwTimeout)
            {
                oEntryDesc = null;
                if (_coeOd == null || !_coeOd.Objects.ContainsKey(wIndex))
                {
                    return ECError.EC_NOTFOUND;
                }

                // A subindex without an entry fails, which stops ReadCoeOd's subindex loop for
                // that object and suppresses its combined value.
                if (!_coeOd.Objects[wIndex].Entries.ContainsKey(bySubIndex))
                {
                    return ECError.EC_NOTFOUND;
                }

                var entry = _coeOd.Objects[wIndex].Entries[bySubIndex];

                oEntryDesc = new DN_EC_T_COE_ENTRYDESC();
                // Missing flags give false and access 0; the unit defaults to 0 and value info is
                // always 0.
                oEntryDesc.bObCanBeUsedForBackup = (entry.Flags != null && entry.Flags.Backup != null) ? entry.Flags.Backup.Value : false;
                oEntryDesc.bObCanBeUsedForSettings = (entry.Flags != null && entry.Flags.Setting != null) ? entry.Flags.Setting.Value : false;
                oEntryDesc.bRxPdoMapping = (entry.Flags != null && entry.Flags.RxPdoMapping);
                oEntryDesc.bTxPdoMapping = (entry.Flags != null && entry.Flags.TxPdoMapping);
                oEntryDesc.byObAccess = (byte)((entry.Flags != null) ? EcMasterUnit.EcEniCoeOdEthercatStateHelper.GetAccess(entry.Flags.PreOpAccess, entry.Flags.SafeOpAccess, entry.Flags.OpAccess) : 0);
                oEntryDesc.byObSubIndex = (byte)entry.SubIndex;
                oEntryDesc.byValueInfo = 0;
                oEntryDesc.dwUnitType = (ushort)(entry.Unit != null ? entry.Unit.GetValueOrDefault() : 0);
                oEntryDesc.szObName = entry.Name;
                // The bit size decides in ReadCoeOd whether and how many bytes are uploaded from
                // the live slave.
                oEntryDesc.wBitLen = (ushort)entry.BitSize;
                oEntryDesc.wDataType = (ushort)EcMasterUnit.EcMasterTypeConverter.ConvertDataType(entry.Value.Type);
                oEntryDesc.wObIndex = wIndex;

                return ECError.EC_NOERROR;
            }
        }

        /// <summary>
        /// Alias table used only inside files. During saving Add maps each distinct text to @
        /// followed by a four-digit sequence number; during loading the table is filled from alias
        /// to text and Get expands aliases. The same type serves both directions with key and value
        /// roles swapped.
        /// </summary>
        class FuncArgsCache
        {
            public Dictionary<string, string> faMap;

            public FuncArgsCache()
            {
                faMap = new Dictionary<string, string>();
            }

            public string Add(string str)
            {
                if (str != null)
                {
                    if (!faMap.ContainsKey(str))
                    {
                        // Aliases number from the current count: the first is @0000, the second
                        // @0001; a text seen again gets its existing alias.
                        faMap.Add(str, string.Format("@{0:D4}", faMap.Count));
                    }
                    str = faMap[str];
                }
                return str;
            }

            /// <summary>
            /// Only texts starting with @ that exist as aliases are expanded; anything else is
            /// returned as is, and null stays null.
            /// </summary>
            public string Get(string str)
            {
                if (str != null)
                {
                    if (str.StartsWith("@") && faMap.ContainsKey(str))
                    {
                        str = faMap[str];
                    }
                }
                return str;
            }

            /// <summary>
            /// Writes the alias as key and the original text as value, the direction Load reads
            /// back.
            /// </summary>
            public void Save(List<EcConfiguration.KeyValue<string, string>> args)
            {
                args.Clear();

                foreach (string kkey in faMap.Keys)
                {
                    EcConfiguration.KeyValue<string, string> kv = new EcConfiguration.KeyValue<string, string>();
                    kv.Key = faMap[kkey];
                    kv.Value = kkey;
                    args.Add(kv);
                }
            }

            /// <summary>
            /// Dictionary.Add throws on a repeated alias; the stream overload of Load catches that
            /// and returns false.
            /// </summary>
            public void Load(List<EcConfiguration.KeyValue<string, string>> args)
            {
            	foreach (EcConfiguration.KeyValue<string, string> kv in args)
                {
                    faMap.Add(kv.Key, kv.Value);
                }
            }
        }

        /// <summary>
        /// Root object of the file: metadata, snapshots whose names and arguments may be aliases,
        /// and the alias table that expands them.
        /// </summary>
        public class DiagConfig
        {
            public EcConfiguration.Metadata Metadata { get; set; }

            public List<Snapshot> Snapshots { get; set; }

            public List<EcConfiguration.KeyValue<string, string>> Cache { get; set; }

            public DiagConfig()
            {
                Snapshots = new List<Snapshot>();
                Cache = new List<EcConfiguration.KeyValue<string, string>>();
            }
        }

        /// <summary>
        /// One recorded call: Name is the lookup name and Args the serialized value.
        /// </summary>
        public class Function
        {
            public string Name { get; set; }

            public string Result { get; set; }

            public string Args { get; set; }

            /// <summary>
            /// Text before the first underscore, e.g. CoeSdoUpload_0x1000_00_0_5 gives
            /// CoeSdoUpload; a name without underscore is its own group.
            /// </summary>
            public string GroupName
            {
                get
                {
                    int underBarIndex = Name.IndexOf('_');
                    return (underBarIndex > -1) ? Name.Substring(0, underBarIndex) : Name;
                }
            }

            public override string ToString()
            {
                return Name;
            }
        }

        internal class FunctionGroup
        {
            public string Name { get; set; }

            public List<Function> Functions { get; set; }

            public FunctionGroup()
            {
                Functions = new List<Function>();
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// One capture: its time, the collection settings used, and the recorded functions in
        /// recording order.
        /// </summary>
        public class Snapshot
        {
            public DateTime DateTime { get; set; }

            public CollectSettings CollectSettings { get; set; }

            public List<Function> Functions { get; set; }

            /// <summary>
            /// Groups functions by name prefix for display, with groups sorted by name and built
            /// anew on each get. Membership uses the same rule as GroupName: the name equals the
            /// group or starts with the group plus an underscore.
            /// </summary>
            internal List<FunctionGroup> SortedFunctions
            {
                get
                {
                    List<FunctionGroup> groups = new List<FunctionGroup>();

                    List<string> functionNames = Functions.Select(function => function.GroupName).ToList().Distinct().ToList();
                    functionNames.Sort();

                    foreach (string functionName in functionNames)
                    {
                        FunctionGroup group = new FunctionGroup() { Name = functionName };
                        foreach (Function function in Functions)
                        {
                            if (function.Name.Equals(functionName) ||
                                function.Name.StartsWith(functionName + "_"))
                            {
                                group.Functions.Add(function);
                            }
                        }
                        groups.Add(group);
                    }
                    return groups;
                }
            }

            public Snapshot()
            {
                CollectSettings = new CollectSettings();
                Functions = new List<Function>();
            }
        }

        /// <summary>
        /// Options for building capture file names; the constructor sets the default base name and
        /// extension.
        /// </summary>
        public class Settings
        {
            public string Folder { get; set; }

            public string BaseFileName { get; set; }

            public string FileExtension { get; set; }

            public string Separator { get; set; }

            public bool AddDateToFileName { get; set; }

            public bool AddTimeToFileName { get; set; }

            public bool AddIpAddressToFileName { get; set; }

            public string IpAddress { get; set; }

            public Settings()
            {
                Folder = "";
                BaseFileName = "CaptureFile";
                FileExtension = "ecd";
                Separator = "_";
                AddDateToFileName = true;
                AddTimeToFileName = true;
                AddIpAddressToFileName = true;
            }

            /// <summary>
            /// MemberwiseClone copies the members, which are all strings and bools, so the clone
            /// shares nothing changeable.
            /// </summary>
            public Settings Clone()
            {
                return (Settings)MemberwiseClone();
            }

            public string GenerateFileName()
            {
                return GenerateFileName(DateTime.Now);
            }

            /// <summary>
            /// Joins the enabled parts in the order date (yyyy-MM-dd), time (HH-mm), base name, IP
            /// address, each preceded by Separator, appends the extension, then strips the leading
            /// separator. Example with date and time off, base CaptureFile and no IP:
            /// _CaptureFile.ecd becomes CaptureFile.ecd. A non-empty Folder is combined in front.
            /// </summary>
            public string GenerateFileName(DateTime now)
            {
                string path = "";
                if (AddDateToFileName)
                {
                    path += Separator + now.ToString("yyyy-MM-dd");
                }
                if (AddTimeToFileName)
                {
                    path += Separator + now.ToString("HH-mm");
                }
                if (BaseFileName.Length > 0)
                {
                    path += Separator + BaseFileName;
                }
                if (AddIpAddressToFileName && IpAddress != null)
                {
                    path += Separator + IpAddress;
                }
                path += "." + FileExtension;
                path = path.Substring(Separator.Length);
                return (Folder.Length > 0) ? System.IO.Path.Combine(Folder, path) : path;
            }
        }

        /// <summary>
        /// Per-snapshot collection options stored in the file. EepromSize and EscRegisterSize also
        /// shape replay lookup names, so the settings of the replayed snapshot must match those
        /// used when it was recorded.
        /// </summary>
        public class CollectSettings
        {
            public bool CollectProcessData { get; set; }

            public bool UseSdoInfoService { get; set; }

            public ushort EepromSize { get; set; }

            public ushort EscRegisterSize { get; set; }

            public string CollectCoeOdOfSlaves { get; set; }

            public ushort AutomaticMaxCount { get; set; }

            public CollectSettings()
            {
                CollectProcessData = true;
                UseSdoInfoService = false;

                // 134 bytes plus the extension of 4 gives the 138-byte EEPROM read.
                EepromSize = 128 + 6;
                EscRegisterSize = 1024;

                AutomaticMaxCount = MaxSerializeLevel;
            }

            /// <summary>
            /// Decides by fixed address. Null or empty selects none and * selects all; otherwise a
            /// semicolon list of single decimal addresses and inclusive ranges. Example: with
            /// 1001;1005-1010, addresses 1001 and 1007 match and 1004 does not. Items that fail to
            /// parse or hold more than one dash are ignored, and a reversed range such as 10-5
            /// matches nothing.
            /// </summary>
            public bool CollectCoeOdOfSlave(uint physAddress)
            {
                if (string.IsNullOrEmpty(CollectCoeOdOfSlaves))
                {
                    return false;
                }
                if (CollectCoeOdOfSlaves.Equals("*"))
                {
                    return true;
                }

                foreach (string range in CollectCoeOdOfSlaves.Split(';'))
                {
                    string[] rangePart = range.Split('-');
                    if (rangePart.Length <= 2)
                    {
                        if (rangePart.Length == 2)
                        {
                            uint low, high;
                            if (uint.TryParse(rangePart[0].Trim(), out low) &&
                                uint.TryParse(rangePart[1].Trim(), out high) &&
                                physAddress >= low &&
                                physAddress <= high)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            uint addr;
                            if (uint.TryParse(rangePart[0].Trim(), out addr) &&
                                physAddress == addr)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Envelope for a serialized list: the element type's full name plus each element's
        /// serialized text.
        /// </summary>
        public class StringCollection
        {
            public string Name { get; set; }

            public List<string> Data { get; set; }
        }

        /// <summary>
        /// Envelope for an object: its type's full name plus pairs of member name and serialized
        /// member text.
        /// </summary>
        public class ComplexType
        {
            public string Name { get; set; }

            public List<EcConfiguration.KeyValue<string, string>> Data { get; set; }
        }
        #endregion
    }
}
