/*
 * Image resource built from a file, a stream or a resized copy of another image source. The path
 * constructor copies the file into a fresh NSImage as a bitmap representation and adds a second
 * representation from a suffixed sibling file when one exists. The sized constructor draws the
 * source's best representation into a new image of the requested size. Width and Height report 0
 * when no image was created.
 */
namespace App
{
    using System;
    using System.IO;

    public sealed class NativeImage : IImageSource, ImageResource, IDisposable, IIconProvider
    {
        readonly AppKit.NSImage image;
        string name = string.Empty;

        public NativeImage(string path)
        {
            // A missing file leaves image null, so Icon is null and Width and Height are 0.
            if (File.Exists(path))
            {
                this.image = new AppKit.NSImage();
                var img = new AppKit.NSImage(path);
                var bit = new AppKit.NSBitmapImageRep(img.CGImage);
                this.image.AddRepresentation(bit);
                this.image.Size = img.Size;
                this.image.Name = Path.GetFileNameWithoutExtension(path);

                // For "/a/b/icon.png" this yields "/a/b/icon" plus the decoded suffix plus ".png".
                string highDpiPath = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)) + StringTable.DecodeString(16560) + Path.GetExtension(path);
                if (File.Exists(highDpiPath))
                {
                    var img2 = new AppKit.NSImage(highDpiPath);
                    var bit2 = new AppKit.NSBitmapImageRep(img2.CGImage);
                    // Giving the second representation the first one's point size makes its extra
                    // pixels count as higher density rather than a larger image.
                    bit2.Size = bit.Size;
                    this.image.AddRepresentation(bit2);
                }

            }
        }

        public NativeImage(Stream stream)
        {
            this.image = AppKit.NSImage.FromStream(stream);
        }

        public NativeImage(IImageSource source, int width, int height)
        {
            var img = FrameworkExtensions.ToNSImage(source);
            var rect = new CoreGraphics.CGRect(0, 0, width, height);

            // Asks the source for the representation best suited to drawing at the target
            // rectangle.
            var rep = img.BestRepresentation(rect, null, null);

            this.image = new AppKit.NSImage(new CoreGraphics.CGSize(width, height));

            // Drawing between LockFocus and UnlockFocus goes into the new image. Without this
            // pairing, the draw would not land in the image.
            this.image.LockFocus();
            var res = rep.DrawInRect(rect);
            this.image.UnlockFocus();
        }

        NativeImage(AppKit.NSImage image, string name)
        {
            this.image = image;
            this.name = name;
        }

        public int Height
        {
            get
            {
                // The point size is truncated to int, so 31.7 points reports 31.
                return this.image == null ? 0 : (int)this.image.Size.Height;
            }
        }

        public object Tag { get; set; }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public AppKit.NSImage Icon => this.image;

        public int Width
        {
            get
            {
                return this.image == null ? 0 : (int)this.image.Size.Width;
            }
        }

        public ImageResource Clone()
        {
            return new NativeImage(this.image == null ? null : this.image.Copy() as AppKit.NSImage, this.name);
        }

        public void Dispose()
        {
            if (this.image != null)
            {
                this.image.Dispose();
            }
        }
    }
}
