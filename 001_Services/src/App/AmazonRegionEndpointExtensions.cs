namespace App
{
    /// <summary>
    /// Maps <see cref="AmazonRegionEndpoint"/> to the AWS SDK's region objects.
    /// </summary>
    public static class AmazonRegionEndpointExtensions
    {
        /// <summary>
        /// The AWS SDK region of the value.
        /// </summary>
        public static Amazon.RegionEndpoint GetRegionEndpoint(this AmazonRegionEndpoint region)
        {
            switch (region)
            {
                case AmazonRegionEndpoint.USEast2: return Amazon.RegionEndpoint.USEast2;
                case AmazonRegionEndpoint.USWest1: return Amazon.RegionEndpoint.USWest1;
                case AmazonRegionEndpoint.USWest2: return Amazon.RegionEndpoint.USWest2;
                case AmazonRegionEndpoint.CACentral1: return Amazon.RegionEndpoint.CACentral1;
                case AmazonRegionEndpoint.SAEast1: return Amazon.RegionEndpoint.SAEast1;
                case AmazonRegionEndpoint.EUWest1: return Amazon.RegionEndpoint.EUWest1;
                case AmazonRegionEndpoint.EUWest2: return Amazon.RegionEndpoint.EUWest2;
                case AmazonRegionEndpoint.EUWest3: return Amazon.RegionEndpoint.EUWest3;
                case AmazonRegionEndpoint.EUCentral1: return Amazon.RegionEndpoint.EUCentral1;
                case AmazonRegionEndpoint.EUNorth1: return Amazon.RegionEndpoint.EUNorth1;
                case AmazonRegionEndpoint.APNortheast1: return Amazon.RegionEndpoint.APNortheast1;
                case AmazonRegionEndpoint.APNortheast2: return Amazon.RegionEndpoint.APNortheast2;
                case AmazonRegionEndpoint.APSoutheast1: return Amazon.RegionEndpoint.APSoutheast1;
                case AmazonRegionEndpoint.APSoutheast2: return Amazon.RegionEndpoint.APSoutheast2;
                case AmazonRegionEndpoint.APSouth1: return Amazon.RegionEndpoint.APSouth1;
                default: return Amazon.RegionEndpoint.USEast1;
            }
        }
    }
}
