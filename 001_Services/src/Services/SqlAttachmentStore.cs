/*
 * Stores connection attachments as rows of a PrivateAttachment table, whose name gets the data
 * source's table prefix, in the SQL data source that is this store's parent. Save fills the
 * Filename column with the whole attachment item serialized, not a bare name. The readers rebuild
 * items from that column through GetAttachmentList and CreateAttachmentItem. The file bytes are
 * kept apart in AttachmentData: they are encrypted through EncryptContent before writing, and
 * GetContent returns them through DecryptContent. List queries leave that blob out, so content has
 * to be fetched per item with GetContent.
 */
using System;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Daldevel.Utils;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public class SqlAttachmentStore : AttachmentDataSourceBase
    {
        #region Properties

        /// <summary>
        /// Casts Parent with "as", so it is null when the parent is not a SqlDataSource2; every
        /// method below calls through it without checking.
        /// </summary>
        protected SqlDataSource2 Database
        {
            get
            {
                return this.Parent as SqlDataSource2;
            }
        }

        #endregion

        #region PrivateAttachment Members

        /// <summary>
        /// Deletes a private attachment from its attachment ID.
        /// </summary>
        /// <param name="attachmentItem">The attachment item containing the ID to delete.</param>
        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            // A null item is ignored rather than raising an error.
            if (attachmentItem == null)
                return;

            // Removes only the row whose ID matches; deleting an ID that has no row just affects
            // zero rows.
            int result = Database.ExecuteCommand(string.Format("DELETE FROM {0}PrivateAttachment WHERE ID = @ID", Database.SQLTablePrefix), new IDbDataParameter[] { Database.CreateParameter("@ID", Database.ToDbValue(attachmentItem.ID, null)) });
        }

        /// <summary>
        /// Deletes all private attachments from a connection.
        /// </summary>
        /// <param name="connection">The connection</param>
        /// <param name="transactionObject">The transaction object.</param>
        public override void DeleteByConnection(Connection connection, object transactionObject)
        {
            // The transaction is passed on with an "as" cast, so an object that is not an
            // IDbTransaction reaches ExecuteCommand as null. Every row for the connection is
            // removed in a single statement.
            int result = Database.ExecuteCommand(string.Format("DELETE FROM {0}PrivateAttachment WHERE ConnectionID = @ConnectionID", Database.SQLTablePrefix), transactionObject as IDbTransaction, new IDbDataParameter[] { Database.CreateParameter("@ConnectionID", Database.ToDbValue(connection.ID, null)) }, -1);
        }

        /// <summary>
        /// Lists all private attachments of a connection, but without the actual attachment file content (blob). <para>Use GetContent if you wish to obtain the attachment content.</para>
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A collection of attachment items.</returns>
        public override ItemList<AttachmentItem> GetByConnection(Connection connection)
        {
            // A null connection gives null, not an empty list, so callers must check for both.
            if (connection == null)
                return null;

            // AttachmentData is left out of the column list to keep the result small. Of the
            // columns read, CreateAttachmentItem uses only Filename and SecurityGroup.
            return this.GetAttachmentList(string.Format("SELECT {0}PrivateAttachment.ID, {0}PrivateAttachment.ConnectionID, {0}PrivateAttachment.Filename, {0}PrivateAttachment.fUserID, {0}PrivateAttachment.fCreationDateTime, {0}PrivateAttachment.fUpdateDateTime, {0}PrivateAttachment.AttachmentFlags, {0}PrivateAttachment.GroupName,{0}PrivateAttachment.SecurityGroup, {0}PrivateAttachment.IsPrivate, {0}PrivateAttachment.HistoryID, {0}PrivateAttachment.Size, {0}PrivateAttachment.PrivateSubType FROM {0}PrivateAttachment WHERE ConnectionID = @ConnectionID", Database.SQLTablePrefix), new IDbDataParameter[] { Database.CreateParameter("@ConnectionID", Database.ToDbValue(connection.ID, null)) });
        }

        /// <summary>
        /// Gets the content (blob) of a private attachment, by ID.
        /// </summary>
        /// <param name="attachmentItem">The attachment item.</param>
        /// <returns>The attachment content, or null if none was found.</returns>
        public override byte[] GetContent(AttachmentItem attachmentItem)
        {
            // A null item gives null, the same result as a missing row.
            if (attachmentItem == null)
                return null;

            var idParameter = Database.CreateParameter("@ID", Database.ToDbValue(attachmentItem.ID, null));

            // The data source's fallback and default scripts, both built with argument 1, are
            // spliced before the column and after the WHERE clause. The raw bytes read here are
            // still encrypted.
            byte[] data = Database.ExecuteScalar<byte[]>(string.Format("SELECT {1} {0}PrivateAttachment.AttachmentData FROM {0}PrivateAttachment WHERE {0}PrivateAttachment.ID = @ID{2}", Database.SQLTablePrefix, Database.GetFallbackScript(1), Database.GetDefaultScript(1)), new IDbDataParameter[] { idParameter });
            // No row, or a null blob, returns null without calling DecryptContent.
            if (data == null) return null;
            return this.DecryptContent(attachmentItem, data);
        }

        /// <summary>
        /// Gets a private attachment, by file name and optionally its attachment type (PrivateAttachmentType.Generic).
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="privateAttachmentType">Optional attachment type, or use PrivateAttachmentType.Generic for all types.</param>
        /// <returns>The private attachment.</returns>
        public override AttachmentItem GetByNameAndType(string fileName, PrivateAttachmentType privateAttachmentType)
        {
            var fileNameParameter = Database.CreateParameter("@Filename", Database.ToDbValue(fileName, null));
            // The sub type is turned into its stored form by
            // AttachmentHelper.FormatAttachmentType, so the same helper must be used wherever
            // PrivateSubType is written and compared.
            var subTypeParameter = Database.CreateParameter("@PrivateSubType", AttachmentHelper.FormatAttachmentType(privateAttachmentType));

            // Only the Filename column is read, because Save stores the serialized item there and
            // that text alone is enough to rebuild the item.
            string data = Database.ExecuteScalar<string>(string.Format("SELECT {1} {0}PrivateAttachment.Filename FROM {0}PrivateAttachment WHERE {0}PrivateAttachment.Filename = @Filename AND {0}PrivateAttachment.PrivateSubType = @PrivateSubType{2}", Database.SQLTablePrefix, Database.GetFallbackScript(1), Database.GetDefaultScript(1)), new IDbDataParameter[] { fileNameParameter, subTypeParameter });
            // A missing row or empty text yields null instead of passing an empty string to the
            // deserializer.
            if (string.IsNullOrEmpty(data)) return null;
            // The item is rebuilt from the serialized text alone, so SecurityGroup is not taken
            // from its own column as CreateAttachmentItem does.
            return ObjectSerializer.Deserialize<AttachmentItem>(data, false);
        }

        /// <summary>
        /// Gets all private attachments for a connection, by private attachment type (PrivateAttachmentType.Generic).
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="privateAttachmentType">The private attachment type.</param>
        /// <returns>A collection of private attachments.</returns>
        public override ItemList<AttachmentItem> GetByConnectionAndType(Connection connection, PrivateAttachmentType privateAttachmentType)
        {
            // A null connection gives null rather than an empty list.
            if (connection == null)
                return null;

            // Same column list as GetByConnection, narrowed by both connection and formatted sub
            // type. No match gives an empty list.
            return this.GetAttachmentList(string.Format("SELECT {0}PrivateAttachment.ID, {0}PrivateAttachment.ConnectionID, {0}PrivateAttachment.Filename, {0}PrivateAttachment.fUserID, {0}PrivateAttachment.fCreationDateTime, {0}PrivateAttachment.fUpdateDateTime, {0}PrivateAttachment.AttachmentFlags, {0}PrivateAttachment.GroupName,{0}PrivateAttachment.SecurityGroup, {0}PrivateAttachment.IsPrivate, {0}PrivateAttachment.HistoryID, {0}PrivateAttachment.Size, {0}PrivateAttachment.PrivateSubType FROM {0}PrivateAttachment WHERE ConnectionID = @ConnectionID AND PrivateSubType = @PrivateSubType", Database.SQLTablePrefix), new IDbDataParameter[] { Database.CreateParameter("@ConnectionID", Database.ToDbValue(connection.ID, null)), Database.CreateParameter("@PrivateSubType", AttachmentHelper.FormatAttachmentType(privateAttachmentType)) });
        }

        /// <summary>
        /// Gets a private attachment item, by connection and file name.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns>A private attachment item.</returns>
        public override AttachmentItem GetByConnectionAndName(Connection connection, string fileName)
        {
            if (connection == null)
                return null;

            var connectionIdParameter = Database.CreateParameter("@ConnectionID", Database.ToDbValue(connection.ID, null));
            // The file name is bound as given, without going through ToDbValue like the connection
            // ID.
            var fileNameParameter = Database.CreateParameter("@Filename", fileName);

            ItemList<AttachmentItem> items = this.GetAttachmentList(string.Format("SELECT {1} {0}PrivateAttachment.ID, {0}PrivateAttachment.ConnectionID, {0}PrivateAttachment.Filename, {0}PrivateAttachment.fUserID, {0}PrivateAttachment.fCreationDateTime, {0}PrivateAttachment.fUpdateDateTime, {0}PrivateAttachment.AttachmentFlags, {0}PrivateAttachment.GroupName,{0}PrivateAttachment.SecurityGroup, {0}PrivateAttachment.IsPrivate, {0}PrivateAttachment.HistoryID, {0}PrivateAttachment.Size, {0}PrivateAttachment.PrivateSubType FROM {0}PrivateAttachment WHERE {0}PrivateAttachment.ConnectionID = @ConnectionID AND {0}PrivateAttachment.Filename = @Filename{2}", Database.SQLTablePrefix, Database.GetFallbackScript(1), Database.GetDefaultScript(1)), new IDbDataParameter[] { connectionIdParameter, fileNameParameter });
            // When several rows match, only the first in the order returned is used; none matching
            // gives null.
            if (items.Count == 0) return null;
            return items[0];
        }

        /// <summary>
        /// Inserts a new private attachment, or updates it if it already exists.
        /// </summary>
        /// <param name="item">The private attachment item, without the content.</param>
        /// <param name="fileName">The file name (only the short filename will be used).</param>
        /// <param name="content">The content (or blob) of the file.</param>
        public override void Save(AttachmentItem item, string fileName, byte[] content)
        {
            // A null item is ignored. Content has no null check, and its Length is read on both
            // paths below.
            if (item == null)
                return;

            // An existing ID takes the update path; any other ID inserts a new row with creation
            // data filled in.
            if (this.Exists(item.ID))
            {
                // Size on the item is set to the plain content length before Save(item) serializes
                // it, so the serialized item holds the unencrypted size.
                item.Size = content.Length;
                if (!string.IsNullOrEmpty(fileName))
                {
                    item.Filename = Path.GetFileName(fileName);
                }
                // Metadata is written first through the metadata-only update, then the blob is
                // replaced by a second statement. The two run as separate commands, with no shared
                // transaction.
                this.Save(item);
                byte[] updatedData = this.EncryptContent(item, content);
                // The Size column receives the encrypted length, which can differ from item.Size.
                // The flags are always set to EncryptedWithMemoryProtection, whatever they were
                // before.
                Database.ExecuteCommand(string.Format("UPDATE {0}PrivateAttachment SET [AttachmentData] = @EncryptedData, [Size] = @Size, [AttachmentFlags] = @AttachmentFlags WHERE ID = @ID", Database.SQLTablePrefix), new IDbDataParameter[] { Database.CreateParameter("@EncryptedData", updatedData), Database.CreateParameter("@Size", updatedData.Length), Database.CreateParameter("@AttachmentFlags", AttachmentFlags.EncryptedWithMemoryProtection), Database.CreateParameter("@ID", Database.ToDbValue(item.ID, null)) });
                return;
            }

            // CreatedBy and CreationDateTime must be set before serialization below, or they would
            // be missing from the stored item.
            item.CreatedBy = CurrentUser2.UserName2;
            item.CreationDateTime = DateTime.UtcNow;
            item.Size = content.Length;

            if (!string.IsNullOrEmpty(fileName))
            {
                item.Filename = Path.GetFileName(fileName);
            }

            // Encryption gets the item after Filename and Size are set, in case EncryptContent
            // reads them.
            byte[] encryptedData = this.EncryptContent(item, content);
            
            // HistoryID goes through SqlDataSource2.ToGuidOrNull here, while the update methods
            // use ToDbValue.
            var childParameters = new[]
            {
                Database.CreateParameter("@ID", item.ID),
                Database.CreateParameter("@ConnectionID", item.ConnectionID),
                Database.CreateParameter("@Filename", ObjectSerializer.Serialize(item)),
                Database.CreateParameter("@LastUpdateDateTime", DateTime.UtcNow),
                Database.CreateParameter("@fUpdateDateTime", DateTime.UtcNow),
                Database.CreateParameter("@fUserID", CurrentUser2.UserName2),
                Database.CreateParameter("@EncryptedData", encryptedData),
                Database.CreateParameter("@Size", encryptedData.Length),
                Database.CreateParameter("@AttachmentFlags", AttachmentFlags.EncryptedWithMemoryProtection),
                Database.CreateParameter("@GroupName", item.GroupName),
                Database.CreateParameter("@SecurityGroup",  item.SecurityGroup),
                Database.CreateParameter("@IsPrivate",  item.IsPrivate),
                Database.CreateParameter("@HistoryID",  SqlDataSource2.ToGuidOrNull(item.HistoryID)),
				Database.CreateParameter("@PrivateSubType",  item.PrivateSubType),
            };

            // fCreationDateTime and fUpdateDateTime both take @fUpdateDateTime, and
            // CreationDateTime and fLastUpdateDateTime both take @LastUpdateDateTime. These two
            // values come from separate DateTime.UtcNow calls, so they can differ by a few ticks.
            int result = Database.ExecuteCommand(string.Format("INSERT INTO [{0}PrivateAttachment] ([ID], [ConnectionID], [Filename], [fCreationDateTime], [fUpdateDateTime], [fUserID], [CreationDateTime], [fLastUpdateDateTime], [AttachmentData], [Size], [AttachmentFlags], [GroupName], [SecurityGroup], [IsPrivate], [HistoryID], [PrivateSubType]) VALUES (@ID, @ConnectionID, @Filename, @fUpdateDateTime, @fUpdateDateTime, @fUserID, @LastUpdateDateTime, @LastUpdateDateTime, @EncryptedData, @Size, @AttachmentFlags,@GroupName, @SecurityGroup, @IsPrivate, @HistoryID, @PrivateSubType)", Database.SQLTablePrefix), childParameters);
        }

        /// <summary>
        /// Updates an attachment.
        /// </summary>
        /// <param name="item">The attachment item.</param>
        public override void Save(AttachmentItem item)
        {
            // A null item is ignored.
            if (item == null)
                return;

            // Re-serializing the item into @Filename keeps the stored item in step with the
            // separate columns. Every field changed on the item since the last save is carried
            // this way.
            var childParameters = new[]
            {
                Database.CreateParameter("@ConnectionID", Database.ToDbValue(item.ConnectionID, null)),
                Database.CreateParameter("@Filename", ObjectSerializer.Serialize(item)),
                Database.CreateParameter("@LastUpdateDateTime", DateTime.UtcNow),
                Database.CreateParameter("@fUserID", CurrentUser2.UserName2),
                Database.CreateParameter("@GroupName", item.GroupName),
                Database.CreateParameter("@SecurityGroup", Database.ToDbValue(item.SecurityGroup, null)),
                Database.CreateParameter("@IsPrivate",  item.IsPrivate),
                Database.CreateParameter("@HistoryID",  Database.ToDbValue(item.HistoryID, null)),
                Database.CreateParameter("@PrivateSubType",  item.PrivateSubType),
				Database.CreateParameter("@ID", Database.ToDbValue(item.ID, null))
            };

            // Content, Size and AttachmentFlags are left untouched, so this can be called without
            // loading or re-encrypting the blob. Matching no ID changes nothing and raises no
            // error.
            int result = Database.ExecuteCommand(string.Format("UPDATE {0}PrivateAttachment SET [ConnectionID] = @ConnectionID, [Filename] = @Filename, [fUpdateDateTime] = @LastUpdateDateTime, [fUserID] = @fUserID, [fLastUpdateDateTime] = @LastUpdateDateTime, [GroupName] = @GroupName, [SecurityGroup] = @SecurityGroup, [IsPrivate] = @IsPrivate, [HistoryID] = @HistoryID, [PrivateSubType] = @PrivateSubType WHERE ID = @ID", Database.SQLTablePrefix), childParameters);
        }

        /// <summary>
        /// Replaces the content of an existing attachment with the content of a file.
        /// </summary>
        /// <param name="item">The attachment item.</param>
        /// <param name="fileName">The path of the file to import.</param>
        public override void ImportFile(AttachmentItem item, string fileName)
        {
            // The file is read and encrypted in memory before any database work, so a read failure
            // leaves the row unchanged. No null check is made on item.
            byte[] encryptedData = this.EncryptContent(item, FileUtils.ReadAllBytes(fileName));
            // Unlike Save, Size is set to the encrypted length before serializing, so here the
            // serialized item and the Size column agree.
            item.Size = encryptedData.Length;
            // Only the short name is kept. For example, a path such as C:\temp\report.pdf stores
            // report.pdf.
            item.Filename = Path.GetFileName(fileName);

            var childParameters = new[]
            {
                Database.CreateParameter("@ConnectionID", Database.ToDbValue(item.ConnectionID, null)),
                Database.CreateParameter("@Filename", ObjectSerializer.Serialize(item)),
                Database.CreateParameter("@LastUpdateDateTime", DateTime.UtcNow),
                Database.CreateParameter("@Size", encryptedData.Length),
                Database.CreateParameter("@AttachmentFlags", AttachmentFlags.EncryptedWithMemoryProtection),
                Database.CreateParameter("@fUserID", CurrentUser2.UserName2),
                Database.CreateParameter("@EncryptedData", encryptedData),
                Database.CreateParameter("@GroupName", item.GroupName),
                Database.CreateParameter("@SecurityGroup",  item.SecurityGroup),
                Database.CreateParameter("@IsPrivate",  item.IsPrivate),
                Database.CreateParameter("@HistoryID",  Database.ToDbValue(item.HistoryID, null)),
				Database.CreateParameter("@PrivateSubType",  item.PrivateSubType),
				Database.CreateParameter("@ID", Database.ToDbValue(item.ID, null))
            };
            // Replaces metadata, blob and flags in one statement for the row with the item's ID.
            // No row is inserted if that ID does not exist.
            int result = Database.ExecuteCommand(string.Format("UPDATE {0}PrivateAttachment SET [ConnectionID] = @ConnectionID, [Filename] = @Filename, [LastUpdateDateTime] = @LastUpdateDateTime, [AttachmentData] = @encryptedData, [Size] = @Size, [AttachmentFlags] = @AttachmentFlags, [fUserID] = @fUserID, [GroupName] = @GroupName, [SecurityGroup] = @SecurityGroup, [IsPrivate] = @IsPrivate, [HistoryID] = @HistoryID, [PrivateSubType] = @PrivateSubType WHERE ID = @ID", Database.SQLTablePrefix), childParameters);
        }

        /// <summary>
        /// Overridable, so a derived store can change how Save picks between insert and update.
        /// </summary>
        protected virtual bool Exists(Guid id)
        {
            var idParameter = Database.CreateParameter("@ID", Database.ToDbValue(id, null));
            // Counts matching IDs instead of loading the row. Any count above zero counts as
            // existing.
            return Database.ExecuteScalar(string.Format("SELECT COUNT(ID) FROM {0}PrivateAttachment WHERE ID = @ID", Database.SQLTablePrefix), new IDbDataParameter[] { idParameter }) > 0;
        }

        /// <summary>
        /// Creates an attachment item from a data row.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        private static AttachmentItem CreateAttachmentItem(DataRow dataRow)
        {
            // The item comes almost wholly from the serialized text in the Filename column. The
            // other columns selected by the list queries are not read here.
            var item = ObjectSerializer.Deserialize<AttachmentItem>(dataRow["Filename"].ToString(), false);
            Guid securityGroup = System.Guid.Empty;
            // A null, DBNull or empty SecurityGroup column becomes Guid.Empty.
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["SecurityGroup"])) 
            {
                securityGroup = dataRow["SecurityGroup"].ToString().ToGuid();
            }
            // The SecurityGroup column always overrides whatever value was in the serialized item.
            item.SecurityGroup = securityGroup;
			return item;
        }

        #endregion

        /// <summary>
        /// Shared by the list and lookup queries. The SQL must return at least the Filename and
        /// SecurityGroup columns, since CreateAttachmentItem reads them.
        /// </summary>
        private ItemList<AttachmentItem> GetAttachmentList(string sql, IDbDataParameter[] parameters)
        {
			DataTable dataTable = this.Database.ExecuteDataTable(sql, parameters);

			var items = new ItemList<AttachmentItem>();

            // Items keep the row order of the result, and a query with no rows returns an empty
            // list, never null.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                items.Add(CreateAttachmentItem(dataRow));
            }

			return items;
        }
    }
}
