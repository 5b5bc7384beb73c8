using System;
using System.IO;
using System.Linq;
using HUD;
using RWCustom;
using UnityEngine;
using Watcher;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WarpPointOnMap.Tests;

// The stand-in game with the plug-in joined once for the whole run, as the game joins it; each scene is a world
// of rooms <REGION>_R0, _R1, ... whose settings are written to the game folder, and a Watcher player in it.
internal class Scene
{
    static readonly RainWorld rainWorld = Start();

    public readonly SaveState save = new SaveState();
    public readonly World world;
    public readonly Player player;

    static RainWorld Start()
    {
        Custom.rootFolder = Directory.CreateTempSubdirectory("warp-point-on-map").FullName;
        RainWorld game = new RainWorld();
        Custom.rainWorld = game;
        new Plugin().OnEnable();
        game.OnModsInit();
        game.OnModsInit();
        return game;
    }

    // Each text is the placed objects of one room.
    public Scene(string region, params string[] placedObjects)
    {
        rainWorld.progression.currentSaveState = this.save;
        RainWorldGame game = new RainWorldGame { session = new StoryGameSession { saveState = this.save } };
        this.world = new World { game = game, region = new Region { name = region }, regionState = new RegionState { regionName = region } };
        this.player = new Player { SlugCatClass = WatcherEnums.SlugcatStatsName.Watcher, room = new Room { world = this.world, game = game } };
        string folder = Directory.CreateDirectory(Path.Combine(Custom.RootFolderDirectory(), "world", region + "-rooms")).FullName;
        for (int i = 0; i < placedObjects.Length; i++)
        {
            this.world.abstractRooms.Add(new AbstractRoom { name = region.ToUpperInvariant() + "_R" + i, index = i });
            File.WriteAllText(Path.Combine(folder, region + "_r" + i + "_settings.txt"), "PlacedObjects: " + placedObjects[i]);
        }
    }

    public static string Warp(string to, string rest = "false~false~0~0~false~0") => "WarpPoint><0><0><" + to + "~" + rest;

    public void Visit(params string[] regions)
    {
        this.save.regionStates = regions.Select(region => new RegionState { regionName = region }).ToArray();
        this.save.regionLoadStrings = new string[regions.Length];
    }

    // Every room sits at the screen centre on layer 0.
    public Map Open(Map.MapType type = Map.MapType.Normal)
    {
        Map.MapData data = new Map.MapData(this.world, type);
        Array.Fill(data.roomPositions, rainWorld.screenSize / 2);
        return new Map(new HUD.HUD(this.player, rainWorld), data);
    }

    public void Reveal(Map map)
    {
        this.player.RevealMap = true;
        map.Update();
        this.player.RevealMap = false;
        map.Update();
    }

    // Each marker adds its glow, distortion, art, text background and name label to the map, in that order.
    public static (string art, string name, Color glow)[] Shown(Map map) => map.inFrontContainer.children.Chunk(5)
        .Select(nodes => (((FSprite)nodes[2]).element.name, ((FLabel)nodes[4]).text, ((FSprite)nodes[0]).color)).ToArray();
}
