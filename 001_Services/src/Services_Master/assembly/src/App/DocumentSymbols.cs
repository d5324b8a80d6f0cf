/*
 * Exposes one NSString constant, read from a native library the first time DocumentSymbol is
 * accessed and then cached by Lazy. The lookup opens the library with dlopen mode 0, reads the
 * named symbol through Dlfcn.GetStringConstant, and closes the handle with dlclose.
 */
using System;
namespace App {
    public static class DocumentSymbols   {
        static readonly System.Lazy<Foundation.NSString> documentSymbol = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964883 ) ) );
        public static Foundation.NSString DocumentSymbol { get { return documentSymbol.Value; } }
        static Foundation.NSString GetStringConstant(string symbolName) {
            return GetStringConstant( symbolName, StringTable.DecodeString( 16054 ) );
        }
        static Foundation.NSString GetStringConstant(string symbolName, string libraryPath) {
            var handle = ObjCRuntime.Dlfcn.dlopen( libraryPath, 0 );
            Foundation.NSString i;
            i = ObjCRuntime.Dlfcn.GetStringConstant( handle, symbolName );
            int res = ObjCRuntime.Dlfcn.dlclose( handle );
            return i;
        }
    }
}
