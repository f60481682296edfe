/*
 * Loads token texts per language from an embedded XML template and keeps them in one static
 * dictionary, keyed by language id and then by EVPS7Token. GetTokenDefinitions starts the load on
 * first use through Init, which runs LoadXml and then Parse. If the document cannot be loaded, the
 * cache stays null. Each later call then tries the load again and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using Pelnolia.S7System.Contracts.Enumeration;
using Pelnolia.VPSystem.VPManagement;

namespace Pelnolia.S7System.Types
{
    internal static class VPS7TokenDefinitionsLoader
    {
        private const string TokenDefinitionsFile = "Templates/TokenDefinitions.xml";
        private static Dictionary<uint, Dictionary<EVPS7Token, string>> _tokenDefinitions;

        /// <summary>
        /// The enum value is cast to uint so it can match the langId attributes read from the XML.
        /// An unknown language returns null, not an empty dictionary.
        /// </summary>
        public static Dictionary<EVPS7Token, string> GetTokenDefinitions(EVPMnemonicId langId)
        {
            if (_tokenDefinitions == null)
            {
                Init();
            }
            Dictionary<EVPS7Token, string> retVal;
            if (_tokenDefinitions != null && _tokenDefinitions.TryGetValue((uint)langId, out retVal))
            {
                return retVal;
            }
            return null;
        }

        internal static void Init()
        {
            Parse(LoadXml());
        }

        internal static XDocument LoadXml()
        {
            return VPFileManager.Instance.LoadXDocument(TokenDefinitionsFile, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Expects elements at tokenDefinitions/tokens, each with a numeric langId and child token
        /// elements that carry id and text. A repeated langId overwrites the earlier one. A
        /// repeated token id within one language makes ToDictionary throw. An attribute that is
        /// missing fails when .Value is read.
        /// </summary>
        internal static void Parse(XDocument xDoc)
        {
            if (xDoc == null)
            {
                return;
            }

            _tokenDefinitions = new Dictionary<uint, Dictionary<EVPS7Token, string>>();
            foreach (var xElem in xDoc.XPathSelectElements("tokenDefinitions/tokens"))
            {
                var langId = uint.Parse(xElem.Attribute("langId").Value);
                _tokenDefinitions[langId] = xElem.Elements("token").Select(xElement =>
                    {
                        // The cast accepts any int, so Enum.IsDefined is what rejects ids outside
                        // EVPS7Token. Those ids throw OverflowException and stop the whole parse.
                        var token = (EVPS7Token) int.Parse(xElement.Attribute("id").Value);
                        if (!Enum.IsDefined(typeof (EVPS7Token), token))
                        {
                            throw new OverflowException();
                        }
                        return new {Token = token, Text = xElement.Attribute("text").Value};
                    }).ToDictionary(kvp => kvp.Token, kvp => kvp.Text);
            }
        }
    }
}
