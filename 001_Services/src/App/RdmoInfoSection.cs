/*
 * Builds the "My Data Source" block of an exported configuration report for one kind of connection
 * data source, appending rows to a caller-supplied StringBuilder through ConfigExporter.
 * AppendDetails is the override that does the work: it reads general and detail info from the
 * parent's client, then writes identity, offline-mode, permission, usage, and license rows between
 * a header and a footer. FormatUsage supplies the text shown beside each usage bar, and
 * GetSubscriptionInformation turns the subscription type into a label.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace App
{
    public sealed class RdmoInfoSection : DataSourceInfoSection
    {
        /// <summary>
        /// Formats a used/limit pair according to the display type; a type outside the five checked
        /// here gives an empty string. The percent and detail parts are built up in turn, so
        /// DETAIL_TOTAL_PERCENT yields the percent, a " - " separator, then the detail text, while
        /// IN_NUMBER and BYTE assign the whole value.
        /// </summary>
        protected static string FormatUsage(int current, int total, DataSourceInfoUnitDisplayType type)
        {
            string value = string.Empty;

            if (type == DataSourceInfoUnitDisplayType.TOTAL_PERCENT || type == DataSourceInfoUnitDisplayType.DETAIL_TOTAL_PERCENT)
            {
                // A zero or negative total prints 0% instead of dividing, because decimal division
                // by zero throws.
                if (total > 0)
                {
                    // Both operands are cast to decimal so the fraction is kept; with int
                    // division, 512 of 2048 would truncate to 0 instead of giving 25 percent.
                    value = string.Format("{0}%", (decimal)current / (decimal)total * 100);
                }
                else
                {
                    value = string.Format("{0}%", 0);
                }

                if (type == DataSourceInfoUnitDisplayType.DETAIL_TOTAL_PERCENT)
                {
                    value += " - ";
                }
            }

            if (type == DataSourceInfoUnitDisplayType.DETAIL || type == DataSourceInfoUnitDisplayType.DETAIL_TOTAL_PERCENT)
            {
                // Both values are formatted as kilobytes; a current value of zero or less shows a
                // string-table entry in place of a size.
                value += string.Format("{0} of {1}",
                           current <= 0 ? StringTable.DecodeString(863549) : StringUtils.FormatKiloByteToString(current),
                           StringUtils.FormatKiloByteToString(total)
                        );

                if (type == DataSourceInfoUnitDisplayType.DETAIL_TOTAL_PERCENT)
                {
                    value += ")";
                }
            }

            if (type == DataSourceInfoUnitDisplayType.IN_NUMBER)
            {
                // Raw counts with no unit, so 3 and 10 give "3 of 10".
                value = string.Format("{0} of {1}", current, total);
            }

            if (type == DataSourceInfoUnitDisplayType.BYTE)
            {
                value = string.Format("{0} Bytes", current);
            }

            return value;
        }

        protected override void AppendDetails(StringBuilder ret, OfflineMode parentOfflineMode, string dataSourceOfflineMode, string policyType)
        {
            // Only a parent of this data source type has this client to query; any other parent
            // leaves the builder untouched.
            RDMOConnectionDataSource rdsds = this.Parent as RDMOConnectionDataSource;
            if (rdsds == null)
            {
                return;
            }

            // Two client calls supply the general info and the detail info that holds the owner
            // and administrator flags.
            DataSourceInfoEntity dsInfo = rdsds.Client.GetDataSourceInfo();
            RDMODataSourceDetailInfo rdmodsDetail = rdsds.Client.GetDataSourceDetailInfo();

            ConfigExporter.AddHeader(ret, LabelSource.mnuMyDataSourceInfo, "My Data Source");
            ConfigExporter.AddColumnHeaders(ret, null, StringTable.DecodeString(863606), StringTable.DecodeString(863625), null);

            ConfigExporter.AddInformation(ret, LabelSource.lblName, dsInfo.Name, null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.gbDataSourceType, Localization.LocalizeEnum<DataSourceType>(DataSourceManager.CurrentDataSource.DataSourceType), null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblDescription, dsInfo.Description, null, null, null);
            // The offline mode row carries three values: the localized parent mode, the runtime
            // offline mode's display value, and the data source mode string passed in.
            ConfigExporter.AddInformation(ret, LabelSource.lblOfflineMode, Localization.LocalizeEnum<OfflineMode>(parentOfflineMode), DateFormats.GetDisplayValue(AppRuntime.GetOfflineMode(base.Parent)), dataSourceOfflineMode, null);

            // The rows below prefix both label and value with "*" to set apart the layered
            // settings: group policy, data source settings, user settings, then the data source
            // config.
            string groupPolicy = "*";
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblGroupPolicySettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(AppConfiguration.Policy.OfflineMode), null, null, null);
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceSettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(ConnectionService2.Settings.OfflineMode), null, null, null);
            ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblUserSettings, groupPolicy + Localization.LocalizeEnum<OfflineMode>(CurrentUser2.CustomSecurity.OfflineMode), null, null, null);
            // For UseMyLocalCache or Inherited, the config row shows the session caching type; any
            // other mode is shown as the offline mode itself.
            if (base.Parent.OfflineMode == OfflineMode.UseMyLocalCache || base.Parent.OfflineMode == OfflineMode.Inherited)
            {
                ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceConfig, groupPolicy + Localization.LocalizeEnum<SessionCachingType>(base.Parent.SessionCaching), null, null, null);
            }
            else
            {
                ConfigExporter.AddInformation(ret, groupPolicy + LabelSource.lblDataSourceConfig, groupPolicy + Localization.LocalizeEnum<OfflineMode>(base.Parent.OfflineMode), null, null, null);
            }

            ConfigExporter.AddSeparator(ret, 3);
            ConfigExporter.AddInformation(ret, LabelSource.lblIsEnabled, dsInfo.IsEnabled, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblIsOwner, rdmodsDetail.IsOwner, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblIsAdministrator, rdmodsDetail.IsAdministrator, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblAllowSharing, dsInfo.AllowSharing, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblAllowAttachments, dsInfo.AllowAttachments, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblAllowConnectionsLogs, dsInfo.AllowConnectionLogs, null);

            ConfigExporter.AddSeparator(ret, 3);
            // Multiplying by 100.0 first makes the arithmetic double, so 3 sessions of 10 give
            // 30.0 for the bar, while FormatUsage gives "3 of 10" as its text.
            double value = dsInfo.ConnectionCount * 100.0 / dsInfo.MaxConnectionCount;
            string valueString = FormatUsage(dsInfo.ConnectionCount, dsInfo.MaxConnectionCount, DataSourceInfoUnitDisplayType.IN_NUMBER);
            ConfigExporter.AddProgressBarInformation(ret, LabelSource.lblSessions, value, valueString);

            value = dsInfo.UserCount * 100.0 / dsInfo.MaxUserCount;
            valueString = FormatUsage(dsInfo.UserCount, dsInfo.MaxUserCount, DataSourceInfoUnitDisplayType.IN_NUMBER);
            ConfigExporter.AddProgressBarInformation(ret, LabelSource.lblUsers, value, valueString);

            value = dsInfo.AttachmentSize * 100.0 / dsInfo.MaxAttachmentSize;
            // Attachment size uses the combined form: the percent, a separator, then current and
            // maximum sizes formatted from kilobytes.
            valueString = FormatUsage(dsInfo.AttachmentSize, dsInfo.MaxAttachmentSize, DataSourceInfoUnitDisplayType.DETAIL_TOTAL_PERCENT);
            ConfigExporter.AddProgressBarInformation(ret, LabelSource.lblAttachmentsSize, value, valueString);

            ConfigExporter.AddSeparator(ret, 3);

            ConfigExporter.AddInformation(ret, LabelSource.lblSubscription, GetSubscriptionInformation(dsInfo.SubscriptionType, dsInfo.IsTrial), null, null, null);
            ConfigExporter.AddInformation(ret, LabelSource.lblSerial, dsInfo.License, null, null, null);

            // LicenseExpiration is nullable; a missing date still writes the row, with an empty
            // value, so the row appears either way.
            if (dsInfo.LicenseExpiration != null)
            {
                ConfigExporter.AddInformation(ret, LabelSource.lblExpiration, ((DateTime)dsInfo.LicenseExpiration).ToString(DateFormats.GetDateTimeFormat(false)), null, null, null);
            }
            else
            {
                ConfigExporter.AddInformation(ret, LabelSource.lblExpiration, string.Empty, null, null, null);
            }

            ConfigExporter.AddInformation(ret, LabelSource.lblDataSourceID, dsInfo.ID.ToString(), null, null, null);
            // The footer closes the section opened by AddHeader, so it is written after every row.
            ConfigExporter.AddFooter(ret);
        }

        /// <summary>
        /// Maps the subscription type to its label and appends the trial label in parentheses for
        /// trial accounts; for example, PROFESSIONAL on a trial gives the professional label
        /// followed by " (", the trial label and ")". Any other type returns the free label, and
        /// the trial suffix is not added in that case.
        /// </summary>
        private static string GetSubscriptionInformation(SubscriptionProductType prodType, bool isTrialAccount)
        {
            string tryalSuffix = string.Empty;

            if (isTrialAccount)
            {
                tryalSuffix = string.Format(" ({0})", LabelSource.lblTrial);
            }

            switch (prodType)
            {
                case SubscriptionProductType.STANDARD:
                    return LabelSource.lblBasicSubscription + tryalSuffix;

                case SubscriptionProductType.PROFESSIONAL:
                    return LabelSource.lblProfessionalSubscription + tryalSuffix;

                case SubscriptionProductType.ENTERPRISE:
                    return LabelSource.lblEnterpriseSubscription + tryalSuffix;

                default:
                    return LabelSource.lblFreeSubscription;
            }
        }
    }
}
