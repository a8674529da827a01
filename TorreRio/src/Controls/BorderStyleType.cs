namespace TorreRio.Controls
{
    /// <summary>
    /// The Android renderer draws every style but None as a rectangle outline.
    /// </summary>
    public enum BorderStyleType
    {
        DEFAULT,
        None,
        Underline,
        Box,
        LINE
    }
}
