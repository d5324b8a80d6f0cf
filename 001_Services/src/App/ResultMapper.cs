using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
    /// <summary>
    /// Turns the result of an online service call into the result the callers report.
    /// </summary>
    public static class ResultMapper
    {
        /// <summary>
        /// The save result of the same name; <see cref="RDMOSaveResult.Error"/> when none matches.
        /// </summary>
        public static RDMOSaveResult ToSaveResult(SaveResult result)
        {
            return Map(result, RDMOSaveResult.Error);
        }

        /// <summary>
        /// The delete result of the same name; <see cref="RDMODeleteResult.Unauthorized"/> when none matches.
        /// </summary>
        public static RDMODeleteResult ToDeleteResult(SaveResult result)
        {
            return Map(result, RDMODeleteResult.Unauthorized);
        }

        private static T Map<T>(SaveResult result, T fallback) where T : struct
        {
            string[] names = result == SaveResult.Ok ? new[] { "Success", "Ok", "OK", "Saved", "Deleted" } : new[] { result.ToString() };
            foreach (string name in names)
            {
                T value;
                if (Enum.IsDefined(typeof(T), name) && Enum.TryParse(name, out value))
                {
                    return value;
                }
            }
            return fallback;
        }
    }
}
