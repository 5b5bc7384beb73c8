/*
 * Adds icons for Watcher warp points to the in-game region map, but only when the HUD belongs to a
 * Watcher player and the map is not the warp-links view. When a map is built, every room of the
 * world is read as room settings, and each placed warp point that passes ShouldWarpPointShow
 * becomes an icon tracked in regionPlacedWarpRefs. Each time the map is opened, warps spawned
 * during play are reconciled: existing dynamic icons are set aside, AddDynamicWarpOnMap keeps
 * those still present and adds new ones, and whatever is left is destroyed. Visited and
 * rot-infected region lists decide each icon's art and colour.
 */
using System;
using HUD;
using RWCustom;
using System.Collections.Generic;
using Watcher;
using UnityEngine;
using System.Text.RegularExpressions;
using static HUD.Map;
using System.Runtime.CompilerServices;

namespace WarpPointOnMap;

internal static class WarpOnMap
{
    static List<KeyValuePair<string, string>> placedWarpPoint = new();
    /// <summary>
    /// Icons made from warps spawned during play; rebuilt on each opening of the map and emptied
    /// when a new map is constructed.
    /// </summary>
    static List<WeakReference<WarpPointOnMap>> dynamicWarpRefs = new();
    /// <summary>
    /// Icons made from warp points placed in the region's rooms; filled by Map_ctor and checked so
    /// that a dynamic warp with the same room and destination is not drawn twice.
    /// </summary>
    static List<WeakReference<WarpPointOnMap>> regionPlacedWarpRefs = new(); 

    public static void HooksOn() {
        On.HUD.Map.ctor += Map_ctor;
        On.HUD.Map.Update += Map_Update;
        On.Watcher.SpinningTop.SpawnWarpPoint += SpinningTop_SpawnWarpPoint;
    }

    private static void SpinningTop_SpawnWarpPoint(On.Watcher.SpinningTop.orig_SpawnWarpPoint orig, SpinningTop self)
    {
        orig(self);
    }

    /// <summary>
    /// Value of RevealMap on the previous update, so the reconciliation below runs only on the
    /// update where the map is opened, not on every frame it stays open.
    /// </summary>
    static bool lastReveal;

    static void Map_Update(On.HUD.Map.orig_Update orig, HUD.Map self)
    {
        orig(self);

        if (self.mapData == null)
            return;

        if (self.mapData.type == MapType.WarpLinks)
            return;

        if (self.mapData.world == null) return;

        Player player = self.hud.owner as Player;
        if (player == null || player.SlugCatClass != WatcherEnums.SlugcatStatsName.Watcher)
            return;

        if (self.hud.owner.RevealMap && !lastReveal)
        {
            // Every live dynamic icon starts out as a candidate for removal; AddDynamicWarpOnMap
            // takes back the ones whose warp still exists, and only the rest are destroyed at the
            // end.
            List<WeakReference<WarpPointOnMap>> icons2Remove = new();
            foreach (var warpRef in dynamicWarpRefs)
            {
                WarpPointOnMap warpIcon;
                if (!warpRef.TryGetTarget(out warpIcon) || warpIcon.slatedForDeletion)
                    continue;
                icons2Remove.Add(warpRef);
            }
            dynamicWarpRefs.Clear();

            if (player != null)
            {
                SaveState saveState = self.hud.rainWorld.progression.currentSaveState;

                List<string> visitedRegions = new ();
                List<string> infectedRegions = new();
                if(saveState != null){
                    // A region counts as visited if it has a loaded region state or a saved load
                    // string; in the second case the name is the text after the first <rgB> within
                    // the part before the first <rgA>.
                    for (int i = 0; i < saveState.regionStates.Length; i++)
                    {
                        if (saveState.regionStates[i] != null)
                        {
                            visitedRegions.Add(saveState.regionStates[i].regionName.ToLowerInvariant());
                        }
                        else if (saveState.regionLoadStrings[i] != null)
                        {
                            string value = Regex.Split(Regex.Split(saveState.regionLoadStrings[i], "<rgA>")[0], "<rgB>")[1];
                            visitedRegions.Add(value.ToLowerInvariant());
                        }
                    }
                }
                // Names are lowercased to match the lowercased destination names compared later;
                // infected regions are those the game treats as sentient-rot regions plus those
                // recorded as infected in the save data, without duplicates.
                foreach (string region in visitedRegions)
                {
                    if (Region.IsSentientRotRegion(region))
                        infectedRegions.Add(region);
                }
                foreach (string region in saveState.miscWorldSaveData.regionsInfectedBySentientRot)
                {
                    string regionLower = region.ToLowerInvariant();
                    if (!infectedRegions.Contains(regionLower))
                        infectedRegions.Add(regionLower);
                }

                //warps spawned by game
                foreach (var pair in player.room.world.regionState.spawnedWarpPoints)
                {
                    // The three sources are the region's spawned warp points, its spawned ripple
                    // regions and, in story mode, the death-persistent spawned warps; each entry
                    // pairs a room-identifying string with serialized warp data.
                    AddDynamicWarpOnMap(saveState, pair, player.room.world, visitedRegions, infectedRegions, self, icons2Remove);
                }

                //ripple
                foreach (var pair in player.room.world.regionState.spawnedRippleRegions)
                {
                    AddDynamicWarpOnMap(saveState, pair, player.room.world, visitedRegions, infectedRegions, self, icons2Remove);
                }

                //from placed obj
                if (player.room.game.IsStorySession)
                {
                    foreach (var pair in player.room.game.GetStorySession.saveState.deathPersistentSaveData.spawnedWarpPoints)
                    {
                        AddDynamicWarpOnMap(saveState, pair, player.room.world, visitedRegions, infectedRegions, self, icons2Remove);
                    }
                }
            }

            // Icons still in this list had no matching warp in any source, so they are destroyed,
            // and the reference target is cleared so the entry can no longer resolve to them.
            foreach (var warpRef in icons2Remove)
            {
                if (warpRef.TryGetTarget(out WarpPointOnMap warpIcon))
                {
                    warpIcon.Destroy();
                    warpRef.SetTarget(null);
                }
            }
            icons2Remove.Clear();
        }

        lastReveal = self.hud.owner.RevealMap;
    }

