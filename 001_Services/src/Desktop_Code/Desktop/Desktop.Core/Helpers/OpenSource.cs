/*
 * Builds, once at type initialization, a fixed array of ten third-party library license records.
 * Each record gives a name, version, license name, and web and source links. All but the last also
 * name a license file. The array is assigned only by the static constructor and is read through
 * OpenSourceLicenses.
 */
using System;

namespace App
{
    public static class OpenSourceLicenseInfo
    {
        /// <summary>
        /// The getter returns the same array every time. Arrays are mutable, so a caller that
        /// writes to an element changes it for every other reader.
        /// </summary>
        public static OpenSourceLicense[] OpenSourceLicenses
        {
            get;
            private set;
        }

        static OpenSourceLicenseInfo()
        {
            // Each record is built with an object initializer, and any property left out keeps its
            // default value.
            OpenSourceLicense RSAHash = new OpenSourceLicense()
            {
                Name = "ComponentAce RSA Hash Generator",
                Version = "1.0",
                LicenseName = "us_hash_rsa_md2md5sha1_sha256sha512_src_b8008ss.doc",
                Website = "https://www.componentace.com/en/rsa_hasher_net.htm",
                SourceLink = "https://www.nuget.org/packages/rsa.HasherLib/", 
                LicenseFileName = "ComponentAce-RsaHasher-EULA.pdf"
            };

            // For most entries, LicenseName is a short identifier such as GPL, MIT or Apache-2.0,
            // and LicenseFileName names the file holding the full text.
            OpenSourceLicense MySqlConnector = new OpenSourceLicense()
            {
                Name = "MySql.Data (MySQL Connector .Net)",
                Version = "1.0.10.0",
                LicenseName = "GPL",
                Website = "https://www.mysql.com/products/usage_notes/",
                SourceLink = "https://dev.mysql.com/downloads/connector/net/", 
                LicenseFileName = "MySQL-GPL.txt"
            };

            // Here "PD" is paired with a public domain text file instead of a license with terms.
            OpenSourceLicense SQLiteLib = new OpenSourceLicense()
            {
                Name = "System.Data.SQLite Ado.Net Provider",
                Version = "1.0",
                LicenseName = "PD",
                Website = "https://system.data.sqlite.org/index.html/doc/trunk/www/index.wiki",
                SourceLink = "https://system.data.sqlite.org/index.html/doc/trunk/www/index.wiki", 
                LicenseFileName = "PUBLIC_DOMAIN.txt"
            };
            OpenSourceLicense DropBoxDotNetLib = new OpenSourceLicense()
            {
                Name = "Dropbox.Api",
                Version = "4.0.3",
                LicenseName = "MIT",
                Website = "https://www.nuget.org/packages/Dropbox.Api/",
                SourceLink = "https://github.com/dropbox/dropbox-sdk-dotnet",
                LicenseFileName = "DropBox-Api.txt"
            };

            OpenSourceLicense restsharp = new OpenSourceLicense()
            {
                Name = "RestSharp",
                Version = "105.2.3",
                LicenseName = "Apache-2.0",
                Website = "https://www.nuget.org/packages/RestSharp/",
                SourceLink = "https://github.com/restsharp/RestSharp",
                LicenseFileName = "restsharp-APACHE-LICENCE-V2.txt"
            };
            
            OpenSourceLicense newtonsoftjson = new OpenSourceLicense()
            {
                Name = "Newtonsoft Json",
                Version = "4.0.3",
                LicenseName = "MIT",
                Website = "https://www.nuget.org/packages/Newtonsoft.Json/",
                SourceLink = "https://github.com/JamesNK/Newtonsoft.Json",
                LicenseFileName = "Newtonsoft-Json.txt"
            };

            OpenSourceLicense Itenso = new OpenSourceLicense()
            {
                Name = "itenso.timeperiod",
                Version = "1.0",
                LicenseName = "Apache-2.0",
                Website = "https://www.nuget.org/packages/itenso.timeperiod/",
                SourceLink = "https://github.com/itenso/time-period",
                LicenseFileName = "itenso-timeperiod-APACHE-LICENCE-V2.txt"
            };

            OpenSourceLicense awsS3 = new OpenSourceLicense()
            {
                Name = "AWSSDK.S3",
                Version = "3.3.18.9",
                LicenseName = "Apache-2.0",
                Website = "https://www.nuget.org/packages/AWSSDK.S3/",
                SourceLink = "https://github.com/aws/aws-sdk-net/",
                LicenseFileName = "AWSSDK.S3-APACHE-LICENCE-V2.txt"
            };

            OpenSourceLicense awsCore = new OpenSourceLicense()
            {
                Name = "AWSSDK.Core",
                Version = "3.3.19",
                LicenseName = "Apache-2.0",
                Website = "https://www.nuget.org/packages/AWSSDK.Core/3.3.19/",
                SourceLink = "https://github.com/aws/aws-sdk-net/",
                LicenseFileName = "AWSSDK.S3-APACHE-LICENCE-V2.txt"
            };

            // No LicenseFileName is set, so this record carries the property's default, and code
            // that opens license files must cope with that. Its Version mixes a number with free
            // text, so it should not be parsed as a version.
            OpenSourceLicense sparkle = new OpenSourceLicense()
            {
                Name = "Sparkle",
                LicenseName = "BSD-3",
                Version = "2.2.1 + Custom",
                Website = "https://github.com/DemoAccount/Sparkle",
                SourceLink = "https://github.com/DemoAccount/Sparkle"
            };
            
            // The array keeps the order in which the records are listed here. It is not sorted by
            // name.
            OpenSourceLicenses = new OpenSourceLicense[]
            {
                RSAHash,
                MySqlConnector,
                SQLiteLib,
                DropBoxDotNetLib,
                restsharp,
                newtonsoftjson,
                Itenso,
                awsS3,
                awsCore,
                sparkle
            };
        }
    }
}
