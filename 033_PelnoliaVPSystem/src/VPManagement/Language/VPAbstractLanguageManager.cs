using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPTypes.Extension;

namespace Pelnolia.VPSystem.VPManagement.Language
{
    /// <summary>
    /// abstract LanguageManager, providing basic dictionary functions
    /// </summary>
    public abstract partial class VPAbstractLanguageManager : VPObject, IVPCommandExecuter, IVPCommandsProvider, IVPCommandExecuteProvider, IVPLanguageManager{

        private VPLanguageItem _activeLanguageKey;

        #region inits bound properties

        /// <summary>
        /// Checks whether the given command can be executed.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        /// <returns>Returns if the command can be executed.</returns>
        public bool CanExecuteCommand(IVPCommand command, object parameter){
            if (command != null){
                // The command for the already active language is disabled; command names are
                // language keys in invariant culture, e.g. "1031".
                if (_activeLanguageKey.Key.ToString(CultureInfo.InvariantCulture) == command.Identifier.Name){
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        public void ExecuteCommand(IVPCommand command, object parameter)
        {
            if (command != null)
            {
                foreach (var langItems in VPLanguageManager.Instance.Languages)
                {
                    // A command whose name matches no listed language does nothing.
                    if (langItems.Key.ToString(CultureInfo.InvariantCulture) == command.Identifier.Name){
                        VPLanguageManager.Instance.ActiveLanguageKey = langItems;
                        return;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Handles the registered language changed event
        /// </summary>
        /// <param name="newLanguage"></param>
        protected virtual void OnLanguageChanged(VPLanguageItem newLanguage) {
            ActiveLanguageKey = newLanguage;
        }

        #region Method=>Protected Abstract Properties

        protected abstract IVPLanguageManager Parent { get; }

        #endregion
                
        #region Properties=>Protected

        protected readonly object DictionaryLoadLock = new object();
        /// <summary>
        /// The loaded language text items by their id
        /// </summary>
        protected Dictionary<int, VPLanguageTextItem> TextDictionary { get; set; }

        /// <summary>
        /// Gets or sets the defined minimum language id
        /// </summary>
        protected int MinId { get; set; }

        /// <summary>
        /// Gets or sets the defined maximum language id
        /// </summary>
        protected int MaxId { get; set; }
        #endregion

        #region Properties (Interface IVPLanguageHandling)

        /// <summary>
        /// Gets or sets an available Language
        /// </summary>
        public Collection<VPLanguageItem> Languages { get; set; }

        /// <summary>
        /// Gets or sets the Docuemnt
        /// </summary>
        public string DocumentName { get; set; }

        #endregion

        /// <summary>
        /// Gets the language text item with the given id from text dictionary. If the id was not found forward to parent (global) language manager.
        /// </summary>
        /// <param name="id">The ID of the expected language text item.</param>
        public virtual VPLanguageTextItem this[int id]{
            get{
                lock (DictionaryLoadLock)
                {
                    // With MinId and MaxId both at 0 before any load, only id 0 is looked up
                    // locally and everything else goes to the parent.
                    if (id >= MinId && id <= MaxId)
                    {
                        if (TextDictionary.ContainsKey(id)) {
                            return TextDictionary[id];
                        }
                    }
                    else if (Parent != null)
                    {
                        // An in-range id that is missing locally is not forwarded; only
                        // out-of-range ids reach the parent.
                        return Parent[id];
                    }
                    //text not found
                    return new VPLanguageTextItem { Text = String.Format("Text [{0}]", id), Id = id, IsNonExisting = true };
                }
            }
        }

        /// <summary>
        /// Gets or sets the active language key
        /// </summary>
        public virtual VPLanguageItem ActiveLanguageKey
        {
            get {
                //in case this is owner of active language manager gets ActiveLanguageKey
                //we fill _activelanguagekey from global Language manager (but ony if we aren't the owner)
                if (_activeLanguageKey == null) {
                    // The main manager must not read itself while its key is unset, which would
                    // recurse through its own Instance.
                    if (VPLanguageManager.Instance != this)
                        ActiveLanguageKey = VPLanguageManager.Instance.ActiveLanguageKey;
                    else
                        return _activeLanguageKey;
                }
                return _activeLanguageKey;
            }
            set {
                // Assigning the same key again skips the reload and notification; value must not
                // be null while a key is set.
                if (_activeLanguageKey == null || _activeLanguageKey.Key != value.Key) {
                    _activeLanguageKey = value;
                    if (_activeLanguageKey != null) {
                        LoadDictionary();
                    }
                    this.RaisePropertyChanged(p => p.ActiveLanguageKey);
                }
            }
        }

        /// <summary>
        /// Method toreload the dictionary
        /// </summary>
        protected virtual void LoadDictionary(){

            lock (DictionaryLoadLock){

                if (TextDictionary == null)
                    TextDictionary = new Dictionary<int, VPLanguageTextItem>();

                if (ActiveLanguageKey == null)
                    return; // no active language available

                //combine path for a document with id
                var filePath = Path.Combine(Path.Combine(VPFileManager.Instance.BasePathToLanguageFiles, ActiveLanguageKey.Key.ToString(CultureInfo.InvariantCulture)), DocumentName);
                var doc = VPFileManager.Instance.LoadXDocument(filePath);

                if (doc == null){
                    VPLoggingFunctions.Write(this, "LanguageFile not found! Path: " + filePath, VPLogCategory.Error);
                    return;
                }
                if (doc.Root == null){
                    VPLoggingFunctions.Write(this, "LanguageFile not valid! Path: " + filePath, VPLogCategory.Error);
                    return;
                }

                // Holen der Ober und Untergrenze
                foreach (var attribute in doc.Root.Attributes()){
                    if (attribute.Name == "MinID")
                        MinId = attribute.Value == string.Empty ? int.MinValue : Convert.ToInt32(attribute.Value);

                    if (attribute.Name == "MaxID")
                        MaxId = attribute.Value == string.Empty ? int.MaxValue : Convert.ToInt32(attribute.Value);
                }

                //fill TextDictionary
                var items = doc.Descendants("items").Descendants("item").ToList();
                foreach (var item in items){
                    var itemId = int.Parse(item.Attribute("id").Value);
                    var text = item.Attribute("text").Value;
                    VPLanguageTextItem textItem;
                    // Existing items are updated in place so bindings and callers holding them see
                    // the new text.
                    if (TextDictionary.TryGetValue(itemId, out textItem))
                    {
                        textItem.Text = text;
                    }
                    else
                    {
                        TextDictionary.Add(itemId, new VPLanguageTextItem { Id = itemId, Text = text });
                    }
                }
            }//ende lock
        }

        #region Methode=>Public
        /// <summary>
        /// Gets the Text for a given Id of the language resource file.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The Text</returns>
        public virtual string GetText(int id){
            lock (DictionaryLoadLock){
                if (id >= MinId && id <= MaxId){
                    if (TextDictionary.ContainsKey(id)){
                        return TextDictionary[id].Text;
                    }
                }else if (Parent != null){
                    return Parent.GetText(id);
                }
                // Missing texts come back as "Text [id]", e.g. "Text [42]", which the overload
                // below relies on.
                return string.Format("Text [{0}]", id);
            }
        }

        /// <summary>
        /// Gets the Text for a given Id of the language resource file.
        /// special with default text, if Id don't founded.
        /// </summary>
        /// <param name="id">The LanguageTextItem ID.</param>
        /// <param name="defaultText">The default text to return if the language Item could not be found.</param>
        /// <returns>The LanguageText or default text.</returns>
        public virtual string GetText(int id, string defaultText) {
            lock (DictionaryLoadLock)
            {
                var text = GetText(id);
                // Detects a missing text by the placeholder format, so a real text equal to "Text
                // [id]" is also replaced by the default.
                if (text == string.Format(@"Text [{0}]", id))
                    return defaultText;
                return text;
            }
        }

        /// <summary>
        /// Gets the Text for a given Id of the language resource file. Does not forward to parents.
        /// </summary>
        /// <param name="id">The LanguageTextItem ID.</param>
        /// <returns>The LanguageText.</returns>
        public string GetTextExplicit(int id)
        {
            lock (DictionaryLoadLock)
            {
                if (TextDictionary == null)
                {
                    VPLoggingFunctions.Write(this, "No Languages! ID: " + id, VPLogCategory.Error);
                }
                else
                {
                    if (TextDictionary.ContainsKey(id))
                    {
                        return TextDictionary[id].Text;
                    }
                    // Only ids above 200000 are reported as missing; lower ids return the
                    // placeholder silently.
                    if (id > 200000)
                        VPLoggingFunctions.Write(this, "Text not found! ID: " + id, VPLogCategory.Warn);
                }
                // Hack, zum finden von noch nicht ersetzen Texten
                return string.Format(@"Text [{0}]", id);
            }
        }

        /// <summary>
        /// Gets the CultureInfo of the current Active Language.
        /// </summary>
        /// <value>
        /// The CultureInfo of the current Active Language.
        /// </value>
        public CultureInfo ActiveCulture
        {
            get{
                // The language key must be a valid Windows locale id such as 1031 or 1033,
                // otherwise CultureInfo throws.
                return new CultureInfo(ActiveLanguageKey.Key);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the language manager is a project child or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the language manager is a project child; otherwise, <c>false</c>.
        /// </value>
        public override bool IsProjectChildren {
            get { return false; }
        }
        #endregion

        #region Command Interface

        /// <summary>
        /// Gets the main command.
        /// </summary>
        /// <value>
        /// The main command.
        /// </value>
        public IVPCommand MainCommand{
            get{ return Commands.FirstOrDefault(cmd => cmd.Identifier.IsMainCommand); }
        }

        private IVPCommands _commands;

        /// <summary>
        /// One command per loaded language, named by its language key as ExecuteCommand expects.
        /// </summary>
        public IVPCommands Commands{
            get{
                if (_commands == null && Languages != null){
                    var commands = new VPCommands();
                    foreach (var language in Languages){
                        var command = new VPCommand(this);
                        command.Identifier.Name = language.Key.ToString(CultureInfo.InvariantCulture);
                        command.Title.CaptionId = language.CaptionId;
                        commands.Add(command);
                    }
                    _commands = commands;
                }
                return _commands ?? new VPCommands();
            }
        }
        #endregion

    }
}
