/*
 * Holds the data source location captured from the current options at construction time. Current
 * builds a fresh snapshot on every read, and ToString returns the instance serialized by
 * ObjectSerializer.
 */
using System;
using App;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.TransferData;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable]
    public class RestartOptions
    {
        public RestartOptions()
        {
            this.DataSourceLocation = OptionManager.CurrentOption.DataSourceLocation;
        }

        /// <summary>
        /// Not cached: each read builds a new instance that reflects whatever
        /// OptionManager.CurrentOption holds at that moment.
        /// </summary>
        public static RestartOptions Current
        {
            get
            {
                return new RestartOptions();
            }
        }

        /// <summary>
        /// The data source location at the application shutdown.
        /// </summary>
        public DataSourceLocation DataSourceLocation { get; set; }

        /// <summary>
        /// string override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ObjectSerializer.Serialize(this);
        }
    }
}
