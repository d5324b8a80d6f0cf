/*
 * Builds the "My Data Source" block of a configuration report for a server-backed connection data
 * source, appending rows to the caller's StringBuilder through ConfigExporter. AppendDetails reads
 * the data source info once from the parent's client, then writes identity rows, server and
 * database versions, login type, the layered offline-mode settings and repository rows between a
 * header and a footer. Rows that depend on login information are written only when that
 * information is present.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
    public sealed class RdmsInfoSection : DataSourceInfoSection
    {
        protected override void AppendDetails(StringBuilder ret, OfflineMode parentOfflineMode, string dataSourceOfflineMode, string policyType)
        {
            // Any other parent type appends nothing.
            RDMSConnectionDataSource rdsds = this.Parent as RDMSConnectionDataSource;
            if (rdsds == null)
            {
                return;
            }

            // Only the name and description come from this info; the other identity rows read the
            // data source object directly.
            DataSourceInfoEntity dsInfo = rdsds.Client.GetDataSourceInfoWithDebug();

            ConfigExporter.AddHeader(ret, LabelSource.mnuMyDataSourceInfo, "My Data Source");
            ConfigExporter.AddColumnHeaders(ret, null, StringTable.DecodeString(863606), StringTable.DecodeString(863625), null);

            ConfigExporter.AddInformation(ret, LabelSource.lblName, dsInfo.Name, null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblDescription, dsInfo.Description, null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblServerUrl, rdsds.Server, null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.gbDataSourceType, Localization.LocalizeEnum<DataSourceType>(DataSourceManager.CurrentDataSource.DataSourceType), null, null, null);
            // IDs are upper-cased with the invariant culture, so the text does not change with the
            // user's locale.
            ConfigExporter.AddInformation(ret, LabelSource.lblDataSourceID, rdsds.ID.ToString().ToUpperInvariant(), null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblDatabaseID, rdsds.DBID.ToUpperInvariant(), null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblServiceType, "RDM Server", null, null, null);

            // The version rows need LoginInfo; when it is absent they are skipped rather than
            // written empty.
            if (rdsds.LoginInfo != null)
            {
                ConfigExporter.AddInformation(ret, LabelSource.lblServer, rdsds.LoginInfo.ServerVersion, null, null, null);
                // The database version is prefixed with "v" and formatted with the invariant
                // culture, so its layout does not depend on locale.
                ConfigExporter.AddInformation(ret, LabelSource.lblDatabase, "v" + rdsds.LoginInfo.DatabaseVersion.ToString(System.Globalization.CultureInfo.InvariantCulture), null, null, null);
            }

            if (rdsds.LoginInfo != null)
            {
                // The login type row needs both LoginInfo and its User.
                if (rdsds.LoginInfo.User != null)
                {
                    ConfigExporter.AddInformation(ret, LabelSource.lblLoginType, rdsds.LoginInfo.User.UserSecurity.ServerUserTypeString, null, null, null);
                }
            }

            ConfigExporter.AddInformation(ret, LabelSource.lblOfflineMode, Localization.LocalizeEnum<OfflineMode>(parentOfflineMode), DateFormats.GetDisplayValue(AppRuntime.GetOfflineMode(base.Parent)), dataSourceOfflineMode, null);

            string groupPolicy = "*";
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblGroupPolicySettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(AppConfiguration.Policy.OfflineMode), null, null, null);
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceSettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(ConnectionService2.Settings.OfflineMode), null, null, null);
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblUserSettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(CurrentUser2.CustomSecurity.OfflineMode), null, null, null);
            // UseMyLocalCache or Inherited show the session caching type; any other mode is shown
            // directly.
            if (base.Parent.OfflineMode == OfflineMode.UseMyLocalCache || base.Parent.OfflineMode == OfflineMode.Inherited)
            {
                ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceConfig, groupPolicy + Localization.LocalizeEnum<SessionCachingType>(base.Parent.SessionCaching), null, null, null);
            }
            else
            {
                ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceConfig, groupPolicy + Localization.LocalizeEnum<OfflineMode>(base.Parent.OfflineMode), null, null, null);
            }

            string lbl;
            // The repository row shows the disabled label only when the current data source has a
            // repository that forbids offline use; with no repository, the allow-offline label is
            // shown.
            if (ConnectionService2.CurrentDataSource.Repository != null && !ConnectionService2.CurrentDataSource.Repository.IsAllowedOffline)
            {
                lbl = ApplicationLabels.OfflineMode_Disabled;
            }
            else
            {
                lbl = LabelSource.lblAllowOffline;
            }

            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblRepository, groupPolicy + lbl, null, null, null);
            // This unprefixed row gives the repository name taken from the connection identity.
            ConfigExporter.AddInformation(ret, LabelSource.lblRepository, ConnectionIdentity.RepositoryName, null, null, null);

            // Written after every row to close the section opened by AddHeader.
            ConfigExporter.AddFooter(ret);
        }
    }
}
