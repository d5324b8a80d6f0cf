using Foundation;

namespace Daldevel.NativeHelper
{
    /// <summary>
    /// Keys of the resource values of volume URLs.
    /// </summary>
    public static class VolumeResourceKeys
    {
        /// <summary>
        /// The volume's name.
        /// </summary>
        public static readonly NSString VolumeNameKey = new NSString("NSURLVolumeNameKey");
    }
}
