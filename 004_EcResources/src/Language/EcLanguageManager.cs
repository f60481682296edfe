namespace EcResources.Language
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    /// <summary>
    /// Singleton that holds the languages and the texts of the active language. The languages come
    /// from the embedded resource "Language.Languages.xml"; the texts of a language from every
    /// embedded "Language" resource whose name matches its FileFilter. A text that the active
    /// language lacks comes from its FallBack language; an id found in neither gives "Text [id]".
    /// </summary>
    public class EcLanguageManager
    {
        #region Static Fields

        private static EcLanguageManager _instance;

        #endregion

        #region Fields

        private readonly object _lock = new object();

        private readonly Dictionary<int, EcLanguageText> _texts = new Dictionary<int, EcLanguageText>();

        private EcLanguageItem _activeLanguageKey;

        #endregion

        #region Constructors and Destructors

        private EcLanguageManager()
        {
            this.Languages = new List<EcLanguageItem>();
            this.LangParIndex = new EcLangParIndex();
            this.Init();
        }

        #endregion

        #region Enums

        /// <summary>
        /// Ids of product texts. The texts of the transitions follow EcProductResLangParTransitionIp
        /// in the order of EcSlaveCfgInitCmd.ETransition (IP, PS, PI, ... SS).
        /// </summary>
        public enum EcProductResLangItemIndex
        {
            EcProductResLangParTransitionIp = 7310,

            EcProductResLangParInitCmdObjAccessNone = 7330,

            EcProductResLangParInitCmdObjAccessReadWrite = 7331,

            EcProductResLangInitCmdDlgMsgDelInitCmd = 7340,
        }

        #endregion

        #region Static Properties

        public static EcLanguageManager Instance
        {
            get { return _instance ?? (_instance = new EcLanguageManager()); }
        }

        /// <summary>
        /// The folder of this assembly, without a trailing separator.
        /// </summary>
        public static string StartDirectory
        {
            get { return Path.GetDirectoryName(typeof(EcLanguageManager).Assembly.Location); }
        }

        #endregion

        #region Public Properties

        public List<EcLanguageItem> Languages { get; private set; }

        public EcLangParIndex LangParIndex { get; private set; }

        /// <summary>
        /// Setting a language loads its texts. Null keeps the current language (the host passes null
        /// when its language is not listed).
        /// </summary>
        public EcLanguageItem ActiveLanguageKey
        {
            get { return this._activeLanguageKey; }
            set
            {
                if (value == null)
                {
                    return;
                }
                this._activeLanguageKey = value;
                this.LoadTexts();
            }
        }

        public EcLanguageText this[int id]
        {
            get
            {
                lock (this._lock)
                {
                    EcLanguageText text;
                    if (this._texts.TryGetValue(id, out text))
                    {
                        return text;
                    }
                }
                return new EcLanguageText { Id = id, Text = string.Format("Text [{0}]", id) };
            }
        }

        #endregion

        #region Public Methods

        public string GetText(long id)
        {
            return this[(int)id].Text;
        }

        /// <summary>
        /// Reads the language list once and makes the first language active while none is. Further
        /// calls change nothing.
        /// </summary>
        public void Init()
        {
            if (this.Languages.Count == 0)
            {
                this.Languages = ReadLanguages();
            }
            if (this._activeLanguageKey == null && this.Languages.Count > 0)
            {
                this.ActiveLanguageKey = this.Languages[0];
            }
        }

        #endregion

        #region Methods

        private static List<EcLanguageItem> ReadLanguages()
        {
            var languages = new List<EcLanguageItem>();
            var stream = EcResourcesHelper.GetEmbeddedResourceStream("Language", "Languages.xml");
            if (stream == null)
            {
                return languages;
            }
            using (XmlReader xml = XmlReader.Create(stream))
            {
                xml.MoveToContent();
                while (xml.Read())
                {
                    if (xml.NodeType != XmlNodeType.Element || xml.Name != "Language")
                        continue;
                    languages.Add(
                        new EcLanguageItem
                            {
                                Key = uint.Parse(xml.GetAttribute("Key"), CultureInfo.InvariantCulture),
                                Name = xml.GetAttribute("Name"),
                                Image = xml.GetAttribute("Image"),
                                FallBack = uint.Parse(xml.GetAttribute("FallBack") ?? "0", CultureInfo.InvariantCulture),
                                FileFilter = xml.GetAttribute("FileFilter")
                            });
                }
            }
            return languages;
        }

        /// <summary>
        /// Reads the fallback language's texts first, so the active language's own texts replace
        /// them. A fallback chain ends at a language already read.
        /// </summary>
        private void LoadTexts()
        {
            var chain = new List<EcLanguageItem>();
            var language = this._activeLanguageKey;
            while (language != null && !chain.Contains(language))
            {
                chain.Insert(0, language);
                var fallBack = language.FallBack;
                language = fallBack == 0 ? null : this.Languages.FirstOrDefault(item => item.Key == fallBack);
            }
            lock (this._lock)
            {
                this._texts.Clear();
                foreach (var item in chain)
                {
                    this.ReadTexts(item.FileFilter);
                }
            }
        }

        private void ReadTexts(string fileFilter)
        {
            if (string.IsNullOrEmpty(fileFilter))
            {
                return;
            }
            const string Prefix = "EcResources.Language.";
            var pattern = new Regex("^" + Regex.Escape(fileFilter).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
            foreach (var name in EcResourcesHelper.GetEmbeddedResourceNames().Where(n => n.StartsWith(Prefix)))
            {
                var resourceName = name.Substring(Prefix.Length);
                if (!pattern.IsMatch(resourceName))
                    continue;
                using (XmlReader xml = XmlReader.Create(EcResourcesHelper.GetEmbeddedResourceStream("Language", resourceName)))
                {
                    xml.MoveToContent();
                    while (xml.Read())
                    {
                        int id;
                        if (xml.NodeType != XmlNodeType.Element || !int.TryParse(xml.GetAttribute("Id"), out id))
                            continue;
                        this._texts[id] = new EcLanguageText { Id = id, Text = xml.GetAttribute("Text") ?? string.Empty };
                    }
                }
            }
        }

        #endregion

        #region EcLangParIndex Class

        /// <summary>
        /// Ids of parameter value texts.
        /// </summary>
        public class EcLangParIndex
        {
            public readonly int ParBooleanFalse = 7300;

            public readonly int ParBooleanTrue = 7301;
        }

        #endregion
    }
}
