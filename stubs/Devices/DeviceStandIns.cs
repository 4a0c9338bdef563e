// Stands in for the drum kits plugged into the player: installs the device and plug-in stand-ins and delivers the console's drum hits through the platform's device.
using System;
using System.IO;
using System.Runtime.InteropServices;
using AndroidPlugins;
using UnityEngine;

public static class DeviceStandIns
{
    /// <summary>The kits' names (USB-MIDI devices on Windows and Android, Bluetooth kits on Android).</summary>
    public static string[] Kits { get; private set; } = { "Stand-in drum kit" };

    static IntPtr winmm;

    /// <summary>
    /// Registers the Android plug-in stand-ins by their Java class names, maps the game's "winmm.dll"
    /// imports to the winmm stand-in (libwinmm.so beside this assembly) and gives it one MIDI-in device
    /// for each name (none given: one kit).
    /// </summary>
    public static void Install(string[] deviceNames)
    {
        Kits = deviceNames != null && deviceNames.Length > 0 ? deviceNames : new[] { "Stand-in drum kit" };
        AndroidJavaObject.Plugins["com.unity3d.player.UnityPlayer"] = typeof(UnityPlayer);
        AndroidJavaObject.Plugins["com.unity3d.player.UnityPlayerActivity"] = typeof(UnityPlayerActivity);
        AndroidJavaObject.Plugins["com.lantarex.cn.NativePlugin"] = typeof(NativePlugin);
        AndroidJavaObject.Plugins["com.lantarex.cn.PermissionManager"] = typeof(PermissionManager);
        AndroidJavaObject.Plugins["com.lantarex.cn.SharePayUtil"] = typeof(SharePayUtil);
        if (winmm == IntPtr.Zero)
        {
            winmm = NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(DeviceStandIns).Assembly.Location), "libwinmm.so"));
            DllImportResolver resolver = (name, assembly, path) => name == "winmm.dll" ? winmm : IntPtr.Zero;
            NativeLibrary.SetDllImportResolver(typeof(GetWindowsDevice).Assembly, resolver);
            NativeLibrary.SetDllImportResolver(typeof(DeviceStandIns).Assembly, resolver);
        }
        winmm_stub_set_devices(Kits.Length);
        UnityPlayerActivity.Reset();
    }

    /// <summary>
    /// A drum hit (note-on, channel 10) on kit number device (from 0): on Windows through the winmm
    /// stand-in to the callback the game registered with midiInOpen; on Android through the Java plug-in
    /// stand-in's AndroidBackFunc call-back.
    /// </summary>
    public static void Hit(int note, int velocity, int device)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                int result = winmm_stub_hit(device, note, velocity);
                if (result == 2) Debug.Log("midi: there is no MIDI-in device " + device + " (" + Kits.Length + " devices)");
                else if (result != 0) Debug.Log("midi: MIDI-in device " + device + " is not open and started");
                break;
            case RuntimePlatform.Android:
                UnityPlayerActivity.Hit(note, velocity);
                break;
            default:
                Debug.Log("midi: no drum device stand-in on " + Application.platform);
                break;
        }
    }

    [DllImport("winmm.dll")]
    static extern void winmm_stub_set_devices(int n);

    [DllImport("winmm.dll")]
    static extern int winmm_stub_hit(int device, int note, int velocity);
}
