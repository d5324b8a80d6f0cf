/*
 * Keeps a list of Connection objects as one JSON object in an S3-compatible bucket, serving as a
 * backup data source. LoadConnections downloads the object named by KeyName from BucketName and
 * deserializes it. SaveConnection and DeleteConnection read the whole list, change it in memory
 * and upload it again, replacing the stored object. CreateAmazonClient builds one client from
 * S3Provider and the credentials, tests it with a bucket listing and caches it in amazonS3Client.
 * Known S3 error codes are shown to the user by HandleIAmazonS3Exception, and the secret key is
 * persisted only in its encrypted form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon;
using System.Xml.Serialization;
using System.ComponentModel;
using Amazon.S3;
using System.IO;
using Amazon.S3.Model;
using Daldevel.NativeHelper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Daldevel.Crypto;
using App;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	[XmlSerializerAssembly("Services.XmlSerializers")]
	[Serializable]
	public class S3ConnectionDataSource : DataSourceBase
	{
		public S3ConnectionDataSource()
		{

		}

		/// <summary>
		/// Shared by download and upload; once set, CreateAmazonClient returns it without rereading
		/// provider, endpoint or credentials.
		/// </summary>
		private Amazon.S3.IAmazonS3 amazonS3Client = null;

		public string AccessKeyId 
		{ 
			get;
			set; 
		}
		public string BucketName
		{
			get;
			set; 
		}

        /// <summary>
        /// Always reports version 0, and the setter discards input; XmlIgnore keeps it out of the
        /// serialized settings.
        /// </summary>
        [XmlIgnore]
        public override int DatabaseVersion
        {
            get { return 0; }
            set {}
        }

        public override DataSourceCategory DataSourceCategory
        {
            get
            {
                return DataSourceCategory.Cloud;
            }
        }

		public override DataSourceCategoryDetail DataSourceCategoryDetail
		{
			get
			{
                return DataSourceCategoryDetail.None;
			}
		}

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.AmazonS3;
            }
        }

        public override DataSourceUsage DataSourceUsage
		{
			get
			{
				return DataSourceUsage.Backup;
			}
		}

        public override bool IsUpgradeRequired
        {
            get { return false; }
        }

		public string KeyName
		{
			get; set;
		}

		[DefaultValue(S3ProviderType.AmazonS3)]
		public S3ProviderType S3Provider
		{
			get;
			set;
		}

		[DefaultValue(AmazonRegionEndpoint.USEast1)]
		public AmazonRegionEndpoint AmazonRegionEndpoint { get; set; }

		/// <summary>
		/// The serialized, encrypted form of the secret; SecretAccessKey is the XmlIgnore
		/// plain-text view over it.
		/// </summary>
		public string SafeSecretAccessKey
		{
			get; set;
		}

		[XmlIgnore]
		public string SecretAccessKey
		{
			// A null or empty stored value yields an empty string without decrypting; otherwise
			// both getter and setter use the same GetAESKey key, so values round-trip.
			get { return string.IsNullOrEmpty(this.SafeSecretAccessKey) ? string.Empty : this.SafeSecretAccessKey.AESDecrypt(S3ConnectionDataSource.GetAESKey()); }
			set { this.SafeSecretAccessKey = string.IsNullOrEmpty(value) ? string.Empty : value.AESEncrypt(S3ConnectionDataSource.GetAESKey()); }
		}

		public string ServiceURL { get; set; }

		/// <summary>
		/// Accepts the server certificate only when the SSL policy check reported no errors at all.
		/// </summary>
		public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

        public override string TypeName
        {
			get { return "Amazon S3"; }
        }

		/// <summary>
		/// ServiceURL is copied only for the S3Compliant provider, so other providers leave the
		/// target's URL untouched. The secret goes through SecretAccessKey, so the target
		/// re-encrypts it into its own SafeSecretAccessKey.
		/// </summary>
		public override void CopyTo(DataSourceBase dataSource)
		{
			base.CopyTo(dataSource);

			var ds = dataSource as S3ConnectionDataSource;

			if (ds == null)
			{
				return;
			}

			if (S3Provider == S3ProviderType.S3Compliant)
			{
				ds.ServiceURL = ServiceURL;
			}

			ds.S3Provider = S3Provider;
			ds.AmazonRegionEndpoint = AmazonRegionEndpoint;

			ds.KeyName = this.KeyName;
			ds.BucketName = this.BucketName;

			ds.SecretAccessKey = this.SecretAccessKey;
			ds.AccessKeyId = this.AccessKeyId;
		}

		public override void ClearCredentials()
		{
			base.ClearCredentials();

			this.AccessKeyId = string.Empty;
			// Setting the plain property to empty also stores an empty SafeSecretAccessKey,
			// skipping encryption.
			this.SecretAccessKey = string.Empty;
		}

		/// <summary>
		/// Loads the full list, lets ReplaceAndRemoveConnection from the base class drop the
		/// matching entry, then uploads what remains as the new JSON object; returns true whenever
		/// the upload does not throw.
		/// </summary>
		public override bool DeleteConnection(Connection connection)
        {
			List<Connection> listConnection = new List<Connection>();

			var list = this.LoadConnections();
			if (!list.IsNullOrEmpty())
			{
				listConnection.AddRange(list);
			}

			var ret = ReplaceAndRemoveConnection(listConnection, connection);

			this.AmazonUpload(listConnection.ToArray().ToJSon());

			return true;
        }

		/// <summary>
		/// The same constant serves encryption and decryption, so SafeSecretAccessKey values saved
		/// under it depend on it staying unchanged.
		/// </summary>
		static string GetAESKey()
		{
			return "R5LECOJOr6tGnsc1UV19FX4N0dKTDDSbUKFxK0yCg2s=";
		}

		private IAmazonS3 CreateAmazonClient()
		{
			if (amazonS3Client != null)
			{
				return amazonS3Client;
			}

			using (new BusyScope())
			{
				try
				{
					var amazonS3Config = new AmazonS3Config();
					// AmazonS3 picks a region endpoint; the other providers set ServiceURL, either
					// a fixed address or the user's ServiceURL for S3Compliant.
					switch (this.S3Provider)
					{
						case S3ProviderType.AmazonS3: amazonS3Config.RegionEndpoint = this.AmazonRegionEndpoint.GetRegionEndpoint(); break;
						case S3ProviderType.GoogleCS: amazonS3Config.ServiceURL = "http://storage.googleapis.com"; break;
						case S3ProviderType.MinIO: amazonS3Config.ServiceURL = "http://play.min.io"; break;
						case S3ProviderType.S3Compliant: amazonS3Config.ServiceURL = this.ServiceURL; break;
					}

					amazonS3Client = new AmazonS3Client(this.AccessKeyId, this.SecretAccessKey, amazonS3Config);

					// Test connection
					var ret = amazonS3Client.ListBuckets();
					
					return amazonS3Client;
				}
				catch (AmazonS3Exception exception)
				{
					// Codes the handler reports to the user yield a null client; unhandled codes
					// are rethrown to the caller.
					if (this.HandleIAmazonS3Exception(exception, "Amazon Client creation"))
					{
						return null;
					}

					throw;
				}
				catch (Exception ex)
				{
					// Any other failure is logged and falls through to returning null.
					Logger.IsRetryable(ex);
				}
				return null;
			}
			
		}

		private string AmazonDownload()
		{
			amazonS3Client = this.CreateAmazonClient();

			// A null client means nothing can be read; LoadConnections then treats the null result
			// as an empty list.
			if (amazonS3Client == null )
			{
				return null;
			}

			using (new BusyScope())
			{
				try
				{
					// A blank bucket or key returns null before any request is sent.
					if (string.IsNullOrWhiteSpace(this.BucketName) || string.IsNullOrWhiteSpace(this.KeyName))
					{
						return null;
					}

					var request = new GetObjectRequest()
					{
						BucketName = this.BucketName,
						Key = this.KeyName,
					};

					if (OptionManager.CurrentOption.DebugLevelEnabled(DebugLevel.Verbose))
					{
						Logger.HandleError(string.Format("Searching for {0} in {1}", this.KeyName, this.BucketName), DebugLevel.Verbose, false);
					}
					

					using (var response = amazonS3Client.GetObject(request))
					{
						using (var source = response.ResponseStream)
						{
							using (var tmpStream = new MemoryStream())
							{
								source.Copy(tmpStream);
								// The copy leaves the position at the end, so it is rewound to 0
								// for the reader to see the whole body.
								tmpStream.Position = 0;

								using (var reader = new StreamReader(tmpStream))
								{
									return reader.ReadToEnd();
								}
							}
						}
					}
				}
				catch (AmazonS3Exception exception)
				{
					// Handled codes fall through to the empty-string return; for example after
					// NoSuchKey, LoadConnections receives "" and returns an empty array.
					if (!HandleIAmazonS3Exception(exception, "Amazon download"))
					{
						throw;
					}
				}
				catch (Exception)
				{
					throw;
				}
				return string.Empty;
			}
			
		}

		/// <summary>
		/// Returns true when the error was reported to the user and the caller may continue, false
		/// when it should be treated as unhandled; a null exception or empty ErrorCode counts as
		/// unhandled.
		/// </summary>
		private bool HandleIAmazonS3Exception(AmazonS3Exception amazonS3Exception, string context)
		{
			if (amazonS3Exception == null)
			{
				Logger.Alert("AmazonS3Exception null");
				return false;
			}

			if (string.IsNullOrEmpty(amazonS3Exception.ErrorCode))
			{
				return false;
			}

			// Credential and clock-skew errors share one message asking the user to check the
			// credentials.
			if (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") || amazonS3Exception.ErrorCode.Equals("InvalidSecurity") || amazonS3Exception.ErrorCode.Equals("RequestTimeTooSkewed"))
			{
				var response = Diagnostics2.Dialogs.LogError(Messages.PleaseCheckTheProvidedAWSCredentials, false);
				return true;
			}

			if (amazonS3Exception.ErrorCode.Equals("NoSuchBucket"))
			{
				var ret = Diagnostics2.Dialogs.LogError(Messages.S3BucketNotFound, false);
				return true;
			}

			if (amazonS3Exception.ErrorCode.Equals("InvalidBucketName"))
			{
				var ret = Diagnostics2.Dialogs.LogError(Messages.S3InvalidBucketName, false);
				return true;
			}

			if (amazonS3Exception.ErrorCode.Equals("NoSuchKey"))
			{
				// If the user agrees, an empty body is uploaded to create the object; true is
				// returned either way.
				if (Diagnostics2.Dialogs.Show(Messages.S3FileNotFoundDoYouWantUsToCreateIt))
				{
					this.AmazonUpload(string.Empty);
				}
				return true;
			}

			Logger.IsRetryable(string.Format("Unhandled IAmazonS3Exception Code: {0}, Context: {1}, Message: {2}", amazonS3Exception.ErrorCode, context, amazonS3Exception.Message));

			return false;
		}

		/// <summary>
		/// PutObject replaces the whole object at BucketName/KeyName with dataToUpload; there is no
		/// merge with remote content.
		/// </summary>
		private void AmazonUpload(string dataToUpload)
		{
			amazonS3Client = this.CreateAmazonClient();

			using (new BusyScope())
			{
				try
				{
					var request = new PutObjectRequest();
					request.AutoCloseStream = true;
					request.ContentBody = dataToUpload;
					request.BucketName = this.BucketName;
					request.Key = this.KeyName;
					
					var response = amazonS3Client.PutObject(request);
				}
				catch (AmazonS3Exception exception)
				{
					// The handler shows its message, but the exception is always rethrown so
					// callers see the failed upload.
					var b = this.HandleIAmazonS3Exception(exception, "Amazon upload");
					throw;
				}
				catch (Exception ex)
				{
					
					Logger.IsRetryable(ex);
					throw;
				}
			}
			
		}

		public override Connection[] LoadConnections()
		{
			var content = this.AmazonDownload();

			// Null (no client, blank names) and empty content both give an empty array rather than
			// null.
			if (string.IsNullOrEmpty(content))
			{
				return new Connection[0];
			}

			return (Connection[])ObjectSerializer.JSonToObject(content, typeof(Connection[]), false, null);
		}

		public override string GetObjectKey()
		{
			return this.KeyName;
		}

		public override bool? SaveConnection(Connection connection)
		{
			var connectionList = new List<Connection>();

			var list = this.LoadConnections();
			if (!list.IsNullOrEmpty())
			{
				connectionList.AddRange(list);
			}

			// Any existing matching entry is removed first, then the connection is appended, so
			// the list keeps one copy and the saved one ends up last.
			ReplaceAndRemoveConnection(connectionList, connection);
			connectionList.Add(connection);
			this.AmazonUpload(connectionList.ToArray().ToJSon());

			return true;
		}

		public override void InitializeDefaults()
		{
			base.InitializeDefaults();

			// Only blank values are filled, so a KeyName or Name the user already set is kept.
			if (string.IsNullOrWhiteSpace(this.KeyName))
			{
				this.KeyName = "Connections.json";
			}

			if (string.IsNullOrWhiteSpace(this.Name))
			{
				this.Name = "Amazon S3";
			}
		}

        public override ImageResource DashboardImageLarge
        {
            get
            {
                return DataSourceImages.Amazon_Logo_260x68;
            }
        }

        public override ImageResource ImageLarge
        {
            get
            {
                return DataSourceImages.DS_Amazon_42;
            }
        }

        public override ImageResource ImageSmall
        {
            get
            {
                return DataSourceImages.DS_Amazon_18;
            }
        }


	}
}
