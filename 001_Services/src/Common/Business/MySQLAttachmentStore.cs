/*
 * Loads attachment records and their stored bytes through the parent MySQL connection data source.
 * RequiresParent is true because both lookups run parameterized scalar queries through Database,
 * which is base.Parent cast to MySQLConnectionDataSource. GetContent passes the raw bytes to
 * DecodeContent before returning them, while GetByNameAndType deserializes a stored string into an
 * AttachmentItem.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace App
{
    public sealed class MySQLAttachmentStore : SqlAttachmentStore
    {
        public MySQLAttachmentStore()
        {
        }

        public override bool SupportsAttachments
        {
            get
            {
                return true;
            }
        }

        public override bool RequiresParent
        {
            get
            {
                return true;
            }
        }

        protected MySQLConnectionDataSource Database
        {
            get
            {
                // The as cast gives null when Parent is not a MySQLConnectionDataSource, so both
                // query methods rely on a parent of that type being set.
                return base.Parent as MySQLConnectionDataSource;
            }
        }

        public override byte[] GetContent(AttachmentItem attachment)
        {
            if (attachment == null)
            {
                return null;
            }
            // Read once into a local so the parameter and the query use the same parent instance.
            MySQLConnectionDataSource database = this.Database;
            var parameters = new System.Data.IDbDataParameter[]
            {
                database.CreateParameter(StringTable.DecodeString(106013), attachment.ID)
            };

            byte[] content = database.ExecuteScalar<byte[]>(StringTable.DecodeString(113387), parameters);
            // A null scalar result is returned as null without reaching DecodeContent.
            if (content == null)
            {
                return null;
            }
            return this.DecodeContent(attachment, content);
        }

        public override AttachmentItem GetByNameAndType(string name, PrivateAttachmentType attachmentType)
        {
            // The name is bound under the same parameter name that GetContent uses for the ID. The
            // attachment type is first converted to its stored form by AttachmentHelper.
            var parameters = new System.Data.IDbDataParameter[]
            {
                Database.CreateParameter(StringTable.DecodeString(106013), name),
                Database.CreateParameter(StringTable.DecodeString(113502), AttachmentHelper.FormatAttachmentType(attachmentType))
            };

            string serialized = Database.ExecuteScalar<string>(StringTable.DecodeString(113533), parameters);
            // A null or empty result means no match was found. Otherwise the text is deserialized,
            // with false passed as the second argument.
            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }
            return ObjectSerializer.Deserialize<AttachmentItem>(serialized, false);
        }
    }
}
