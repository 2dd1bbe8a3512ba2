/*
 * Holds process-wide settings and shared state as static fields: tile and screen sizes, pool
 * sizes, sprite layer depths, movement constants derived from walkSpeed, lookup dictionaries for
 * flags, animations and frames, and one shared Random. The sizes and tile lists have no
 * initializer, so they stay at zero or null until something assigns them. It also splits dialogue
 * text into pages: fitTextToTextbox first wraps words into lines that fit the box width, then
 * groups those lines into pages that fit the box height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;
using BugGame.GraphicsProcessing;
using BugGame.ScreenManagerGroup;

namespace BugGame.Common
{
    public static class Global
    {
        public static int TileSizeX;
        public static int TileSizeY;

        public static Vector2 ImageSize;

        public static int ScreenWidth;
        public static int ScreenHeight;

        public static int EntityPoolSize;
        public static int EventPoolSize;

        public static List<string> PassableTiles;
        public static List<string> LootTiles;

        /// <summary>
        /// One generator shared by every caller, so seeding or replacing it changes the sequence
        /// seen everywhere.
        /// </summary>
        public static System.Random random = new System.Random();

        public static Vector3 CameraScale;
        /// <summary>
        /// These are layerDepth values passed to sprite drawing calls, and they only order sprites
        /// relative to one another within a batch; GameplayScreen, for example, draws its HUD text
        /// at UILayer.
        /// </summary>
        public static float playerLayer = 0.2f;
        public static float eventLayer = 0.000000001f;
        public static float tileLayer = 0.3f;
        public static float UILayer = 0.25f;
        public static float hollowTileLayer = 0.0000000001f;
        public static float passableTileLayer = 0.8f;
        public static Dictionary<string, string> flagDictionary = new Dictionary<string, string>();
        //Gravity and other physics related stuff
        public static int walkSpeed = 10; //units per second
        /// <summary>
        /// Static initializers run in textual order, so these derived values read walkSpeed once at
        /// type initialization: with walkSpeed 10, runSpeed is (int)16.0 = 16 and jumpSpeed is 280.
        /// Changing walkSpeed later leaves them unchanged.
        /// </summary>
        public static int runSpeed = (int)(walkSpeed * 1.6); //units per second
        public static int jumpSpeed = (int)(walkSpeed * 28.0); //units per second
        public static int runningJumpSpeed = (int)(walkSpeed * 6.5);
        public static int dragX = (int)(walkSpeed * 19.0);
        public static int dragXRunning = (int)(walkSpeed * 25.0);
        public static int dragY = (int)(walkSpeed * 15.0);
        public static int maxVelocityX = (int)(walkSpeed * 14.0);
        public static int maxVelocityXRunning = (int)(walkSpeed * 20.0);
        public static int maxVelocityY = (int)(walkSpeed * 28.0);
        public static int maxVelocityYRunning = (int)(walkSpeed * 33.0);
        public static int accelerationY = (int)(walkSpeed * 120.0);
        public static Dictionary<string, List<string>> animationDictionary = new Dictionary<string, List<string>>();
        public static Dictionary<string, Frame> frameDictionary = new Dictionary<string, Frame>();
        public static int maxAnimationFrames = 10;

        public static List<string> fitTextToTextbox(SpriteFont gameFont, Rectangle dialogueBox, Vector2 dialogueOffset, Vector2 scale, string text)
        {
            string parsedString = parseText(gameFont, dialogueBox, dialogueOffset, scale, text);
            return convertParsedText(gameFont, dialogueBox, dialogueOffset, scale, parsedString);
        }

        /// <summary>
        /// Words are split on single spaces, so consecutive spaces give empty words that still add
        /// a space. Each output line keeps a trailing space and ends with '\n', and the last line
        /// has no newline.
        /// </summary>
        private static string parseText(SpriteFont gameFont, Rectangle dialogueBox, Vector2 dialogueOffset, Vector2 scale, string text)
        {
            string line = string.Empty;
            string returnString = string.Empty;
            string[] wordArray = text.Split(' ');

            foreach (string word in wordArray)
            {
                // A line breaks when adding the next word would exceed the box width minus the
                // offset on both sides. A word wider than the box still gets a line of its own,
                // with no empty line before it.
                if (gameFont.MeasureString(line + word).X > dialogueBox.Width - dialogueOffset.X* 2 && line != string.Empty)
                {
                    returnString = returnString + line + '\n';
                    line = string.Empty;
                }

                line = line + word + ' ';
            }
            returnString = returnString + line;


            return returnString;
        }

        /// <summary>
        /// Each wrapped line is appended with a blank line after it ("\n\n"). A line stays on the
        /// current page only while the measured height of the page so far plus that line is below
        /// the box height minus 5 and the vertical offset. Otherwise the page is closed and the
        /// line starts a new one. If the first line alone is too tall, an empty page is added
        /// before it.
        /// </summary>
        private static List<string> convertParsedText(SpriteFont gameFont, Rectangle dialogueBox, Vector2 dialogueOffset, Vector2 scale, string text)
        {
            List<string> listOfDialogues = new List<string>();
            string[] wordArray = text.Split('\n');
            string dialogue = string.Empty;
            foreach (string word in wordArray)
            {
                if (gameFont.MeasureString(dialogue + word).Y < dialogueBox.Height - 5 - dialogueOffset.Y)
                {
                    dialogue = dialogue + word + "\n\n";
                }
                else
                {
                    listOfDialogues.Add(dialogue);
                    dialogue = string.Empty;
                    dialogue = dialogue + word + "\n\n";
                }
            }
            // The last page is added unconditionally, so the result always has at least one entry,
            // even for empty text.
            listOfDialogues.Add(dialogue);
            return listOfDialogues;
        }
    }
}
