namespace EcResources
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    using EcResources.Language;

    /// <summary>
    /// Singleton of OEM key/value settings. Items load during construction with language tag
    /// "1033".
    /// </summary>
    public class EcOemDataManager
    {
        #region Static Fields

        private static EcOemDataManager _instance;

        #endregion

        #region Fields

        private EcOemDataManager()
        {
            // The tag must be set before LoadItems, because loading uses it to choose the
            // lcid-specific overrides.
            this._languageTag = "1033";
            this.LoadItems();
        }

        private Dictionary<string, string> _items;

        private string _languageTag;

        #endregion

        #region Static Properties

        public static EcOemDataManager Instance
        {
            get { return _instance ?? (_instance = new EcOemDataManager()); }
        }

        #endregion

        #region Properties

        public static string OemDirectory
        {
            get
            {
                return EcLanguageManager.StartDirectory + Path.DirectorySeparatorChar + "OEM" + Path.DirectorySeparatorChar;
            }
        }

        public string this[string id]
        {
            get { return this.Get(id); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads every item from its source, which discards any values changed through Set.
        /// </summary>
        public void SetLanguage(string languageTag)
        {
            this._languageTag = languageTag;
            this.LoadItems();
        }

        #endregion

        #region Methods

        /// <summary>
        /// When the OEM file exists, the embedded defaults are not read, even if the file cannot be
        /// opened or parsed.
        /// </summary>
        private void LoadItems()
        {
            var oemDataFile = OemDirectory + "OemData.xml";
            if (Directory.Exists(OemDirectory) && File.Exists(oemDataFile))
            {
                Stream inStream = null;
                try
                {
                    inStream = File.OpenRead(oemDataFile);
                    this.LoadItems(inStream);
                }
                catch (Exception)
                {
                    this._items = new Dictionary<string, string>();
                }
                finally
                {
                    if (inStream != null)
                    {
                        inStream.Close();
                    }
                }
            }
            else
            {
                Stream inStream = EcResourcesHelper.GetEmbeddedResourceStream("Others", "OemData.xml");
                if (inStream != null)
                {
                    this.LoadItems(inStream);
                }
            }
        }

        /// <summary>
        /// The first element for an id is kept whatever its lcid. A later element replaces it only
        /// when its lcid equals the tag. For example, "Title"="A" followed by "Title"="B" with lcid
        /// "1031" gives "B" under tag "1031" and "A" under "1033".
        /// </summary>
        private void LoadItems(Stream inStream)
        {
            // Each load starts from a new dictionary, so entries from the previous load do not
            // carry over.
            this._items = new Dictionary<string, string>();
            try
            {
                using (XmlReader xml = XmlReader.Create(inStream))
                {
                    xml.MoveToContent();
                    while (xml.Read())
                    {
                        if (xml.NodeType != XmlNodeType.Element)
                            continue;
                        var itemId = xml.GetAttribute("id");
                        var itemText = xml.GetAttribute("text");
                        var itemLcid = xml.GetAttribute("lcid");
                        if (string.IsNullOrEmpty(itemId) || string.IsNullOrEmpty(itemText))
                            continue;
                        if (!this._items.ContainsKey(itemId))
                            this._items[itemId] = itemText;
                        else if (itemLcid != null && this._languageTag.Equals(itemLcid))
                            this._items[itemId] = itemText;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Returns the entry with the given id.
        /// <para> </para>
        /// If no entry with the given id exists or the value is null or empty the id itself is returned.
        /// </summary>
        /// <param name="id">
        /// The key of the texts to search for
        /// </param>
        /// <returns>
        /// The value of the corresponding entry or the entryId if none was found.
        /// </returns>
        public string Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }

            return !this._items.ContainsKey(id) ? id : this._items[id];
        }

        public bool GetAsBool(string id)
        {
            // The comparison is exact and case-sensitive, so "true" gives false. A missing id
            // returns the id itself, which gives false unless the id is "True".
            return Get(id).Equals("True");
        }

        public int GetAsInt(string id)
        {
            int result;
            // A missing or non-numeric value gives 0. Because a missing id returns itself,
            // GetAsInt("5") with no entry gives 5.
            if (int.TryParse(Get(id), out result))
                return result;
            return 0;
        }

        /// <summary>
        /// Sets the entry with the given id.
        /// <para> </para>
        /// If no entry with the given id exists it will be added.
        /// <para> </para>
        /// Entries with an empty key are ignored.
        /// </summary>
        /// <param name="id">
        /// The key of the texts to search for
        /// </param>
        /// <param name="value">
        /// The new value of the entry.
        /// </param>
        public void Set(string id, string value)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            if (!this._items.ContainsKey(id))
            {
                this._items.Add(id, value);
            }
            else
            {
                this._items[id] = value;
            }
        }

        /// <summary>
        /// Replaces all variables defined in the text (as e.g. @user) with the corresponding values.
        /// </summary>
        /// <param name="text">
        /// Text to process.
        /// </param>
        /// <returns>
        /// Processed text.
        /// </returns>
        public string ReplaceVariables(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // shortcut: all variables start with "@"
            if (!text.Contains("@"))
            {
                return text;
            }

            // Items are replaced in dictionary order with plain substring matching. With keys
            // "user" and "username", "@username" may become the value of "user" followed by
            // "name". A value that itself contains "@" can be changed by later items.
            return
                this._items.Aggregate(
                    text, (current, item) => current.Replace("@" + item.Key, item.Value));
        }
    }

    public class EcResourcesHelper
    {
        #region Public Methods

        /// <summary>
        /// The manifest name is "EcResources.&lt;section&gt;.&lt;resource&gt;", for example
        /// "EcResources.Others.OemData.xml". Returns null when no resource has that name.
        /// </summary>
        public static Stream GetEmbeddedResourceStream(string sectionName, string resourceName)
        {
            var name = "EcResources." + sectionName + "." + resourceName;
            var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            return stream;
        }

        public static string[] GetEmbeddedResourceNames()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
        }

        #endregion
    }
}
