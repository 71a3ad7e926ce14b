namespace BelbeTia.Controls.WPF
{
    /// <summary>
    /// Progress of a CachingImage, for templates and triggers. Empty is the default.
    /// </summary>
    public enum CachingImageState
    {
        /// <summary>No image, and no download under way.</summary>
        Empty,
        /// <summary>The image is being downloaded.</summary>
        Loading,
        /// <summary>The image was downloaded and decoded, and is shown in Content.</summary>
        Loaded,
        /// <summary>The download failed and will not be retried.</summary>
        NetworkError,
        /// <summary>The data downloaded but is not a decodable image.</summary>
        ImageError
    }
}
