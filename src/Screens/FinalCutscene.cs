/*
 * Plays a scripted ending on one 28-second timer and then loads the main menu. Sasha's walking
 * animation plays in the grass, a bug zapper lowers into view, three batteries rise and shrink
 * away, and then the zapper light flickers while 500 ladybugs swarm inward and are switched, a few
 * at a time, to falling animations. LoadContent builds every sprite once. Update advances the
 * sprites and picks the current phase from the elapsed time. Draw renders them through the camera
 * transform, ordered by layer depth. Enter or Start skips straight to the menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BugGame.ScreenManagerGroup;
using BugGame.GraphicsProcessing;
using BugGame.Common;
using BugGame.Gameplay;

namespace BugGame.Screens
{
    public class FinalCutscene : GameScreen
    {
        ContentManager content;
        AnimatedSprite sasha, zapper, zapperLight, battery1, battery2, battery3, grass;
        Camera camera;
        /// <summary>
        /// Phase thresholds in milliseconds of wholeCutsceneTimer, and each phase lasts until the
        /// next threshold; for example, the batteries rise from 9000 to 11000 and shrink from 11000
        /// to 14000. bugCount sizes the swarm.
        /// </summary>
        const int sashaAloneTimer = 4000, sashaStopTimer = 9000, batteriesQuitMovingTimer = 11000, lightFlickerTimer = 14000, killemallTimer = 24000, bugCount = 500;
        /// <summary>
        /// Direction of the zapper light's flicker: true fades toward white and false toward black.
        /// It is switched only at the red-channel limits, so the fade does not reverse on every
        /// update.
        /// </summary>
        bool turnLight = true;
        Texture2D tilesheet;
        SpriteFont gameFont;
        TimerCustom wholeCutsceneTimer;
        List<AnimatedSprite> bugs;

        Random random;

        public FinalCutscene(Camera camera, Random random)
            : base()
        {
            this.camera = camera;
            this.random = random;
            // Total length of the cutscene; when it runs out, Update leaves for the main menu.
            wholeCutsceneTimer = new TimerCustom(28000);
            bugs = new List<AnimatedSprite>();
            // Silences any sound still playing from the previous screen and resets the camera
            // before the cutscene starts.
            ScreenManager.audioManager.StopAllSounds();
            camera.Reset();
        }
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            gameFont = ScreenManager.Font;
            tilesheet = ScreenManager.SpriteSheet;
            // Layer depths decide overlap because Draw sorts BackToFront, where larger values are
            // drawn first and end up behind. The batteries at layer 1 therefore start behind
            // everything until Update moves them to 0.
            sasha = new AnimatedSprite(new Vector2(308, 300), Color.White, tilesheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, .0001f,
                            Animation.getAnimation("SashaWalkingUp"));

            grass = new AnimatedSprite(new Vector2(266, 286), Color.White, tilesheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, .1f,
                Animation.getAnimation("EndGrass"));

            zapper = new AnimatedSprite(new Vector2(0, -720), Color.White, tilesheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, .000001f,
                Animation.getAnimation("Zapper"));
            zapperLight = new AnimatedSprite(Vector2.Zero, Color.White, tilesheet, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, .1f,
                    Animation.getAnimation("ZapperLight"));
            battery1 = new AnimatedSprite(new Vector2(308, 300), Color.White, tilesheet, 0, new Vector2(12, 12), Vector2.One, SpriteEffects.None, 1f,
                Animation.getAnimation(EVENT_ID.BATTERY));
            battery2 = new AnimatedSprite(new Vector2(308, 300), Color.White, tilesheet, 0, new Vector2(12, 12), Vector2.One, SpriteEffects.None, 1f,
                Animation.getAnimation(EVENT_ID.BATTERY));
            battery3 = new AnimatedSprite(new Vector2(308, 300), Color.White, tilesheet, 0, new Vector2(12, 12), Vector2.One, SpriteEffects.None, 1f,
                Animation.getAnimation(EVENT_ID.BATTERY));

            // The black tint hides these sprites against the black clear colour until their phase
            // turns them white; the light instead fades in from black.
            zapper.Color = Color.Black;
            zapperLight.Color = Color.Black;
            battery1.Color = Color.Black;
            battery2.Color = Color.Black;
            battery3.Color = Color.Black;

            int xVal;
            for(int i = 0; i < bugCount; i++)
            {
                // Even-numbered bugs start off the left edge at x from -48 to -127 and odd ones at
                // x 640, with y from 0 to 359. Each bug's destination lies in x 80 to 539 and y 40
                // to 249, and a bug only moves toward it after lightFlickerTimer.
                if(i % 2 == 0)
                {
                    xVal = -48;
                    xVal -= random.Next(80);
                }
                else
                {
                    xVal = 640;
                }
                int yVal = random.Next(0, 360);
                bugs.Add(new AnimatedSprite(new Vector2(xVal, yVal), Color.White, tilesheet, 0, new Vector2(24,24), new Vector2(1,1), SpriteEffects.None, 0,
                    Animation.getAnimation("LadybugBack")));
                bugs[i].destination = new Vector2(random.Next(80, 540), random.Next(40, 250));
            }
        }
        public override void UnloadContent()
        {
            content.Unload();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The millisecond part of this frame's elapsed time drives every phase below.
            wholeCutsceneTimer.Update(gameTime.ElapsedGameTime.Milliseconds);
            if(wholeCutsceneTimer.Done)
            {
                ExitScreen();
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
                                           new MainMenuScreen());
            }

            sasha.Update(gameTime);
            zapper.Update(gameTime);
            zapperLight.Update(gameTime);
            battery1.Update(gameTime);
            battery2.Update(gameTime);
            battery3.Update(gameTime);
            grass.Update(gameTime);

            // Keeps the light on the zapper after both have animated, so the light descends with
            // it.
            zapperLight.Position = zapper.Position;
            for(int i = 0; i < bugs.Count; i++)
            {
                bugs[i].Update(gameTime);
            }
            // Shrinking takes the battery scale below zero. All three batteries get the same
            // shrink rate at the same moment, so battery1 is checked for all of them, and they are
            // parked far off screen.
            if(battery1.Scale.X < 0)
            {
                battery1.Position = new Vector2(-1000, -1000);
                battery2.Position = new Vector2(-1000, -1000);
                battery3.Position = new Vector2(-1000, -1000);
            }
            // After killemallTimer every bug is forced to "429". The flicker branch below then
            // finds no bug on LadybugBack and makes them all fall.
            if(wholeCutsceneTimer.CurrentMilliseconds > killemallTimer)
            {
                for(int i = 0; i < bugCount; i++)
                {
                    bugs[i].SwitchAnimation("429");
                }
            }
            // Phases are tested from the latest threshold down in an else-if chain, so exactly one
            // applies per update; at 12000 ms, for example, only the battery-shrink branch runs.
            if(wholeCutsceneTimer.CurrentMilliseconds > lightFlickerTimer)
            {
                ScreenManager.audioManager.PlaySoundIfNotPlaying("bugzapper");
                // The red channel acts as a gauge with hysteresis. The light moves 1% of the way
                // to white per update until red reaches 150, then 7% of the way to black per
                // update until red reaches 0.
                if(zapperLight.Color.R <= 0)
                {
                    turnLight = true;
                }
                else if(zapperLight.Color.R >= 150)
                {
                    turnLight = false;
                }
                if(turnLight)
                {
                    zapperLight.Color = Color.Lerp(zapperLight.Color, Color.White, .01f);
                }
                else
                {
                    zapperLight.Color = Color.Lerp(zapperLight.Color, Color.Black, .07f);
                }
                // The loop bound calls random.Next again on every check, so the number of bugs hit
                // per update varies. The same index can be drawn twice, and a bug already hit can
                // be drawn again.
                for (int i = 0; i < random.Next(4,10); i++ )
                {
                    int toZap = random.Next(0, bugCount);
                    // Even indices get "429" and odd ones "430", alternating the two animations
                    // across the swarm.
                    if(toZap % 2 == 0)
                    {
                        bugs[toZap].SwitchAnimation("429");
                    }
                    else
                    {
                        bugs[toZap].SwitchAnimation("430");
                    }
                }
                for(int i = 0; i < bugCount; i++)
                {
                    // A bug still on LadybugBack eases 1% of its remaining distance toward its
                    // destination each update. Any other animation marks it as hit, so it shrinks,
                    // spins and drops 1 or 2 pixels per update.
                    if(bugs[i].CurrentAnimation.Name == "LadybugBack")
                    {
                        bugs[i].Position = Vector2.Lerp(bugs[i].Position, bugs[i].destination, .01f);
                    }
                    else
                    {
                        bugs[i].ShrinkAmount = new Vector2(.01f, .01f);
                        bugs[i].RotateAmount = -.5f;
                        bugs[i].Position = new Vector2(bugs[i].Position.X, bugs[i].Position.Y + random.Next(1, 3));
                    }
                    // Clamps a hit bug's scale at zero so it does not go negative once the bug has
                    // shrunk away.
                    if(bugs[i].Scale.X <= 0)
                    {
                        bugs[i].Scale = Vector2.Zero;
                    }
                }
            }
            else if(wholeCutsceneTimer.CurrentMilliseconds > batteriesQuitMovingTimer)
            {
                battery1.ShrinkAmount = new Vector2(.05f, .05f);
                battery2.ShrinkAmount = new Vector2(.05f, .05f);
                battery3.ShrinkAmount = new Vector2(.05f, .05f);
            }
            else if(wholeCutsceneTimer.CurrentMilliseconds > sashaStopTimer)
            {
                // Freezes the grass on its last frame while Sasha switches to holding her arms up.
                grass.CurrentAnimation.HoldLastFrame = true;
                grass.CurrentAnimation.Looped = false;
                sasha.SwitchAnimation("SashaHoldingArmsUp");
                battery1.Color = Color.White;
                battery2.Color = Color.White;
                battery3.Color = Color.White;
                // Layer 0 moves the batteries from the back to the front under BackToFront
                // sorting.
                battery1.Layer = 0;
                battery2.Layer = 0;
                battery3.Layer = 0;
                // On each update the batteries drift apart upward, one to the up-left, one
                // straight up by 1.66 and one to the up-right, until batteriesQuitMovingTimer.
                battery1.Position = new Vector2(battery1.Position.X - 1, battery1.Position.Y - 1);
                battery2.Position = new Vector2(battery2.Position.X + 0, battery2.Position.Y - 1.66f);
                battery3.Position = new Vector2(battery3.Position.X + 1, battery3.Position.Y - 1);
            }
            else if(wholeCutsceneTimer.CurrentMilliseconds> sashaAloneTimer)
            {
                ScreenManager.audioManager.PlaySoundIfNotPlaying("grasswalk");
                zapper.Color = Color.White;
                // The zapper starts at y -720 and moves down 1 pixel per update until its bottom
                // edge (its top plus its frame height) reaches Sasha's y.
                if (zapper.Position.Y + zapper.CurrentAnimation.SourceRectangle.Height < sasha.Position.Y)
                {
                    zapper.Position = new Vector2(zapper.Position.X, zapper.Position.Y + 1);
                }
            }
            else
            {
                ScreenManager.audioManager.PlaySoundIfNotPlaying("grasswalk");
            }
            
        }
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            // Enter or Start skips the rest of the cutscene and uses the same menu load as the
            // timer's end.
            if (input.IsKeyDown(Keys.Enter, ControllingPlayer.Value) || input.IsButtonDown(Buttons.Start, ControllingPlayer.Value))
            {
                ExitScreen();
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
                                           new MainMenuScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Maps the world to the screen by shifting by the camera offset and then scaling; the
            // zero rotation and zero translation leave points unchanged.
            Matrix globalTransformation = Matrix.Identity
                * Matrix.CreateTranslation(-camera.offSet.X, -camera.offSet.Y, 0f)
                * Matrix.CreateRotationZ(0f)
                * Matrix.CreateTranslation(0f, 0f, 0f)
                * Matrix.CreateScale(new Vector3(camera.Scale.X, camera.Scale.Y, 1));
            // With BackToFront, each sprite's layer depth, not the order of the Draw calls below,
            // decides what overlaps what.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, null, globalTransformation);
            //Draw Things
            sasha.Draw(spriteBatch);
            grass.Draw(spriteBatch);
            zapper.Draw(spriteBatch);
            zapperLight.Draw(spriteBatch);
            battery1.Draw(spriteBatch);
            battery2.Draw(spriteBatch);
            battery3.Draw(spriteBatch);
            for(int i = 0; i < bugCount; i++)
            {
                bugs[i].Draw(spriteBatch);
            }
            spriteBatch.End();
        }
    }
}
