/*
 * Holds two static lookup tables, a set of reserved names and a map from key codes to modifier
 * combinations. The key codes used are 123 and 124, which are LEFT and RIGHT in VirtualKeyCode.
 * IsModifierPressed reports whether an event's key has an entry and its modifier flags equal one
 * of that key's combinations exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace App
{
    public static class ModifierKeys
    {
        private static readonly string[] reservedNames;
        private static readonly Dictionary<ushort, NSEventModifierMask[]> keyModifiers;
        static ModifierKeys()
        {
            reservedNames = new string[2]
            {
                StringTable.DecodeString(954119),
                StringTable.DecodeString(954148)
            };
            var dictionary = new Dictionary<ushort, NSEventModifierMask[]>();
            dictionary.Add(123, new NSEventModifierMask[1]
            {
                NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask
            });
            dictionary.Add(124, new NSEventModifierMask[1]
            {
                NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask
            });
            keyModifiers = dictionary;
        }

        public static bool IsModifierPressed(NSEvent nsEvent)
        {
			// The filter holds the event so that its method can serve as the predicate passed to
			// Any.
			ModifierKeys.ModifierFilter filter = new ModifierKeys.ModifierFilter();
            filter.Event = nsEvent;
			NSEventModifierMask[] array;
			if (keyModifiers.TryGetValue(filter.Event.KeyCode, out array))
			{
				return array.Any(filter.MatchesModifier);
			}
			return false;
        }

        public static bool IsReservedName(string name)
        {
            // The match is exact and case-sensitive, using the default string comparer.
            return reservedNames.Contains(name);
        }

		private sealed class ModifierFilter
		{
			public NSEvent Event;

			internal bool MatchesModifier(NSEventModifierMask modifier)
            {
                // Masking keeps only Shift, Control, Option and Command, so flags such as Caps
                // Lock are ignored. Equality means Command+Shift+Left matches, but
                // Command+Shift+Control+Left does not.
                return (Event.ModifierFlags & (NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.ControlKeyMask | NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask)) == modifier;
            }
		}
    }
}
