using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.Collision;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.Gameplay.Effects;
using BugGame.ScreenManagerGroup;

namespace BugGame.LevelProcessing
{
    /// <summary>
    /// One stage at a time, built from a Tiled map: its tiles, its events, the player and the
    /// countdown.
    /// </summary>
    public class Level
    {
        #region Fields
        private const string EVENTS_LAYER = "Events";
        private const string BACKGROUND_LAYER = "Background";
        private const string HOLLOW_BRICK = "94";

        private Texture2D tilesheet;
        private Dictionary<string, XDocument> maps;
        private CollisionHandler collisionHandler;
        private PoolManager poolManager;

        private Player player;
        private List<Player> players = new List<Player>();
        private List<Event> events = new List<Event>();
        private List<Event> eventsToUpdate = new List<Event>();
        private List<Entity> tiles = new List<Entity>();
        private Entity[,] tileGrid = new Entity[0, 0];

        private Camera camera;
        private string name;
        private int width;
        private int height;
        private WarpLocation startPosition;
        private string remainingTime = "";
        private int remainingTimeAsInt;

        /// <summary>
        /// The tint of the tiles: White, or Black inside a tunnel.
        /// </summary>
        public Color color = Color.White;
        #endregion

        public Level(Texture2D tilesheet, Dictionary<string, XDocument> maps, CollisionHandler collisionHandler)
        {
            this.tilesheet = tilesheet;
            this.maps = maps;
            this.collisionHandler = collisionHandler;
            poolManager = new PoolManager(tilesheet);
        }

        #region Stage building
        /// <summary>
        /// Builds the warp's stage from its map and puts the player on the warp's tile.
        /// </summary>
        public void setStage(WarpLocation warpLocation)
        {
            poolManager.SoftReset();
            events.Clear();
            tiles.Clear();

            XElement map = maps[warpLocation.LevelName].Root;
            name = warpLocation.LevelName;
            width = (int)map.Attribute("width");
            height = (int)map.Attribute("height");
            tileGrid = new Entity[width, height];
            color = Color.White;

            int seconds = int.Parse(getProperty(map, "time") ?? "0", CultureInfo.InvariantCulture);
            remainingTimeAsInt = seconds * 1000;
            remainingTime = seconds.ToString();

            foreach (XElement layer in map.Elements("layer"))
            {
                buildLayer(layer);
            }
            foreach (XElement mapObject in map.Elements("objectgroup").Elements("object"))
            {
                buildObject(mapObject);
            }

            player.SoftReset();
            player.Activate(warpLocation.Tileposition * new Vector2(Global.TileSizeX, Global.TileSizeY), player.Type, this, Facing.right);
            startPosition = warpLocation;

            camera.updateMaximums(new Vector2(width, height));
            camera.SetForNewStage(player);

            string music = getProperty(map, "music");
            if (music != null)
            {
                ScreenManager.audioManager.PlaySoundIfNotPlaying(music);
            }
        }

        /// <summary>
        /// A CSV tile layer. Gid N is the type "N"; 0 is an empty cell.
        /// </summary>
        private void buildLayer(XElement layer)
        {
            string layerName = (string)layer.Attribute("name");
            string[] cells = layer.Element("data").Value.Split(new char[] { ',', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] == "0")
                {
                    continue;
                }
                int x = i % width;
                int y = i / width;
                Vector2 location = new Vector2(x * Global.TileSizeX, y * Global.TileSizeY);
                if (layerName == EVENTS_LAYER)
                {
                    spawnEvent(location, cells[i]);
                    continue;
                }
                Entity tile = poolManager.getAvailableEntity(location, cells[i], this);
                if (layerName == BACKGROUND_LAYER)
                {
                    tile.CollisionType = CollisionType.None;
                }
                tiles.Add(tile);
                tileGrid[x, y] = tile;
            }
        }

        /// <summary>
        /// A tile object: Tiled anchors it at its bottom-left corner, so its cell is one row up.
        /// </summary>
        private void buildObject(XElement mapObject)
        {
            if (mapObject.Attribute("gid") == null)
            {
                return;
            }
            int x = (int)Math.Floor((double)mapObject.Attribute("x") / Global.TileSizeX);
            int y = (int)Math.Floor((double)mapObject.Attribute("y") / Global.TileSizeY) - 1;
            Event bugEvent = spawnEvent(new Vector2(x * Global.TileSizeX, y * Global.TileSizeY), (string)mapObject.Attribute("gid"));

            string warpLevel = getProperty(mapObject, "level");
            if (warpLevel != null)
            {
                bugEvent.WarpLocation = new WarpLocation(warpLevel, new Vector2(
                    int.Parse(getProperty(mapObject, "tileX"), CultureInfo.InvariantCulture),
                    int.Parse(getProperty(mapObject, "tileY"), CultureInfo.InvariantCulture)));
            }
            bugEvent.EndTile = getProperty(mapObject, "end") == "true";
            bugEvent.StartTile = getProperty(mapObject, "start") == "true";
        }

