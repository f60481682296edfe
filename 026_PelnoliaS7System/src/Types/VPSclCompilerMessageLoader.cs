/*
 * Caches SCL compiler message text per language id, read from SclCompilerMessages.inc in that
 * language's folder. GetMessageDefinitions loads a language the first time it is asked for and
 * then returns the cached StringBuilder itself. That means changes a caller makes to the builder
 * show up for every later caller.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.S7System.Types
{
    internal static class VPSclCompilerMessageLoader
    {
        private const string MessageFileName = "SclCompilerMessages.inc";
        private static readonly Dictionary<int, StringBuilder> MessageDefinitions;

        static VPSclCompilerMessageLoader()
        {
            MessageDefinitions = new Dictionary<int, StringBuilder>();  //Key: LanguageId; Value: MessageDefinitions for this Language;
        }

        /// <summary>
        /// Once Init has run, the key always exists, so the fallback to a new empty builder is only
        /// reached if Init throws before adding it.
        /// </summary>
        public static StringBuilder GetMessageDefinitions(int language)
        {
            if (!MessageDefinitions.ContainsKey(language))
            {
                Init(language);
            }
            StringBuilder retVal;
            if (MessageDefinitions.TryGetValue(language, out retVal))
            {
                return retVal;
            }
            return new StringBuilder();
        }

        public static StringBuilder GetMessageDefinitions(VPLanguageItem language)
        {
            return GetMessageDefinitions(language.Key);
        }

        /// <summary>
        /// The empty builder is added before the folder is checked, so a language with no folder
        /// stays cached as empty and is not loaded again. Calling Init directly for a key that is
        /// already loaded appends the file a second time.
        /// </summary>
        internal static void Init(int key)
        {
            if (!MessageDefinitions.ContainsKey(key))
            {
                MessageDefinitions.Add(key, new StringBuilder());
            }

            //look in language folder of the given language
            var languageFolder = Path.Combine(VPFileManager.Instance.BasePathToLanguageFiles, key.ToString(CultureInfo.InvariantCulture));

            if (VPFileManager.Instance.ExistsDirectory(languageFolder))
            {
                var istr = VPFileManager.Instance.LoadFile(Path.Combine(languageFolder, MessageFileName));
                using (var reader = new StreamReader(istr, VPEncodings.UiEncoding))
                {
                    var line = reader.ReadLine();
                    // Reads line by line until ReadLine returns null or the stream ends.
                    // AppendLine writes Environment.NewLine after each line, so the original line
                    // endings are not kept.
                    while (line != null)
                    {
                        MessageDefinitions[key].AppendLine(line);
                        if (reader.EndOfStream)
                        {
                            break;
                        }
                        line = reader.ReadLine();
                    }
                }
            }
        }
    }
}
