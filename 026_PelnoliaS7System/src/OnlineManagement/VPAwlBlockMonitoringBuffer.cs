/*
 * Builds a monitoring buffer for statement-list blocks by matching each line of the owner's full
 * source text to a line in the code of its network's block. Network markers in the owner's ASCII
 * stream set where each network starts. Each line after a marker becomes an entry keyed by its
 * source line number.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPTypes.Constants;

namespace Pelnolia.S7System.OnlineManagement
{
    public class VPAwlBlockMonitoringBuffer : VPS7BlockMonitoringBuffer
    {
        #region methods

        /// <summary>
        /// Returns false and leaves the buffer as it is when the owner is null. Otherwise it
        /// rebuilds the buffer from scratch and returns true.
        /// </summary>
        protected override bool Initialize<TItem>(IVPS7BlockMonitoringOwner source)
        {
            if(source == null)
            {
                return false;
            }

            DisposedValue = false;
            Clear();
            BufferedEntries.Clear();

            // Create list of lines including all network numbers.
            var networksList = source.AsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
            // When no line holds a network marker, the ASCII stream is regenerated and split once
            // more, and it is not checked again.
            if(networksList.Any(ln => Regex.IsMatch(ln.Text, "//({)?{nwc:", RegexOptions.IgnoreCase)) == false)
            {
                // File without any network info: retry by re-generating ASCII stream.
                ((IVPCodeUnit)source).CreateAsciiStream();
                networksList = source.AsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
            }

            var networkAsciiStreams = source.CodeBlocks;
            foreach(var block in networkAsciiStreams)
            {
                var lineList = block.SourceCodeProvider.SourceCode.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
                var lineCount = lineList.Count();
                var networkListOffset = -1;

                // Takes the lines from this network's marker line up to the first line that reads
                // exactly NETWORK. When no marker line matches, nothing is taken.
                foreach(var networkLines in networksList.SkipWhile(line => (line.Text != $"//{{nwc:{block.Network.Number}}}")).TakeWhile(item => (item.Text != "NETWORK")))
                {
                    if((networkListOffset >= 0) && (networkListOffset < lineCount))
                    {
                        var item = new TItem
                        {
                            IsValid = false,
                            MonitoringCacheLimit = source.MonitoringCacheLimit,
                            NetworkNumber = block.Network.Number,
                            SourceLine = networkLines.Nr,
                            SourceCodeLineStream = networkLines.Text,
                            DisplayLine = (uint)(networkListOffset + 1),
                            CodeLineStream = lineList.GetLine((uint)(networkListOffset + 1)).Text
                        };

                        // An existing source line number is overwritten, so the last block wins.
                        if(ContainsKey(networkLines.Nr))
                        {
                            this[networkLines.Nr] = item;
                        }
                        else
                        {
                            Add(networkLines.Nr, item);
                        }
                    }

                    networkListOffset++;
                }
            }

            BufferedEntries.AddRange(Values);
            return true;
        }

        #endregion
    }
}