    private static void Map_ctor(On.HUD.Map.orig_ctor orig, HUD.Map self, HUD.HUD hud, HUD.Map.MapData mapData)
    {
        orig(self, hud, mapData);

        if (self.mapData == null)
            return;

        if (self.mapData.type == MapType.WarpLinks) {
            return;
        }

        if (self.mapData.world == null) return;

        Player player = self.hud.owner as Player;
        if (player == null || player.SlugCatClass != WatcherEnums.SlugcatStatsName.Watcher)
            return;
        
        // A new map starts with no icons, so both lists from the previous map are emptied; the
        // icons they pointed at belonged to that map and are not destroyed here.
        foreach (var warpRef in dynamicWarpRefs)
        {
            warpRef.SetTarget(null);
        }
        dynamicWarpRefs.Clear();

        foreach (var warpRef in regionPlacedWarpRefs)
        {
            warpRef.SetTarget(null);
        }
        regionPlacedWarpRefs.Clear();

        // Resetting lastReveal makes the next opening of this map run the dynamic-warp
        // reconciliation, even if RevealMap was true on the old map.
        lastReveal = false;

        RainWorldGame game = mapData.world.game;
        List<AbstractRoom> abstractRooms = mapData.world.abstractRooms;

        SaveState saveState = self.hud.rainWorld.progression.currentSaveState;

        List<string> visitedRegions = new();
        List<string> infectedRegions = new();
        if (saveState != null)
        {
            for (int i = 0; i < saveState.regionStates.Length; i++)
            {
                if (saveState.regionStates[i] != null)
                {
                    visitedRegions.Add(saveState.regionStates[i].regionName.ToLowerInvariant());
                }
                else if (saveState.regionLoadStrings[i] != null)
                {
                    string value = Regex.Split(Regex.Split(saveState.regionLoadStrings[i], "<rgA>")[0], "<rgB>")[1];
                    visitedRegions.Add(value.ToLowerInvariant());
                }
            }
        }
        foreach (string region in visitedRegions)
        {
            if (Region.IsSentientRotRegion(region))
                infectedRegions.Add(region);
        }
        foreach (string region in saveState.miscWorldSaveData.regionsInfectedBySentientRot)
        {
            string regionLower = region.ToLowerInvariant();
            if (!infectedRegions.Contains(regionLower))
                infectedRegions.Add(regionLower);
        }

        //warps in region
        foreach (AbstractRoom room in abstractRooms)
        {
            // Room settings are built for every abstract room of the world, using the room name as
            // resolved by WorldLoader for this game and the game's timeline point, so that their
            // placed objects can be scanned.
            RoomSettings roomSettings = new RoomSettings(WorldLoader.RoomNameManipulator(room.name, game), mapData.world.region, false, false,
                (game != null) ? game.TimelinePoint : null, game);

            foreach (PlacedObject obj in roomSettings.placedObjects)
            {
                if (obj.type == PlacedObject.Type.WarpPoint && (obj.data as Watcher.WarpPoint.WarpPointData).RegionString != null)
                {
                    Watcher.WarpPoint.WarpPointData warpPointData = obj.data as Watcher.WarpPoint.WarpPointData;

                    // Lowercased to match the visited and infected lists and the duplicate checks
                    // in AddDynamicWarpOnMap.
                    string warpToRegion = warpPointData.RegionString.ToLowerInvariant();

                    if (warpPointData.oneWayExit)
                    {
                        continue;
                    }

                    if (!ShouldWarpPointShow(saveState, warpPointData))
                    {
                        continue;
                    }

                    // The icon sits at the object's position inside room.index; visited and
                    // infected decide its illustration and glow colour.
                    WarpPointOnMap mapObject = new WarpPointOnMap(self, room.index, obj.pos, warpToRegion, visitedRegions.Contains(warpToRegion), infectedRegions.Contains(warpToRegion));

                    self.mapObjects.Add(mapObject);
                    regionPlacedWarpRefs.Add(new WeakReference<WarpPointOnMap>(mapObject));
                }
            }
        }
    }

