/*
 * Loads and saves a settings object of any type by serializing it to the path
 * AppDirectories.ProfilesDirectory. Exceptions are passed to Logger.IsRetryable and then
 * swallowed, so a failed load returns default(T), which is null for reference types.
 */
using System.IO;
using Daldevel.Utils;

namespace App
{
    public static class SettingsStore
    {
        public static T LoadSettings<T>()
        {
            // File.Exists is false when the path is missing or is a directory, and in either case
            // the method returns default(T).
            if (File.Exists(AppDirectories.ProfilesDirectory))
            {
                try
                {
                    return (T)ObjectSerializer.Deserialize(AppDirectories.ProfilesDirectory, typeof(T));
                }
                catch (System.Exception exception)
                {
                    // The result of IsRetryable is ignored, and control falls through to the
                    // default return.
                    Logger.IsRetryable(exception);
                }
            }
            return default(T);
        }

        public static void SaveSettings<T>(T settings)
        {
            try
            {
                ObjectSerializer.Serialize(AppDirectories.ProfilesDirectory, settings);
            }
            catch (System.Exception exception)
            {
                Logger.IsRetryable(exception);
            }
        }
    }
}
