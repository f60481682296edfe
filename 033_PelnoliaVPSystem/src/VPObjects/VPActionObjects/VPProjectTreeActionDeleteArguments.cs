namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
  /// <summary>
  /// Information about user request for delete action.
  /// </summary>
  public class VPProjectTreeActionDeleteArguments : IVPProjectTreeActionDeleteArguments
  {
    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="VPProjectTreeActionDeleteArguments"/> class.
    /// </summary>
    /// <param name="deleteWithQuestion">if set to <c>true</c> [delete with question].</param>
    /// <param name="deleteEverything">if set to <c>true</c> [delete everything].</param>
    public VPProjectTreeActionDeleteArguments(bool deleteWithQuestion, bool deleteEverything)
    {
      // This overload lets the caller choose whether everything is deleted. The multi-item delete
      // passes the user's answer to the unused-elements question here.
      DeleteWithQuestion = deleteWithQuestion;
      DeleteEverything = deleteEverything;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VPProjectTreeActionDeleteArguments"/> class.
    /// </summary>
    /// <param name="deleteWithQuestion">if set to <c>true</c> [delete with question].</param>
    public VPProjectTreeActionDeleteArguments(bool deleteWithQuestion)
    {
      DeleteWithQuestion = deleteWithQuestion;
      // When only the question flag is given, deleting everything is assumed.
      DeleteEverything = true;
    }
    #endregion

    #region IVPProjectTreeActionDeleteArguments Implementations

    /// <summary>
    /// Gets or sets a value indicating whether [delete with question].
    /// </summary>
    /// <value>
    /// <c>true</c> if [delete with question]; otherwise, <c>false</c>.
    /// </value>
    public bool DeleteWithQuestion { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [delete everything].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [delete everything]; otherwise, <c>false</c>.
    /// </value>
    public bool DeleteEverything { get; set; }
    #endregion
  }
}
