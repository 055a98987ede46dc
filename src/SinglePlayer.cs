using System;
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
    /// The screen for the game in single player mode.
    /// </summary>
    public class SinglePlayer : GameScreen
    {
        /// <summary>
        /// The font.
        /// </summary>
        private SpriteFont font;
        private Player player;
        private Texture2D desk;
        private bool isPaused = false;
        private bool inTutorials = true;
        
        private float trialTimer = 0;
        private bool marketShown = false;

        private Extras extras;

        private Song[] music;
        private int musicIndex;
        private MediaState previousMediaState;

        private TutorialStates tutorialState;
        private Tutorial tutorialScreen;

        public SinglePlayer()
        {
            tutorialState = TutorialStates.Grab;

            /// <summary>
            /// Only show the market in trial mode.
            /// </summary>
            this.marketShown = !Guide.IsTrialMode;

        }

        /// <summary>
        /// Load the screen's content.
        /// </summary>
        public override void LoadContent()
        {
            /// <summary>
            /// Load the sound board.
            /// </summary>
            Sound.LoadContent(this.Content);

            /// <summary>
            /// Load the font.
            /// </summary>
            this.font = this.Content.Load<SpriteFont>("Fonts/font");

            /// <summary>
            /// Create the player.
            /// </summary>
            this.player = new Player(Input.ControllingPlayer, PlayerType.Single);
            this.player.LoadContent(this.Content);

            /// <summary>
            /// Load the desk.
            /// </summary>
            this.desk = this.Content.Load<Texture2D>("Textures/Backgrounds/MainDesk");

            /// <summary>
            /// Create the extras.
            /// </summary>
            this.extras = new Extras();
            this.extras.LoadContent(this.Content, "Large");

            /// <summary>
            /// Create the music.
            /// </summary>
            this.music = new Song[2];
            this.music[0] = Content.Load<Song>("Audio/euphorrest");
            this.music[1] = Content.Load<Song>("Audio/splorking");
            this.musicIndex = 0;
        
            /// <summary>
            /// Setup and start the music.
            /// </summary>
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Volume = Options.Instance.MusicVolume;
            MediaPlayer.Play(this.music[0]);

            /// <summary>
            /// Load the tutorials.
            /// </summary>
            this.tutorialScreen = new Tutorial(TutorialStates.Intro, true);
            // The intro tutorial is shown with true, unlike the in-game steps; tutorialScreen
            // holds it until a completed action closes it.
            ScreenManager.AddScreen(null, this.tutorialScreen);
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Respond to user input, updating the game state.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void HandleInput(GameTime gameTime)
        {
            /// <summary>
            /// Check and activate any tutorials.
            /// </summary>
            if(this.inTutorials && this.player.NewTutorial(this.tutorialState))
            {
                // Each tutorial step fires once, when the player reaches it, and the state then
                // moves to the next value in the enum. Sign is the final step and ends the
                // tutorial sequence, so a new tutorial state must sit before Sign in the enum.
                this.tutorialScreen = new Tutorial(this.tutorialState, false);
                this.ScreenManager.AddScreen(null, this.tutorialScreen);
                if(this.tutorialState != TutorialStates.Sign)
                {
                    this.tutorialState += 1;
                }
                else
                {
                    this.inTutorials = false;
                }
            }
            else if(this.inTutorials && this.player.FirstPhone() && this.tutorialScreen == null)
            {
                // The phone tutorial is not part of the stepped sequence. It shows only when no
                // other tutorial is on screen, and it leaves tutorialState unchanged.
                this.tutorialScreen = new Tutorial(TutorialStates.Phone, false);
                this.ScreenManager.AddScreen(null, this.tutorialScreen);
            }
            else
            {
                /// <summary>
                /// Compute the elapsed time.
                /// </summary>
                float elapsedTime = (float) gameTime.ElapsedGameTime.TotalSeconds;

                /// <summary>
                /// Stop the tutorial if an action was completed.
                /// </summary>
                if(this.player.CompletedAction())
                {
                    if(this.tutorialScreen != null)
                    {
                        this.tutorialScreen.ExitScreen();
                        this.tutorialScreen = null;
                    }
                }
                    
                /// <summary>
                /// Freeze the game while a tutorial is on screen.
                /// </summary>
                if(this.tutorialScreen != null)
                {
                    // A zero elapsed time keeps the player, the extras and the trial timer from
                    // advancing while a tutorial is displayed.
                    elapsedTime = 0;
                }

                /// <summary>
                /// Update the player.
                /// </summary>
                this.player.HandleInput(elapsedTime);

                /// <summary>
                /// Update the extras.
                /// </summary>
                this.extras.Update(elapsedTime);

                /// <summary>
                /// Update the trial mode timer and check
                /// if we should show the market.
                /// </summary>
                this.trialTimer += elapsedTime;
                // Once this passes 95 seconds of unfrozen play, the purchase screen is added a
                // single time. Outside trial mode marketShown starts true, so it never appears
                // there.
                if(this.trialTimer > 95.0f && !this.marketShown)
                {
                    this.marketShown = true;
                    this.ScreenManager.AddScreen(null, new GamePurchase());
                }

                /// <summary>
                /// Activate any gameplay that was paused
                /// by the pause screen.
                /// </summary>
                if(this.isPaused)
                {
                    // This runs on the first update after the pause screen closes, because that
                    // popup keeps this screen's input from being handled while it is up. Pause and
                    // resume stay paired this way.
                    this.isPaused = false;
                    this.player.Unpause();
                    MediaPlayer.Resume();
                }

                /// <summary>
                /// Check for a game pause or the guide
                /// overly being open and add the pause
                /// screen if we have one
                /// </summary>
                if(Input.ButtonPressed(this.player.PlayerIndex, Buttons.Start) || Guide.IsVisible)
                {
                    this.player.Pause();
                    this.isPaused = true;
                    MediaPlayer.Pause();
                    // The guide overlay counts as a pause, so opening the system guide freezes
                    // play and music the same way the Start button does.
                    this.ScreenManager.AddScreen(null, new Pause(this, Input.ControllingPlayer));
                }

                /// <summary>
                /// Check for a device disconnect.
                /// </summary>
                else if(Input.Disconnected(this.player.PlayerIndex))
                {
                    // Here the pause screen opens without pausing the player or the music, and
                    // isPaused stays false.
                    this.ScreenManager.AddScreen(null, new Pause(this, Input.ControllingPlayer));
                }

                /// <summary>
                /// Move to the next song in the music if one ended.
                /// </summary>
                if(MediaPlayer.GameHasControl && MediaPlayer.State == MediaState.Stopped && this.previousMediaState == MediaState.Playing)
                {
                    // A song counts as ended only on a Playing to Stopped change, with IsRepeating
                    // false. Example: with two songs, index 1 wraps to (1 + 1) % 2 = 0. The
                    // GameHasControl check stops this from firing while the user plays their own
                    // music.
                    this.musicIndex = (this.musicIndex + 1) % this.music.Length;
                    MediaPlayer.Play(this.music[this.musicIndex]);
                }


                /// <summary>
                /// Update the previous media state.
                /// </summary>
                this.previousMediaState = MediaPlayer.State;

                /// <summary>
                /// Check for a game over.
                /// </summary>
                if (this.player.HasWon || this.player.HasLost)
                {
                    // The music is stopped before GameOver is added, so the song-advance check
                    // never sees a Playing to Stopped change.
                    MediaPlayer.Stop();
                    this.ScreenManager.AddScreen(null, new GameOver(this.player.Score));
                }
            }
        }

        /// <summary>
        /// Draw the game.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            /// <summary>
            /// Draw the game objects behind the players.
            /// </summary>
            spriteBatch.Begin();

            spriteBatch.Draw(this.desk, Vector2.Zero, Color.White);
            this.extras.Draw(spriteBatch);

            /// <summary>
            /// Draw the player.
            /// </summary>
            this.player.Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Restart the game.
        /// </summary>
        public void Restart()
        {
            // This reloads all content, builds a new player and extras, restarts the first song
            // and queues the intro tutorial again. The tutorial progress, trial timer and
            // marketShown fields are left as they were.
            this.LoadContent();
        }
    }
}
