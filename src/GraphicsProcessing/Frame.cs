/*
 * Describes one animation frame as a source rectangle on the shared sprite sheet, paired with a
 * timer for how long it stays on screen. A frame name is read either as a 1-based tile number on
 * the sheet grid or as the name of a frame already registered in Global.frameDictionary, whose
 * rectangle is copied, so a named frame must be registered before another frame refers to it.
 * Callers advance the frame with Update and poll Done to know when to move on.
 */
using BugGame.Common;
using Microsoft.Xna.Framework;

namespace BugGame.GraphicsProcessing
{
    public class Frame
    {
        private Rectangle textureLocation;
        private TimerCustom timer;

        public Frame(string name, int millisecondsOnThisFrame)
        {
            Rectangle rectangle = getRectangle(name);
            // A zero tile number or an unknown name gives Empty, and the dictionary is then tried
            // under the same name; this second lookup matters for names like "0" that getRectangle
            // never looks up.
            if (rectangle == Rectangle.Empty)
            {
                Frame otherFrame;
                Global.frameDictionary.TryGetValue(name, out otherFrame);
                if (otherFrame != null)
                {
                    rectangle = Global.frameDictionary[name].TextureLocation;
                }
            }

            textureLocation = rectangle;
            timer = new TimerCustom(millisecondsOnThisFrame);
        }

        public Frame(Rectangle rectangle, int millisecondsOnThisFrame)
        {
            textureLocation = rectangle;
            timer = new TimerCustom(millisecondsOnThisFrame);
        }

        public void Update(int milliseconds)
        {
            timer.Update(milliseconds);
        }
        public bool Done()
        {
            return timer.Done;
        }

        public int CurrentMilliseconds
        {
            get { return timer.CurrentMilliseconds; }
            set { timer.CurrentMilliseconds = value; }
        }

        public Rectangle TextureLocation
        {
            get { return textureLocation; }
            set { textureLocation = value; }
        }

        public TimerCustom Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        public static Rectangle getRectangle(string name)
        {
            Rectangle r = new Rectangle();
            // Columns per sheet row. For example, a 256-wide sheet of 16-wide, 16-high tiles gives
            // 16 columns, so tile "18" becomes index 17 at column 1, row 1, and the rectangle
            // starts at (16, 16).
            int tilesPerRow = (int)(Global.ImageSize.X / Global.TileSizeX);
            int number;
            bool success = int.TryParse(name, out number);
            if (success)
            {
                // "0" is no tile and returns Empty; "1" is the top-left tile at index 0.
                if (number == 0)
                {
                    r = Rectangle.Empty;
                }
                else
                {
                    number--;
                    int x = number % tilesPerRow;
                    int y = number / tilesPerRow;
                    r = new Rectangle(x * Global.TileSizeX, y * Global.TileSizeY, Global.TileSizeX, Global.TileSizeY);
                }
            }
            else
            {
                Frame otherFrame;
                Global.frameDictionary.TryGetValue(name, out otherFrame);
                if (otherFrame != null)
                {
                    r = otherFrame.TextureLocation;
                }
            }
            // A non-numeric name missing from the dictionary falls through with the default
            // rectangle, which equals Rectangle.Empty.
            return r;
        }
    }
}
