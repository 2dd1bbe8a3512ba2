/*
 * Steps a sprite through an array of frames by elapsed time and exposes the current frame's
 * texture rectangle. getAnimation builds an instance with Global.maxAnimationFrames frames. It
 * then fills the first FrameCount of them from Global.animationDictionary, or uses the name itself
 * as a single frame when the dictionary has no entry. setAnimation does the same refill on an
 * existing instance after Reset clears every frame timer. Update is called each tick with elapsed
 * milliseconds. It advances the index when the current Frame reports Done, and either wraps or
 * holds at the end depending on looped and holdLastFrame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.Common;

namespace BugGame.GraphicsProcessing
{
    /// <summary>
    /// animation is the specific name of an aninamted texture that is specified in the xml file global.animationDictionary
    /// </summary>
	public class Animation
	{
        /// <summary>
        /// Every frame made by the seven-argument constructor gets this duration. setAnimation and
        /// getAnimation change only texture rectangles, so those frames keep it.
        /// </summary>
        private const int DEFAULT_MILLISECONDS_OF_ANIMATION_PER_FRAME = 128;
        /// <summary>
        /// The number of leading entries in frameList that are in use. Update wraps at this count,
        /// not at the array length.
        /// </summary>
        private int frameCount;
        private bool looped;
        private bool started;
        private int currentFrameIndex;
        private Frame[] frameList;
        private bool holdLastFrame;
        private string name;
        protected float animationMultiplier;   

        /// <summary>
        /// Uses the supplied array as given with frameCount fixed at 10, so Update steps through
        /// indices 0 to 9 of it.
        /// </summary>
        public Animation(bool looped, bool visible, int currentFrameIndex, bool holdLastFrame, Frame[] frameList)
        {
            this.looped = looped;
            this.currentFrameIndex = currentFrameIndex;
            this.frameList = frameList;
            this.holdLastFrame = holdLastFrame;
            this.animationMultiplier = 1;
            name = "";
            frameCount = 10;
        }
        /// <summary>
        /// Ignores the frameList argument and allocates Global.maxAnimationFrames frames of its
        /// own, each with the default duration. setAnimation and getAnimation can then fill their
        /// rectangles in place.
        /// </summary>
        public Animation(bool looped, bool visible, int currentFrameIndex, bool holdLastFrame, Frame[] frameList, String name,int frameCount)
        {
            this.looped = looped;
            this.currentFrameIndex = currentFrameIndex;
            this.frameList = frameList;
            this.holdLastFrame = holdLastFrame;
            this.animationMultiplier = 1;
            this.name = name;
            this.frameCount = frameCount;
            this.frameList = new Frame[Global.maxAnimationFrames];
            for (int i = 0; i < Global.maxAnimationFrames; i++)
            {
                this.frameList[i] = new Frame("0", DEFAULT_MILLISECONDS_OF_ANIMATION_PER_FRAME);
            }
        }
        /// <summary>
        /// Moves on by at most one frame per call, however large milliseconds is.
        /// </summary>
        public void Update(int milliseconds)
        {            
            // The multiplier scales the elapsed time before the cast, so 0.5 runs at half speed.
            frameList[currentFrameIndex].Update((int)(milliseconds * animationMultiplier));
            if (frameList[currentFrameIndex].Done())
            {
                // The finished frame's timer is reset before moving on, so it counts from zero the
                // next time the index comes back to it.
                frameList[currentFrameIndex].Timer.Reset();
                currentFrameIndex += 1;
                // With frameCount 4 and looped set, finishing frame 3 gives index 4, which wraps
                // to 0. With holdLastFrame instead, the index goes back to 3 with its milliseconds
                // zeroed, so later calls keep landing on 3.
                if (currentFrameIndex >= frameCount)
                {
                    if (looped)
                    {
                        currentFrameIndex = 0;
                    }
                    else if (holdLastFrame)
                    {
                        currentFrameIndex = FrameCount - 1;
                        frameList[currentFrameIndex].CurrentMilliseconds = 0;
                    }
                    else
                    {
                        // Without looping or holding, the index still returns to the first frame,
                        // just as looping does.
                        currentFrameIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// returns the texture location
        /// </summary>
        public Rectangle SourceRectangle
        {
            get
            {                
                return frameList[currentFrameIndex].TextureLocation;
            }
        }
        public void Start()
        {
            if(!started)
            {
                started = true;
            }
        }
        public void Stop()
        {
            // Only the current frame's elapsed time is zeroed before rewinding; other frames'
            // timers are left as they are.
            frameList[currentFrameIndex].CurrentMilliseconds = 0;
            currentFrameIndex = 0;
            started = false;
        }
        /// <summary>
        /// Reuses the existing array, so the dictionary entry must list no more frames than
        /// frameList holds. A name missing from the dictionary is passed to Frame.getRectangle as a
        /// single frame.
        /// </summary>
        public void setAnimation(String name)
        {
            this.name = name;
            // Reset runs first so the new frames start at index 0 with cleared timers instead of
            // carrying over the previous animation's timing.
            this.Reset();
            if (Global.animationDictionary.ContainsKey(name))
            {
                List<String> stringList = Global.animationDictionary[name];
                this.frameCount = stringList.Count;
                for (int i = 0; i < stringList.Count; i++)
                {
                    frameList[i].TextureLocation = Frame.getRectangle(stringList[i]);
                }
            }
            else
            {
                frameList[0].TextureLocation = Frame.getRectangle(name);
                frameCount = 1;
            }
        }
        /// <summary>
        /// Walks Global.maxAnimationFrames entries, so the array must be at least that long, as the
        /// seven-argument constructor makes it.
        /// </summary>
        private void Reset()
        {
            currentFrameIndex =0;
            for (int i = 0; i < Global.maxAnimationFrames; i++)
            {
                frameList[i].CurrentMilliseconds = 0;
                frameList[i].Timer.Reset();
            }
        }
        /// <summary>
        /// Creates a looping animation that does not hold its last frame; the constructor replaces
        /// the null frame list. For example, a dictionary entry with three names gives FrameCount 3
        /// and fills FrameList[0] to FrameList[2].
        /// </summary>
        public static Animation getAnimation(String name)
        {
            Animation animation = new Animation(true, true, 0, false, null, name, 0);
            if (Global.animationDictionary.ContainsKey(name))
            {
                List<String> frameNames = Global.animationDictionary[name];
                animation.FrameCount = frameNames.Count;
                for (int i = 0; i < frameNames.Count; i++)
                {
                    addFrame(animation.FrameList[i], frameNames[i]);
                }
            }
            else
            {
                addFrame(animation.FrameList[0], name);
                animation.FrameCount = 1;
            }
            return animation;
        }
        /// <summary>
        /// Changes only the rectangle of an existing frame; its duration and timer are untouched.
        /// </summary>
        public static void addFrame(Frame frame, String name)
        {
            frame.TextureLocation = Frame.getRectangle(name);
        }
        /// <summary>
        /// Unlike the other overload, this appends a new Frame with its own name and duration to a
        /// growable list.
        /// </summary>
        public static void addFrame(List<Frame> frameList, String name, int milliseconds)
        {
            frameList.Add(new Frame(name, milliseconds));
        }       
        public bool HoldLastFrame
        {
            get { return holdLastFrame; }
            set { holdLastFrame = value; }
        }
        public int CurrentFrameIndex
        {
            get { return currentFrameIndex; }
            // Not bounds-checked; Update and SourceRectangle index frameList with this value
            // directly.
            set { currentFrameIndex = value; }
        }
        /// <summary>
        /// the amount that is multiplied by the time between frames of the animation
        /// </summary>
        public float AnimationMultiplier
        {
            get { return animationMultiplier; }
            set { animationMultiplier = value; }
        }
        public Frame[] FrameList
        {
            get { return frameList; }
            set { frameList = value; }
        }
        public bool Looped
        {
            get { return looped; }
            set { looped = value; }
        }
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
       public int FrameCount
        {
            get { return frameCount; }
            // Must not exceed frameList's length, since Update counts frames up to this value.
            set { frameCount = value; }
        }
	}
}
