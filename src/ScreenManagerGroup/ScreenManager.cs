#region Using Statements
using System.Collections.Generic;
using System.Xml.Linq;
using BugGame.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace BugGame.ScreenManagerGroup
{
    /// <summary>
    /// Keeps the screen stack. The last screen in the list is the topmost: it is updated first and
    /// drawn last.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont blackAndWhiteFont;
        SpriteFont handyFont;
        Texture2D blankTexture;
        Texture2D spriteSheet;

        /// <summary>
        /// Static and filled by LoadLevels. Keys are file names without their last extension; a map
        /// loaded again under the same key replaces the earlier one.
        /// </summary>
        public static Dictionary<string, XDocument> mapDictionary = new Dictionary<string, XDocument>();

        /// <summary>
        /// Static and replaced by each new ScreenManager. CollisionHandler reaches sounds through
        /// it.
        /// </summary>
        public static AudioManager audioManager;

        bool isInitialized;

        bool traceEnabled;

        public static Effect effect;
        #endregion

        #region Properties

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public SpriteFont BlackAndWhiteFont
        {
            get { return blackAndWhiteFont; }
        }

        public SpriteFont HandyFont
        {
            get { return handyFont; }
        }

        public Texture2D SpriteSheet
        {
            get { return spriteSheet; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }
        #endregion

        #region Initialization
        public ScreenManager(Game game) : base(game)
        {
            audioManager = new AudioManager(game, "Content/Sounds");
        }

        public override void Initialize()
        {
            base.Initialize();

            // Set after base.Initialize, which runs LoadContent. Screens already in the list load
            // there once, and later ones load in AddScreen.
            isInitialized = true;
        }
        #endregion

        #region Content
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            blankTexture = content.Load<Texture2D>("blank");
            font = content.Load<SpriteFont>("m01");

            // ContentManager caches loaded assets, so this line spacing also applies wherever else
            // "m01" is loaded.
            font.LineSpacing = 16;

            blackAndWhiteFont = content.Load<SpriteFont>("m04");

            handyFont = content.Load<SpriteFont>("Handy");

            spriteSheet = content.Load<Texture2D>("Tilesheet");
            LoadLevels(content);

            LoadSounds(content);

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        private void LoadSounds(ContentManager content)
        {
            audioManager.LoadSound("brickbreak");
            audioManager.LoadSound("bug_game_levelup2");
            audioManager.LoadSound("bugzapper");
            audioManager.LoadSound("crystal");
            audioManager.LoadSound("damage");
            audioManager.LoadSound("death");
            audioManager.LoadSound("grasswalk");
            audioManager.LoadSound("jump_shortened");
            audioManager.LoadSound("menu_confirm");
            audioManager.LoadSound("menu_select");
            audioManager.LoadSound("powerup");
            audioManager.LoadSound("rolypoly");
            audioManager.LoadSound("squashedbug");
            audioManager.LoadSound("wallbump_shortened");
            audioManager.LoadSound("turtlemaze");
            audioManager.LoadSound("heavy doodle");
            audioManager.LoadSound("jbdp");
            audioManager.LoadSound("noflakes");
            audioManager.LoadSound("princess mayonnaise");
        }

        private static void LoadLevels(ContentManager content)
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(content.RootDirectory + "/Levels");

            // With no Levels folder the map dictionary stays empty.
            if (!di.Exists)
            {
                return;
            }

            // The pattern also matches names that continue after ".tmx".
            System.IO.FileInfo[] files = di.GetFiles("*.tmx*");
            foreach (System.IO.FileInfo file in files)
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                mapDictionary[fileName] = ReadXML(content, file.Name);
            }
        }

        private static XDocument ReadXML(ContentManager content, string fileName)
        {
            XDocument doc = XDocument.Load(content.RootDirectory + "/Levels/" + fileName);
            return doc;
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            audioManager.Update(gameTime);

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Collects the names of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);
        }

        public override void Draw(GameTime gameTime)
        {
            // Tell each of the screens to draw itself.
            foreach (GameScreen screen in screens)
            {
                // Drawn bottom to top, so covering screens are drawn over the ones beneath.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                           new Rectangle(0, 0, viewport.Width, viewport.Height),
                           Color.Black * alpha);
            spriteBatch.End();
        }
        #endregion
    }
}
