using System;
using System.IO;
using System.Linq;
using HUD;
using RWCustom;
using UnityEngine;
using Xunit;
using static WarpPointOnMap.Tests.Scene;

namespace WarpPointOnMap.Tests;

public class MapTests
{
    /// <summary>
    /// hexToColor gives FFB400 as (1, 180/255, 0) and 7000FF as (112/255, 0, 1); the glow checks
    /// compare these fields exactly.
    /// </summary>
    static readonly Color orange = Custom.hexToColor("FFB400");
    static readonly Color purple = Custom.hexToColor("7000FF");

    [Fact]
    public void OpeningTheMapShowsAMarkerForEachPlacedWarp()
    {
        Scene scene = new Scene("ta", Warp("TB") + ", LightSource><5><5><, " + Warp("TC"));

        Assert.Equal(2, scene.Open().mapObjects.OfType<WarpPointOnMap>().Count());
    }

    /// <summary>
    /// Each rest is oneWayExit~dynamicWarpPoint~cycleSpawnedOn~cycleExpiry~limitedUse~uses; for the
    /// dynamic rows 12 - 9 = 3 is within an expiry of 3 and shows, while 13 - 9 = 4 is past it and
    /// does not.
    /// </summary>
    [Theory]
    [InlineData("true~false~0~0~false~0", 0, false)] // one-way exit
    [InlineData("false~true~9~3~false~0", 12, true)] // dynamic: cycles since it spawned equal its expiry
    [InlineData("false~true~9~3~false~0", 13, false)] // dynamic: one cycle later
    [InlineData("false~false~0~0~true~0", 0, false)] // limited use, no uses left
    [InlineData("false~false~0~0~true~1", 0, true)] // limited use, one left
    public void PlacedWarpShowsOnlyWhileUsable(string rest, int cycle, bool shown)
    {
        // The second room's warp has an empty destination, read as a null RegionString, and the
        // expected counts show it never appears, so only the first room's warp decides between 0
        // and 1.
        Scene scene = new Scene("ta", Warp("TB", rest) + ", " + Warp(""));
        scene.save.cycleNumber = cycle;

        Assert.Equal(shown ? 1 : 0, scene.Open().mapObjects.Count);
    }

    [Fact]
    public void OnlyTheWatchersNormalMapGetsMarkers()
    {
        Scene scene = new Scene("ta", Warp("TB"));
        scene.world.regionState.spawnedWarpPoints["TA_R0:0:0"] = Warp("TC");

        Map warpLinks = scene.Open(Map.MapType.WarpLinks);
        scene.Reveal(warpLinks);
        scene.player.SlugCatClass = new SlugcatStats.Name("White");
        Map other = scene.Open();
        scene.Reveal(other);

        Assert.Empty(warpLinks.mapObjects);
        Assert.Empty(other.mapObjects);
    }

    [Fact]
    public void MarkerShowsVisitedArtAndNameAndGlowsByInfection()
    {
        Scene scene = new Scene("ta", string.Join(", ", Warp("TB"), Warp("TC"), Warp("TD"), Warp("TE")));
        Directory.CreateDirectory(Path.Combine(Custom.RootFolderDirectory(), "world", "tb"));
        File.WriteAllText(Path.Combine(Custom.RootFolderDirectory(), "world", "tb", "displayname.txt"), "Bright Bay\n");
        // The two arrays are read side by side: TB and td are visited region states, TC is known
        // only through a load string, and TE is absent and is expected with warp-unknown art and
        // the name unknown.
        scene.save.regionStates = new[] { new RegionState { regionName = "TB" }, null, new RegionState { regionName = "td" } };
        scene.save.regionLoadStrings = new[] { null, "REGIONNAME<rgB>TC<rgA>DATA", null };
        scene.save.miscWorldSaveData.regionsInfectedBySentientRot.Add("TC");
        Region.sentientRotRegions.Add("td");

        Assert.Equal(new[]
        {
            ("warp-tb", "Bright Bay", orange),
            ("warp-tc", "tc", purple),
            ("warp-td", "td", purple),
            ("warp-unknown", "unknown", orange),
        }, Shown(scene.Open()));
    }

