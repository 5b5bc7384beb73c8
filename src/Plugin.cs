/*
 * Registers the mod with BepInEx and installs the map hooks once, after the game's mods have
 * initialised. It also provides a plain-text log file, a stack-trace dumper and a cubic easing
 * curve used when drawing the map icons.
 */
using System;
using BepInEx;
using System.Security;
using System.Security.Permissions;
using UnityEngine;

namespace WarpPointOnMap;

[BepInPlugin(Plugin.ModID, Plugin.ModName, Plugin.Version)]
public class Plugin : BaseUnityPlugin
{
    public const string Version = "1.0.2";
    public const string ModID = "dordedor.warppointonmap";
    public const string ModName = "WarpPointOnMap";

    /// <summary>
    /// Guards against OnModsInit running more than once, which would register the map hooks twice.
    /// </summary>
    bool inited;
    static bool logInit;
    static string path;

    public void OnEnable()
    {
        On.RainWorld.OnModsInit += RainWorld_OnModsInit;
    }

    void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        orig(self);

        if (inited)
            return;

        WarpOnMap.HooksOn();

        inited = true;
    }

    public static void Log(string msg)
    {
        // The first call of the session empties the log file in the game's root folder; every
        // later call appends one line.
        if (!logInit)
        {
            path = System.IO.Path.Combine(RWCustom.Custom.RootFolderDirectory(), "WarpPointOnMap.log");
            System.IO.File.WriteAllText(path, "");
            logInit = true;
        }
        System.IO.File.AppendAllText(path, msg + Environment.NewLine);
    }

    public static void TraceStack()
    {
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(true);
        for (int idx = 0; idx < stackTrace.FrameCount; ++idx)
        {
            System.Diagnostics.StackFrame frame = stackTrace.GetFrame(idx);
            Log($"{frame.GetMethod().DeclaringType}.{frame.GetMethod().Name} : {frame.GetFileLineNumber()}");
        }
    }

    /// <summary>
    /// Cubic ease from 0 to 1 that is slow at both ends: f=0.25 gives 0.0625, f=0.5 gives 0.5,
    /// f=0.75 gives 0.9375.
    /// </summary>
    public static float EaseInOutCubic(float f) => f < .5f ? 4 * f * f * f : 1 - Mathf.Pow(-2 * f + 2, 3) / 2;
}
