// Stand-in for macOS Foundation: the file manager works on the real file system.
using System;
using System.IO;

namespace Foundation
{
	/// <summary>
	/// File system operations.
	/// </summary>
	public class NSFileManager : NSObject
	{
		const string CocoaErrorDomain = "NSCocoaErrorDomain";

		static readonly NSFileManager defaultManager = new NSFileManager();

		NSFileManager()
		{
		}

		/// <summary>
		/// The shared file manager.
		/// </summary>
		public static NSFileManager DefaultManager
		{
			get { return defaultManager; }
		}

		/// <summary>
		/// The file URLs of the mounted volumes (from /proc/mounts), each with the requested resource values
		/// (NSURLVolumeNameKey: the mount point's folder name, "/" for the root); with
		/// <see cref="NSVolumeEnumerationOptions.SkipHiddenVolumes"/> the system's virtual file systems are left out.
		/// </summary>
		public NSUrl[] GetMountedVolumes(NSArray properties, NSVolumeEnumerationOptions options)
		{
			var result = new System.Collections.Generic.List<NSUrl>();
			if (!File.Exists("/proc/mounts"))
				return result.ToArray();
			foreach (var line in File.ReadAllLines("/proc/mounts"))
			{
				var fields = line.Split(' ');
				if (fields.Length < 3)
					continue;
				var mountPoint = fields[1].Replace("\\040", " ");
				var hidden = !fields[0].StartsWith("/", StringComparison.Ordinal) && fields[2] != "overlay" && fields[2] != "nfs" && fields[2] != "cifs";
				if (!Directory.Exists(mountPoint) || ((options & NSVolumeEnumerationOptions.SkipHiddenVolumes) != 0 && hidden))
					continue;
				var url = new NSUrl("file://" + string.Join("/", Array.ConvertAll(mountPoint.TrimEnd('/').Split('/'), Uri.EscapeDataString)) + "/");
				var name = mountPoint == "/" ? "/" : Path.GetFileName(mountPoint);
				foreach (var key in properties == null ? new System.Collections.Generic.List<NSObject>() : properties.Items)
				{
					if (key.ToString() == "NSURLVolumeNameKey")
						url.Resources[key] = new NSString(name);
				}
				result.Add(url);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Copies a file or a directory tree; fails when the source is missing, the destination already exists or
		/// its folder does not.
		/// </summary>
		public bool Copy(string srcPath, string dstPath, out NSError error)
		{
			error = null;
			var name = Path.GetFileName(srcPath ?? string.Empty);
			if (string.IsNullOrEmpty(srcPath) || (!File.Exists(srcPath) && !Directory.Exists(srcPath)))
			{
				error = NSError.Create(CocoaErrorDomain, 260, string.Format("The file \u201c{0}\u201d couldn\u2019t be opened because there is no such file.", name));
				return false;
			}
			if (string.IsNullOrEmpty(dstPath) || File.Exists(dstPath) || Directory.Exists(dstPath))
			{
				error = NSError.Create(CocoaErrorDomain, 516, string.Format("\u201c{0}\u201d couldn\u2019t be copied to \u201c{1}\u201d because an item with the same name already exists.", name, Path.GetFileName(Path.GetDirectoryName(dstPath ?? string.Empty) ?? string.Empty)));
				return false;
			}
			var folder = Path.GetDirectoryName(dstPath);
			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				error = NSError.Create(CocoaErrorDomain, 4, string.Format("\u201c{0}\u201d couldn\u2019t be copied because the destination folder doesn\u2019t exist.", name));
				return false;
			}
			try
			{
				if (File.Exists(srcPath))
					File.Copy(srcPath, dstPath);
				else
					CopyDirectory(srcPath, dstPath);
				return true;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				error = NSError.Create(CocoaErrorDomain, ex is UnauthorizedAccessException ? 513 : 512, string.Format("\u201c{0}\u201d couldn\u2019t be copied. {1}", name, ex.Message));
				return false;
			}
		}

		static void CopyDirectory(string source, string destination)
		{
			Directory.CreateDirectory(destination);
			foreach (var file in Directory.GetFiles(source))
				File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
			foreach (var directory in Directory.GetDirectories(source))
				CopyDirectory(directory, Path.Combine(destination, Path.GetFileName(directory)));
		}
	}
}
