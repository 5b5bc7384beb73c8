// Stand-in for the game's HUD and its map: map objects are kept in a list, updated and drawn by the map.
using System.Collections.Generic;
using UnityEngine;

namespace HUD
{
    public class HUD
    {
        public IOwnAHUD owner;
        public RainWorld rainWorld;

        public HUD(IOwnAHUD owner, RainWorld rainWorld)
        {
            this.owner = owner;
            this.rainWorld = rainWorld;
        }
    }

    public class Map
    {
        public HUD hud;
        public MapData mapData;
        public List<MapObject> mapObjects = new List<MapObject>();
        public FContainer inFrontContainer = new FContainer();
        public float depth;
        public float lastDepth;
        public float fade;
        public float lastFade;

        public Map(HUD hud, MapData mapData)
        {
            On.HUD.Map.RunCtor(this, hud, mapData, (self, h, data) =>
            {
                self.hud = h;
                self.mapData = data;
            });
        }

        public Vector2 RoomToMapPos(Vector2 inRoomPos, int room, float timeStacker) => this.mapData.roomPositions[room] + inRoomPos / 20;

        public void Update()
        {
            // Update here only removes objects slated for deletion, while the game's map also
            // updates each map object.
            On.HUD.Map.RunUpdate(this, self => self.mapObjects.RemoveAll(obj => obj.slatedForDeletion));
        }

        public void Draw(float timeStacker)
        {
            foreach (MapObject obj in this.mapObjects)
                obj.Draw(timeStacker);
        }

        public enum MapType
        {
            Normal,
            WarpLinks,
        }

        public class MapData
        {
            public MapType type;
            public World world;
            // Indexed by the room's index in the world: where the room sits on the map, and its map layer.
            public Vector2[] roomPositions;
            public int[] roomLayers;

            public MapData(World world, MapType type)
            {
                this.world = world;
                this.type = type;
                this.roomPositions = new Vector2[world.abstractRooms.Count];
                this.roomLayers = new int[world.abstractRooms.Count];
            }

            public int LayerOfRoom(int room) => this.roomLayers[room];
        }

        public class MapObject
        {
            public Map map;
            public bool slatedForDeletion;

            public MapObject(Map map)
            {
                this.map = map;
            }

            public virtual void Draw(float timeStacker)
            {
            }

            public virtual void Destroy()
            {
                this.slatedForDeletion = true;
            }
        }
    }
}
