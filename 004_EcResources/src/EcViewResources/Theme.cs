namespace EcViewResources
{
    /// <summary>
    /// Color themes of the views; the number is the theme id that the user settings store.
    /// </summary>
    public enum Theme
    {
        White = 0
    }
}