    [Fact]
    public void RevealAddsEachSavedWarpOnceAndNotOverAPlacedOne()
    {
        Scene scene = new Scene("ta", Warp("TE"), "");
        scene.Visit("tb", "tc", "td", "te");
        scene.save.miscWorldSaveData.regionsInfectedBySentientRot.Add("TC");
        Region.sentientRotRegions.Add("td");
        // The expected markers are one each for TB, TC and TD beside the placed TE: none for the
        // saved TE in TA_R0, none for the room in region TZ and none for the persistent second TB.
        scene.world.regionState.spawnedWarpPoints["TA_R1:1:1"] = Warp("TB");
        scene.world.regionState.spawnedWarpPoints["TA_R0:1:1"] = Warp("TE");
        scene.world.regionState.spawnedWarpPoints["TZ_R0:1:1"] = Warp("TF");
        scene.world.regionState.spawnedRippleRegions["TA_R1:2:2"] = Warp("TC");
        scene.save.deathPersistentSaveData.spawnedWarpPoints["TA_R1:3:3"] = Warp("TD");
        scene.save.deathPersistentSaveData.spawnedWarpPoints["TA_R1:4:4"] = Warp("TB");
        Map map = scene.Open();

        scene.Reveal(map);
        scene.Reveal(map);

        Assert.Equal(new[] { ("te", orange), ("tb", orange), ("tc", purple), ("td", purple) }, Shown(map).Select(marker => (marker.name, marker.glow)));
        Assert.Contains("warp linked to TD", File.ReadAllText(Path.Combine(Custom.RootFolderDirectory(), "WarpPointOnMap.log")));
    }

    [Fact]
    public void NextRevealKeepsSavedMarkersAndDestroysGoneOnes()
    {
        Scene scene = new Scene("ta", "");
        scene.world.regionState.spawnedWarpPoints["TA_R0:1:1"] = Warp("TB");
        scene.world.regionState.spawnedWarpPoints["TA_R0:2:2"] = Warp("TC");
        Map map = scene.Open();

        scene.player.RevealMap = true;
        map.Update();
        Map.MapObject kept = map.mapObjects[0];
        scene.world.regionState.spawnedWarpPoints.Remove("TA_R0:2:2");
        // RevealMap is still true, so this update keeps both markers, five nodes each, though the
        // TC entry is gone.
        map.Update();
        Assert.Equal(10, map.inFrontContainer.children.Count);
        scene.player.RevealMap = false;
        map.Update();
        scene.Reveal(map);

        // Only after RevealMap drops and a new reveal runs is the gone marker destroyed; the TB
        // marker stays the same object with its five nodes.
        Assert.Same(kept, Assert.Single(map.mapObjects));
        Assert.Equal(5, map.inFrontContainer.children.Count);
    }

    [Fact]
    public void MarkerFadesWithDistanceLayerAndMapFade()
    {
        Scene scene = new Scene("ta", Warp("TB"));
        Map map = scene.Open();
        FNode[] nodes = map.inFrontContainer.children.ToArray();

        float[] Draw(float fade, float depth)
        {
            map.fade = map.lastFade = fade;
            map.depth = map.lastDepth = depth;
            map.Draw(1);
            return nodes.Select(node => node.alpha).ToArray();
        }

        Assert.Equal(new float[] { 1, 1, 1, 1, 1 }, Draw(1, 0));
        Assert.Equal(1, nodes[2].scale);
        // Node 4 is the name label: at depth 1 against the room's layer 0 it fades out, and moving
        // the room 300 map units right hides it as well.
        Assert.Equal(0, Draw(1, 1)[4]);
        map.mapData.roomPositions[0] += new Vector2(300, 0);
        Assert.Equal(0, Draw(1, 0)[4]);
        Assert.Equal(new float[5], Draw(0.59f, 0));
    }

    [Fact]
    public void MarkerArtTakesTheIllustrationsSizeOrAnEmptyElement()
    {
        Scene scene = new Scene("ta", Warp("TF") + ", " + Warp("TG"));
        scene.Visit("tf", "tg");
        Directory.CreateDirectory(Path.Combine(Custom.RootFolderDirectory(), "illustrations"));
        File.WriteAllBytes(Path.Combine(Custom.RootFolderDirectory(), "illustrations", "warp-tf.png"), Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAADAAAAAgCAIAAADbtmxLAAAAMElEQVR42u3OMQ0AAAgDsPnXgz/mgnA0qYBmJ69ESEhISEhISEhISEhISEhISOhSAZawMpcUOEZvAAAAAElFTkSuQmCC"));

        Map map = scene.Open();

        Assert.Equal(new[] { new Vector2(48, 32), new Vector2(0, 0) }, map.inFrontContainer.children.Chunk(5).Select(nodes => ((FSprite)nodes[2]).element.sourceSize));
    }
}
