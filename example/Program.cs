// Plays the game's part for the plug-in: loads it as BepInEx does, builds a world and a save from a scenario file,
// opens, reveals and draws the HUD map, and prints what the map shows. The scenario's folder is the game folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using HUD;
using RWCustom;
using UnityEngine;
using WarpPointOnMap;

// The scenario's folder becomes the game root, so room settings and region display names are read
// from beside the scenario; running with no argument throws at args[0].
string scenario = Path.GetFullPath(args[0]);
Custom.rootFolder = Path.GetDirectoryName(scenario);
RainWorld rainWorld = new RainWorld();
Custom.rainWorld = rainWorld;
// OnModsInit runs only the handlers subscribed to On.RainWorld.OnModsInit at call time, so it
// follows OnEnable; the root folder and Custom.rainWorld are set before both.
new Plugin().OnEnable();
rainWorld.OnModsInit();

SaveState save = new SaveState();
rainWorld.progression.currentSaveState = save;
RainWorldGame game = new RainWorldGame { session = new StoryGameSession { saveState = save } };
World world = null;
Player player = new Player { SlugCatClass = Watcher.WatcherEnums.SlugcatStatsName.Watcher };
Map map = null;
Vector2[] roomPositions = new Vector2[0];
int[] roomLayers = new int[0];

foreach (string text in File.ReadAllLines(scenario))
{
    string[] w = text.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0)
        continue;
    switch (w[0])
    {
        case "region":
            // Lines that use world (room, spawned, ripple, despawn, open) need a region line
            // first, or world is null and they throw; the region itself is also added to the save
            // as visited.
            world = new World { game = game, region = new Region { name = w[1] }, regionState = new RegionState { regionName = w[1] } };
            player.room = new Room { world = world, game = game };
            AddRegion(world.regionState, null);
            break;
        case "slugcat":
            player.SlugCatClass = w[1] == "Watcher" ? Watcher.WatcherEnums.SlugcatStatsName.Watcher : new SlugcatStats.Name(w[1]);
            break;
        case "cycle":
            save.cycleNumber = int.Parse(w[1]);
            break;
        case "room":
            // index is the list position, and the position and layer are appended alongside, so a
            // line "room A 10 20 1" after one other room gives index 1, position (10, 20) and
            // layer 1.
            world.abstractRooms.Add(new AbstractRoom { name = w[1], index = world.abstractRooms.Count });
            roomPositions = roomPositions.Append(new Vector2(Number(w[2]), Number(w[3]))).ToArray();
            roomLayers = roomLayers.Append(int.Parse(w[4])).ToArray();
            break;
        case "visited":
            // visited adds a state with a null load string and loadstring adds a null state with
            // text, so the two save arrays grow together.
            AddRegion(new RegionState { regionName = w[1] }, null);
            break;
        case "loadstring":
            AddRegion(null, w[1]);
            break;
        case "infected":
            save.miscWorldSaveData.regionsInfectedBySentientRot.Add(w[1]);
            break;
        case "rot":
            Region.sentientRotRegions.Add(w[1]);
            break;
        case "spawned":
            world.regionState.spawnedWarpPoints[w[1]] = w[2];
            break;
        case "ripple":
            world.regionState.spawnedRippleRegions[w[1]] = w[2];
            break;
        case "persistent":
            save.deathPersistentSaveData.spawnedWarpPoints[w[1]] = w[2];
            break;
        case "despawn":
            world.regionState.spawnedWarpPoints.Remove(w[1]);
            world.regionState.spawnedRippleRegions.Remove(w[1]);
            save.deathPersistentSaveData.spawnedWarpPoints.Remove(w[1]);
            break;
        case "open":
            Map.MapData mapData = new Map.MapData(world, w.Length > 1 && w[1] == "WarpLinks" ? Map.MapType.WarpLinks : Map.MapType.Normal);
            // MapData sizes both arrays by the world's room count; a second region line can leave
            // these lists longer than the new world's rooms, and CopyTo then throws.
            roomPositions.CopyTo(mapData.roomPositions, 0);
            roomLayers.CopyTo(mapData.roomLayers, 0);
            map = new Map(new HUD.HUD(player, rainWorld), mapData);
            Console.WriteLine($"open: {map.mapObjects.Count} map objects");
            break;
        case "reveal":
            player.RevealMap = true;
            map.Update();
            player.RevealMap = false;
            map.Update();
            Console.WriteLine($"reveal: {map.mapObjects.Count} map objects");
            break;
        case "draw":
            // Current and last values are set alike, so mixing them by timeStacker yields exactly
            // this fade and depth.
            map.fade = map.lastFade = 1;
            map.depth = map.lastDepth = Number(w[1]);
            map.Draw(1);
            Console.WriteLine($"draw at layer {w[1]}:");
            foreach (FNode node in map.inFrontContainer.children)
                Console.WriteLine("  " + Describe(node));
            break;
        default:
            Console.Error.WriteLine("unknown line skipped: " + text);
            break;
    }
}

// A region state for a visited region, or only its save text; the save keeps both lists side by side.
void AddRegion(RegionState state, string loadString)
{
    // Both arrays are reallocated one longer on each call, so index i names the same region in
    // both.
    save.regionStates = save.regionStates.Append(state).ToArray();
    save.regionLoadStrings = save.regionLoadStrings.Append(loadString).ToArray();
}

static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

static string Describe(FNode node)
{
    string common = FormattableString.Invariant($"at ({node.x:0.#}, {node.y:0.#}) scale {node.scaleX:0.##}x{node.scaleY:0.##} alpha {node.alpha:0.##}");
    if (node is FLabel label)
        return $"label \"{label.text}\" {common}";
    // Every node that is not a label is taken as a sprite; any other node type would throw
    // InvalidCastException here.
    FSprite sprite = (FSprite)node;
    Color c = sprite.color;
    // r, g and b are scaled to 0–255, rounded and written as two hex digits each, with alpha left
    // out: (1, 180/255, 0) prints FFB400.
    string color = string.Concat(new[] { c.r, c.g, c.b }.Select(f => ((int)Math.Round(f * 255)).ToString("X2")));
    return $"sprite {sprite.element.name} {sprite.element.sourceSize.x}x{sprite.element.sourceSize.y} color {color} {common}";
}
