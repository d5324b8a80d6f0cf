namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an HTML export of entries contains.
    /// </summary>
    public enum HtmlExportMode
    {
        /// <summary>The entries without their passwords.</summary>
        LightExportNoPassword,
        /// <summary>The entries with their passwords.</summary>
        FullExportPassword
    }
}
