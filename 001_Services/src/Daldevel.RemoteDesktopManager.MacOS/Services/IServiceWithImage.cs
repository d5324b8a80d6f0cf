/*
 * Declares a contract for objects that expose an AppKit image as their icon.
 */
using AppKit;

namespace App
{
    public interface IIconProvider
    {
        NSImage Icon { get; }
    }
}
