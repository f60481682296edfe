/*
 * Holds the maximum station delay for each of ten baud rates. After CreateArray runs, the values
 * are also exposed by index, from 0 (9.6) to 9 (12M). The station reader sets all ten properties
 * before calling CreateArray. The indexer reads only that snapshot, so properties changed later
 * are not seen until CreateArray runs again. ToString lists every readable, non-indexed property
 * by reflection.
 */
using System;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    public class VPGsdTsdrValues
    {
        public int MaxTsdr_9_6 { get; set; }

        public int MaxTsdr_19_2 { get; set; }

        public int MaxTsdr_45_45 { get; set; }

        public int MaxTsdr_93_75 { get; set; }

        public int MaxTsdr_187_5 { get; set; }

        public int MaxTsdr_500 { get; set; }

        public int MaxTsdr_1_5M { get; set; }

        public int MaxTsdr_3M { get; set; }

        public int MaxTsdr_6M { get; set; }

        public int MaxTsdr_12M { get; set; }

        int[] _maxTsdrValues;

        /// <summary>
        /// Indexer
        /// </summary>
        public int this[int index]
        {
            get
            {
                // Before CreateArray runs, or for an index of 10 or more, this returns 0 instead
                // of throwing; a negative index still throws.
                if (_maxTsdrValues == null || _maxTsdrValues.Length <= index)
                {
                    return 0;
                }
                return _maxTsdrValues[index];
            }
        }

        /// <summary>
        /// Eigene ToString Methode
        /// </summary>
        public override string ToString()
        {
            // The text begins with a line break, and each property appends "Name: value" followed
            // by another line break.
            string result = System.Environment.NewLine;
            PropertyInfo[] propInfos = typeof(VPGsdTsdrValues).GetProperties();

            foreach (PropertyInfo info in propInfos)
            {
                // The indexer is also a property; excluding indexed properties keeps GetValue with
                // no index arguments from throwing.
                if (info.CanRead && info.GetIndexParameters().Length == 0)
                {
                    Object propertyValue = info.GetValue(this, null);

                    if (propertyValue != null)
                    {
                        result = result + info.Name + ": " + propertyValue.ToString() + System.Environment.NewLine;
                    }
                    else
                    {
                        result = result + info.Name + ": " + "NULL" + System.Environment.NewLine;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Internal methode, die ein Array mit TSDR-Werten bereitstellt.
        /// </summary>
        internal void CreateArray()
        {
            // The slot order matches the baud-rate order used by the station reader, so index 0 is
            // 9.6 and index 9 is 12M.
            _maxTsdrValues = new int[10];

            _maxTsdrValues[0] = MaxTsdr_9_6;
            _maxTsdrValues[1] = MaxTsdr_19_2;
            _maxTsdrValues[2] = MaxTsdr_45_45;
            _maxTsdrValues[3] = MaxTsdr_93_75;
            _maxTsdrValues[4] = MaxTsdr_187_5;
            _maxTsdrValues[5] = MaxTsdr_500;
            _maxTsdrValues[6] = MaxTsdr_1_5M;
            _maxTsdrValues[7] = MaxTsdr_3M;
            _maxTsdrValues[8] = MaxTsdr_6M;
            _maxTsdrValues[9] = MaxTsdr_12M;
        }
    }
}
