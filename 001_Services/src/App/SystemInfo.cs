/*
 * Host-information helpers: shared Version objects for macOS 10.7 through 10.14, names of visible
 * mounted volumes, a macOS version derived from the major number of Environment.OSVersion, and
 * serial ports read from NativeHelper. The version fields are reused by GetMacOsVersion, so
 * callers comparing its result with the matching property get the same instance for 10.7 to 10.14.
 */
namespace App
{
    using Daldevel.NativeHelper;
    using Foundation;
    using System;
    using System.Collections.Generic;

    public static class SystemInfo
    {
        /// <summary>
        /// These readonly instances are created once and returned by both the properties and
        /// GetMacOsVersion.
        /// </summary>
        readonly static Version version10_11 = new Version(10, 11);
        readonly static Version version10_13 = new Version(10, 13);
        readonly static Version version10_7 = new Version(10, 7);
        readonly static Version version10_9 = new Version(10, 9);
        readonly static Version version10_14 = new Version(10, 14);
        readonly static Version version10_8 = new Version(10, 8);
        readonly static Version version10_12 = new Version(10, 12);
        readonly static Version version10_10 = new Version(10, 10);

        public static Version Version10_11 => version10_11;

        public static Version Version10_13 => version10_13;

        public static Version Version10_7 => version10_7;

        public static Version Version10_9 => version10_9;

        public static Version Version10_14 => version10_14;

        public static Version Version10_8 => version10_8;

        public static Version Version10_12 => version10_12;

        public static Version Version10_10 => version10_10;

        public static string[] GetVolumeNames()
        {
            // Only the volume-name resource key is prefetched, and hidden volumes are left out.
            var urls = NSFileManager.DefaultManager.GetMountedVolumes(NSArray.FromNSObjects(new NSString[] {
                VolumeResourceKeys.VolumeNameKey}), NSVolumeEnumerationOptions.SkipHiddenVolumes);
            List<string> result = new List<string>();
            foreach (NSUrl url in urls)
            {
                NSObject val;
                // Volumes whose name cannot be read are skipped, so the array can be shorter than
                // the list of URLs.
                if (url.TryGetResource(VolumeResourceKeys.VolumeNameKey, out val))
                {
                    result.Add(val.ToString());
                }
            }
            return result.ToArray();
        }

        public static Version GetMacOsVersion()
        {
            // Major numbers 5 through 18 map to 10.(major − 4). For example, 15 returns
            // Version10_11 and 9 returns a new 10.5.
            switch (Environment.OSVersion.Version.Major)
            {
                case 5:
                    return new Version(10, 1);
                case 6:
                    return new Version(10, 2);
                case 7:
                    return new Version(10, 3);
                case 8:
                    return new Version(10, 4);
                case 9:
                    return new Version(10, 5);
                case 10:
                    return new Version(10, 6);
                case 11:
                    return Version10_7;
                case 12:
                    return Version10_8;
                case 13:
                    return Version10_9;
                case 14:
                    return Version10_10;
                case 15:
                    return Version10_11;
                case 16:
                    return Version10_12;
                case 17:
                    return Version10_13;
                case 18:
                    return Version10_14;
                default:
                    // This test only sees majors outside 5 to 18. Majors 19 and above return
                    // 999.999, which compares above every listed version, and anything below 5
                    // returns null.
                    return Environment.OSVersion.Version.Major > 17 ? new Version(999, 999) : null;
            }
        }

        public static Dictionary<string, string> GetSerialPorts()
        {
            // The native helper supplies the ports as an NSDictionary of Objective-C objects.
            NSDictionary dictionary = NativeHelper.SerialPorts;
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (KeyValuePair<NSObject, NSObject> entry in dictionary)
            {
                // Keys and values are converted with ToString. Two keys with the same text would
                // make Add throw.
                result.Add(entry.Key.ToString(), entry.Value.ToString());
            }

            return result;
        }
    }
}
