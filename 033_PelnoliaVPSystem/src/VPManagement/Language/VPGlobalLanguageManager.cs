using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement.Logging;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// Provides global language management access. Uses a singleton instance pattern.
    /// </summary>
    public class VPGlobalLanguageManager : VPNotificateLanguageManager{

        #region Globale Instance
        /// <summary>
        /// ExecutionAndPublication guarantees the constructor, which loads the dictionary through
        /// the base class, runs only once even under concurrent first access.
        /// </summary>
        private static readonly Lazy<IVPLanguageManager> LazyInstance =
            new Lazy<IVPLanguageManager>(() => new VPGlobalLanguageManager(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Enthält den globale Sprachmanager Verweis.
        /// </summary>
        public static IVPLanguageManager Instance{
            get { return LazyInstance.Value; }
        }
        #endregion

        #region Constructor

        private VPGlobalLanguageManager()
        {
        }
        #endregion

        public override VPLanguageTextItem this[int id]
        {
            get
            {
                VPLanguageTextItem item;

                // The lock keeps a lookup from seeing the dictionary while a language switch is
                // reloading it.
                lock (DictionaryLoadLock)
                {
                    if (!TextDictionary.ContainsKey(id))
                    {
                        // Unknown ids yield a new placeholder item marked IsNonExisting, e.g. id
                        // 42 gives "Text [42]"; it is not stored, so it never updates when a later
                        // load adds that id.
                        item = new VPLanguageTextItem();
                        item.Text = String.Format("Text [{0}]", id);
                        item.Id = id;
                        item.IsNonExisting = true;
                    }
                    else
                    {
                        item = TextDictionary[id];
                    }
                }

                return item;
            }
        }
        
        /// <summary>
        /// (re)loads the dictionary with all entries that are available in all languages.
        /// </summary>
        protected override void LoadDictionary(){

            // Unlike the base class this loads every xml file in the language folder, so ids are
            // not limited to one MinID/MaxID range.
            lock (DictionaryLoadLock){
                if (TextDictionary == null)
                    TextDictionary = new Dictionary<int, VPLanguageTextItem>();

                var fileDirectory = Path.Combine(VPFileManager.Instance.BasePathToLanguageFiles, ActiveLanguageKey.Key.ToString(CultureInfo.InvariantCulture));
                // A missing folder for the active language leaves the previous texts in place.
                if (!Directory.Exists(fileDirectory)){ return; }

                foreach (var languageFilePath in Directory.EnumerateFiles(fileDirectory, "*.xml", SearchOption.TopDirectoryOnly)){
                    LoadLanguageFileIntoTextDictionary(languageFilePath);
                }
            }
        }

        /// <summary>
        /// Gets the Text for a given Id of the language resource file.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The Text</returns>
        public override string GetText(int id)
        {
            return this[id].Text;
        }
        
        /// <summary>
        /// Loads a single langauge file collecting all language items into the text dictionary.
        /// </summary>
        /// <param name="languageFilePath"></param>
        private void LoadLanguageFileIntoTextDictionary(string languageFilePath)
        {
            var doc = VPFileManager.Instance.LoadXDocument(languageFilePath);
            // A file with empty MinID and MaxID covers all ids and is skipped here, since this
            // manager already collects every file.
            if (doc.XPathSelectElement("//items[@MinID='' and @MaxID='']") != null)
                return;//we arrived to origin because all language resources will be found here

            //fill TextDictionary
            var items = doc.Descendants("items").Descendants("item").ToList();
            foreach (var item in items){
                // int.Parse and the attribute lookups throw on an item without a numeric id or a
                // text attribute, aborting the load of the remaining files.
                var itemId = int.Parse(item.Attribute("id").Value);
                var text = item.Attribute("text").Value;

                VPLanguageTextItem textItem;

                // Existing items are updated in place so bindings holding them receive the new
                // text through property change.
                if (TextDictionary.TryGetValue(itemId, out textItem))
                {
                    textItem.Text = text;
                }
                else
                {
                    TextDictionary.Add(itemId, new VPLanguageTextItem { Id = itemId, Text = text });
                }
                
            }
        }
    }
}
