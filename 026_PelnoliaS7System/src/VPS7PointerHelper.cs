/*
 * Converts 32-bit S7 area pointers to text of the form "P#<area> byte.bit", and finds and
 * normalizes pointer literals inside strings. The pointer is split into the area identifier in the
 * top byte, the byte address in bits 3 to 18 and the bit address in bits 0 to 2. Area names come
 * from GetNameOfType, with German (E/A) or international (I/Q) input and output mnemonics.
 * GetValidPointerStream checks a string against the requested mnemonic set. If only the other set
 * matches, it swaps the mnemonic, and it then returns just the matched pointer text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Pelnolia.S7System.Properties;

namespace Pelnolia.S7System
{
    public static class VPS7PointerHelper
    {
        #region 字段

        // Bits 0 - 2: Bit Address
        // Bits 3 - 18: Byte Address
        // Bits 24 - 31: Area Identifier
        private const uint P = 0x80000000;
        /// <summary>
        /// The area identifiers occupy the top byte, so pointer &amp; 0xff000000 can be compared
        /// directly with these constants.
        /// </summary>
        private const uint I = 0x81000000;
        private const uint Q = 0x82000000;
        private const uint M = 0x83000000;
        private const uint DBX = 0x84000000;
        private const uint DIX = 0x85000000;
        private const uint L = 0x86000000;
        private const uint V = 0x87000000;
        #endregion 字段

        /// <summary>
        /// Alternatives for the input and output area letters that are spliced into the pointer
        /// regex: E|A for German and I|Q for international notation.
        /// </summary>
        private const string PointerPartGerman = @"E|A";
        private const string PointerPartInternational = @"I|Q";

        /// <summary>
        /// Maps each mnemonic letter to its counterpart in the other notation. It is used both
        /// ways, and its keys are uppercase only.
        /// </summary>
        private static Dictionary<string, string> mnemonicCombinations = new Dictionary<string, string>() { { "A", "Q" }, { "Q", "A" }, { "E", "I" }, { "I", "E" } };

        /// <summary>
        /// 把指针值转化为指针字符串（可解析的形式）
        /// </summary>
        /// <param name="pointer"> </param>
        /// <returns> </returns>
        [Obsolete("Do not use", true)]
		public static string PointerToString(UInt32 pointer)
        {
            // Marked Obsolete with error set to true, so any call to this overload fails to
            // compile.
            string areaPointerReturn = string.Empty;
            uint areaType = pointer & 0xff000000; // Bit 24-31 Area Identifier   
            UInt16 byteAdr = (UInt16)((pointer >> 3) & 0xffff);// Bit 3-18 byte adress
            UInt16 bitAdr = (UInt16)(pointer & 7);
           
            if ((bitAdr <= 7)&& IsTypeValid(areaType))
            {
                //构造指针字符串
                areaPointerReturn = MakePointerStr
                    (VPS7PointerHelper.GetNameOfType(areaType), byteAdr,bitAdr);
            }
           
            //返回值
            return areaPointerReturn;
        }

        /// <summary>
        /// Worked example: 0x84000011 gives area 0x84000000 (DBX), byte (0x11 &gt;&gt; 3) = 2 and
        /// bit 0x11 &amp; 7 = 1, so the output is "P#DBX 2.1". For 0x81000000 with english false,
        /// the name is "E".
        /// </summary>
        public static bool PointerToString(UInt32 pointer, out string areaPointerReturn,bool english)
        {
            uint areaType = pointer & 0xff000000; // Bit 24-31 Area Identifier   
            UInt16 byteAdr = (UInt16)((pointer >> 3) & 0xffff);// Bit 3-18 byte adress
            UInt16 bitAdr = (UInt16)(pointer & 7);
            areaPointerReturn = "";
            if (bitAdr > 7)
            {
                return false;
            }
            // An area identifier outside the constants gives an empty name, and MakePointerStr
            // then returns just "byte.bit" with no "P#" prefix.
            areaPointerReturn = MakePointerStr(VPS7PointerHelper.GetNameOfType(areaType, english), byteAdr, bitAdr);
            return true;
        }

        public static bool IsValidPointer(uint pointer)
        {
            return (pointer & 0x07) <= 7 ? true : false;
        }
        public static bool IsValidPointerStream(string pointerVal, bool internationalMnemonic)
        {
            string pointerPart = internationalMnemonic? PointerPartInternational : PointerPartGerman;
            // Unanchored and case-insensitive, so it matches anywhere in the string. "P#" must be
            // followed either by an optional "DB n." part, an optional area mnemonic and
            // "byte.bit", or by an optionally '#'-prefixed quoted symbol. Digits may be separated
            // by single underscores. Example: with German mnemonics "P#E 1.0" matches, while with
            // international ones it does not.
            if(Regex.IsMatch(pointerVal, @"(P\#(\s*(DB\s*(\d(_?\d)*)\s*\.)?\s*(" + pointerPart + "|M|DBX|DIX|L|P|V)?\\s*((\\d(_?\\d)*))\\.((\\d(_?\\d)*))|\\#?\\\"([^\\\"])*(\\\"|$|\\n)))", RegexOptions.IgnoreCase)) 
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the pointer text that matches the requested notation. Input that matches neither
        /// notation comes back unchanged, or as "" when it is null or whitespace.
        /// </summary>
        public static string GetValidPointerStream(string pointerVal, bool internationalMnemonic)
        {
            if(!VPS7PointerHelper.IsValidPointerStream(pointerVal, internationalMnemonic))
            {
               
                // Tries the other notation next. If that fits, the string is rewritten into the
                // requested notation before extraction.
                bool invertedMnemonic = !internationalMnemonic;

                if (!VPS7PointerHelper.IsValidPointerStream(pointerVal, invertedMnemonic))
                {
                    if (!String.IsNullOrWhiteSpace(pointerVal))
                        return pointerVal;
                    else
                        return String.Empty;
                }
                else
                {
                    // Searches for the other notation's letters. Trace with internationalMnemonic
                    // true and input "P#E 4.2": the German check passes, the pattern is "(E|A)",
                    // "E" matches and is replaced by "I", and the final match returns "P#I 4.2".
                    string mnemonicPart = "(" + (invertedMnemonic ? VPS7PointerHelper.PointerPartInternational : VPS7PointerHelper.PointerPartGerman) + ")";

                    Match match = Regex.Match(pointerVal, mnemonicPart, RegexOptions.IgnoreCase);

                    // The regex ignores case but the table keys are uppercase, so a lowercase
                    // mnemonic is not swapped. Replace changes every occurrence of the matched
                    // letter in the string, not only the one in the mnemonic.
                    if (match.Success && mnemonicCombinations.ContainsKey(match.Value))
                    {
                        pointerVal = pointerVal.Replace(match.Value, mnemonicCombinations[match.Value]);
                    }
                }
            }

            
            // Runs the same pattern as IsValidPointerStream with the requested notation and keeps
            // only the matched substring. For example, "x := P#M 10.3;" yields "P#M 10.3".
            string pointerPart = internationalMnemonic ? PointerPartInternational : PointerPartGerman;

            
            Match m = Regex.Match(pointerVal, @"(P\#(\s*(DB\s*(\d(_?\d)*)\s*\.)?\s*(" + pointerPart + "|M|DBX|DIX|L|P|V)?\\s*((\\d(_?\\d)*))\\.((\\d(_?\\d)*))|\\#?\\\"([^\\\"])*(\\\"|$|\\n)))", RegexOptions.IgnoreCase);

            if (m.Success)
            {
                return m.Value;
            }
            else
            {
                // Reached when even the rewritten string does not match the requested notation.
                return String.Empty;
            }
        }
       
        #region 私有方法

        /// <summary>
        /// 生成字符串型指针值
        /// </summary>
        /// <param name="pointer"></param>
        /// <param name="byteAdr"></param>
        /// <param name="bitAdr"></param>
        /// <returns></returns>
        private static String MakePointerStr(String pointer, UInt16 byteAdr, UInt16 bitAdr)
        {
			
            // An empty area name leaves only the address, so unknown areas produce "byte.bit" with
            // no "P#" prefix.
            if (String.IsNullOrWhiteSpace(pointer))
            {
                return String.Format("{0}.{1}", byteAdr, bitAdr);
            }
            else
            {
                return String.Format("P#{0} {1}.{2}", pointer, byteAdr, bitAdr);
            }
        }

        /// <summary>
        /// Accepts exactly the eight area constants. Any other top-byte value, including one with
        /// lower bits set, is rejected.
        /// </summary>
        private static bool IsTypeValid(uint type)
        {
            switch(type)
            {
                case P: { return true; }                                               
                case I: { return true; }
                case Q: { return true; }
                case M: { return true; }
                case DBX: { return true; }
                case DIX: { return true; }
                case L: { return true; }
                case V: { return true; }
                default: { return false; }
            }            
        }

        /// <summary>
        /// 获取数据类型的名字
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static String GetNameOfType(uint type, bool english = false)
        {          
            // Only the input and output areas depend on the notation. An unknown identifier yields
            // "", which MakePointerStr turns into a bare "byte.bit".
            switch (type)
            {
                case P: { return "P"; }                      
                case I: { return english? "I" : "E"; }
                case Q: { return english ? "Q" : "A"; }
                case M: { return "M"; }
                case DBX: { return "DBX"; }
                case DIX: { return "DIX"; }
                case L: { return "L"; }
                case V: { return "V"; }
                default: { return ""; }
            }
        }        
        #endregion 私有方法
    }
}
