/*
 * Image resource that holds either an AppKit image or only a name, with Icon falling back to a
 * system lookup by that name. Clone copies any held image and keeps the name, and Dispose releases
 * only the held image.
 */
namespace App
{
    using AppKit;
    using System;

    public sealed class NamedImage : ImageResource, IDisposable, IIconProvider
    {
        readonly NSImage image;
        string name;

        public NamedImage(NSImage image)
        {
            this.image = image;
        }

        /// <summary>
        /// Leaves both image and name null, so Icon yields whatever ImageNamed returns for a null
        /// name until Name is set.
        /// </summary>
        internal NamedImage()
        {
        }

        NamedImage(NSImage image, string name)
        {
            this.image = image;
            this.name = name;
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
                if (this.name != value)
                {
                    this.name = value;
                }
            }
        }

        public NSImage Icon
        {
            get
            {
                // With no held image, the lookup runs on every read and so follows the current
                // Name.
                return this.image ?? NSImage.ImageNamed(this.name);
            }
        }

        public ImageResource Clone()
        {
            // A null image stays null, so the clone also resolves its icon by name.
            return new NamedImage(this.image == null ? null : this.image.Copy() as NSImage, this.name);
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
