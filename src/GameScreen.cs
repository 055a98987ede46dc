/*
 * Base class for screens run by a ScreenManager. On each Update the manager says whether another
 * screen has focus or covers this one. The screen then moves a transition position between 1
 * (fully off) and 0 (fully on) and picks its ScreenState from it. TransitionAlpha and the
 * TransitionWhite and TransitionBlack colors come from that position, so subclasses can fade while
 * drawing. ExitScreen marks the screen as exiting; Update then plays the off transition and asks
 * the manager to remove the screen once it finishes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public abstract class GameScreen
    {
        /// <summary>
        /// Starts at 1 so a new screen begins fully off and fades in; 0 means fully shown.
        /// </summary>
        private float transitionPosition = 1;
        private bool otherScreenHasFocus;

        public bool IsPopup { get; protected set; }
        public bool AlwaysDraw { get; protected set; }
        public bool IsExiting { get; set; }
        
        public bool IsActive
        {
            get 
            { 
                // True only while no other screen has focus and this one is fading in or fully
                // shown; a screen fading out or hidden is never active.
                return !otherScreenHasFocus && 
                        (ScreenState == ScreenState.TransitionOn || 
                        ScreenState == ScreenState.Active); 
            }
        }

        public bool SkipInput { get; protected set; }
        public float TransitionAlpha { get { return 1f - transitionPosition; } }

        public Color TransitionWhite
        {
            get
            {
                // Outside Active, every channel including alpha equals TransitionAlpha, so colour
                // and opacity fade together; at position 0.25 each channel is 0.75.
                if (ScreenState == ScreenState.Active)
                    return Color.White;
                else
                    return new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);
            }
        }
        public Color TransitionBlack
        {
            get
            {
                // Unlike TransitionWhite, the colour channels stay at zero and only alpha follows
                // TransitionAlpha.
                if (ScreenState == ScreenState.Active)
                    return Color.Black;
                else
                    return new Color(0, 0, 0, TransitionAlpha);
            }
        }

        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        public ScreenState ScreenState { get; set; }
        public ScreenManager ScreenManager { get; set; }
        public GraphicsDevice GraphicsDevice{ get { return ScreenManager.GraphicsDevice; } }

        public ContentManager Content { get; set; }

        public virtual void LoadContent() { }
        public virtual void UnloadContent() 
        {
            // Setting Content to null after unloading makes a second call do nothing.
            if (Content != null)
            {
                Content.Unload();
                Content = null;
            }
        }

        public virtual void HandleInput(GameTime gameTime) { }
        public virtual void Draw(SpriteBatch spriteBatch) { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored for IsActive, which reads it between updates.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                // UpdateTransition returns false once the position reaches 1, and only then is the
                // screen removed; until then it stays in TransitionOff.
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                // A covered screen fades out and becomes Hidden, but it stays registered with the
                // manager.
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }
        }

        /// <summary>
        /// The step is the frame time divided by the transition length. A 16 ms frame with a 500 ms
        /// time moves the position 0.032, so a full fade takes about 31 frames. A zero length jumps
        /// the whole way in one call. Returns true while the position is strictly between 0 and 1.
        /// Once it reaches or passes either bound, it is clamped and the method returns false.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            transitionPosition += transitionDelta * direction;

            if ((transitionPosition <= 0) ||
                (transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public void ExitScreen()
        {
            IsExiting = true;
            // With no off transition, the screen is removed at once instead of waiting for Update
            // to finish a fade.
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
        }
    }
}
