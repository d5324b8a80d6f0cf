namespace App
{
    using AppKit;

    /// <summary>
    /// Image factory that creates every image as a NativeImage, forwarding each Create overload's
    /// arguments to the matching constructor. StringValue returns a fixed identifier decoded from
    /// StringTable.
    /// </summary>
    public sealed class NativeImageFactory : IImageFactory, IConnectionType
    {
        public NativeImageFactory()
        {
        }

        public string StringValue
        {
            get
            {
                return StringTable.DecodeString(16567);
            }
        }

        public IImageSource Create(string path)
        {
            return new NativeImage(path);
        }

        public IImageSource Create(System.IO.Stream stream)
        {
            return new NativeImage(stream);
        }

        public IImageSource Create(IImageSource source, int width, int height)
        {
            // Resizing draws the source's best representation into a new width × height image.
            return new NativeImage(source, width, height);
        }
    }
}
