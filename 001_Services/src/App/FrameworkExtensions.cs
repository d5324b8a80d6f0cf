/*
 * Extension methods that connect Cocoa types (fonts, images, dates, array controllers, outline
 * views, WebKit frames and DOM nodes) to .NET and app types such as DataTable, DialogResult,
 * ImageResource and proxy enums. Image conversions share one pipeline: ToImageHandle and
 * ToPngBytes both go through ToPngData, which converts through TIFF and a bitmap representation to
 * PNG. Date conversions all count seconds from the single static reference date. DOM helpers build
 * on each other: GetAllDomElements walks frames and calls EnumerateDomNodes for each document.
 */
using AppKit;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Foundation;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using WebKit;
namespace App
{
	public static class FrameworkExtensions
	{
		
		/// <summary>
		/// Midnight on 1 January 2001 UTC, the reference date that NSDate's
		/// SecondsSinceReferenceDate counts from, so adding that count to it gives the same instant
		/// as a DateTime.
		/// </summary>
		private static DateTime s_unixEpoch = new DateTime (2001, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Returns true for every response except Aborted and Stopped.
        /// </summary>
        public static bool IsOrdinaryResponse(this NSRunResponse RetValue)
        {
            return RetValue != NSRunResponse.Aborted && RetValue != NSRunResponse.Stopped;
        }

        /// <summary>
        /// Turns each carriage return and line feed into the two-character text \r or \n, so
        /// "a\r\nb" becomes a single line reading a\r\nb; null or empty input gives an empty
        /// string.
        /// </summary>
        public static string NormalizeLineEndings (this string str)
		{
			if (string.IsNullOrEmpty (str))
				return string.Empty;

			return str.Replace ("\r", "\\r")
				.Replace ("\n", "\\n");
		}

		public static string ExpandHomePath (this string path)
		{
			if (string.IsNullOrEmpty (path))
				return path;

			var nsstring = new NSString (path);
			return nsstring.ExpandTildeInPath ().ToString ();
		}

		/// <summary>
		/// Returns false for a null font or descriptor and for an empty trait list; otherwise each
		/// requested trait must share at least one bit with the font's symbolic traits.
		/// </summary>
		public static bool HasAllTraits (this NSFont font, params NSFontSymbolicTraits[] attributes)
		{
			if (font == null || font.FontDescriptor == null)
				return false;

			if (attributes == null || attributes.Length <= 0)
				return false;

			foreach (var attribute in attributes)
			{
				if ((font.FontDescriptor.SymbolicTraits & attribute) == NSFontSymbolicTraits.None)
					return false;
			}

			return true;
		}
		
		/// <summary>
		/// The enum value, cast to int, is used as the index into the host's colour table.
		/// </summary>
		public static void SetTerminalColor (this TerminalHost textView, SSHTerminalColor terminalColor, NSColor color)
		{
			if (textView == null)
				return;

            textView.TerminalColors [(int)terminalColor] = color;
        }

		/// <summary>
		/// A null image gives an empty array rather than null.
		/// </summary>
		public static byte[] ToPngBytes (this NSImage image)
		{
			if (image == null)
				return new byte[] { };

			var result = image.ToPngData ();

			return result.ToArray ();
		}

        public static DateTime ToLocalDateTime(this NSDate date)
        {
            // Adds the seconds to the 2001 reference date, then converts the UTC result to local
            // time.
            return s_unixEpoch.AddSeconds(date.SecondsSinceReferenceDate).ToLocalTime();
		}

		public static DateTime ToUtcDateTime(this NSDate date)
		{
			return s_unixEpoch.AddSeconds(date.SecondsSinceReferenceDate);
		}

		public static NSDate ToNSDate (this DateTime date)
		{
			// Converts to UTC first so the difference to the UTC reference date is the real
			// elapsed seconds.
			var nsDate = NSDate.FromTimeIntervalSinceReferenceDate ((date.ToUniversalTime () - s_unixEpoch).TotalSeconds);

			return nsDate;
		}
		
        /// <summary>
        /// With keepSizeOnScaleFactor the NSImage is wrapped as it is; otherwise it is re-encoded
        /// as PNG and decoded from a memory stream, which is disposed once Create returns.
        /// </summary>
        public static ImageResource ToImageHandle (this NSImage image, bool keepSizeOnScaleFactor = false)
        {
            if (image == null)
                return null;

            if (keepSizeOnScaleFactor)
                return new NamedImage(image);

            IImageSource imageResult = null;

            using (var ms = new MemoryStream(image.ToPngBytes()))
            {
                imageResult = Diagnostics2.ImageDecoder.Create(ms);
            }

            return imageResult;
        }

        /// <summary>
        /// Only images implementing IIconProvider yield an NSImage; any other image, including
        /// null, gives null.
        /// </summary>
        public static NSImage ToNSImage (this ImageResource image)
        {
            var tmp = image as IIconProvider;

            if (tmp != null)
                return tmp.Icon;

            return null;
		}

        /// <summary>
        /// Maps 0 to OK, 1 to Cancel and 2 to None; any other value is cast straight to
        /// DialogResult, so 3 becomes (DialogResult)3.
        /// </summary>
        public static DialogResult ToDialogResult (this nint value)
        {
            switch ((long)value)
            {
                case 0:
                    return DialogResult.OK;
                case 1:
                    return DialogResult.Cancel;
                case 2:
                    return DialogResult.None;    
                default:
                    return (DialogResult)(int)value;
            } 
        }

        public static NSData ToPngData (this NSImage image)
		{
			// The image is taken as TIFF data first, because NSBitmapImageRep builds a bitmap from
			// that data and can then write PNG; the TIFF data is disposed in the finally block
			// whether or not the conversion succeeds.
			var data = image.AsTiff ();

			try
			{
				var imageRep = NSBitmapImageRep.ImageRepFromData (data) as NSBitmapImageRep;
				var imageProps = new NSDictionary ();

				return imageRep.RepresentationUsingTypeProperties (NSBitmapImageFileType.Png, imageProps);
			}
			finally
			{
				if (data != null)
				{
					data.Dispose ();
				}
			}
		}

		public static DataTableCopy ToDataTableCopy (this DataTable table)
		{
			if (table == null)
				return null;

			return ToDataTableCopy (table, false);
		}

		/// <summary>
		/// Copies only column names and data types plus each row's values; with keepOriginal the
		/// result also keeps a reference to the source table.
		/// </summary>
		public static DataTableCopy ToDataTableCopy (this DataTable table, bool keepOriginal)
		{
			if (table == null)
				return null;

			var result = new DataTableCopy ();

			foreach (DataColumn column in table.Columns)
			{
				result.Columns.Add (column.ColumnName, column.DataType);
			}

			foreach (DataRow row in table.Rows)
			{
				result.Rows.Add (row.ItemArray);
			}

			if (keepOriginal)
				result.OriginalDataTable = table;

			return result;
		}

		public static ProxyType ToProxyType (this ProxyTunnelType value)
		{
			switch (value)
			{
				case ProxyTunnelType.HTTP:
					return ProxyType.Http;
				case ProxyTunnelType.HTTPS:
					return ProxyType.Https;
				case ProxyTunnelType.Socks5:
					return ProxyType.Socks5;
				// Undefined and any unlisted value both map to None.
				case ProxyTunnelType.Undefined:
				default:
					return ProxyType.None;
			}
		}

		/// <summary>
		/// Items are added one at a time in enumeration order; a null controller or sequence does
		/// nothing.
		/// </summary>
		public static void AddObjects(this NSArrayController arrayController, IEnumerable<NSObject> data)
		{
			if (arrayController == null || data == null)
				return;

			foreach (var item in data)
			{
				arrayController.AddObject (item);
			}
		}
		
		/// <summary>
		/// Walks up from childFrame through ParentFrame, so a frame counts as its own ancestor. The
		/// handle check stops the walk if a frame's parent has the same handle as the frame itself,
		/// which would otherwise loop forever.
		/// </summary>
		public static bool IsAncestorFrame (this WebFrame parentFrame, WebFrame childFrame)
		{
			IntPtr previousHandle = IntPtr.Zero;

			for (WebFrame frame = childFrame; frame != null && frame.Handle != previousHandle; previousHandle = frame.Handle, frame = frame.ParentFrame)
			{
				if (parentFrame == frame)
					return true;
			}

			return false;
		}

		public static void RemoveAllObjects (this NSArrayController arrayController)
		{
			if (arrayController == null)
				return;

            // Removes from the last index down so removing an item never shifts the index of one
            // still to be removed.
            for (int i = (int)arrayController.ArrangedObjects().Length - 1; i >= 0; i--)
            {
                arrayController.RemoveAt(i);   
            }
        }

        public static void NavigateToUrl (this WebView webView, string url)
        {
            if (webView == null || string.IsNullOrWhiteSpace(url))
                return;

            // Only the part before the first '?' is parsed, so query text does not affect whether
            // a scheme is found.
            NSUrl urlResult = NSUrl.FromString (url.Split (new char[] { '?' })[0]);

            if (urlResult == null)
                return;

            if (string.IsNullOrEmpty(urlResult.Scheme))
                url = "http://" + url;

            webView.MainFrameUrl = url;

        }
		
        /// <summary>
        /// The type attribute wins; only when it is null or empty does an input element fall back
        /// to its Type property, and other elements return the attribute result unchanged.
        /// </summary>
        public static string GetInputType (this DomHtmlElement domElement)
        {
            if (domElement == null)
                return string.Empty;

            var result = domElement.GetAttribute ("type");

            if (string.IsNullOrEmpty (result)) {
                var inputElement = domElement as DomHtmlInputElement;

                if (inputElement != null)
                    result = inputElement.Type;
            }

            return result;
        }

        /// <summary>
        /// Lazy depth-first walk: each child is yielded before its own descendants, and root itself
        /// is never yielded.
        /// </summary>
        public static IEnumerable<T> EnumerateDomNodes<T>(this DomNode root) where T : DomNode
        {
            foreach (var node in root.ChildNodes)
            {
                if (node is T)
                    yield return node as T;

                foreach (var matchingChild in node.EnumerateDomNodes<T>())
                    yield return matchingChild;
            }
        }

        /// <summary>
        /// Input and button elements are clicked directly; any other element is clicked through
        /// JavaScript by id, and only when a web view is given.
        /// </summary>
        public static void ClickElement(this DomHtmlElement domElement, WebView webView)
        {
            var inputElement = domElement as DomHtmlInputElement;

            if (inputElement != null)
            {
                inputElement.Click();
                return;
            }

            var buttonElement = domElement as DomHtmlButtonElement;

            if (buttonElement != null)
            {
                buttonElement.Click();
                return;
            }

            if (webView != null)
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added before
                // a quote is not doubled again; an id of a'b becomes a\'b inside the single-quoted
                // script string.
                var elementId = (domElement.GetAttribute ("id") ?? string.Empty).Replace ("\\", "\\\\").Replace ("'", "\\'");
                var result = webView.StringByEvaluatingJavaScriptFromString("document.getElementById('" + elementId + "').click()");
            }
        }

