/*
 * Exposes one NSString constant, ExtraSymbol, read from a native library on first access and then
 * cached by Lazy. Each lookup opens the library with dlopen mode 0, reads the named symbol via
 * Dlfcn.GetStringConstant, then releases the handle with dlclose.
 */
using System;
namespace App {
    public static class ExtraSymbols   {
        static readonly System.Lazy<Foundation.NSString> extraSymbol = new System.Lazy<Foundation.NSString>( () =>
            GetStringConstant( StringTable.DecodeString( 964962 ) ) );
        public static Foundation.NSString ExtraSymbol { get { return extraSymbol.Value; } }
        static Foundation.NSString GetStringConstant(string symbolName) {
            return GetStringConstant( symbolName, StringTable.DecodeString( 16220 ) );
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
