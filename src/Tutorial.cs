/*
 * Shows a popup text box holding one tutorial message picked by a TutorialStates value, with an
 * optional A-button prompt and, for gesture lessons, an animated thumbstick hint. LoadContent
 * picks the message, wraps it to the box and loads the stick frames and arrow for that state.
 * Update advances a frame index measured in seconds, and Draw renders the box, text, prompt,
 * current stick frame and arrow. HandleInput moves to the next enum value and calls LoadContent
 * again, so the member order of TutorialStates is the order in which messages are shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cubicle
{
    /// <summary>
    /// Declaration order matters: HandleInput advances with state + 1, so Phone leads to Intro,
    /// then Organizing, GameOver, Off and Shred.
    /// </summary>
    public enum TutorialStates
    {
        Phone,
        Intro,
        Organizing,
        GameOver,
        Off,
        Shred,
        Grab,
        Staple,
        Stamp,
        Sign,
    }

    public class Tutorial : GameScreen
    {
        private SpriteFont font;
        private Texture2D background;
        private Vector2 backgroundPosition;

        private Texture2D aTexture;
        private Vector2 aPosition;

        private TutorialStates state;

        /// <summary>
        /// When true, the A-button icon is loaded and drawn, and pressing A or Back advances to the
        /// next message.
        /// </summary>
        bool pressA;

        /// <summary>
        /// Elapsed seconds since the animation restarted; its integer part is the index of the
        /// stick frame to draw, so each frame stays up for one second.
        /// </summary>
        private float animationIndex = 0;
        private Texture2D[] stickTextures;
        private Vector2 stickPosition;
        private Texture2D arrowTexture;
        private Vector2 arrowPosition;

        private string currentText;
        private Vector2 textPosition;
        /// <summary>
        /// The array order does not follow the enum order; LoadContent maps each state to its
        /// index, so Phone uses entry 7.
        /// </summary>
        private static string[] text = new string[] {
            "Hey! What are you just sitting around for, staring off?! If you'd like to keep this job, I'd suggest you get moving!"
            ,
            "This stack of papers here needs organizing, which means you'll "
            +"need to Shred, Stamp, Staple, or Sign each of these depending "
            +"on their color.",
            "When you're getting behind, the paper stack will grow. Once it "
            +"begins to wobble, it means it will soon fall over, and you will "
            +"be fired.",
            "If anything changes, I'll call you with new intructions. You're "
            +"off at 12 noon. Don't let me catch you slacking off!",
            "All you have to do to shred is throw the papers in there. Just "
            +"make a quarter-circle right with the Right Thumbstick.",
            "To staple, stamp, or sign things you'll first need to grab them "
            +"off the stack. Make a quarter-circle left with the Right Thumbstick "
            +"to do this.",
            "Once you have the paper on your desk, just staple it by moving "
            +"the Left Thumbstick up, and then down.",
            "When the Boss is calling press Left Trigger to pick up the "
            +"phone. Don't miss calls, or you'll be given more papers to organize.",
            "Move the Right Thumbstick up and down to stamp it.",
            "Sign by making a full circle with the Left Thumbstick."
        };

        /// <summary>
        /// Without an A prompt there is nothing to confirm, so SkipInput is set.
        /// </summary>
        public Tutorial(TutorialStates state,bool pressA)
        {
            this.IsPopup = true;
            this.state = state;
            this.pressA = pressA;
            if (!pressA)
                SkipInput = true;
        }

        public override void LoadContent()
        {
            //Load font
            font = Content.Load<SpriteFont>("Fonts/menuFont");
            //Load Textures
            background = Content.Load<Texture2D>("Textures/Tutorial/TextBox");
            // Fixed screen coordinates; the text sits 30 pixels in from the box's left edge and 25
            // down from its top.
            backgroundPosition = new Vector2(310f, 486);

            textPosition = backgroundPosition + new Vector2(30, 25);

            if (pressA)
            {
                aTexture = Content.Load<Texture2D>("Textures/Large/Icons/ButtonA");
                aPosition = new Vector2(685f, 629f);
            }

            if (state == TutorialStates.Intro)
            {
                // The wrap width is background.Width - 60, which leaves 30 pixels on each side to
                // match the text's x offset; a 600-pixel box wraps at 540.
                currentText = text[0].SeperateIntoLines(font
                    , background.Width - 60);
            }
            else if (state == TutorialStates.Organizing)
            {
                currentText = text[1].SeperateIntoLines(font
                    , background.Width - 60);
            }
            else if (state == TutorialStates.GameOver)
            {
                currentText = text[2].SeperateIntoLines(font
                    , background.Width - 60);
            }
            else if (state == TutorialStates.Off)
            {
                currentText = text[3].SeperateIntoLines(font
                    , background.Width - 60);
            }
            else if (state == TutorialStates.Shred)
            {
                currentText = text[4].SeperateIntoLines(font
                    , background.Width - 60);

                // Two frames, stick up then stick right, make a quarter-circle to the right; the
                // arrow is drawn only on the last frame.
                stickTextures = new Texture2D[2];
                stickTextures[0]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickU");
                stickTextures[1]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickR");
                arrowTexture
                    = Content.Load<Texture2D>("Textures/Tutorial/ArrowCurveR");
                arrowPosition = new Vector2(185f, 478f);
            }
            else if (state == TutorialStates.Grab)
            {
                currentText = text[5].SeperateIntoLines(font
                    , background.Width - 60);

                stickTextures = new Texture2D[2];
                stickTextures[0]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickU");
                stickTextures[1]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickL");
                arrowTexture
                    = Content.Load<Texture2D>("Textures/Tutorial/ArrowCurveL");
                // The grab arrow sits further left than the shred arrow because it curves the
                // other way.
                arrowPosition = new Vector2(21f, 478f);
            }
            else if (state == TutorialStates.Staple)
            {
                currentText = text[6].SeperateIntoLines(font
                    , background.Width - 60);

                // Up then down frames show the stapling motion; the down arrow appears with the
                // second frame.
                stickTextures = new Texture2D[2];
                stickTextures[0]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickU");
                stickTextures[1]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickD");
                arrowTexture
                    = Content.Load<Texture2D>("Textures/Tutorial/ArrowD");
                arrowPosition = new Vector2(250f, 523f);
            }
            else if (state == TutorialStates.Phone)
            {
                currentText = text[7].SeperateIntoLines(font
                    , background.Width - 60);
            }
            else if (state == TutorialStates.Stamp)
            {
                currentText = text[8].SeperateIntoLines(font
                    , background.Width - 60);

                stickTextures = new Texture2D[2];
                stickTextures[0]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickU");
                stickTextures[1]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickD");
                arrowTexture
                    = Content.Load<Texture2D>("Textures/Tutorial/ArrowD");
                arrowPosition = new Vector2(250f, 523f);
            }
            else if (state == TutorialStates.Sign)
            {
                currentText = text[9].SeperateIntoLines(font
                    , background.Width - 60);

                // Four frames trace a full circle (up, right, down, left), and no arrow texture is
                // loaded in this branch.
                stickTextures = new Texture2D[4];
                stickTextures[0]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickU");
                stickTextures[1]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickR");
                stickTextures[2]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickD");
                stickTextures[3]
                    = Content.Load<Texture2D>("Textures/Tutorial/StickL");
            }

            // Only gesture states load stick frames, so only they get a position for them.
            if (stickTextures != null)
                stickPosition = new Vector2(106f, 540);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (stickTextures != null)
            {
                // The index advances by real elapsed time, so the animation speed does not depend
                // on the frame rate.
                animationIndex
                    += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Once the index reaches the frame count it resets to exactly 0 and the leftover
                // fraction is dropped; with two frames, 1.98 s shows frame 1, and going past 2.0 s
                // shows frame 0.
                animationIndex = animationIndex < stickTextures.Length ?
                    animationIndex : 0;
            }
        }

        public override void HandleInput(GameTime gameTime)
        {
            // A and Back both advance, so Back cannot be used to leave the sequence early.
            if ((Input.ButtonPressed(Input.ControllingPlayer, Buttons.A)
                || Input.ButtonPressed(
                Input.ControllingPlayer, Buttons.Back))
                )
            {
                // Enum arithmetic moves to the next declared member, and LoadContent reloads the
                // message and textures for it.
                state = state + 1;
                if (state != TutorialStates.Shred)
                {
                    LoadContent();
                }
                else
                {
                    //Prevent infinite loop of tutorial
                    this.SkipInput = true;
                    // Turning pressA off also stops the A icon from being drawn from this message
                    // onward.
                    this.pressA = false;
                    LoadContent();
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(background, backgroundPosition, Color.White);
            spriteBatch.DrawString(font, currentText,
                textPosition, Color.Black);

            // aTexture is loaded only when pressA was true during LoadContent.
            if (pressA)
            {
                spriteBatch.Draw(aTexture, aPosition, Color.White);
            }
            // The cast truncates, so 1.7 seconds selects frame 1; Update keeps the value below the
            // array length.
            if (stickTextures != null)
                spriteBatch.Draw(stickTextures[(int)animationIndex], stickPosition,
                    Color.White);
            // In LoadContent, arrowTexture is only loaded in branches that also load
            // stickTextures, so reading its Length here is reached with it set; the arrow shows
            // only during the last frame, the end of the gesture.
            if (arrowTexture != null
                && (int)animationIndex == stickTextures.Length - 1)
                spriteBatch.Draw(arrowTexture, arrowPosition, Color.White);
            spriteBatch.End();
        }
    }
}
