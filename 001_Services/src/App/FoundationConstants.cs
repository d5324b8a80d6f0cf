/*
 * Resolves eight native string constants from a dynamically opened library and exposes them as
 * NSString properties, following the same pattern as AppKitConstants but with its own symbols and
 * library path. A property read triggers its Lazy field, which calls LoadConstant with a symbol
 * name decoded from StringTable. LoadConstant adds the library path, opens that library, reads the
 * exported string and closes the handle.
 */
namespace App
{
    using System;
    using Foundation;

    public static class FoundationConstants
    {
        /// <summary>
        /// Only the first read of the matching property runs this factory. Later reads return the
        /// cached NSString without touching the native library again.
        /// </summary>
        private static readonly Lazy<NSString> lazyConstant1 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(964999)));
        private static readonly Lazy<NSString> lazyConstant2 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965068)));
        private static readonly Lazy<NSString> lazyConstant3 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965125)));
        private static readonly Lazy<NSString> lazyConstant4 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965200)));
        private static readonly Lazy<NSString> lazyConstant5 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965279)));
        private static readonly Lazy<NSString> lazyConstant6 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965344)));
        private static readonly Lazy<NSString> lazyConstant7 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965429)));
        private static readonly Lazy<NSString> lazyConstant8 = new Lazy<NSString>(() => LoadConstant(StringTable.DecodeString(965500)));

        public static NSString Constant1 => lazyConstant1.Value;

        public static NSString Constant2 => lazyConstant2.Value;

        public static NSString Constant3 => lazyConstant3.Value;

        public static NSString Constant4 => lazyConstant4.Value;

        public static NSString Constant5 => lazyConstant5.Value;

        public static NSString Constant6 => lazyConstant6.Value;

        public static NSString Constant7 => lazyConstant7.Value;

        public static NSString Constant8 => lazyConstant8.Value;

        static NSString LoadConstant(string symbol)
        {
            // Every constant in this class is looked up in the one library whose path is decoded
            // here.
            return LoadConstant(symbol, StringTable.DecodeString(16350));
        }

        static NSString LoadConstant(string symbol, string libraryPath)
        {
            // Mode 0 is passed straight to dlopen. The handle is released right after
            // GetStringConstant, so only the returned NSString outlives this call.
            var handle = ObjCRuntime.Dlfcn.dlopen(libraryPath, 0);
            NSString ctx = ObjCRuntime.Dlfcn.GetStringConstant(handle, symbol);
            int res = ObjCRuntime.Dlfcn.dlclose(handle);
            return ctx;
        }
    }
}
