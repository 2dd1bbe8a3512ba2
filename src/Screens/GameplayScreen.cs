/*
 * Runs the main game across stages. Each update picks one of three paths: normal play with level
 * updates and collision resolution, finishing a transition-star animation, or a level-ending
 * sequence for death, a battery pickup or reaching an end tile. The level-ending paths push a
 * LevelChangeTransitionScreen, a GameOverScreen or a FinalCutscene. They share the player, level,
 * camera and collision handler created in LoadContent. The heart sprite's scale doubles as a
 * shrink counter that is reset to 100 before each transition. Draw renders the world and a HUD
 * under one camera transform, drawing numbers digit by digit through DrawInt32.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.Gameplay;
using BugGame.LevelProcessing;
using BugGame.Collision;
using BugGame.Common;
using BugGame.GraphicsProcessing;
using BugGame.ScreenManagerGroup;

namespace BugGame.Screens
{
    /// <summary>
    /// This screen implements the main game across all levels.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields
        const string TIME = "TIME";
        const string SCORE = "SCORE";
        const string CRYSTALS = "CRYSTALS";
        const string PLAYER_NAME = "SASHA";
        const string LIVES = "LIVES";
        /// <summary>
        /// Event type names compared with Event.Type to detect the level-pass star and the death
        /// mantis.
        /// </summary>
        const string TRANSITION_STAR = "TransitionStar";
        const string DEATH_MANTIS = "DeathMantis";
        ContentManager content;
        List<Entity> entityGroup = new List<Entity>();
        SpriteFont gameFont;

        Vector2 dialogueBoxPosition;
        Vector2 dialogueOffset;
        Vector2 timeTextboxPosition;
        Vector2 timeTextboxOffset;
        /// <summary>
        /// Fade strength for the pause overlay, kept between 0 and 1 and moved by 1/32 per update,
        /// so a full fade takes 32 updates.
        /// </summary>
        float pauseAlpha;
        Rectangle textboxRectangle;
        Rectangle timeTextboxRectangle;

        Texture2D tilesheet;
        Player player;
        Camera camera;
        CollisionHandler collisionHandler;
        Level level;
        private bool debug = false;
        BackgroundManager backgroundManager;
        AnimatedSprite heart;
        int memory;
        Color backgroundColor;
        Random random = new Random();
        /// <summary>
        /// Durations in milliseconds: 8000 for the battery celebration and 3000 for the pause after
        /// the end-of-stage time tally.
        /// </summary>
        TimerCustom batteryAnimationSoundTimer = new TimerCustom(8000);
        TimerCustom endOfStageTimer = new TimerCustom(3000);
        string memoryString = "";
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            collisionHandler = new CollisionHandler();
            camera = new Camera(Global.CameraScale);
            dialogueOffset = new Vector2(9, 9);
            // Placed at 80 percent of the logical resolution. For a 1280 by 720 screen at camera
            // scale 2 that is (512, 288).
            timeTextboxPosition = new Vector2((Global.ScreenWidth/camera.Scale.X) * .8f, (Global.ScreenHeight / camera.Scale.Y) * .8f);
            timeTextboxOffset = new Vector2(3, 10);
        }

        /// <summary>
        /// Load content for gameplay screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = ScreenManager.Font;
            tilesheet = ScreenManager.SpriteSheet;
            // Records the sprite sheet size in shared state for any code that reads
            // Global.ImageSize.
            Global.ImageSize = new Vector2(tilesheet.Width, tilesheet.Height);
            backgroundManager = new BackgroundManager(tilesheet, "Foreground1", "Background1", "Background2", "Background3", "Background4", "SubBackground1", "SubBackground2");
            heart = new AnimatedSprite(Vector2.Zero, Color.White, ScreenManager.SpriteSheet, 0f, new Vector2(320,180), new Vector2(100, 100), SpriteEffects.None, 0f, Animation.getAnimation("EndOfStageHeart"));
            // The player and the level get the same collision handler that Update uses to resolve
            // collisions.
            player = new Player(Vector2.Zero, Color.White, tilesheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0, GraphicsProcessing.Animation.getAnimation("1"), new Rectangle(0, 0, 24, 24), new Vector2(0, 0), CollisionType.Impassable, true, true, true, new Vector2(0, 0), Vector2.Zero, Vector2.Zero, new Vector2(0, 0), collisionHandler );
            level = new Level(tilesheet, ScreenManager.mapDictionary, collisionHandler);
            level.Player = player;
            level.Camera = camera;
            // Play starts at stage "1-1" with the warp location's vector (4, 4).
            level.setStage(new Gameplay.Effects.WarpLocation("1-1", new Vector2(4, 4)));

            float resolutionWidth = Global.ScreenWidth / camera.Scale.X;
            int resolutionHeight = (int)(Global.ScreenHeight / camera.Scale.Y);

            // The vertical position is 10 percent of the logical height, e.g. 36 for a logical
            // height of 360.
            dialogueBoxPosition = new Vector2((float)Math.Round((double)textboxRectangle.Width),
                                            (float)Math.Round(0 + (resolutionHeight * 0.1f)));

            // Yields the thread, then resets the game's elapsed time so the time spent loading is
            // not counted as one long frame on the next update.
            System.Threading.Thread.Sleep(0);
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the game. Transitions among levels and the death of the player are handled here.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // False is passed for coveredByOtherScreen, so the base update is always told this
            // screen is uncovered. The real flag only drives the pause fade below.
            base.Update(gameTime, otherScreenHasFocus, false);
            heart.Update(gameTime);
            // Centers the heart on the player, shifted 16 right and 8 down, using the size of the
            // current animation frame.
            heart.Position = new Vector2(player.Position.X - heart.CurrentAnimation.SourceRectangle.Width / 2
                + 16, player.Position.Y - heart.CurrentAnimation.SourceRectangle.Height/2 + 8);
            memory = (int)GC.GetTotalMemory(false);
            // Refreshes the memory readout only while the whole-second count ends in 0, e.g.
            // throughout seconds 50 and 40 of the timer.
            if (level.RemainingTimeAsInt / 1000 % 10 == 0)
            {
                memoryString = memory + "";
            }
            // Stages "1-4" and "3-4" use a different clear colour from all other stages.
            if(level.Name == "1-4" || level.Name == "3-4")
            {
                backgroundColor = new Color(13, 32, 48);
            } else
            {
                backgroundColor = new Color(86, 177, 222);
            }
            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
            {
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            }
            else
            {
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);
            }

            //while we're active/uncovered we'll update everything
            if (IsActive)
            {
                // remainingSeconds starts as the millisecond count but is overwritten by parsing
                // RemainingTime. TryParse writes 0 when the string is not a number.
                int remainingSeconds = level.RemainingTimeAsInt;
                Int32.TryParse(level.RemainingTime, out remainingSeconds);
                //if we're out of lives game over
                if (player.Lives < 0)
                {
                    player.Lives = 3;
                    ExitScreen();
                    ScreenManager.AddScreen(new GameOverScreen(camera), ControllingPlayer);
                }

                bool animatingLevelPass = false;
                bool animatingLevelFail = false;

                //checks to see if an event of the type passed in is present in the level
                animatingLevelPass = isTypePresent(TRANSITION_STAR);
                if (player.Health <= 0)
                {
                    animatingLevelFail = true;
                    // The mantis is spawned only while none of scale at most 1.9 exists. The death
                    // sound is skipped while "princess mayonnaise" is playing.
                    if (!isTypePresent(DEATH_MANTIS))
                    {
                        if(!ScreenManager.audioManager.IsSoundActive("princess mayonnaise"))
                        {    
                            ScreenManager.audioManager.PlaySoundIfNotPlaying("death");
                        }
                        // The mantis is spawned 300 units right of and 300 up from the player. The
                        // check below ends the death once it is within 16 units on X.
                        level.spawnEvent(player.Position + new Vector2(300, -300), DEATH_MANTIS);
                    }
                }
                else if(player.CollidedWithBattery)
                {
                    animatingLevelFail = true;
                }else if (player.EndTile != null)
                {
                    animatingLevelFail = true;
                }

                // The branches below are checked in order: a mantis reaching the player first,
                // then a battery, then an end tile. A mantis that reaches the player therefore
                // takes precedence over the other two.
                if (animatingLevelFail)
                {
                    // Advances every mantis animation. The returned flag is not needed here.
                    isTypePresent(gameTime, DEATH_MANTIS);
                    Event e = getFirstOfType(DEATH_MANTIS);
                    // When e.Position.X minus the player's X is below 16, the mantis, which
                    // started to the right, has reached the player.
                    if (e != null && e.Position.X - level.Player.Position.X < 16)
                    {

                        level.removeEvent(e);
                        player.Lives = player.Lives - 1;
                        // The lives text is zero-padded to three digits, e.g. 2 becomes "002".
                        player.LivesString = player.Lives.ToString().PadLeft(3, '0');
                        player.Type = "Normal";
                        // The player is updated once after switching back to the "Normal" type,
                        // before the transition screen takes over.
                        player.Update(gameTime);
                        // With lives left, a transition restarts the stage from its start
                        // position. At -1 the method returns, and the next update's Lives check
                        // opens the game over screen.
                        if (player.Lives >= 0)
                        {
                            heart.Scale = new Vector2(100, 100);
                            ScreenManager.AddScreen(new LevelChangeTransitionScreen(level, level.StartPosition, camera), ControllingPlayer);
                        } else
                        {
                            ScreenManager.audioManager.StopAllSounds();
                            return;
                        }
                    }
                    else if (player.Battery != null)
                    {
                        // Scale is exactly 100 only on the first frame after a reset, so the
                        // level-up sound starts once. The heart then shrinks by 2 per update,
                        // going from 100 down to 2 in 49 updates.
                        if(heart.Scale.X == 100)
                        {
                            ScreenManager.audioManager.StopAllSounds();
                            ScreenManager.audioManager.PlaySound("bug_game_levelup2");
                        }
                        if (heart.Scale.X > 2)
                        {
                            heart.Scale = new Vector2(heart.Scale.X - 2, heart.Scale.Y - 2);
                        }
                        // After 8 seconds the battery flag is cleared. The game then warps to the
                        // battery's destination or, when the battery has none, leaves gameplay for
                        // the final cutscene.
                        batteryAnimationSoundTimer.Update(gameTime.ElapsedGameTime.Milliseconds);
                        if (batteryAnimationSoundTimer.Done)
                        {
                            batteryAnimationSoundTimer.Reset();
                            player.CollidedWithBattery = false;
                            if (player.Battery.WarpLocation != null)
                            {
                                heart.Scale = new Vector2(100, 100);
                                ScreenManager.AddScreen(new LevelChangeTransitionScreen(level, player.Battery.WarpLocation, camera), ControllingPlayer);
                            }
                            else
                            {
                                ExitScreen();
                                ScreenManager.AddScreen(new FinalCutscene(camera, random), ControllingPlayer);
                            }
                        }

                    }
                    else if (player.EndTile != null)
                    {
                        // The remaining time is tallied one second per update, each second worth
                        // 10 points. For example, 45 seconds left gives 450 points over 45
                        // updates, with the crystal sound whenever the score reaches a multiple of
                        // 100. Returning early keeps the level frozen during the tally.
                        if (level.RemainingTimeAsInt > 0)
                        {
                            level.Player.Score = level.Player.Score + 10;
                            if (level.Player.Score % 100 == 0)
                            {
                                ScreenManager.audioManager.PlaySound("crystal");
                            }
                            level.Player.ScoreString = level.Player.Score.ToString().PadLeft(7, '0');
                            level.RemainingTimeAsInt = level.RemainingTimeAsInt - 1000;
                            // RemainingTime is kept in sync as whole seconds, so readers of the
                            // string see the same value as the millisecond count.
                            level.RemainingTime = (level.RemainingTimeAsInt / 1000).ToString();
                            return;
                        }
                        else if (level.RemainingTimeAsInt <= 0)
                        {
                            endOfStageTimer.Update(gameTime.ElapsedGameTime.Milliseconds);
                            if(heart.Scale.X > 2)
                            {
                                heart.Scale = new Vector2(heart.Scale.X-2, heart.Scale.Y-2);
                            }
                            // Once the tally is done, the heart shrinks. After 3 seconds the game
                            // warps to the end tile's destination, provided the parsed time is not
                            // negative.
                            if (endOfStageTimer.Done && remainingSeconds >= 0)
                            {
                                endOfStageTimer.Reset();
                                heart.Scale = new Vector2(100, 100);
                                ScreenManager.AddScreen(new LevelChangeTransitionScreen(level, player.EndTile.WarpLocation, camera), ControllingPlayer);
                            }
                        }
                        // Returning here skips the visibility reset and the time-out check below
                        // while the stage is ending.
                        return;
                    }
                }
                //finish the already started star animations.
                else if (animatingLevelPass)
                {
                    // Stars are animated while the level itself stays frozen.
                    isTypePresent(gameTime, TRANSITION_STAR);
                }
                //we're not in a state of a level end or animation so we can go through with the updates and player can move
                else if (!animatingLevelPass)
                {
                    
                    // Order matters here. Entities move first, then player-event and event-event
                    // collisions are resolved, then collisions against level tiles. Only after
                    // that does the camera follow the resolved player position and the backgrounds
                    // scroll with the camera offset.
                    level.Update(gameTime);
                    collisionHandler.resolveCollisionWithGroups(level.Players, level.Events);
                    collisionHandler.resolveCollisionWithGroups(level.Events, level.Events);
                    collisionHandler.resolveCollisionWithLevel(level.Players, level);
                    collisionHandler.resolveCollisionWithLevel(level.Events, level);
                    camera.Update(player);
                    backgroundManager.Update(gameTime, camera.offSet);
                }
                level.Player.Visible = true;
                // When the timer string parses to 0, health is set to -2 so the next update takes
                // the death path. A non-empty string that is not a number also parses to 0 and has
                // the same effect.
                Int32.TryParse(level.RemainingTime, out remainingSeconds);
                if (level.RemainingTime != "" && remainingSeconds == 0)
                {
                    player.Health = -2;
                }

            }
        }

        /// <summary>
        /// Updates every non-null event of the given type, including those larger than scale 1.9,
        /// but reports presence only for those at scale 1.9 or below. Unlike the overload without
        /// gameTime, it does not check level.Events for null.
        /// </summary>
        private bool isTypePresent(GameTime gameTime, string type)
        {
            bool isPresent = false;
            for (int i = 0; i < level.Events.Count; i++)
            {
                if (level.Events[i] != null && level.Events[i].Type == type )
                {
                    if(level.Events[i].Scale.X <= 1.9)
                    {
                        isPresent = true;
                    }
                    level.Events[i].Update(gameTime); 
                }
            }
            return isPresent;
        }

        /// <summary>
        /// Returns the first non-null event of the type in list order, regardless of its scale, or
        /// null if there is none.
        /// </summary>
        private Event getFirstOfType(string type)
        {
            for(int i = 0; i < level.Events.Count; i++)
            {
                if (level.Events[i] != null && level.Events[i].Type == type)
                {
                    return level.Events[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same presence test without updating anything. A null event list counts as not
        /// present.
        /// </summary>
        private bool isTypePresent(string type)
        {
            bool isPresent = false;
            if (level.Events != null)
            {
                for (int i = 0; i < level.Events.Count; i++)
                {
                    if (level.Events[i] != null && level.Events[i].Type == type && level.Events[i].Scale.X <= 1.9)
                    {
                        isPresent = true;
                    }
                }
            }
            return isPresent;
        }
        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the player.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else
            {
                // Player input is skipped on the frame the pause menu opens.
                player.HandleInput(input, (PlayerIndex)ControllingPlayer);
                // B and N switch the player directly between the "Beetle" and "Normal" types.
                if(input.IsNewKeyPress(Keys.B))
                {
                    player.SwitchType("Beetle");
                } else if(input.IsNewKeyPress(Keys.N))
                {
                    player.SwitchType("Normal");
                }
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clears with the colour chosen in Update for the current stage.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, backgroundColor, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Translates by the negative camera offset and then scales, so the world point at
            // camera.offSet lands at the screen origin. With offset (100, 0) and scale 2, world
            // (150, 0) is drawn at (100, 0). The zero rotation and zero translation leave the
            // result unchanged.
            Matrix Transform = Matrix.Identity *
                                   Matrix.CreateTranslation(-camera.offSet.X, -camera.offSet.Y, 0) *
                                   Matrix.CreateRotationZ(0) *
                                   Matrix.CreateTranslation(0, 0, 0) *
                                   Matrix.CreateScale(new Vector3(camera.Scale.X, camera.Scale.Y, 1));
            // FrontToBack sorting orders everything in this batch by the layerDepth values taken
            // from Global.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Transform);
            heart.Draw(spriteBatch);
            backgroundManager.Draw(spriteBatch);
            level.Draw(spriteBatch);
            // HUD positions add the camera offset so that, after the transform, labels stay at
            // fixed screen spots, e.g. (50, 25) times the camera scale.
            spriteBatch.DrawString(gameFont, PLAYER_NAME, new Vector2(50 + camera.offSet.X, 25 + camera.offSet.Y), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, Global.UILayer);
            spriteBatch.DrawString(gameFont, TIME, new Vector2(150 + camera.offSet.X, 25 + camera.offSet.Y), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, Global.UILayer);
            spriteBatch.DrawString(gameFont, CRYSTALS, new Vector2(250 + camera.offSet.X, 25 + camera.offSet.Y), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, Global.UILayer);
            spriteBatch.DrawString(gameFont, LIVES, new Vector2(450 + camera.offSet.X, 25 + camera.offSet.Y), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, Global.UILayer);
            DrawInt32(spriteBatch, gameFont, player.Score, new Vector2(50 + camera.offSet.X, 40 + camera.offSet.Y), Color.White, Global.UILayer);
            // The timer is shown in whole seconds.
            DrawInt32(spriteBatch, gameFont, level.RemainingTimeAsInt / 1000, new Vector2(150 + camera.offSet.X, 40 + camera.offSet.Y), Color.White, Global.UILayer);
            DrawInt32(spriteBatch, gameFont, player.CrystalCount, new Vector2(250 + camera.offSet.X, 40 + camera.offSet.Y), Color.White, Global.UILayer);
            DrawInt32(spriteBatch, gameFont, player.Lives, new Vector2(450 + camera.offSet.X, 40 + camera.offSet.Y), Color.White, Global.UILayer);
            spriteBatch.End();

            // If the game is transitioning between screens, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // With the screen fully on and fully paused, this is Lerp(0, 1, 0.5) = 0.5, so
                // pausing darkens the screen at most halfway.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        void renderBackgroundTexture(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(ScreenManager.SpriteSheet, Rectangle.Empty, Color.White);
        }

        /// <summary>
        /// Digit strings and buffers reused by DrawInt32, so drawing numbers does not allocate new
        /// strings each frame. Ten slots hold every digit of an Int32.
        /// </summary>
        string[] digits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
        string[] intCharBuffer = new string[10];
        float[] intXPositionBuffer = new float[10];
        readonly String intMinValue = Int32.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string[] longCharBuffer = new string[20];
        float[] longXPositionBuffer = new float[20];
        readonly String longMinValue = Int64.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Draws an integer digit by digit, advancing by each digit's measured width, and returns
        /// the position just after the last character. Digits are collected lowest first: 305 fills
        /// the buffer with "5", "0", "3", which are then drawn in reverse.
        /// </summary>
        public Vector2 DrawInt32(SpriteBatch spriteBatch, SpriteFont spriteFont, int value, Vector2 position, Color color, float layerDepth)
        {
            if (spriteBatch == null)
                throw new ArgumentNullException("spriteBatch");

            if (spriteFont == null)
                throw new ArgumentNullException("spriteFont");
            Vector2 ogPosition = position;
            // Int32.MinValue cannot be negated without overflow, so it is drawn in one call from
            // its precomputed string.
            if (value == Int32.MinValue)
            {
                ogPosition.X += spriteFont.MeasureString(this.intMinValue).X;

                spriteBatch.DrawString(spriteFont, intMinValue, position, color);
                position = ogPosition;
                return position;
            }

            if (value < 0)
            {
                ogPosition.X += spriteFont.MeasureString("-").X;

                spriteBatch.DrawString(spriteFont, "-", position, color, 0, Vector2.Zero, 1, SpriteEffects.None, layerDepth);
                value = -value;
                position = ogPosition;
            }

            int length = 0;
            // A do-while is used so that a value of 0 still produces the single digit "0".
            do
            {
                int digit = value % 10;
                value /= 10;

                intCharBuffer[length] = digits[digit];
                intXPositionBuffer[length] = spriteFont.MeasureString(digits[digit]).X;

                length++;
            }
            while (value > 0);

            for (int i = length - 1; i >= 0; i--)
            {
                // ogPosition is advanced past the digit before drawing, and position then takes
                // that value for the next digit.
                ogPosition.X += intXPositionBuffer[i];

                spriteBatch.DrawString(spriteFont, intCharBuffer[i], position, color, 0, Vector2.Zero, 1, SpriteEffects.None, layerDepth);
                position = ogPosition;
            }
            return position;
        }
        #endregion
    }
}
