namespace App
{
    /// <summary>
    /// Amazon Web Services region an S3 data source stores its bucket in (stored in the data source settings).
    /// </summary>
    public enum AmazonRegionEndpoint
    {
        /// <summary>US East (N. Virginia), us-east-1.</summary>
        USEast1,
        /// <summary>US East (Ohio), us-east-2.</summary>
        USEast2,
        /// <summary>US West (N. California), us-west-1.</summary>
        USWest1,
        /// <summary>US West (Oregon), us-west-2.</summary>
        USWest2,
        /// <summary>Canada (Central), ca-central-1.</summary>
        CACentral1,
        /// <summary>South America (Sao Paulo), sa-east-1.</summary>
        SAEast1,
        /// <summary>EU (Ireland), eu-west-1.</summary>
        EUWest1,
        /// <summary>EU (London), eu-west-2.</summary>
        EUWest2,
        /// <summary>EU (Paris), eu-west-3.</summary>
        EUWest3,
        /// <summary>EU (Frankfurt), eu-central-1.</summary>
        EUCentral1,
        /// <summary>EU (Stockholm), eu-north-1.</summary>
        EUNorth1,
        /// <summary>Asia Pacific (Tokyo), ap-northeast-1.</summary>
        APNortheast1,
        /// <summary>Asia Pacific (Seoul), ap-northeast-2.</summary>
        APNortheast2,
        /// <summary>Asia Pacific (Singapore), ap-southeast-1.</summary>
        APSoutheast1,
        /// <summary>Asia Pacific (Sydney), ap-southeast-2.</summary>
        APSoutheast2,
        /// <summary>Asia Pacific (Mumbai), ap-south-1.</summary>
        APSouth1
    }
}