        /// <summary>
        /// Builds the full list eagerly: elements of this frame's document first, then those of
        /// each child frame, recursively.
        /// </summary>
        public static IEnumerable<T> GetAllDomElements<T>(this WebFrame webFrame) where T : DomElement
        {
            if (webFrame == null || webFrame.DomDocument == null)
                return new T[] { };

            List<T> result = new List<T>();

            result.AddRange(webFrame.DomDocument.EnumerateDomNodes<T>());

            if (webFrame.ChildFrames != null)
            {
                foreach (var child in webFrame.ChildFrames)
                {
                    result.AddRange(child.GetAllDomElements<T>());
                }
            }

            return result;
        }

        /// <summary>
        /// Passing isGoingToMoveUpValue as SelectRow's second argument decides whether the
        /// selection is extended. With no selection, row 0 is chosen.
        /// </summary>
        public static void SelectNextRow (this NSOutlineView outlineView, bool isGoingToMoveUpValue = false, bool makeFirstResponder = false)
        {
            if (outlineView == null || outlineView.RowCount <= 0)
                return;

            if (makeFirstResponder)
            {
                if (outlineView.Window != null)
                    outlineView.Window.MakeFirstResponder (outlineView);
            }

            if (outlineView.SelectedRowCount == 0)
            {
                outlineView.SelectRow (0, isGoingToMoveUpValue);
                outlineView.ScrollRowToVisible (0);
                return;
            }

            // The last row stays selected; with 5 rows, row 2 moves to 3 and row 4 stays 4.
            int newRow = outlineView.SelectedRow == outlineView.RowCount - 1 ? (int)outlineView.SelectedRow : (int)outlineView.SelectedRow + 1;
            outlineView.SelectRow (newRow, isGoingToMoveUpValue);
            outlineView.ScrollRowToVisible (newRow);
        }

