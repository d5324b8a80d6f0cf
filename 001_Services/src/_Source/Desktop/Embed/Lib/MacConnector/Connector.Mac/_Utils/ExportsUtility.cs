/*
 * Builds pieces of an HTML export for connections (whole documents, image markup, cells, links,
 * rows and section frames), mostly by forwarding to the static HtmlExporter under the
 * IReportExporter contract. Only FormatDate and AppendIfNotEmpty carry their own logic, and
 * AppendIfNotEmpty composes AppendHeader, the caller's content and AppendSeparator into one
 * section. The class has no fields, and the Append methods write into the StringBuilder that the
 * caller passes.
 */
using System.Text;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using App;

namespace App
{
    public sealed class ReportExporter : IReportExporter, IConnectionType
    {
        public ReportExporter()
        {
        }

        public string DisplayName
        {
            get
            {
                return StringTable.DecodeString(951020);
            }
        }

        public string ExportConnections(List<Connection> connections, string title, HtmlExportOptions options)
        {
            return HtmlExporter.BuildHtmlDocument(connections, title, options);
        }

        public string ExportToHtml(ImageResource image, string name, HtmlExportMode mode, HtmlExportAppearance appearance)
        {
            return HtmlExporter.GetImageHtml(image, name, mode, appearance);
        }

        public string BuildReportPath(string text, string link, string style)
        {
            return HtmlExporter.FormatCell(text, link, style);
        }

        public string GetConnectionLabel(Connection connection, string defaultValue)
        {
            return HtmlExporter.GetImageNameOrDefault(connection, defaultValue);
        }

        public string FormatReportLine(string text, string link, string style, bool encode = true)
        {
            return HtmlExporter.FormatLinkHtml(text, link, style, encode);
        }

        public string FormatEntry(string data, HtmlExportOptions options)
        {
            return HtmlExporter.EncryptHtml(data, options);
        }

        public string EncodeValue(string text, string style)
        {
            return HtmlExporter.FormatTextRow(text, style);
        }

        public string FormatDate(System.DateTime? value)
        {
            // A missing value becomes string.Empty, so callers can concatenate the result without
            // a null check.
            if (value.HasValue == false)
                return string.Empty;

            // Otherwise the value is rendered with the pattern from DateFormats.TimeFormat(false),
            // under the current culture.
            return ((System.DateTime)value).ToString(DateFormats.TimeFormat(false));
        }

        public void AppendIfNotEmpty(StringBuilder content, string name, string id, StringBuilder builder)
        {
            // Content that is null or has no characters adds nothing, not even a header, and
            // builder is not touched in that case.
            if (content == null || string.IsNullOrEmpty(content.ToString()))
                return;

            // The header and the end are both called with isSection true, so the section is opened
            // and closed as a matching pair around the content.
            AppendHeader(name, id, true, builder);
            builder.Append(content);
            AppendSeparator(true, builder);
        }

        public void AppendSeparator(bool isSection, StringBuilder builder)
        {
            HtmlExporter.AppendSectionEnd(isSection, builder);
        }

        public void AppendHeader(string name, string id, bool isSection, StringBuilder builder)
        {
            HtmlExporter.AppendSectionStart(name, id, isSection, builder);
        }

        public void AppendRow(string text, string value, string style, StringBuilder builder, bool encode = true)
        {
            HtmlExporter.AppendFieldIfNotEmpty(text, value, style, builder, encode);
        }

        public void AppendFooter(string text, string link, string style, StringBuilder builder)
        {
            HtmlExporter.AppendTextRow(text, link, style, builder);
        }
    }
}
