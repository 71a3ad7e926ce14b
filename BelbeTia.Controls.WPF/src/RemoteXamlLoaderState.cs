namespace BelbeTia.Controls.WPF
{
    /// <summary>
    /// Progress of a RemoteXamlLoader, for templates and triggers. Empty is the default.
    /// </summary>
    public enum RemoteXamlLoaderState
    {
        /// <summary>No content, and no download under way.</summary>
        Empty,
        /// <summary>The XAML is being downloaded.</summary>
        Loading,
        /// <summary>The XAML was downloaded and parsed, and is shown in Content.</summary>
        Loaded,
        /// <summary>The download failed and will not be retried.</summary>
        NetworkError,
        /// <summary>The data downloaded but could not be parsed or laid out as XAML.</summary>
        XamlError
    }
}
