using System;
using System.Linq;
using System.Runtime.InteropServices;
using Releaser.Model.Settings;

namespace Releaser.Helper
{
    public static partial class SigningHelper
    {
        /// <summary>
        /// Title of the PIN prompt that the signing token's client shows while signtool signs.
        /// </summary>
        private const string PinPromptTitle = "Token Logon";

        private const uint InputKeyboard = 1;
        private const uint KeyEventKeyUp = 0x0002;
        private const uint KeyEventUnicode = 0x0004;
        private const ushort VirtualKeyReturn = 0x0D;

        /// <summary>
        /// Types the sign key into the token's PIN prompt and confirms it with Enter. The custom key
        /// of the profile is used when enabled, otherwise the one of the system settings. Returns
        /// false while no prompt is open (or it cannot be brought to the front), so the caller can
        /// try again.
        /// </summary>
        private static bool SendPassword(SigningSettings signingSettings)
        {
            var window = FindWindow(null, PinPromptTitle);
            if (window == IntPtr.Zero || !SetForegroundWindow(window))
                return false;

            var key = signingSettings.EnableCustomSignKey ? signingSettings.SignKey : SettingsHelper.SystemSettings.SignKey;
            // Each character is sent as a unicode key press and release, so no keyboard layout is
            // involved; Enter confirms the prompt.
            var inputs = (key ?? string.Empty).SelectMany(x => new[] { KeyInput(0, x, KeyEventUnicode), KeyInput(0, x, KeyEventUnicode | KeyEventKeyUp) })
                .Concat(new[] { KeyInput(VirtualKeyReturn, '\0', 0), KeyInput(VirtualKeyReturn, '\0', KeyEventKeyUp) }).ToArray();
            return SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<Input>()) == inputs.Length;
        }

        private static Input KeyInput(ushort virtualKey, char character, uint flags) =>
            new Input { Type = InputKeyboard, Data = new InputUnion { Keyboard = new KeyboardInput { VirtualKey = virtualKey, ScanCode = character, Flags = flags } } };

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint nInputs, Input[] pInputs, int cbSize);

        [StructLayout(LayoutKind.Sequential)]
        private struct Input
        {
            public uint Type;
            public InputUnion Data;
        }

        // The mouse member only gives the union its native size.
        [StructLayout(LayoutKind.Explicit)]
        private struct InputUnion
        {
            [FieldOffset(0)] public MouseInput Mouse;
            [FieldOffset(0)] public KeyboardInput Keyboard;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseInput
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardInput
        {
            public ushort VirtualKey;
            public ushort ScanCode;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }
    }
}
