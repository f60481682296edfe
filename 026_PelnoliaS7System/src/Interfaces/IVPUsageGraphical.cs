namespace Pelnolia.S7System.Interfaces
{
    /// <summary>
    /// Usage found in a graphical network, with the position inside that network.
    /// </summary>
    public interface IVPUsageGraphical : IVPUsage
    {
        #region Properties

        /// <summary>
        /// Position of code (Network Label/ Comment/ Code...)
        /// </summary>
        string CodePosition { get; set; }


        /// <summary>
        /// Detail description of code position. Like Name_Add_Line_2, Comment_Line_3 or Codeline_45.
        /// </summary>
        Pelnolia.VPSystem.VPTypes.Enumeration.EVPGraphicalCodePosition CodePositionDetail { get; set; }

        #endregion
    }
}
