/*
 * Resolves five native string constants from a dynamically opened library and exposes them as
 * NSString properties. Each Lazy field runs LoadConstant only when its property is first read,
 * passing a symbol name decoded from StringTable. The one-argument overload adds a fixed library
 * path from the same table, and the two-argument overload looks up the exported string in that
 * library.
 */
namespace App
{
    using System;
    using Foundation;

    public static class AppKitConstants
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs each factory at most once, so concurrent first
        /// reads share one lookup.
        /// </summary>
        private static readonly Lazy<NSString> lazyConstant1 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965569)));
        private static readonly Lazy<NSString> lazyConstant2 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965606)));
        private static readonly Lazy<NSString> lazyConstant3 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965645)));
        private static readonly Lazy<NSString> lazyConstant4 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965684)));
        private static readonly Lazy<NSString> lazyConstant5 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965723)));

        public static NSString Constant1 => lazyConstant1.Value;

        public static NSString Constant2 => lazyConstant2.Value;

        public static NSString Constant3 => lazyConstant3.Value;

        public static NSString Constant4 => lazyConstant4.Value;

        public static NSString Constant5 => lazyConstant5.Value;

        static NSString LoadConstant(string symbol)
        {
            return LoadConstant(symbol, StringTable.DecodeString(16451));
        }

        static NSString LoadConstant(string symbol, string libraryPath)
        {
            // The handle lives only for this lookup and is closed before returning, so each
            // constant opens the library again.
            var handle = ObjCRuntime.Dlfcn.dlopen(libraryPath, 0);
            NSString ctx = ObjCRuntime.Dlfcn.GetStringConstant(handle, symbol);
            int res = ObjCRuntime.Dlfcn.dlclose(handle);
            return ctx;
        }
    }
}
