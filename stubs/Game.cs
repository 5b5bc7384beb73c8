// Stand-in for the game's own classes that the plug-in touches: the world, its rooms and their placed objects, the save,
// the player and the game's settings. Room settings and region names are read from the game folder (RWCustom.Custom.rootFolder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class RainWorld
{
    public Vector2 screenSize = new Vector2(1366, 768);
    public Dictionary<string, FShader> Shaders = new Dictionary<string, FShader>
    {
        ["FlatLight"] = new FShader { name = "FlatLight" },
        ["GhostDistortion"] = new FShader { name = "GhostDistortion" },
    };
    public InGameTranslator inGameTranslator = new InGameTranslator();
    public PlayerProgression progression = new PlayerProgression();

    public void OnModsInit()
    {
        On.RainWorld.Run(this, self => { });
    }
}

public class PlayerProgression
{
    public SaveState currentSaveState;
}

public class InGameTranslator
{
    /// <summary>
    /// Returns the text unchanged, where the game's translator looks it up for the current
    /// language.
    /// </summary>
    public string Translate(string text) => text;
}

public static class AssetManager
{
    public static string ResolveFilePath(string path) => Path.Combine(RWCustom.Custom.RootFolderDirectory(), path);
}

public interface IOwnAHUD
{
    bool RevealMap { get; }
}

public class Player : IOwnAHUD
{
    public SlugcatStats.Name SlugCatClass;
    public Room room;

    public bool RevealMap { get; set; }
}

public static class SlugcatStats
{
    public class Name
    {
        public string value;

        public Name(string value)
        {
            this.value = value;
        }
    }

    public class Timeline
    {
    }
}

public class Room
{
    public World world;
    public RainWorldGame game;
}

public class RainWorldGame
{
    public StoryGameSession session;
    public SlugcatStats.Timeline TimelinePoint;

    public bool IsStorySession => this.session != null;

    public StoryGameSession GetStorySession => this.session;
}

public class StoryGameSession
{
    public SaveState saveState;
}

public class World
{
    public RainWorldGame game;
    public Region region;
    public List<AbstractRoom> abstractRooms = new List<AbstractRoom>();
    public RegionState regionState;

    public AbstractRoom GetAbstractRoom(string name) => this.abstractRooms.Find(room => room.name == name);
}

public class AbstractRoom
{
    public string name;
    public int index;
}

public class Region
{
    // The regions that the game knows to be infected by the sentient rot; the host names them.
    public static HashSet<string> sentientRotRegions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    public string name;

    public static bool IsSentientRotRegion(string name) => sentientRotRegions.Contains(name);

    public static string GetRegionFullName(string regionName, SlugcatStats.Name slugcat)
    {
        string path = AssetManager.ResolveFilePath("world/" + regionName.ToLowerInvariant() + "/displayname.txt");
        return File.Exists(path) ? File.ReadAllText(path).Trim() : regionName;
    }
}

public static class WorldLoader
{
    public static string RoomNameManipulator(string roomName, RainWorldGame game) => roomName;
}

public class SaveState
{
    public RegionState[] regionStates = new RegionState[0];
    public string[] regionLoadStrings = new string[0];
    public MiscWorldSaveData miscWorldSaveData = new MiscWorldSaveData();
    public DeathPersistentSaveData deathPersistentSaveData = new DeathPersistentSaveData();
    public int cycleNumber;
}

public class MiscWorldSaveData
{
    public List<string> regionsInfectedBySentientRot = new List<string>();
}

public class DeathPersistentSaveData
{
    public Dictionary<string, string> spawnedWarpPoints = new Dictionary<string, string>();
}

public class RegionState
{
    public string regionName;
    public Dictionary<string, string> spawnedWarpPoints = new Dictionary<string, string>();
    public Dictionary<string, string> spawnedRippleRegions = new Dictionary<string, string>();
}

public class RoomSettings
{
    const string placedObjectsLine = "PlacedObjects: ";

    public List<PlacedObject> placedObjects = new List<PlacedObject>();

    // Reads the room's placed objects from world/<region>-rooms/<room>_settings.txt; no file, no objects.
    public RoomSettings(string name, Region region, bool template, bool firstTemplate, SlugcatStats.Timeline timelinePoint, RainWorldGame game)
    {
        string path = AssetManager.ResolveFilePath("world/" + region.name.ToLowerInvariant() + "-rooms/" + name.ToLowerInvariant() + "_settings.txt");
        if (!File.Exists(path))
            return;
        foreach (string line in File.ReadAllLines(path))
        {
            if (!line.StartsWith(placedObjectsLine))
                continue;
            foreach (string text in line.Substring(placedObjectsLine.Length).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
            {
                PlacedObject obj = new PlacedObject(PlacedObject.Type.None, null);
                obj.FromString(Regex.Split(text.Trim(), "><"));
                this.placedObjects.Add(obj);
            }
        }
    }
}

public class PlacedObject
{
    public enum Type
    {
        None,
        WarpPoint,
    }

    public Type type;
    public Data data;
    public Vector2 pos;

    public PlacedObject(Type type, Data data)
    {
        this.type = type;
        this.data = data ?? this.EmptyData();
    }

    Data EmptyData() => this.type == Type.WarpPoint ? new Watcher.WarpPoint.WarpPointData(this) : null;

    // type, x, y, data string; a type the stand-in does not know is None and has no data.
    public void FromString(string[] s)
    {
        Enum.TryParse(s[0], out this.type);
        this.pos = new Vector2(float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture));
        this.data = this.EmptyData();
        this.data?.FromString(s[3]);
    }

    public abstract class Data
    {
        public PlacedObject owner;

        protected Data(PlacedObject owner)
        {
            this.owner = owner;
        }

        public abstract void FromString(string s);
    }
}

namespace RWCustom
{
    public static class Custom
    {
        public static RainWorld rainWorld;
        // The game's root folder; the host sets it.
        public static string rootFolder = Directory.GetCurrentDirectory();

        public static string RootFolderDirectory() => rootFolder;

        public static Color hexToColor(string hex) => new Color(Channel(hex, 0), Channel(hex, 2), Channel(hex, 4));

        static float Channel(string hex, int at) => Convert.ToInt32(hex.Substring(at, 2), 16) / 255f;

        public static string GetDisplayFont() => "DisplayFont";
    }
}

namespace Watcher
{
    public static class WarpPoint
    {
        // An identifying string is ROOM:x:y.
        public static string RoomFromIdentifyingString(string id) => id.Split(':')[0];

        public class WarpPointData : PlacedObject.Data
        {
            public string RegionString;
            public bool oneWayExit;
            public bool dynamicWarpPoint;
            public int cycleSpawnedOn;
            public int cycleExpiry;
            public bool limitedUse;
            public int uses;

            public WarpPointData(PlacedObject owner) : base(owner)
            {
            }

            // destination region (empty for none)~oneWayExit~dynamicWarpPoint~cycleSpawnedOn~cycleExpiry~limitedUse~uses
            public override void FromString(string s)
            {
                string[] a = s.Split('~');
                this.RegionString = a[0].Length == 0 ? null : a[0];
                this.oneWayExit = bool.Parse(a[1]);
                this.dynamicWarpPoint = bool.Parse(a[2]);
                this.cycleSpawnedOn = int.Parse(a[3]);
                this.cycleExpiry = int.Parse(a[4]);
                this.limitedUse = bool.Parse(a[5]);
                this.uses = int.Parse(a[6]);
            }
        }
    }

    public class SpinningTop
    {
    }

    public static class WatcherEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Watcher = new SlugcatStats.Name("Watcher");
        }
    }
}
