namespace BelbeTia.Controls.WPF
{
    /// <summary>
    /// A side of a GridSplitterEx: the row or column before it (Previous) or after it (Next).
    /// None is the default. Converter parameters name the members exactly ("Previous", "Next").
    /// </summary>
    public enum GridSplitterExDirection
    {
        None,
        Previous,
        Next
    }
}
