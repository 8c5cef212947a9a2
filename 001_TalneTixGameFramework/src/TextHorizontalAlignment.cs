namespace TalneTix.GameFramework
{
    /// <summary>
    /// Which point of the text its Position marks along the line. Centered is another name for
    /// Center.
    /// </summary>
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right,
        Centered = Center
    }
}
