/*
 * A two-player split-screen game screen. It puts a Top player on the controlling pad and a Bottom
 * player on the given second pad, draws both desks under one border, and passes the same elapsed
 * seconds to both players each frame. It pauses on Start or when the Guide is shown, opens a Pause
 * screen when a pad disconnects, and plays its two songs in turn. It pushes a GameOver2p screen
 * when either player loses.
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
    public class Split : GameScreen
    {
        private SpriteFont font;
        private Player player1;
        private Player player2;

        public PlayerIndex SecondPlayer { get { return player2.PlayerIndex; } }

        private Texture2D desk;
        private Texture2D border;
        private Vector2 topPosition;
        private Vector2 bottomPosition;
        /// <summary>
        /// Set when Start or the Guide pushes a Pause screen; the next HandleInput on this screen
        /// unpauses both players and the music after they have been updated.
        /// </summary>
        private bool isPaused = false; 

        Song[] music;
        int musicIndex;
        /// <summary>
        /// The media state from the previous frame, used to spot the step from Playing to Stopped.
        /// </summary>
        MediaState previousMediaState;

        public Split(PlayerIndex secondController)
        {
            // The first player always uses the controlling pad and the top half; the second pad
            // passed in gets the bottom half.
            player1 = new Player(Input.ControllingPlayer, PlayerType.Top);
            player2 = new Player(secondController, PlayerType.Bottom);
        }

        public override void LoadContent()
        {
            font = Content.Load<SpriteFont>("Fonts/font");
            player1.LoadContent(Content);
            player2.LoadContent(Content);
            desk = Content.Load<Texture2D>("Textures/Backgrounds/SmallDesk");
            border = Content.Load<Texture2D>("Textures/Small/Desk/Border");
            topPosition = new Vector2(0, 0);
            // The second desk is drawn at this offset, below and to the right of the first.
            bottomPosition = new Vector2(271, 352);
            music = new Song[2];
            music[0] = Content.Load<Song>("Audio/euphorrest");
            music[1] = Content.Load<Song>("Audio/splorking");
            musicIndex = 0;
            // Repeat is off so the end of a song shows up as Stopped, which lets HandleInput
            // switch tracks.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Volume = Options.Instance.MusicVolume;
            MediaPlayer.Play(music[0]);
        }

        public override void HandleInput(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            player1.HandleInput(dt);
            player2.HandleInput(dt);
 
            if(isPaused)
            {
                isPaused = false;
                player1.Unpause();
                player2.Unpause();
                MediaPlayer.Resume();
            }

            // The Pause screen gets the first pad if it pressed Start. Otherwise it gets the
            // second pad, including when only the Guide caused the pause.
            if (Input.ButtonPressed(player1.PlayerIndex, Buttons.Start) || Input.ButtonPressed(player2.PlayerIndex, Buttons.Start)
                || Guide.IsVisible)
            {
                isPaused = true;
                player1.Pause();
                player2.Pause();
                MediaPlayer.Pause();
                if(Input.ButtonPressed(player1.PlayerIndex, Buttons.Start))
                    ScreenManager.AddScreen(null, new Pause(this, player1.PlayerIndex));
                else
                    ScreenManager.AddScreen(null, new Pause(this, player2.PlayerIndex));
            }
            else if (Input.Disconnected(player1.PlayerIndex) || Input.Disconnected(player2.PlayerIndex))
            {
                // A disconnect pushes a Pause screen without pausing the players or the music and
                // without setting isPaused.
                if (Input.Disconnected(player1.PlayerIndex))
                    ScreenManager.AddScreen(null, new Pause(this, player1.PlayerIndex));
                else
                    ScreenManager.AddScreen(null, new Pause(this, player2.PlayerIndex));
            }

            // Moves to the next song only on the frame the game-controlled player goes from
            // Playing to Stopped. With two songs, index 1 becomes (1 + 1) % 2 = 0.
            if (MediaPlayer.GameHasControl && MediaPlayer.State == MediaState.Stopped && previousMediaState == MediaState.Playing)
            {
                musicIndex = (musicIndex + 1) % music.Length;
                MediaPlayer.Play(music[musicIndex]);
            }
            previousMediaState = MediaPlayer.State;

            // A right-stick click by the controlling player also ends the match.
            if (player1.HasLost || player2.HasLost || Input.ButtonPressed(Input.ControllingPlayer, Buttons.RightStick))
            {
                MediaPlayer.Stop();
                ScreenManager.AddScreen(null, new GameOver2p(player1, player2));
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Both desks are drawn first, then each player's desk items, then the border over both
            // halves.
            spriteBatch.Begin();
            spriteBatch.Draw(desk, topPosition, Color.White);
            spriteBatch.Draw(desk, bottomPosition, Color.White);
            player1.Draw(spriteBatch);
            player2.Draw(spriteBatch);
            spriteBatch.Draw(border, new Vector2(0, 0), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Reloads every asset and rebuilds each player's actions, paper, phone and computer, then
        /// starts again from the first song. The Player objects stay the same, so their time, score
        /// and flags carry over.
        /// </summary>
        public void Restart()
        {
            LoadContent();
        }
    }
}
