/*
 * Converts between EVPS7Token ids and their text in the selected mnemonic language, German or
 * International, using dictionaries from VPS7TokenDefinitionsLoader. Setting SelectedMnemonic
 * caches the matching dictionary in _currentTokenDictionary and updates VPMnemonicManager.
 * GetToken, GetTokenId and the one-argument SubstituateMnemonics read this cache. The
 * "OtherMnemonic" methods look in the opposite language's dictionary instead. The static
 * constructor picks the first language from VPMnemonicManager, so the cache is filled before any
 * public member runs, unless that first value matches the field's default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.SettingsManagement;

namespace Pelnolia.S7System.Types
{
    /// <summary>
    /// This static class provide a collection of S7 tokens (inclusive: symbolic addresses and type keywords).
    /// Currenly it supports two lagnuages (Germand and International). Each mnemonic language provide his own tokens
    /// in a separate dictionary, which is loaded on demand. All used dictionaries
    /// are cached by this class till the program end.
    /// </summary>
    public static class VPS7TokenProvider
    {
        #region P U B L I C   S T A T I C   P R O P E R T I E S

        public static VPLanguageItem[] SupportedMnemonics { get; private set; }

        private static EVPMnemonicId _selectedMnemonic;

        public static EVPMnemonicId SelectedMnemonic
        {
            get { return _selectedMnemonic; }
            // Setting the same value again does nothing. Otherwise the first dynamic event handler
            // runs, then the field, the cached dictionary and VPMnemonicManager are updated in
            // that order. The finally block always calls the second handler with success, which is
            // false if any step threw. Because _selectedMnemonic is assigned before
            // GetTokenDictionary runs, a value that is not supported is stored before the
            // NotSupportedException is thrown.
            set
            {
                if (_selectedMnemonic != value)
                {
                    var success = false;
                    try
                    {
                        VPDynamicEventManager.Instance.InvokeHandler("{3A93DFFA-BAF0-476A-833A-AEBF7A56426C}");
                        _selectedMnemonic = value;
                        _currentTokenDictionary = GetTokenDictionary(value);
                        VPMnemonicManager.ActiveMnemonicId = (int)_selectedMnemonic;
                        success = true;
                    }
                    finally
                    {
                        VPDynamicEventManager.Instance.InvokeHandler("{7C66C459-D46D-4AB2-A649-614BD425B2E1}", success);
                    }
                }
            }
        }

        #endregion


        #region P U B L I C   S T A T I C   O P E R A T I O N S

        /// <summary>
        /// Only German and International are accepted, and any other value throws. The result can
        /// be null when the loader has no definitions for that language.
        /// </summary>
        public static Dictionary<EVPS7Token, string> GetTokenDictionary(EVPMnemonicId mnemonicId)
        {
            switch (mnemonicId)
            {
                case EVPMnemonicId.German:
                    return VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.German);
                case EVPMnemonicId.International:
                    return VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.International);
                default:
                    throw new NotSupportedException("SelectedMnemonic " + mnemonicId + " is not supported.");
            }
        }

        /// <summary>
        /// Enum.TryParse on the numeric string accepts any integer, so it falls back to
        /// International only when parsing fails. The value is then assigned through the property
        /// setter. If the parsed value equals the default value of _selectedMnemonic, the change
        /// check skips the load, _currentTokenDictionary stays null, and GetToken returns its
        /// defaultToken.
        /// </summary>
        static VPS7TokenProvider()
        {
            SupportedMnemonics = new [] {
                new VPLanguageItem { CaptionId = 1031, Key = 1031, Name = "German" },
                new VPLanguageItem { CaptionId = 1033, Key = 1033, Name = "International" }
            };
            EVPMnemonicId defaultMnemonic;
            if (!Enum.TryParse((VPMnemonicManager.ActiveMnemonicId).ToString(CultureInfo.InvariantCulture), true, out defaultMnemonic))
            {
                defaultMnemonic = EVPMnemonicId.International;
            }
            SelectedMnemonic = defaultMnemonic;
        }

        /// <summary>
        /// A missing id and an empty stored text both fall back to defaultToken, so callers cannot
        /// tell them apart.
        /// </summary>
        public static string GetToken(EVPS7Token id, string defaultToken = "")
        {
            var retVal = string.Empty;
            if (_currentTokenDictionary != null)
            {
                retVal = GetToken(id, _currentTokenDictionary);
            }
            return string.IsNullOrEmpty(retVal) ? defaultToken : retVal;                        
        }

        /// <summary>
        /// Looks in International when German is selected. For any other selection except None, it
        /// looks in German.
        /// </summary>
        public static string GetTokenInOtherMnemonic(EVPS7Token id, string defaultToken = "")
        {
            if (_selectedMnemonic == EVPMnemonicId.None)
            {
                return defaultToken;
            }
            var retVal = string.Empty;
            var dictionaryToCheck = (_selectedMnemonic == EVPMnemonicId.German)
                                        ? VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.International)
                                        : VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.German);
            if (dictionaryToCheck != null)
            {
                retVal = GetToken(id, dictionaryToCheck);
            }
            return string.IsNullOrEmpty(retVal) ? defaultToken : retVal;
        }

        /// <summary>
        /// This is a reverse lookup by exact, case-sensitive text. Text that is not found maps to
        /// EVPS7Token.Default.
        /// </summary>
        public static EVPS7Token GetTokenId(string token)
        {
            return _currentTokenDictionary != null ? GetTokenId(token, _currentTokenDictionary) : EVPS7Token.Default;
        }

        public static EVPS7Token GetTokenIdInOtherMnemonic(string token)
        {
            if (_selectedMnemonic == EVPMnemonicId.None)
            {
                return EVPS7Token.Default;
            }
            var dictionaryToCheck = (_selectedMnemonic == EVPMnemonicId.German)
                                                   ? VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.International)
                                                   : VPS7TokenDefinitionsLoader.GetTokenDefinitions(EVPMnemonicId.German);
            return dictionaryToCheck != null ? GetTokenId(token, dictionaryToCheck) : EVPS7Token.Default;
        }

        public static EVPS7Token[] SubstituateMnemonics(string[] mnemonicTokens)
        {
            return SubstituateMnemonics(mnemonicTokens, SelectedMnemonic);
        }

        /// <summary>
        /// Null or empty input returns a one-element array holding the enum's zero value, not an
        /// empty array. The cached dictionary is used when mnemonicId matches the selected
        /// language. Otherwise the other dictionary is loaded, which throws for languages that are
        /// not supported. Every token after the first skips the first dictionary entry in
        /// enumeration order, so that entry can only match position 0.
        /// </summary>
        public static EVPS7Token[] SubstituateMnemonics(string[] mnemonicTokens, EVPMnemonicId mnemonicId)
        {
            if (mnemonicTokens == null || mnemonicTokens.Length == 0)
            {
                return new EVPS7Token[1];
            }

            var retVal = new EVPS7Token[mnemonicTokens.Length];
            var dictionary = _currentTokenDictionary;

            if (mnemonicId != SelectedMnemonic)
            {
                dictionary = GetTokenDictionary(mnemonicId);
            }
            // loop over single tokens
            for (var i = 0; i < mnemonicTokens.Length; i++)
            {
                // get current token
                retVal[i] = GetTokenId(mnemonicTokens[i], dictionary, (i > 0) ? 1 : 0); // skip first dictionary entry, when not first token
            }
            return retVal;
        }

	    /// <summary>
	    /// Scans the values in the dictionary's enumeration order. If two ids share the same text,
	    /// the first one found wins.
	    /// </summary>
	    private static EVPS7Token GetTokenId(string token, Dictionary<EVPS7Token, string> dictionary)
        {
            var result = dictionary.Where(keyVal => keyVal.Value == token)
                    .Select(keyVal => new { TokenId = keyVal.Key, Token = keyVal.Value }).FirstOrDefault();
            return result?.TokenId ?? EVPS7Token.Default;
        }

	    /// <summary>
	    /// Like the overload above, but it skips skipOffset entries first. An offset of 0 gives the
	    /// same result as that overload.
	    /// </summary>
	    private static EVPS7Token GetTokenId(string token, Dictionary<EVPS7Token, string> dictionary, int skipOffset)
        {
            var result = dictionary.Skip(skipOffset).Where(keyVal => keyVal.Value == token)
                    .Select(keyVal => new { TokenId = keyVal.Key, Token = keyVal.Value }).FirstOrDefault();
            return result?.TokenId ?? EVPS7Token.Default;
        }

        // We will lookup the token dictionary just once for every single set
        // of tokens later, to spare some computing time over and over again.

        private static Dictionary<EVPS7Token, string> _currentTokenDictionary;

        private static string GetToken(EVPS7Token id, Dictionary<EVPS7Token, string> dictionary)
        {
            string retVal;
            return dictionary.TryGetValue(id, out retVal) ? retVal : string.Empty;
        }

        /// <summary>
        /// Only International maps to International; every other value, including None, maps to
        /// German.
        /// </summary>
        public static EVPSyntaxLanguage ToSyntaxLanguage(this EVPMnemonicId mnemonicId)
        {
            return mnemonicId == EVPMnemonicId.International ? EVPSyntaxLanguage.International : EVPSyntaxLanguage.German;
        }
        #endregion
    }
}
