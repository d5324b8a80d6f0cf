/*
 * Provides nine NSString constants, Symbol01 to Symbol09, each read from the same native library
 * on first access. Every property wraps its own Lazy, so a symbol is looked up once, on its first
 * read, and later reads return the cached object. Symbols that are never read are never looked up.
 * All lookups go through the one-argument GetStringConstant, which supplies the library path and
 * hands off to the two-argument form that opens, reads and closes.
 */
using System;
namespace App {
    public static class FrameworkSymbols   {
        /// <summary>
        /// A Lazy built with only a factory uses the thread-safe ExecutionAndPublication mode, so
        /// concurrent first reads still run the lookup just once.
        /// </summary>
        static readonly System.Lazy<Foundation.NSString> symbol01 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964477 ) ) );
        public static Foundation.NSString Symbol01 { get { return symbol01.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol02 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964518 ) ) );
        public static Foundation.NSString Symbol02 { get { return symbol02.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol03 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964559 ) ) );
        public static Foundation.NSString Symbol03 { get { return symbol03.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol04 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964624 ) ) );
        public static Foundation.NSString Symbol04 { get { return symbol04.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol05 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964685 ) ) );
        public static Foundation.NSString Symbol05 { get { return symbol05.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol06 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964736 ) ) );
        public static Foundation.NSString Symbol06 { get { return symbol06.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol07 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964785 ) ) );
        public static Foundation.NSString Symbol07 { get { return symbol07.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol08 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 943824 ) ) );
        public static Foundation.NSString Symbol08 { get { return symbol08.Value; } }
        static readonly System.Lazy<Foundation.NSString> symbol09 = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964836 ) ) );
        public static Foundation.NSString Symbol09 { get { return symbol09.Value; } }
        /// <summary>
        /// This overload always uses the same library path. A symbol from a different library would
        /// need the two-argument overload, called with that library's path.
        /// </summary>
        static Foundation.NSString GetStringConstant(string symbolName) {
            return GetStringConstant( symbolName, StringTable.DecodeString( 15937 ) );
        }
        static Foundation.NSString GetStringConstant(string symbolName, string libraryPath) {
            // Each lookup opens and closes its own handle, so no handle is held between calls. The
            // string is read before dlclose runs.
            var handle = ObjCRuntime.Dlfcn.dlopen( libraryPath, 0 );
            Foundation.NSString i;
            i = ObjCRuntime.Dlfcn.GetStringConstant( handle, symbolName );
            int res = ObjCRuntime.Dlfcn.dlclose( handle );
            return i;
        }
    }
}
