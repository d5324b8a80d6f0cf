/*
 * Holds the app's shared NSColor values as public static fields, filled once when the class is
 * first used. Most entries depend on the macOS version. On 10.14 or later, a named color is looked
 * up with NSColor.FromName, using the string StringTable.DecodeString returns for that field's
 * number. On older systems, a fixed calibrated RGBA value or a stock NSColor is used instead.
 * AccentGreen, PaleBlue and BlueAccent always use fixed RGBA values.
 */
namespace App {
    /// <summary>
    /// The fields are not readonly, so any code may reassign one, and every later reader then gets
    /// the new color.
    /// </summary>
    public static class ColorPalette   {
        /// <summary>
        /// Components are fractions of 255, so this is RGB (5, 113, 0) at full opacity: 0.019607844
        /// × 255 = 5 and 0.44313726 × 255 = 113.
        /// </summary>
        public static AppKit.NSColor AccentGreen = AppKit.NSColor.FromCalibratedRgba( 0.019607844f, 0.44313726f, 0, 1.0f );
        /// <summary>
        /// Each version-gated field calls SystemInfo.GetMacOsVersion on its own during static
        /// initialization. Here the older-system fallback is a uniform gray of 184 out of 255
        /// (0.72156864 × 255 = 184).
        /// </summary>
        public static AppKit.NSColor BorderGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14683 ) ):AppKit.NSColor.FromCalibratedRgba( 0.72156864f, 0.72156864f, 0.72156864f, 1.0f );
        public static AppKit.NSColor DividerColor = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14720 ) ):AppKit.NSColor.FromCalibratedRgba( 0.86666667f, 0.86666667f, 0.86666667f, 1.0f );
        public static AppKit.NSColor SelectionTint = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14767 ) ):AppKit.NSColor.FromCalibratedRgba( 0.986f, 1.0f, 0.98f, 1.0f );
        /// <summary>
        /// PaleBlue and BlueAccent must stay declared above FocusRingColor, SelectedBlue and
        /// SelectionBlue. Static field initializers run in text order, so moving them lower would
        /// leave those fallbacks null on systems older than 10.14.
        /// </summary>
        public static AppKit.NSColor PaleBlue = AppKit.NSColor.FromCalibratedRgba( 0.81176471f, 0.84705882f, 0.90588235f, 1.0f );
        public static AppKit.NSColor BlueAccent = AppKit.NSColor.FromCalibratedRgba( 0.17254902f, 0.42745098f, 0.70980392f, 1.0f );
        /// <summary>
        /// Below 10.14 this field holds the same PaleBlue instance rather than a newly built color,
        /// so both names refer to one object.
        /// </summary>
        public static AppKit.NSColor FocusRingColor = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14802 ) ):PaleBlue;
        public static AppKit.NSColor BackgroundColor = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14841 ) ):AppKit.NSColor.White;
        public static AppKit.NSColor ControlBackground = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14880 ) ):AppKit.NSColor.FromCalibratedRgba( 0.95294118f, 0.95294118f, 0.95294118f, 1.0f );
        public static AppKit.NSColor SidebarBackground = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14915 ) ):AppKit.NSColor.FromCalibratedRgba( 0.98039216f, 0.98039216f, 0.98039216f, 1.0f );
        /// <summary>
        /// As with SelectionBlue further down, the pre-10.14 fallback is the shared BlueAccent
        /// object.
        /// </summary>
        public static AppKit.NSColor SelectedBlue = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14954 ) ):BlueAccent;
        public static AppKit.NSColor SlateBlue = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 14995 ) ):AppKit.NSColor.FromCalibratedRgba( 0.38039216f, 0.49803922f, 0.6862745f, 1.0f );
        public static AppKit.NSColor ToolbarGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15060 ) ):AppKit.NSColor.FromCalibratedRgba( 0.9254902f, 0.9254902f, 0.9254902f, 1.0f );
        public static AppKit.NSColor NavyBlue = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15099 ) ):AppKit.NSColor.FromCalibratedRgba( 0.10980392f, 0.30980392f, 0.57254902f, 1.0f );
        public static AppKit.NSColor SelectionBlue = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15130 ) ):BlueAccent;
        public static AppKit.NSColor WindowGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15173 ) ):AppKit.NSColor.FromCalibratedRgba( 0.95686275f, 0.95686275f, 0.95686275f, 1.0f );
        /// <summary>
        /// 0.8 × 255 = 204, so the fallback grid line is gray (204, 204, 204).
        /// </summary>
        public static AppKit.NSColor GridLine = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15212 ) ):AppKit.NSColor.FromCalibratedRgba( 0.8f, 0.8f, 0.8f, 1.0f );
        public static AppKit.NSColor TableStripe = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15243 ) ):AppKit.NSColor.FromCalibratedRgba( 0.78039216f, 0.78039216f, 0.78039216f, 1.0f );
        /// <summary>
        /// Below 10.14 this and PlaceholderGray fall back to the stock NSColor.DarkGray and
        /// NSColor.LightGray instead of RGBA values.
        /// </summary>
        public static AppKit.NSColor DarkGridColor = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15290 ) ):AppKit.NSColor.DarkGray;
        public static AppKit.NSColor MidGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15323 ) ):AppKit.NSColor.FromCalibratedRgba( 0.835f, 0.835f, 0.835f, 1.0f );
        public static AppKit.NSColor PlaceholderGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15342 ) ):AppKit.NSColor.LightGray;
        public static AppKit.NSColor DisabledGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15373 ) ):AppKit.NSColor.FromCalibratedRgba( 0.698f, 0.698f, 0.698f, 1.0f );
        public static AppKit.NSColor InactiveGray = SystemInfo.GetMacOsVersion() >= SystemInfo.Version10_14 ?AppKit.NSColor.FromName( StringTable.DecodeString( 15386 ) ):AppKit.NSColor.FromCalibratedRgba( 0.827f, 0.827f, 0.827f, 1.0f );
    }
}
