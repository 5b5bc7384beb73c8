/*
 * Draws one warp point on the region map as a glowing, distorted badge showing the destination
 * region's illustration, with its full name underneath. The constructor picks the art, loading it
 * from disk into the atlas if needed, and adds five sprites to the map's front container. Draw
 * positions and fades them each frame by distance from the screen centre and by how far the room's
 * layer is from the map's current depth. Destroy removes them.
 */
using HUD;
using RWCustom;
using Watcher;
using UnityEngine;
using static HUD.Map;
using System.Runtime.CompilerServices;

namespace WarpPointOnMap;



public class WarpPointOnMap : HUD.Map.MapObject
{
    private FSprite textBkg;

    private FSprite bkgGlow;

    private FSprite regionSprite;

    private FSprite distortionSprite;

    private FLabel nameLabel;

    private Vector2 inRoomPosition;

    private Vector2 midScreen;

    /// <summary>
    /// Index of the abstract room holding the warp; together with toRegion it identifies the icon
    /// in duplicate checks.
    /// </summary>
    internal int room;

    /// <summary>
    /// Lowercased destination region name, the same form used to build the illustration name.
    /// </summary>
    internal string toRegion;

    /// <summary>
    /// Screen-pixel distances from the screen centre: within 40 the icon is at full size, and past
    /// 200 it is shrunk to its faded state.
    /// </summary>
    static float maxFadeOutDistance = 200;

    static float minFadeOutDistance = 40;

    static Color normalRegionBkg = Custom.hexToColor("FFB400");

    static Color infectedRegionBkg = Custom.hexToColor("7000FF");

    public WarpPointOnMap(HUD.Map map, int room, Vector2 inRoomPosition, string toRegion, bool visited, bool infected = false) : base(map)
    {
        this.inRoomPosition = inRoomPosition;
        this.toRegion = toRegion;
        this.room = room;

        string illustrationName = "warp-" + toRegion;
        string regionShortName = toRegion;

        midScreen = Custom.rainWorld.screenSize / 2;

        // Unvisited destinations are shown with a generic illustration and the name looked up for
        // "unknown".
        if (!visited)
        {
            illustrationName = "warp-unknown";
            regionShortName = "unknown";
        }

        TryLoadRegionSprite(illustrationName);

        this.textBkg = new FSprite("Futile_White", true)
        {
            shader = Custom.rainWorld.Shaders["FlatLight"],
            color = Color.black,
        };
        this.bkgGlow = new FSprite("Futile_White", true)
        {
            shader = Custom.rainWorld.Shaders["FlatLight"],
            color = infected ? infectedRegionBkg : normalRegionBkg,
        };
        this.distortionSprite = new FSprite("Futile_White", true)
        {
            shader = Custom.rainWorld.Shaders["GhostDistortion"]
        };
        this.regionSprite = new FSprite(illustrationName, true);
        this.nameLabel = new FLabel(Custom.GetDisplayFont(), Custom.rainWorld.inGameTranslator.Translate(Region.GetRegionFullName(regionShortName, null)));

        // Insertion order sets the stacking: the glow is at the back, and the label is in front of
        // its dark backing.
        map.inFrontContainer.AddChild(this.bkgGlow);
        map.inFrontContainer.AddChild(this.distortionSprite);
        map.inFrontContainer.AddChild(this.regionSprite);
        map.inFrontContainer.AddChild(this.textBkg);
        map.inFrontContainer.AddChild(this.nameLabel);

        this.regionSprite.isVisible = true;
    }

    void TryLoadRegionSprite(string illustrationName)
    {
        if (!Futile.atlasManager.DoesContainElementWithName(illustrationName))
        {
            // If the illustration file does not exist, the empty texture is still registered under
            // the name, so the lookup is not repeated and the sprite has an element to use.
            var texture = new Texture2D(0, 0);
            string path = AssetManager.ResolveFilePath("illustrations/" + illustrationName + ".png");
            if (System.IO.File.Exists(path))
            {
                ImageConversion.LoadImage(texture, System.IO.File.ReadAllBytes(path));
            }
            texture.filterMode = FilterMode.Point;
            Futile.atlasManager.LoadAtlasFromTexture(illustrationName, texture, false);
        }
    }

    public override void Draw(float timeStacker)
    {
        Vector2 mapPos = map.RoomToMapPos(inRoomPosition, room, timeStacker);

        // A distance of 40 or less gives 1, 120 gives 0.5 before and after easing, and 200 or more
        // gives 0; the second factor drops to 0 once the map's interpolated depth is a whole layer
        // or more away from the room's layer.
        float distanceFade = Plugin.EaseInOutCubic(1 - Mathf.InverseLerp(minFadeOutDistance, maxFadeOutDistance, Vector2.Distance(mapPos, midScreen)));
        distanceFade *= Plugin.EaseInOutCubic(1 - Mathf.Clamp01(Mathf.Abs(Mathf.Lerp(map.lastDepth, map.depth, timeStacker) - map.mapData.LayerOfRoom(room))));

        float mapFade = Mathf.Lerp(map.lastFade, map.fade, timeStacker);
        // The icon is invisible while the map fade is below 0.6; a fully faded-by-distance icon
        // keeps 60 percent of the alpha given by the map fade.
        float alpha = Mathf.InverseLerp(0.6f, 1, mapFade) * Mathf.Lerp(0.6f, 1, distanceFade);

        this.bkgGlow.SetPosition(mapPos);
        this.bkgGlow.alpha = alpha;
        this.bkgGlow.scale = 10 * distanceFade * mapFade;

        this.distortionSprite.SetPosition(mapPos);
        this.distortionSprite.alpha = alpha;
        this.distortionSprite.scale = 8.5f * distanceFade * mapFade;

        this.regionSprite.SetPosition(mapPos);
        this.regionSprite.alpha = alpha;
        this.regionSprite.scale = 0.5f + 0.5f * distanceFade;

        // The label hangs 35 to 70 pixels below the icon, closer when faded, and shrinks to
        // nothing as the distance fade reaches 0.
        this.nameLabel.SetPosition(mapPos + Vector2.down * 70 * Mathf.Lerp(0.5f, 1f, distanceFade));
        this.nameLabel.alpha = distanceFade * alpha;
        this.nameLabel.scale = distanceFade;

        this.textBkg.SetPosition(this.nameLabel.GetPosition());
        // The black backing is scaled in proportion to the label's text rectangle, so it follows
        // the label's width and height.
        this.textBkg.scaleX = this.nameLabel.textRect.width * 0.1f;
        this.textBkg.scaleY = this.nameLabel.textRect.height * 0.1f;
        this.textBkg.alpha = distanceFade * alpha;
    }

    public override void Destroy()
    {
        // Sprites are removed only while the icon is not yet flagged for deletion.
        if (!base.slatedForDeletion)
        {
            this.bkgGlow.RemoveFromContainer();
            this.regionSprite.RemoveFromContainer();
            this.distortionSprite.RemoveFromContainer();
            this.nameLabel.RemoveFromContainer();
            this.textBkg.RemoveFromContainer();
        }
        base.Destroy();
    }
}
