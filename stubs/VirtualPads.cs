// Stand-in for the gamepad, a device this machine lacks. It attaches two of SDL's virtual game
// controllers (pads One and Two) to the very SDL library MonoGame loaded, once SDL is
// initialised; MonoGame then reads them as ordinary pads. Started by .NET's startup hook
// (DOTNET_STARTUP_HOOKS naming Cubicle.dll) it maps the game window's keys to pad One, and to
// pad Two while Shift is held; tests call VirtualPads directly instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public static class StartupHook
{
    public static void Initialize()
    {
        VirtualPads.Start(true);
    }
}

public static unsafe class VirtualPads
{
    public enum Axis { LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight }

    // SDL_GameControllerButton order.
    static readonly Buttons[] buttonOrder = {
        Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
        Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
        Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

    // SDL scancodes of the keyboard map: key -> button, and keys -> stick directions.
    static readonly Dictionary<int, Buttons> keyButtons = new Dictionary<int, Buttons> {
        { 29, Buttons.A }, { 27, Buttons.B }, { 6, Buttons.X }, { 25, Buttons.Y },      // Z X C V
        { 40, Buttons.Start }, { 41, Buttons.Back }, { 9, Buttons.LeftStick },          // Enter Esc F
        { 21, Buttons.RightStick }, { 82, Buttons.DPadUp }, { 81, Buttons.DPadDown },   // R, arrows
        { 80, Buttons.DPadLeft }, { 79, Buttons.DPadRight } };
    static readonly int[,] keyAxes = {
        // axis, key for -1, key for +1 (XNA sense: up is +1)
        { (int)Axis.LeftX, 4, 7 }, { (int)Axis.LeftY, 22, 26 },     // A D, S W
        { (int)Axis.RightX, 13, 15 }, { (int)Axis.RightY, 14, 12 }, // J L, K I
        { (int)Axis.TriggerLeft, 0, 20 }, { (int)Axis.TriggerRight, 0, 8 } }; // Q, E

    const uint initGameController = 0x2000;
    static IntPtr sdl;
    static readonly IntPtr[] joysticks = new IntPtr[2];
    static readonly ManualResetEventSlim ready = new ManualResetEventSlim();

    [DllImport("libc.so.6")]
    static extern IntPtr dlopen(string file, int mode);

    static IntPtr Fn(string name) { return NativeLibrary.GetExport(sdl, name); }

    /// <summary>Waits on a worker thread for MonoGame's SDL, attaches pads One and Two, and with
    /// mapKeyboard feeds them from the keyboard until the process ends.</summary>
    public static void Start(bool mapKeyboard)
    {
        Thread worker = new Thread(() =>
        {
            while (sdl == IntPtr.Zero || ((delegate* unmanaged<uint, uint>)Fn("SDL_WasInit"))(initGameController) == 0)
            {
                Thread.Sleep(10);
                sdl = FindLoadedSdl();
            }
            Connect(PlayerIndex.One, true);
            Connect(PlayerIndex.Two, true);
            ready.Set();
            while (mapKeyboard)
            {
                MapKeyboard();
                Thread.Sleep(5);
            }
        });
        worker.IsBackground = true;
        worker.Start();
    }

    public static void WaitUntilAttached() { ready.Wait(); }

    static IntPtr FindLoadedSdl()
    {
        // RTLD_NOW | RTLD_NOLOAD: only a library already loaded answers.
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "libSDL2*.so*", SearchOption.AllDirectories))
        {
            IntPtr loaded = dlopen(file, 2 | 4);
            if (loaded != IntPtr.Zero)
                return loaded;
        }
        return dlopen("libSDL2-2.0.so.0", 2 | 4);
    }

    /// <summary>Plugs a virtual controller in as the pad, or pulls it out.</summary>
    public static void Connect(PlayerIndex pad, bool connected)
    {
        int index = (int)pad;
        if (connected && joysticks[index] == IntPtr.Zero)
        {
            byte* desc = stackalloc byte[128];
            new Span<byte>(desc, 128).Clear();
            ushort* head = (ushort*)desc;
            head[0] = 1;     // SDL_VIRTUAL_JOYSTICK_DESC_VERSION
            head[1] = 1;     // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            head[2] = 6;     // axes
            head[3] = 15;    // buttons
            ((uint*)desc)[4] = (1u << 15) - 1;  // button_mask
            ((uint*)desc)[5] = (1u << 6) - 1;   // axis_mask
            int device = ((delegate* unmanaged<byte*, int>)Fn("SDL_JoystickAttachVirtualEx"))(desc);
            joysticks[index] = ((delegate* unmanaged<int, IntPtr>)Fn("SDL_JoystickOpen"))(device);
        }
        else if (!connected && joysticks[index] != IntPtr.Zero)
        {
            int id = ((delegate* unmanaged<IntPtr, int>)Fn("SDL_JoystickInstanceID"))(joysticks[index]);
            int count = ((delegate* unmanaged<int>)Fn("SDL_NumJoysticks"))();
            for (int i = 0; i < count; i++)
                if (((delegate* unmanaged<int, int>)Fn("SDL_JoystickGetDeviceInstanceID"))(i) == id)
                    ((delegate* unmanaged<int, int>)Fn("SDL_JoystickDetachVirtual"))(i);
            ((delegate* unmanaged<IntPtr, void>)Fn("SDL_JoystickClose"))(joysticks[index]);
            joysticks[index] = IntPtr.Zero;
        }
    }

    public static void SetButton(PlayerIndex pad, Buttons button, bool down)
    {
        ((delegate* unmanaged<IntPtr, int, byte, int>)Fn("SDL_JoystickSetVirtualButton"))(
            joysticks[(int)pad], Array.IndexOf(buttonOrder, button), (byte)(down ? 1 : 0));
    }

    /// <summary>Sticks take -1 to 1 with up as +1, as XNA reads them; triggers take 0 to 1.</summary>
    public static void SetAxis(PlayerIndex pad, Axis axis, float value)
    {
        if (axis == Axis.LeftY || axis == Axis.RightY)
            value = -value;
        ((delegate* unmanaged<IntPtr, int, short, int>)Fn("SDL_JoystickSetVirtualAxis"))(
            joysticks[(int)pad], (int)axis, (short)MathHelper.Clamp(value * 32767, -32768, 32767));
    }

    static void MapKeyboard()
    {
        byte* keys = ((delegate* unmanaged<int*, byte*>)Fn("SDL_GetKeyboardState"))(null);
        bool shift = keys[225] != 0 || keys[229] != 0;
        for (int p = 0; p < 2; p++)
        {
            bool mine = shift == (p == 1);
            foreach (KeyValuePair<int, Buttons> key in keyButtons)
                SetButton((PlayerIndex)p, key.Value, mine && keys[key.Key] != 0);
            for (int a = 0; a < keyAxes.GetLength(0); a++)
            {
                float value = (keys[keyAxes[a, 2]] != 0 ? 1 : 0) - (keyAxes[a, 1] != 0 && keys[keyAxes[a, 1]] != 0 ? 1 : 0);
                SetAxis((PlayerIndex)p, (Axis)keyAxes[a, 0], mine ? value : 0);
            }
        }
    }
}
