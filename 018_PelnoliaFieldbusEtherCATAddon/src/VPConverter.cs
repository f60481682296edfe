/*
 * Converts between number formats and text encodings for reading and naming system data block
 * files. Hex text parses to a long and back without padding, and DecToFoldername pads a list of
 * values into an eight-digit hex name. DecToHexSDB2003 joins two bytes into one hex string, which
 * HexToDec then reads as a 16-bit value with the high byte first. Parse and encoding failures are
 * caught and turned into 0 or an empty string rather than thrown, except in PelnoliaTime.
 */
using System;
using System.Globalization;
using System.Text;
using Pelnolia.S7System.S7Configuration;

namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    //*********************************************************************
    /// <summary>
    /// Klasse VPConverter
    /// </summary>
    //*********************************************************************
    internal sealed class VPConverter
    {
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Hex to dec.
        /// </summary>
        /// <param name="hexValue">The hex value.</param>
        /// <returns></returns>
        //*********************************************************************
        internal long HexToDec(string hexValue)
        {
            try
            {
                // HexNumber accepts hex digits with optional leading or trailing white space but
                // no "0x" prefix, so "1A" gives 26. Sixteen digits with the top bit set come back
                // negative: "ffffffffffffffff" gives -1.
                return (long.Parse(hexValue, NumberStyles.HexNumber));
            }
            catch (Exception)
            {
                // Null, empty, non-hex or too-long input all end here, so a bad string yields the
                // same 0 as the text "0".
                return 0;
            }
        }
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Dec to hex.
        /// </summary>
        /// <param name="decValue">The dec value.</param>
        /// <returns></returns>
        //*********************************************************************
        internal string DecToHex(long decValue)
        {
            // The result has lowercase digits with no leading zeros or prefix, so 255 gives "ff"
            // and 5 gives "5". A negative value gives its 16-digit two's-complement form, so -1
            // gives "ffffffffffffffff".
            return (String.Format("{0:x}", decValue));
        }
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Ascii text to dec.
        /// </summary>
        /// <param name="ascValue">The asc value.</param>
        /// <returns></returns>
        //*********************************************************************
        internal string AsciiTextToDec(string ascValue)
        {
            try
            {
                // Code page 437 is a single-byte encoding, so the output holds one number per
                // character.
                var showBytes = Encoding.GetEncoding(437).GetBytes(ascValue);
                var stringBuilder = new StringBuilder();
                foreach (var b in showBytes)
                {
                    // Each byte is appended as its decimal value with no separator, so "A1"
                    // becomes bytes 65 and 49 and the result is "6549".
                    stringBuilder.Append(b);
                }
                return stringBuilder.ToString();
            }
            catch (Exception)
            {
                // A null input, or a platform where code page 437 cannot be obtained, ends here
                // with an empty string.
                return "";
            }
        }
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Dec to foldername.
        /// </summary>
        /// <param name="decValue">The dec value.</param>
        /// <returns></returns>
        //*********************************************************************
        internal string DecToFoldername(int[] decValue)
        {
            // Hier wird der Int-Wert in einen Hex-Wert umgeformt.
            // Falls der Hex-Wert ungerade Zeichenanzahl besitzt wird im nachfolgenden Programmcode noch eine Null hinzugefügt

            var folder = "";
            // hexValueDigits counts the hex characters written so far, and the loop runs until
            // there are at least eight.
            var hexValueDigits = 0;
            var counter = 0;
            try
            {
                // The loop stops as soon as eight digits are reached, so array elements after that
                // point are ignored. A single value with more than eight hex digits gives a longer
                // name.
                while (hexValueDigits <= 7)
                {
                    if (decValue.Length > counter)
                    {
                        // Values are appended left to right in array order.
                        var hexValue = (DecToHex(decValue[counter]));
                        // An odd-length hex form gets a leading zero, so each value adds whole
                        // pairs: 300 is "12c" and becomes "012c".
                        if (hexValue.Length % 2 == 1)
                        {
                            folder += "0" + hexValue;
                            hexValueDigits += (hexValue.Length) + 1;
                        }
                        else
                        {
                            folder += hexValue;
                            hexValueDigits += (hexValue.Length);
                        }
                        counter++;
                    }
                    else
                    {
                        // Once the array is used up, zero pairs go on the front, not the end, so
                        // the digits read as a right-aligned number. Tracing {300}: "012c" gives 4
                        // digits, then two "00" prefixes make "0000012c" and end the loop at 8. An
                        // empty array gives "00000000".
                        folder = "00" + folder;
                        hexValueDigits += 2;
                    }
                }
                return folder;
            }
            catch (Exception)
            {
                // A null array throws on its Length and comes out as an empty name.
                return "";
            }
        }
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Dec to hex sdb 2003.
        /// </summary>
        /// <param name="decValue1">The dec value1.</param>
        /// <param name="decValue2">The dec value2.</param>
        /// <returns></returns>
        //*********************************************************************
        internal string DecToHexSDB2003(int decValue1, int decValue2)
        {
            // The first part has no padding and the second is padded to two digits. For byte
            // inputs the joined text is therefore the 16-bit value with the high byte first:
            // (0x12, 0x05) gives "1205", and (0, 5) gives "005", which HexToDec reads as 5.
            var decString1 = decValue1.ToString("x");
            var decString2 = decValue2.ToString("x");

            if (decString2.Length == 1)
            {
                decString2 = "0" + decString2;
            }
            return decString1 + decString2;
        }
        //*********************************************************************
        //*********************************************************************
        /// <summary>
        /// Vipas the time.
        /// </summary>
        /// <returns></returns>
        //*********************************************************************
        internal string PelnoliaTime()
        {
            // Builds a default system data block through the factory, serialises it and then takes
            // the stream of its header code timestamp.
            var pelnoliaSystem = VPS7SystemDataBlockFactory.CreateSystemDataBlockDefault(2);
            pelnoliaSystem.CreateBinaryStream();

            var str = pelnoliaSystem.Header.CodeTimeStamp.CreateStream();

            // The timestamp stream must hold at least six bytes; a shorter one throws an
            // IndexOutOfRangeException here, which this method does not catch.
            var reverse = new byte[6];

            // The first four bytes are reversed and the last two are swapped, so source order 0 1
            // 2 3 4 5 becomes 3 2 1 0 5 4.
            reverse[0] = str[3];
            reverse[1] = str[2];
            reverse[2] = str[1];
            reverse[3] = str[0];
            reverse[4] = str[5];
            reverse[5] = str[4];

            // Each byte maps to one code page 437 character, so the result is always six
            // characters long.
            return (Encoding.GetEncoding(437).GetString(reverse));
        }
    }
}
