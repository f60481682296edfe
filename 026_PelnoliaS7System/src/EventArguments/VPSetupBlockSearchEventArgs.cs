/*
 * Event payload that hands a search handler the selected text and two flags, all fixed once in the
 * constructor and passed on exactly as given, without any checks.
 */
#region Directives

using System;
#endregion

namespace Pelnolia.S7System.EventArguments
{
  public class VPSetupBlockSearchEventArgs : EventArgs
  {
    #region auto properties

    public string SelectedText { get; }
    
    public bool CalledFromWithinANetwork { get; }

    public bool ForceSearchInCurrentNetwork { get; }

    #endregion


    public VPSetupBlockSearchEventArgs( string selectedText, bool calledFromWithinANetwork, bool forceSearchInCurrentNetwork )
    {
      SelectedText = selectedText;
      CalledFromWithinANetwork = calledFromWithinANetwork;
      ForceSearchInCurrentNetwork = forceSearchInCurrentNetwork;
    }
  }
}
