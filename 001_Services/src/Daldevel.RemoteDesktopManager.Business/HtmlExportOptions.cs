using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Options of an HTML export of entries.
    /// </summary>
    public class HtmlExportOptions
    {
        /// <summary>
        /// Creates the default options: no passwords, PNG images, connection states shown.
        /// </summary>
        public HtmlExportOptions()
        {
            this.Appearance = HtmlExportAppearance.PngImage;
            this.ShowState = true;
        }

        /// <summary>
        /// Password protecting the exported page (empty: not protected).
        /// </summary>
        public SecureString Password { get; set; }

        /// <summary>
        /// True to write the entries' passwords into the export.
        /// </summary>
        public bool IncludeConnectionPassword { get; set; }

        /// <summary>
        /// What the export contains, from <see cref="IncludeConnectionPassword"/>.
        /// </summary>
        public HtmlExportMode Mode
        {
            get { return this.IncludeConnectionPassword ? HtmlExportMode.FullExportPassword : HtmlExportMode.LightExportNoPassword; }
        }

        /// <summary>
        /// True when the page may be left unencrypted without a password: only when it holds no entry password.
        /// </summary>
        public bool AllowUnencryptedPassword
        {
            get { return !this.IncludeConnectionPassword; }
        }

        /// <summary>
        /// How the images are embedded.
        /// </summary>
        public HtmlExportAppearance Appearance { get; set; }

        /// <summary>
        /// True to show who has each entry open.
        /// </summary>
        public bool ShowState { get; set; }
    }
}
