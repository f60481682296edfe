/*
 * Converts between byte arrays and space-separated hex text, and compares two arrays by content,
 * for byte-array editing. A failed text conversion returns null instead of throwing, so callers
 * must tell null apart from an empty array.
 */
namespace EcViewControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using EcViewControls;

    /// <summary>
    /// Conversion helpers for EcTypeEditor
    /// </summary>
    public class EcTypeEditorHelper
    {

        /// <summary>
        /// Byte[] convert to string routine
        /// </summary>
        public static string ConvertByteArrayToString(byte[] data)
        {
            if (data == null || data.Length == 0)
                return "";
            // BitConverter gives "0A-FF"; replacing dashes with spaces gives "0A FF", the form
            // ConvertStringToByteArray splits on.
            return BitConverter.ToString(data).Replace("-", " ");
        }

        /// <summary>
        /// string convert to Byte[] routine
        /// </summary>
        public static byte[] ConvertStringToByteArray(string data)
        {
            if (string.IsNullOrEmpty(data))
                return new byte[0];

            // Splitting on single spaces means a double space yields an empty token, which
            // Convert.ToInt32 rejects, so the result becomes null.
            string[] strs = data.Trim().Split(' ');
            if (strs.Length == 0)
                return new byte[0];

            byte[] newByteArr = new Byte[strs.Length];
            for (int i = 0; i < strs.Length; ++i)
            {
                int t;
                try
                {
                    t = Convert.ToInt32(strs[i], 16);
                }
                catch (Exception)
                {
                    return null;
                }
                // Base-16 parsing accepts up to eight hex digits: "1FF" gives 511 and fails the
                // upper bound, and "FFFFFFFF" gives -1 and fails the lower one.
                if (t < 0 || t > 0xFF)
                    return null;
                newByteArr[i] = byte.Parse(t.ToString());
            }
            return newByteArr;
        }

        public static bool ByteArrayEqual(byte[] a, byte[] b)
        {
            // Two nulls count as equal, and a null against any array counts as different.
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;
            return a.SequenceEqual(b);
        }
    }
}
