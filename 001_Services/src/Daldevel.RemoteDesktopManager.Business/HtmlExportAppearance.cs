namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an HTML export embeds the entry images.
    /// </summary>
    public enum HtmlExportAppearance
    {
        /// <summary>PNG images (lossless).</summary>
        PngImage,
        /// <summary>JPEG images (smaller files).</summary>
        JPegImage
    }
}