    /// <summary>
    /// Returns false for one-way exits, expired dynamic warps and limited-use warps with no uses
    /// left. Example: cycleNumber 12, cycleSpawnedOn 5 and cycleExpiry 6 give 7 &gt; 6, so the warp
    /// is hidden; with cycleExpiry 7 it shows.
    /// </summary>
    static bool ShouldWarpPointShow(SaveState saveState, Watcher.WarpPoint.WarpPointData warpPointData)
    {
        if (warpPointData.oneWayExit)
        {
            Plugin.Log("oneWayExit, return");
            return false;
        }

        if (warpPointData.dynamicWarpPoint && (saveState.cycleNumber - warpPointData.cycleSpawnedOn) > warpPointData.cycleExpiry)
        {
            Plugin.Log($"dynamicWarpPoint, cycle expired, return {warpPointData.cycleExpiry} {warpPointData.cycleSpawnedOn} {saveState.cycleNumber}");
            return false;
        }

        if (warpPointData.limitedUse && warpPointData.uses == 0)
        {
            Plugin.Log("limitedUse, no more use, return");
            return false;
        }
        return true;
    }

    static void AddDynamicWarpOnMap(
        SaveState saveState,
        KeyValuePair<string, string> pair,
        World world,
        List<string> visitedRegions,
        List<string> infectedRegions,
        HUD.Map map,
        List<WeakReference<WarpPointOnMap>> icons2Remove
    )
    {
        // The key names the room through WarpPoint.RoomFromIdentifyingString; the value is warp
        // data with '><' separators, parsed through the data's owner, so the position and warp
        // fields read below come from it.
        string roomName = Watcher.WarpPoint.RoomFromIdentifyingString(pair.Key);
        PlacedObject placedObj = new PlacedObject(PlacedObject.Type.WarpPoint, null);

        string[] stringParsed = Regex.Split(pair.Value.Trim(), "><");
        (placedObj.data as Watcher.WarpPoint.WarpPointData).owner.FromString(stringParsed);

        Watcher.WarpPoint.WarpPointData warpPointData = placedObj.data as Watcher.WarpPoint.WarpPointData;

        AbstractRoom abstractRoom = world.GetAbstractRoom(roomName);
        // Warps whose room is not in the current world are skipped, so only the region shown on
        // the map gets icons.
        if (abstractRoom == null)
        {
            return;
        }

        Plugin.Log("Get warp at " + roomName);

        if (placedObj == null || placedObj.data == null || !(placedObj.data is Watcher.WarpPoint.WarpPointData)
            || warpPointData.RegionString == null)
        {
            Plugin.Log("warp data failed, return");
            return;
        }

        Plugin.Log("warp linked to " + warpPointData.RegionString);

        if (!ShouldWarpPointShow(saveState, warpPointData))
            return;

        string toRegion = warpPointData.RegionString.ToLowerInvariant();

        // Walks backwards so RemoveAt does not shift entries not yet visited. A matching icon that
        // Map_Update set aside is moved back to dynamicWarpRefs, which keeps it from being
        // destroyed.
        for (int i = icons2Remove.Count - 1; i >= 0; i--)
        {
            var warpRef = icons2Remove[i];
            if(warpRef.TryGetTarget(out var warpOnMap))
            {
                if(warpOnMap.room == abstractRoom.index && warpOnMap.toRegion == toRegion)
                {
                    dynamicWarpRefs.Add(icons2Remove[i]);
                    icons2Remove.RemoveAt(i);
                    Plugin.Log("icon already added, skip");
                    return;
                }
            }
        }

        // A warp already shown as a placed-object icon, or already added as a dynamic one, is not
        // added again; an icon is identified by its room index and destination region.
        foreach (var warpRef in regionPlacedWarpRefs)
        {
            if (warpRef.TryGetTarget(out var warpOnMap))
            {
                if (warpOnMap.room == abstractRoom.index && warpOnMap.toRegion == toRegion)
                    return;
            }
        }

        //adding the same warp twice is disgusting
        foreach (var warpRef in dynamicWarpRefs)
        {
            if(warpRef.TryGetTarget(out var warpOnMap))
            {
                if (warpOnMap.room == abstractRoom.index && warpOnMap.toRegion == toRegion)
                    return;
            }
        }

        // The last check covers any other WarpPointOnMap already on this map, including ones
        // tracked by neither list.
        foreach (var mapObj in map.mapObjects)
        {
            if (mapObj is WarpPointOnMap warpIcon)
            {
                if (warpIcon.toRegion == toRegion && warpIcon.room == abstractRoom.index)
                    return;
            }
        }

        var warpMapObject = new WarpPointOnMap(map, abstractRoom.index, placedObj.pos, toRegion, visitedRegions.Contains(toRegion), infectedRegions.Contains(toRegion));
        map.mapObjects.Add(warpMapObject);
        dynamicWarpRefs.Add(new WeakReference<WarpPointOnMap>(warpMapObject));
    }
}
