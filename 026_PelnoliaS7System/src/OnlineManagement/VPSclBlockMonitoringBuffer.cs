/*
 * Builds the monitoring buffer for an SCL block by linking each compiled STL line to the user SCL
 * line it came from. Initialize reads the block's metadata text and finds the BEGIN line. It keeps
 * the SCL-to-STL mappings after that line and creates one item per STL line, keyed by that line
 * number and carrying both code texts plus any variable info for it. All items are placed in
 * network 1, and update handling is inherited from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.Extension.Compiler;
using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.Types;
using Pelnolia.VPSystem.VPTypes.Constants;


namespace Pelnolia.S7System.OnlineManagement
{
  public class VPSclBlockMonitoringBuffer : VPS7BlockMonitoringBuffer
  {
    protected override bool Initialize<TItem>(IVPS7BlockMonitoringOwner source)
    {

      #region Validity Checks

      // TItem is checked by creating a throwaway instance, because the generic constraint only
      // guarantees the base item interface.
      if (!(new TItem() is IVPSclBlockMonitoringItem))
      {
        throw new NotSupportedException(string.Format("The generic parameter 'TItem' with type '{0}' does not implement interface IVPSclBlockMonitoringItem!", typeof(TItem)));
      }

      if (source == null)
      {
        throw new ArgumentNullException("source");
      }

      var mySclSource = source as IVPSclCodeUnitMonitoringExtension;

      if (mySclSource == null)
      {
        throw new ArgumentException(string.Format("The provided monitoring source '{0}' is not of type IVPSclCodeUnitMonitoringExtension: ", source.MonitoringSourceName));
      }

      var myCodeUnit = source as IVPCodeUnit;

      if (!(source is IVPCodeUnit))
      {
        throw new ArgumentException(string.Format("The provided monitoring source '{0}' is not of type IVPCodeUnit: ", source.MonitoringSourceName));
      }
      #endregion Validity Checks

      //Allow for receiving updates
      DisposedValue = false;

      VPCodeLines rawSclCodeLines = myCodeUnit.MetaAsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
      VPCodeLine beginLine        = GetSclBeginLine(rawSclCodeLines);

      var userSclLineMappings     = GetUserCodelineMappings(mySclSource.SclToStlLineMappingList, rawSclCodeLines, beginLine);

      // With no user mappings the buffer stays empty, but initialization still reports success.
      if (userSclLineMappings.Count == 0)
      {
        return true;
      }
      var sclLineVariableInfo = new Dictionary<uint, VPCompilerSclVariableInfo>();

      // Variable info is keyed by its AWL end line; when several entries share a line, the last
      // one read wins.
      foreach (VPCompilerSclLineToVariablesMapping entry in mySclSource.SclLineToVariableMappingList)
      {
        foreach (VPCompilerSclVariableInfo varInfo in entry.UsedVariables)
        {
          if (sclLineVariableInfo.ContainsKey((uint)varInfo.AwlEndLine))
          {
            sclLineVariableInfo[(uint)varInfo.AwlEndLine] =  varInfo;
          }
          else
          {
            sclLineVariableInfo.Add((uint)varInfo.AwlEndLine, varInfo);
          }
        }
      }

      var monitorCodeLines = source.AsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding);
      var sclCodeLines     = source.CodeBlocks.First().SourceCodeProvider.SourceCode.ExtractLinesOfStream(VPEncodings.CompilerEncoding);

      foreach (var usl in userSclLineMappings)
      {
        VPCodeLine sclCodeLine = sclCodeLines.GetLine((uint)(usl.SclLineNumber - beginLine.Nr));

        // Each STL line of the range gets its own item. For example, StlStartLineNumber 40 with
        // StlLineCount 3 yields items keyed 40, 41 and 42.
        for (int i = 0; i < usl.StlLineCount; i++)
        {
          VPCodeLine monitorCodeLine  = monitorCodeLines.GetLine((uint)((uint)usl.StlStartLineNumber + i));

          IVPSclBlockMonitoringItem bufferItem = (IVPSclBlockMonitoringItem)new TItem
          {
            IsValid            = false,
            MonitoringCacheLimit = source.MonitoringCacheLimit,
            NetworkNumber      = 1,
            SourceLine         = monitorCodeLine.Nr,
            SourceCodeLineStream = monitorCodeLine.Text,
            DisplayLine        = sclCodeLine.Nr,
            CodeLineStream     = sclCodeLine.Text
          };
            if ( sclLineVariableInfo.ContainsKey(monitorCodeLine.Nr))
            {
                bufferItem.VariableInfo = sclLineVariableInfo[monitorCodeLine.Nr];
            }
            // A line already added by an earlier mapping is replaced by the newer item.
            if (ContainsKey(monitorCodeLine.Nr))
          {
            this[monitorCodeLine.Nr] = bufferItem;
          }
          else
          {
            this.Add(monitorCodeLine.Nr, bufferItem);
          }
        }
      }
      this.BufferedEntries.AddRange(Values);
      return true;
    }

    public static VPCodeLine GetSclBeginLine(IVPCodeUnit codeUnit)
    {
        return GetSclBeginLine(codeUnit.MetaAsciiStream.ExtractLinesOfStream(VPEncodings.CompilerEncoding));
    }


    /// <summary>
    /// First throws InvalidOperationException if no line reads BEGIN after trimming, compared
    /// without regard to case.
    /// </summary>
    private static VPCodeLine GetSclBeginLine(VPCodeLines rawSclCodeLines)
    {
      return rawSclCodeLines.First(l => l.Text.Trim().Equals("BEGIN", StringComparison.InvariantCultureIgnoreCase));
    }

    private static List<VPSclToStlLineMapping> GetUserCodelineMappings(List<VPSclToStlLineMapping> sclToStlLineMappings, VPCodeLines rawSclCodeLines, VPCodeLine beginLine)
    {
      if (sclToStlLineMappings.Count < 2)
      {
        return new List<VPSclToStlLineMapping>(); 
      }
      var result = sclToStlLineMappings.SkipWhile(i => i.SclLineNumber <= beginLine.Nr).ToList();

      VPSclToStlLineMapping lastElement = result.LastOrDefault();

      // Last element is a end block marker - no user code to monitor is available
      if (lastElement != null)
      {
        if (rawSclCodeLines.GetLine((uint)lastElement.SclLineNumber).Text.StartsWith("END_", StringComparison.InvariantCultureIgnoreCase))
        {
          result.Remove(lastElement);
        }
      }

      return result;
    }
  }
}