        private static string getProperty(XElement element, string propertyName)
        {
            XElement property = element.Elements("properties").Elements("property")
                .FirstOrDefault(p => (string)p.Attribute("name") == propertyName);
            return property == null ? null : (string)property.Attribute("value");
        }
        #endregion

        #region Tiles and events
        /// <summary>
        /// The tile of the last layer that fills the cell; null outside the map or in an empty cell.
        /// </summary>
        public Entity getTile(int x, int y)
        {
            if (x < 0 || y < 0 || x >= tileGrid.GetLength(0) || y >= tileGrid.GetLength(1))
            {
                return null;
            }
            return tileGrid[x, y];
        }

        public Vector2 convertPositionToTilePosition(Vector2 position)
        {
            return new Vector2((float)Math.Floor(position.X / Global.TileSizeX), (float)Math.Floor(position.Y / Global.TileSizeY));
        }

        public Event spawnEvent(Vector2 position, string type)
        {
            Event bugEvent = poolManager.getAvailableEvent(position, type, this);
            events.Add(bugEvent);
            return bugEvent;
        }

        public Event spawnEvent(Vector2 position, string type, SpriteEffects spriteEffects)
        {
            Event bugEvent = spawnEvent(position, type);
            bugEvent.SpriteEffectsRef = spriteEffects;
            return bugEvent;
        }

        /// <summary>
        /// An item popping up out of a bumped block.
        /// </summary>
        public Event spawnJumpingEvent(Vector2 position, string type)
        {
            Event bugEvent = spawnEvent(position, type);
            Entity.SetToBounce(bugEvent);
            return bugEvent;
        }

        /// <summary>
        /// Takes the event out of play and gives it back to the pool, which soft-resets it when it
        /// hands it out again; until then it keeps what it held (a battery its warp).
        /// </summary>
        public void removeEvent(Event bugEvent)
        {
            events.Remove(bugEvent);
            bugEvent.Active = false;
            bugEvent.Visible = false;
        }

        public void TurnColor(Color color)
        {
            this.color = color;
            foreach (Entity tile in tiles)
            {
                tile.Color = color;
            }
        }

        public void TurnHollowTiles(bool visible)
        {
            foreach (Entity tile in tiles)
            {
                if (tile.Type == HOLLOW_BRICK)
                {
                    tile.Visible = visible;
                }
            }
        }
        #endregion

        #region Update and Draw
        public void Update(GameTime gameTime)
        {
            remainingTimeAsInt = Math.Max(0, remainingTimeAsInt - gameTime.ElapsedGameTime.Milliseconds);
            remainingTime = (remainingTimeAsInt / 1000).ToString();

            player.Update(gameTime);

            // Events remove and spawn events while they update, so a copy is walked and only
            // those still in play are updated.
            eventsToUpdate.Clear();
            eventsToUpdate.AddRange(events);
            foreach (Event bugEvent in eventsToUpdate)
            {
                if (events.Contains(bugEvent))
                {
                    bugEvent.Update(gameTime);
                }
            }

            foreach (Entity tile in tiles)
            {
                tile.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws into the batch the gameplay screen has begun: the tiles near the view, the events
        /// and the player.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            Rectangle view = new Rectangle(Camera.viewPort.X - Global.TileSizeX * 2, Camera.viewPort.Y - Global.TileSizeY * 2,
                (int)(Global.ScreenWidth / Global.CameraScale.X) + Global.TileSizeX * 4, (int)(Global.ScreenHeight / Global.CameraScale.Y) + Global.TileSizeY * 4);
            foreach (Entity tile in tiles)
            {
                if (view.Contains(tile.Position))
                {
                    tile.Draw(spriteBatch);
                }
            }
            foreach (Event bugEvent in events)
            {
                bugEvent.Draw(spriteBatch);
            }
            player.Draw(spriteBatch);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting the player also makes Players the list of that one player.
        /// </summary>
        public Player Player
        {
            get { return player; }
            set
            {
                player = value;
                players = new List<Player>() { value };
            }
        }

        public List<Player> Players
        {
            get { return players; }
        }

        public List<Event> Events
        {
            get { return events; }
        }

        public Camera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Width of the stage in tiles.
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// Height of the stage in tiles.
        /// </summary>
        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// Where the current stage was entered; a death restarts there.
        /// </summary>
        public WarpLocation StartPosition
        {
            get { return startPosition; }
        }

        /// <summary>
        /// The countdown in whole seconds, as text.
        /// </summary>
        public string RemainingTime
        {
            get { return remainingTime; }
            set { remainingTime = value; }
        }

        /// <summary>
        /// The countdown in milliseconds.
        /// </summary>
        public int RemainingTimeAsInt
        {
            get { return remainingTimeAsInt; }
            set { remainingTimeAsInt = value; }
        }
        #endregion
    }
}
