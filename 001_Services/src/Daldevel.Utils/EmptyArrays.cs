namespace Daldevel.Utils
{
    /// <summary>
    /// File dialog filters shared by the open dialogs ("description|pattern" pairs).
    /// </summary>
    public static class EmptyArrays
    {
        /// <summary>Any file, for attachments.</summary>
        public const string AttachmentFile = "All files (*.*)|*.*";

        /// <summary>Files the program opens: data sources, entries and exports.</summary>
        public const string ExtensionPattern = "Remote Desktop Manager files (*.rdm;*.rdd;*.rdx;*.xml;*.json)|*.rdm;*.rdd;*.rdx;*.xml;*.json|All files (*.*)|*.*";
    }
}
