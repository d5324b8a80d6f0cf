namespace App
{
    /// <summary>
    /// Where a Dropbox data source reads its file: through the Dropbox API or in the local Dropbox folder.
    /// </summary>
    public enum DropboxMode
    {
        /// <summary>Through the Dropbox API.</summary>
        Online,
        /// <summary>In the Dropbox folder synchronized on this machine.</summary>
        Local
    }
}
