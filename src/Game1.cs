/*
 * Starts the game. The constructor reads Settings.xml from the content folder into Global first,
 * because the back buffer size comes from Global.ScreenWidth and ScreenHeight. It then registers
 * the ScreenManager as a game component, so the game updates and draws it, and pushes the splash
 * screen as the first screen. LoadSettings parses the XML with LINQ to XML conversions and refills
 * Global's frame and animation dictionaries.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using BugGame.Common;
using BugGame.GraphicsProcessing;
using BugGame.ScreenManagerGroup;

namespace BugGame
{
    /// <summary>
    /// Fills Global from the settings file, opens the window and starts the screen stack with the
    /// splash screen.
    /// </summary>
    public class Game1 : Game
    {
        private const string SETTINGS_FILE = "Settings.xml";
        private const string SPLASH_ANIMATION = "Splash";

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public Game1()
        {
            Content.RootDirectory = "Content";
            LoadSettings(Path.Combine(Content.RootDirectory, SETTINGS_FILE));

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = Global.ScreenWidth;
            graphics.PreferredBackBufferHeight = Global.ScreenHeight;

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            screenManager.AddScreen(new SplashScreen(SPLASH_ANIMATION, 3000));
        }

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Reads the shared settings, the named frames and the animations into Global.
        /// </summary>
        public static void LoadSettings(string fileName)
        {
            XElement settings = XDocument.Load(fileName).Root;
            // The explicit conversion throws if the element is missing or its text is not an
            // integer.
            Global.TileSizeX = (int)settings.Element("TileSizeX");
            Global.TileSizeY = (int)settings.Element("TileSizeY");
            Global.ScreenWidth = (int)settings.Element("ScreenWidth");
            Global.ScreenHeight = (int)settings.Element("ScreenHeight");
            XElement cameraScale = settings.Element("CameraScale");
            // Attribute conversions use XmlConvert, so decimals must use a point whatever the
            // machine's culture is.
            Global.CameraScale = new Vector3((float)cameraScale.Attribute("X"), (float)cameraScale.Attribute("Y"), (float)cameraScale.Attribute("Z"));
            Global.EntityPoolSize = (int)settings.Element("EntityPoolSize");
            Global.EventPoolSize = (int)settings.Element("EventPoolSize");
            // Splits on single spaces only and drops the empty pieces, so "85  94" gives two
            // names; a tab or newline would stay inside a name.
            Global.PassableTiles = settings.Element("PassableTiles").Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).ToList();

            // Cleared first so that loading a second time does not hit Add's duplicate-key
            // exception; a name repeated within the file still throws.
            Global.frameDictionary.Clear();
            foreach (XElement frame in settings.Element("Frames").Elements("Frame"))
            {
                Rectangle rectangle = new Rectangle((int)frame.Attribute("X"), (int)frame.Attribute("Y"), (int)frame.Attribute("Width"), (int)frame.Attribute("Height"));
                Global.frameDictionary.Add((string)frame.Attribute("Name"), new Frame(rectangle, 0));
            }

            Global.animationDictionary.Clear();
            foreach (XElement animation in settings.Element("Animations").Elements("Animation"))
            {
                // Value joins all the text inside the element; the frame names are not checked
                // against frameDictionary here.
                List<string> frameNames = animation.Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).ToList();
                Global.animationDictionary.Add((string)animation.Attribute("Name"), frameNames);
            }
        }
    }
}
