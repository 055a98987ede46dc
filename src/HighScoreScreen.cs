/*
 * Pop-up screen listing the saved high scores, one line per entry from
 * Options.Instance.HighScores. LoadContent builds every line once, with dots padding the space
 * between name and score so that lines reach about the same right edge. Draw only prints those
 * lines over the background, and pressing B on the controlling player's pad closes the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class HighScoreScreen : GameScreen
    {
        #region Fields

        Texture2D background;
        Vector2 start, textRight;
        int spacing;
        SpriteFont font;
        string[] scoreStrings;

        #endregion

        #region Constructor

        public HighScoreScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Load/Unload Content

        public override void LoadContent()
        {
            background = Content.Load<Texture2D>("Textures/Backgrounds/HighScore");

            font = Content.Load<SpriteFont>("Fonts/scoreFont");

            start = new Vector2(410, 110);
            textRight = new Vector2(868, 110);
            // The row step is the font's line height less 2 pixels, packing rows slightly tighter.
            spacing = (int)(font.MeasureString(" ").Y - 2);

            int fullLength = (int)(textRight.X - start.X);

            List<string> strings = new List<string>();
            string s;
            int width;
            int periodWidth = (int)font.MeasureString(".").X;
            HighScore scr;
            HighScore[] scores = Options.Instance.HighScores;
            int i = 0;

            // Entries are read in order and the list ends at the first null slot, so a partly
            // filled table shows only the filled rows.
            while (i < scores.Length && scores[i] != null)
            {
                scr = scores[i];

                // ScoreString is only set by Load, so it must run before the line is built.
                if (!scr.IsLoaded)
                {
                    scr.Load(font);
                }
                // Two spaces separate name and score; the dots go between them at Name.Length + 1.
                s = scr.Name + "  " + scr.ScoreString;
                width = (int)font.MeasureString(s).X;

                // Dots fill the gap so each line reaches about textRight, e.g. a 458-pixel span,
                // 300-pixel text and 6-pixel period give 26 dots; a line wider than the span gets
                // none.
                s = s.Insert(scr.Name.Length + 1, new string('.', Math.Max(0, (fullLength - width) / periodWidth)));

                strings.Add(s);

                i++;
            }

            scoreStrings = strings.ToArray();
        }

        public override void UnloadContent()
        {
            scoreStrings = null;
            base.UnloadContent();
        }

        #endregion

        #region HandleInput

        public override void HandleInput(GameTime gameTime)
        {
            if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.B))
                ExitScreen();
        }

        #endregion

        #region Draw

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(background, Vector2.Zero, TransitionWhite);

            for (int i = 0; i < scoreStrings.Length; i++)
            {
                // Row i is drawn spacing * i pixels below start, in the transition colour so it
                // fades with the screen.
                spriteBatch.DrawString(font, scoreStrings[i], start + new Vector2(0, spacing * i), TransitionBlack);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
