/*
 * Holds ten NSString names built from StringTable entries. Unlike the Lazy-backed symbol classes,
 * all ten are decoded and converted together when the class is first used, even if only one of
 * them is read.
 */
namespace App {
    public static class NameConstants   {
        /// <summary>
        /// The explicit cast converts the decoded .NET string into a Foundation.NSString. The
        /// fields are not readonly, so code elsewhere may replace them.
        /// </summary>
        public static Foundation.NSString NameConstant01 = (Foundation.NSString)StringTable.DecodeString( 15417 );
        public static Foundation.NSString NameConstant02 = (Foundation.NSString)StringTable.DecodeString( 15464 );
        public static Foundation.NSString NameConstant03 = (Foundation.NSString)StringTable.DecodeString( 15507 );
        public static Foundation.NSString NameConstant04 = (Foundation.NSString)StringTable.DecodeString( 15552 );
        public static Foundation.NSString NameConstant05 = (Foundation.NSString)StringTable.DecodeString( 15607 );
        public static Foundation.NSString NameConstant06 = (Foundation.NSString)StringTable.DecodeString( 15652 );
        public static Foundation.NSString NameConstant07 = (Foundation.NSString)StringTable.DecodeString( 15707 );
        public static Foundation.NSString NameConstant08 = (Foundation.NSString)StringTable.DecodeString( 15756 );
        public static Foundation.NSString NameConstant09 = (Foundation.NSString)StringTable.DecodeString( 15819 );
        public static Foundation.NSString NameConstant10 = (Foundation.NSString)StringTable.DecodeString( 15876 );
    }
}
