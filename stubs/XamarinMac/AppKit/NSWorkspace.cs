// Stand-in for macOS AppKit: the workspace finds applications on the host, knows the frontmost application
// and gives file icons (the picture itself for image files, a drawn generic icon otherwise).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The user's workspace: applications and files.
	/// </summary>
	public class NSWorkspace : NSObject
	{
		static readonly NSWorkspace sharedWorkspace = new NSWorkspace();
		static readonly string[] imageExtensions = { ".png", ".tiff", ".tif", ".jpg", ".jpeg", ".gif", ".bmp", ".ico" };

		NSWorkspace()
		{
		}

		/// <summary>
		/// The shared workspace.
		/// </summary>
		public static NSWorkspace SharedWorkspace
		{
			get { return sharedWorkspace; }
		}

		/// <summary>
		/// The application in front: the one activated last, else this one.
		/// </summary>
		public NSRunningApplication FrontmostApplication
		{
			get { return NSRunningApplication.Frontmost ?? NSRunningApplication.Current; }
		}

		/// <summary>
		/// The path of an application: an .app bundle in the application folders, else an executable of that name
		/// on the PATH; null when there is none.
		/// </summary>
		public string FullPathForApplication(string appName)
		{
			if (string.IsNullOrEmpty(appName))
				return null;
			var bundleName = appName.EndsWith(".app", StringComparison.OrdinalIgnoreCase) ? appName : appName + ".app";
			var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			var folders = new[] { "/Applications", "/Applications/Utilities", Path.Combine(home, "Applications"), "/System/Applications", "/System/Applications/Utilities" };
			foreach (var folder in folders)
			{
				var path = Path.Combine(folder, bundleName);
				if (Directory.Exists(path))
					return path;
			}
			var searchPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
			foreach (var folder in searchPath.Split(Path.PathSeparator).Where(folder => folder.Length > 0))
			{
				var path = Path.Combine(folder, appName);
				if (File.Exists(path))
					return path;
			}
			return null;
		}

		/// <summary>
		/// The icon of a file: an image file's own picture, else a generic 32x32 folder or document icon.
		/// </summary>
		public NSImage IconForFile(string fullPath)
		{
			if (fullPath == null)
				throw new ArgumentNullException("fullPath");
			if (File.Exists(fullPath) && imageExtensions.Contains(Path.GetExtension(fullPath).ToLowerInvariant()))
			{
				var image = new NSImage(fullPath);
				if (image.AsTiff() != null)
					return image;
			}
			return new NSImage(GenericIcon(Directory.Exists(fullPath)));
		}

		static byte[] GenericIcon(bool folder)
		{
			using (var bitmap = new Bitmap(32, 32, PixelFormat.Format32bppArgb))
			using (var graphics = Graphics.FromImage(bitmap))
			using (var output = new MemoryStream())
			{
				graphics.Clear(Color.Transparent);
				if (folder)
				{
					using (var fill = new SolidBrush(Color.FromArgb(255, 102, 170, 230)))
					{
						graphics.FillRectangle(fill, 2, 6, 12, 4);
						graphics.FillRectangle(fill, 2, 9, 28, 19);
					}
				}
				else
				{
					var page = new[] { new Point(6, 2), new Point(20, 2), new Point(26, 8), new Point(26, 30), new Point(6, 30) };
					graphics.FillPolygon(Brushes.White, page);
					using (var border = new Pen(Color.FromArgb(255, 150, 150, 150)))
					{
						graphics.DrawPolygon(border, page);
						graphics.DrawLines(border, new[] { new Point(20, 2), new Point(20, 8), new Point(26, 8) });
					}
				}
				bitmap.Save(output, ImageFormat.Png);
				return output.ToArray();
			}
		}
	}
}