        public static void SelectPreviousRow (this NSOutlineView outlineView, bool isGoingToMoveUpValue = false, bool makeFirstResponder = false)
        {
            if (outlineView == null || outlineView.RowCount <= 0)
                return;

            if (makeFirstResponder)
            {
                if (outlineView.Window != null)
                    outlineView.Window.MakeFirstResponder (outlineView);
            }

            if (outlineView.SelectedRowCount == 0)
            {
                // With no selection, the last row is chosen.
                outlineView.SelectRow (outlineView.RowCount - 1, isGoingToMoveUpValue);
                outlineView.ScrollRowToVisible ((int)outlineView.RowCount - 1);
                return;
            }

            // Row 0 stays selected; otherwise the selection moves up one row.
            int newRow = outlineView.SelectedRow == 0 ? 0 : (int)outlineView.SelectedRow - 1;

            outlineView.SelectRow (newRow, isGoingToMoveUpValue);
            outlineView.ScrollRowToVisible (newRow);
        }

        /// <summary>
        /// A null collection gives an empty array.
        /// </summary>
        public static NSMutableArray ToNSMutableArray<T>(this IEnumerable<T> collection) where T : NSObject  
        {
            var result = new NSMutableArray ();

            if (collection != null) 
            {
                foreach (T item in collection) {
                    result.Add (item);
                }
            }

            return result;
        }

        public static AuthorizationResponse ToSecureText (this System.Security.SecureString secureString)
        {
            // The SecureString is turned into a plain string and passed to the string overload.
            return Daldevel.Utils.StringUtils.FromSecureString(secureString).ToSecureText();                     
        }

        public static AuthorizationResponse ToSecureText(this string password)
        {
            return SecureTextFactory.EncryptToSecureContainer(password);
        }
    }
}
