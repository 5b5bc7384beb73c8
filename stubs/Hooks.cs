// Stand-in for the game's generated hook assembly (On.*): each hook is an event of hook_X(orig_X orig, self, ...);
// the stand-in's own method runs through it, the newest handler outermost, each orig reaching the next and the original body last.
using System;

namespace On
{
    static class HookChain
    {
        internal static T Build<T>(Delegate handlers, T body, Func<Delegate, T, T> wrap) where T : Delegate
        {
            if (handlers != null)
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                    body = wrap(handler, body);
            }
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);

        public static event hook_OnModsInit OnModsInit;

        internal static void Run(global::RainWorld self, orig_OnModsInit body) =>
            HookChain.Build(OnModsInit, body, (h, next) => s => ((hook_OnModsInit)h)(next, s))(self);
    }
}

namespace On.HUD
{
    public static class Map
    {
        public delegate void orig_ctor(global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData);
        public delegate void hook_ctor(orig_ctor orig, global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData);
        public delegate void orig_Update(global::HUD.Map self);
        public delegate void hook_Update(orig_Update orig, global::HUD.Map self);

        public static event hook_ctor ctor;
        public static event hook_Update Update;

        internal static void RunCtor(global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData, orig_ctor body) =>
            HookChain.Build(ctor, body, (h, next) => (s, hd, data) => ((hook_ctor)h)(next, s, hd, data))(self, hud, mapData);

        internal static void RunUpdate(global::HUD.Map self, orig_Update body) =>
            HookChain.Build(Update, body, (h, next) => s => ((hook_Update)h)(next, s))(self);
    }
}

namespace On.Watcher
{
    public static class SpinningTop
    {
        public delegate void orig_SpawnWarpPoint(global::Watcher.SpinningTop self);
        public delegate void hook_SpawnWarpPoint(orig_SpawnWarpPoint orig, global::Watcher.SpinningTop self);

#pragma warning disable CS0067 // raised by the game when a spinning top spawns a warp, which the stand-in never does
        public static event hook_SpawnWarpPoint SpawnWarpPoint;
#pragma warning restore CS0067
    }
}
