/*
 * Declares data-only types with no behaviour beyond field storage. VirtualKeyCode names macOS
 * hardware key codes, and EventSources holds a mutable static state alongside the Core Graphics
 * event source state constants. The mouse, keyboard and hardware structs are overlaid in
 * InputUnion and carried by InputRecord for batches passed to IInputSender. The file also defines
 * a result callback delegate, a static configuration folder field and the PowerState values.
 */
using System;
using AppKit;
using CoreGraphics;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
    public enum VirtualKeyCode : ushort
    {
        /// <summary>
        /// The values are macOS virtual key codes, which follow physical key positions; that is why
        /// the letters are not in alphabetical order, for example A is 0, S is 1 and D is 2.
        /// </summary>
        TAB = 48,
        CLEAR = 71,
        RETURN = 36,
        COMMAND = 55,
        SHIFT = 56,
        CONTROL = 59,
        MENU = 58,
        CAPITAL = 57,
        ESCAPE = 53,
        SPACE = 49,
        PRIOR = 116,
        NEXT = 121,
        END = 119,
        HOME = 115,
        LEFT = 123,
        UP = 126,
        RIGHT = 124,
        DOWN = 125,
        INSERT = 114,
        DELETE = 117,
        BACK = 51,
        VK_0 = 29,
        VK_1 = 18,
        VK_2 = 19,
        VK_3 = 20,
        VK_4 = 21,
        VK_5 = 23,
        VK_6 = 22,
        VK_7 = 26,
        VK_8 = 28,
        VK_9 = 25,
        VK_A = 0,
        VK_B = 11,
        VK_C = 8,
        VK_D = 2,
        VK_E = 14,
        VK_F = 3,
        VK_G = 5,
        VK_H = 4,
        VK_I = 34,
        VK_J = 38,
        VK_K = 40,
        VK_L = 37,
        VK_M = 46,
        VK_N = 45,
        VK_O = 31,
        VK_P = 35,
        VK_Q = 12,
        VK_R = 15,
        VK_S = 1,
        VK_T = 17,
        VK_U = 32,
        VK_V = 9,
        VK_W = 13,
        VK_X = 7,
        VK_Y = 16,
        VK_Z = 6,
        NUMPAD0 = 82,
        NUMPAD1 = 83,
        NUMPAD2 = 84,
        NUMPAD3 = 85,
        NUMPAD4 = 86,
        NUMPAD5 = 87,
        NUMPAD6 = 88,
        NUMPAD7 = 89,
        NUMPAD8 = 91,
        NUMPAD9 = 92,
        MULTIPLY = 67,
        ADD = 69,
        SUBTRACT = 78,
        DECIMAL = 65,
        DIVIDE = 75,
        F1 = 122,
        F2 = 120,
        F3 = 99,
        F4 = 118,
        F5 = 96,
        F6 = 97,
        F7 = 98,
        F8 = 100,
        F9 = 101,
        F10 = 109,
        F11 = 103,
        F12 = 111,
        F13 = 105,
        F14 = 107,
        F15 = 113,
        F16 = 106,
        F17 = 64,
        F18 = 79,
        F19 = 80,
        F20 = 90,
        RSHIFT = 60,
        RCONTROL = 62,
        NOOP = 255
    }
}

namespace App
{
    public static class EventSources
    {
        /// <summary>
        /// The field is typed as int rather than EventSourceStates, so nothing here restricts it to
        /// those three values.
        /// </summary>
        public static int SourceState;

        public enum EventSourceStates : int
        {
            /// <summary>
            /// These match the Core Graphics CGEventSourceStateID constants: private -1, combined
            /// session 0 and HID system 1.
            /// </summary>
            kCGEventSourceStatePrivate = -1,
            kCGEventSourceStateCombinedSessionState = 0,
            kCGEventSourceStateHIDSystemState = 1
        }
    }

    public struct MouseInput
    {
        public int DeltaX;
        public int DeltaY;
        public uint MouseData;
        public uint Flags;

        public uint Time;

        public IntPtr ExtraInfo;
    }

    public struct KeyboardInput
    {
        public ushort KeyCode;
        public ushort ScanCode;
        public uint Flags;

        public uint Time;

        public IntPtr ExtraInfo;
    }

    public struct HardwareInput
    {
        public uint Message;
        public ushort ParamLow;

        public ushort ParamHigh;
    }

    /// <summary>
    /// All three views start at offset 0 and share memory, so writing one overwrites the others.
    /// Nothing in the union records which view was written; InputRecord carries a Type field beside
    /// it.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct InputUnion
    {
        [FieldOffset(0)]
        public MouseInput Mouse;

        [FieldOffset(0)]
        public KeyboardInput Keyboard;

        [FieldOffset(0)]
        public HardwareInput Hardware;
    }

    public struct InputRecord
    {
        public uint Type;
        public InputUnion Payload;
    }

    public interface IInputSender
    {
        uint SendInputs(InputRecord[] inputs);
    }

    public delegate void ResultCallback(ConnectionTypeEventArgs args);

    public static class ConfigLocations
    {
        /// <summary>
        /// The field is mutable, static and null until something assigns it.
        /// </summary>
        public static string ConfigFolder;
    }
}

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Members have explicit, non-contiguous values, so changing a value changes what an integer
    /// cast to PowerState names.
    /// </summary>
    public enum PowerState : int
    {
        PowerOn = 2,
        PowerCycle = 5,
        PowerOff = 8,
        Reset = 10,
        PowerToBios = 1000,
        ResetToBios = 1001,
        PowerToFloppy = 1002,
        ResetToFloppy = 1003,
        PowerToCdRom = 1004,
        ResetToCdRom = 1005,
        PowerToPxe = 1006,
        ResetToPxe = 1007
    }
}
