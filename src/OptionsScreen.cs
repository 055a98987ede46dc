/*
 * Options menu with a music slider, a sound slider and a reset-highscores entry. While row 0 or 2
 * is selected, the held d-pad or left thumbstick changes a local volume copy, speeding up the
 * longer it is held. Draw shows both volumes as slider knobs along bars under their rows. The
 * edited volumes reach Options.Instance and are saved only when the screen is cancelled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class OptionsScreen : MenuScreen
    {
        Texture2D background;

        float musicVolume, soundVolume;
        Vector2 musicBarPosition, soundBarPosition;
        float barWidth;

        Texture2D bar;
        Texture2D slider;

        GameScreen target;

        public OptionsScreen(GameScreen target)
            : base(new Vector2(320, 185), false)
        {
            this.target = target;

            MenuEntries.Add(new MenuEntry("Music Volume", null));
            MenuEntries.Add(MenuEntry.BlankEntry());
            MenuEntries.Add(new MenuEntry("Sound Volume", null));
            MenuEntries.Add(MenuEntry.BlankEntry());
            MenuEntries.Add(new MenuEntry("Reset Highscores", OnResetScores));
        }

        public override void LoadContent()
        {
            base.LoadContent();

            background = Content.Load<Texture2D>("Textures/Backgrounds/Menu");

            bar = Content.Load<Texture2D>("Textures/Menu/SliderBar");
            slider = Content.Load<Texture2D>("Textures/Menu/Slider");
            barWidth = bar.Width;

            // Volumes are copied so edits stay local until OnCancel writes them back.
            musicVolume = Options.Instance.MusicVolume;
            soundVolume = Options.Instance.SoundVolume;

            // The bars sit 35 and 90 pixels below the menu's top, under the music and sound rows.
            musicBarPosition = new Vector2(Position.X + 3, Position.Y + 35);
            soundBarPosition = new Vector2(Position.X + 3, Position.Y + 90);
        }

        /// <summary>
        /// timeJoyDown is how long a direction has been held since the last speed-up; newDelta is
        /// the change per second in volume units. Releasing resets the speed to 1.0, so the 0.5
        /// start value only applies before the first frame with nothing pressed.
        /// </summary>
        float timeJoyDown = 0;
        float newDelta = 0.5f;
        public override void HandleInput(GameTime gameTime)
        {
            // The base call runs first, so a selection change this frame is already reflected in
            // SelectedIndex; left and right also reach the entry's own OnLeft and OnRight there.
            base.HandleInput(gameTime);
            if (SelectedIndex == 0 || SelectedIndex == 2)
            {
                float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
                bool success = true;
                float direction = 1;

                if (Input.ButtonDown(Input.ControllingPlayer, Buttons.DPadLeft))
                    direction = -1;
                else if (Input.ButtonDown(Input.ControllingPlayer, Buttons.DPadRight))
                    direction = 1;
                else if(Input.Thumbstick(Input.ControllingPlayer, Thumbsticks.Left).X < -0.2f)
                    direction = Input.Thumbstick(Input.ControllingPlayer, Thumbsticks.Left).X;
                else if(Input.Thumbstick(Input.ControllingPlayer, Thumbsticks.Left).X > 0.2f)
                    direction = Input.Thumbstick(Input.ControllingPlayer, Thumbsticks.Left).X;
                else
                    success = false;

                if (!success)//Nothing was pressed
                {
                    timeJoyDown = 0;
                    newDelta = 1.0f;
                }
                else
                {
                    timeJoyDown += time;

                    // At 1.0 per second the bar's full range takes one second; each further second
                    // of holding adds 0.2, giving 1.2, then 1.4.
                    if (timeJoyDown > 1.0f)
                    {
                        newDelta += 0.2f;
                        timeJoyDown = 0;
                    }

                    if (SelectedIndex == 0)
                    {
                        musicVolume += newDelta * direction * time;
                        // Clamping keeps the volume within 0..1, the range the slider's Lerp maps
                        // onto the bar.
                        musicVolume = MathHelper.Clamp(musicVolume, 0.0f, 1.0f);
                    }
                    else
                    {
                        soundVolume += newDelta * direction * time;
                        soundVolume = MathHelper.Clamp(soundVolume, 0.0f, 1.0f);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            spriteBatch.End();

            base.Draw(spriteBatch);

            spriteBatch.Begin();
            spriteBatch.Draw(bar, musicBarPosition, Color.White);
            spriteBatch.Draw(bar, soundBarPosition, Color.White);
            // Lerp maps volume 0 to -2 and 1 to barWidth; with a 200-pixel bar, 0.5 puts the knob
            // 99 pixels in. The -4 lifts the knob above the bar.
            spriteBatch.Draw(slider, musicBarPosition + new Vector2(MathHelper.Lerp(-2, barWidth, musicVolume), -4), Color.White);
            spriteBatch.Draw(slider, soundBarPosition + new Vector2(MathHelper.Lerp(-2, barWidth, soundVolume), -4), Color.White);
            spriteBatch.End();
        }

        void OnResetScores(Object sender, MenuEntryEventArgs e)
        {
            // Asks for confirmation; OnEndReset receives the chosen button's text.
            ScreenManager.AddScreen(null, new MessageBox(OnEndReset, "MessageBox"));
        }

        void OnEndReset(Object sender, MenuEntryEventArgs e)
        {
            if (e.Text == "Yes")
            {
                // The cleared array lives only in memory until the next save, which OnCancel
                // performs.
                Options.Instance.HighScores = new HighScore[Options.scores_count];
            }
        }

        protected override void OnCancel()
        {
            Options.Instance.SoundVolume = soundVolume;
            Options.Instance.MusicVolume = musicVolume;
            // Volumes are stored before saving because SaveOptions writes Instance.
            Options.Instance.SaveOptions();

            // Only a MainMenu target gets a new main menu added here; for any other target this
            // call adds no screen.
            if (target is MainMenu)
                ScreenManager.AddScreen(this, new MainMenu());
        }
    }
}
