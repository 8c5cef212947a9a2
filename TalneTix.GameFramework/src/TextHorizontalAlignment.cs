namespace TalneTix.GameFramework
{
    /// <summary>
    /// Which point of the text its Position marks along the line.
    /// </summary>
    public enum TextHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
