/*
 * Runs one player's typing minigame at a desk. A random sequence of face buttons is shown under
 * the monitor, and each correct press types one more glyph onto a word-processor or mail screen
 * while two hand sprites sway over the keyboard. LoadContent picks positions and small or large
 * textures from the PlayerType, and Activate starts a round and builds the sequence. Update
 * advances the round from controller presses until the last button is hit, then clears
 * IsAnimating. Draw always shows the desk, and shows the screen, buttons and hands only during a
 * round; LoadContent must run before Activate, which sizes its choices from the loaded buttons.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class Computer
    {
        #region Fields

        Texture2D monitor;
        Vector2 monitorPosition;
        Vector2 monitorOrigin;

        Texture2D keyboard;
        Vector2 keyboardPosition;
        Vector2 keyboardOrigin;

        Texture2D leftHand;
        Texture2D rightHand;
        Vector2 handOrigin;
        /// <summary>
        /// Signed speeds, in fractions of the hand's travel per second, at which each hand moves
        /// between its two positions.
        /// </summary>
        float randomLeft, randomRight;
        /// <summary>
        /// Where each hand sits between its two positions, from 0 to 1.
        /// </summary>
        float leftPercent, rightPercent;
        Vector2[] leftPositions;
        Vector2[] rightPositions;
        /// <summary>
        /// Seconds since the last button press in a round; it sets how fast the hands move after
        /// the next correct press.
        /// </summary>
        float timeSinceInput;

        Texture2D[] buttons;
        Vector2 buttonStart;
        int buttonWidth, buttonHeight;
        /// <summary>
        /// Index in buttonCombo of the next button to press, which is also the number of glyphs
        /// typed so far.
        /// </summary>
        int comboIndex = 0;
        /// <summary>
        /// Each entry indexes buttons: 0 is A, 1 B, 2 X and 3 Y, matching the checks in Update.
        /// </summary>
        int[] buttonCombo;
        PlayerIndex playerIndex;

        Texture2D word;
        Texture2D email;
        Vector2 screenPosition;
        bool isWordScreen;

        Texture2D[] fontTextures;
        Vector2 wordFontPosition;
        Vector2 emailFontPosition;
        /// <summary>
        /// One glyph texture index per sequence step, chosen in Activate so the typed text stays
        /// the same through a round.
        /// </summary>
        int[] fontIndexes;
        int fontSpacing = 6;

        public bool IsAnimating = false;

        #endregion

        #region Open/Close

        public Computer(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public void LoadContent(ContentManager content, PlayerType type)
        {
            rightPositions = new Vector2[2];
            leftPositions = new Vector2[2];

            fontTextures = new Texture2D[6];

            for (int i = 0; i < fontTextures.Length; i++)
            {
                fontTextures[i] = content.Load<Texture2D>("Textures/F" + (i + 1));
            }

            // Top and Bottom are the two small layouts and differ only in coordinates; any other
            // type gets the large layout with its own textures.
            if (type == PlayerType.Top)
            {
                keyboardPosition = new Vector2(302, 289);
                monitorPosition = new Vector2(301, 147);

                buttonStart = new Vector2(214, 155);

                leftPositions[0] = new Vector2(200, 300);
                leftPositions[1] = new Vector2(235, 300);
                rightPositions[0] = new Vector2(290, 300);
                rightPositions[1] = new Vector2(325, 300);

                wordFontPosition = new Vector2(243, 103);
                emailFontPosition = new Vector2(248, 122);

                // Positions are set first because LoadSmallTextures derives screenPosition from
                // monitorPosition.
                LoadSmallTextures(content);
            }
            else if (type == PlayerType.Bottom)
            {
                keyboardPosition = new Vector2(571, 640);
                monitorPosition = new Vector2(571, 497);

                buttonStart = new Vector2(485, 505);

                leftPositions[0] = new Vector2(465, 650);
                leftPositions[1] = new Vector2(500, 650);
                rightPositions[0] = new Vector2(555, 650);
                rightPositions[1] = new Vector2(590, 650);

                wordFontPosition = new Vector2(514, 453);
                emailFontPosition = new Vector2(520, 474);

                LoadSmallTextures(content);
            }
            else
            {
                keyboardPosition = new Vector2(419, 459);
                monitorPosition = new Vector2(418, 287);

                buttonStart = new Vector2(313, 293);

                monitor = content.Load<Texture2D>("Textures/Large/Desk/Monitor");
                keyboard = content.Load<Texture2D>("Textures/Large/Desk/Keyboard");

                monitorOrigin = new Vector2(monitor.Width / 2, monitor.Height / 2);
                keyboardOrigin = new Vector2(keyboard.Width / 2, keyboard.Height / 2);

                buttons = new Texture2D[4];
                buttons[0] = content.Load<Texture2D>("Textures/Large/Icons/ButtonA");
                buttons[1] = content.Load<Texture2D>("Textures/Large/Icons/ButtonB");
                buttons[2] = content.Load<Texture2D>("Textures/Large/Icons/ButtonX");
                buttons[3] = content.Load<Texture2D>("Textures/Large/Icons/ButtonY");
                // The added 10 pixels keep the icons laid out in Draw from touching.
                buttonWidth = buttons[0].Width + 10;
                buttonHeight = buttons[0].Height + 10;

                word = content.Load<Texture2D>("Textures/Large/Desk/WordScreen");
                email = content.Load<Texture2D>("Textures/Large/Desk/MailScreen");
                screenPosition = monitorPosition - monitorOrigin + new Vector2(14, 12);

                leftPositions[0] = new Vector2(295, 470);
                leftPositions[1] = new Vector2(334, 470);
                rightPositions[0] = new Vector2(401, 470);
                rightPositions[1] = new Vector2(440, 470);

                leftHand = content.Load<Texture2D>("Textures/Large/Hands/TypeL");
                rightHand = content.Load<Texture2D>("Textures/Large/Hands/TypeR");
                // The left hand's centre serves as the origin for both hands.
                handOrigin = leftHand.Center();

                wordFontPosition = new Vector2(348, 233);
                emailFontPosition = new Vector2(355, 258);
            }
        }

        /// <summary>
        /// Loads the small-layout textures shared by Top and Bottom and derives origins, button
        /// spacing and the screen position from them.
        /// </summary>
        void LoadSmallTextures(ContentManager content)
        {
            monitor = content.Load<Texture2D>("Textures/Small/Desk/Monitor");
            keyboard = content.Load<Texture2D>("Textures/Small/Desk/Keyboard");

            monitorOrigin = new Vector2(monitor.Width / 2, monitor.Height / 2);
            keyboardOrigin = new Vector2(keyboard.Width / 2, keyboard.Height / 2);

            buttons = new Texture2D[4];
            buttons[0] = content.Load<Texture2D>("Textures/Small/Icons/ButtonA");
            buttons[1] = content.Load<Texture2D>("Textures/Small/Icons/ButtonB");
            buttons[2] = content.Load<Texture2D>("Textures/Small/Icons/ButtonX");
            buttons[3] = content.Load<Texture2D>("Textures/Small/Icons/ButtonY");
            buttonWidth = buttons[0].Width + 10;
            buttonHeight = buttons[0].Height + 10;

            word = content.Load<Texture2D>("Textures/Small/Desk/WordScreen");
            email = content.Load<Texture2D>("Textures/Small/Desk/MailScreen");
            screenPosition = monitorPosition - monitorOrigin + new Vector2(11, 11);

            leftHand = content.Load<Texture2D>("Textures/Small/Hands/TypeL");
            rightHand = content.Load<Texture2D>("Textures/Small/Hands/TypeR");
            handOrigin = leftHand.Center();
        }

        #endregion

        #region Update/Draw

        public void Update(float dt)
        {
            if (IsAnimating)
            {
                // Clamping holds a hand at either end until a correct press changes its speed.
                leftPercent = MathHelper.Clamp(leftPercent += randomLeft * dt, 0, 1);
                rightPercent = MathHelper.Clamp(rightPercent += randomRight * dt, 0, 1);

                timeSinceInput += dt;

                // Only the expected button counts as correct; because this branch is tried first,
                // other buttons pressed in the same frame are then ignored.
                if ((buttonCombo[comboIndex] == 0 && Input.ButtonPressed(playerIndex, Buttons.A)) ||
                    (buttonCombo[comboIndex] == 1 && Input.ButtonPressed(playerIndex, Buttons.B)) ||
                    (buttonCombo[comboIndex] == 2 && Input.ButtonPressed(playerIndex, Buttons.X)) ||
                    (buttonCombo[comboIndex] == 3 && Input.ButtonPressed(playerIndex, Buttons.Y)))
                {
                    comboIndex++;

                    // Each correct press reverses a hand's direction and divides its new random
                    // speed by the wait raised to 1.6, so quick typing shakes the hands faster: a
                    // 0.5-second wait divides by about 0.33, roughly tripling the speed.
                    randomLeft = RandomHelper.Next() * -Math.Sign(randomLeft) / (float)Math.Pow(timeSinceInput, 1.6);
                    randomRight = RandomHelper.Next() * -Math.Sign(randomRight) / (float)Math.Pow(timeSinceInput, 1.6);
                    timeSinceInput = 0;

                    Sound.Play("Typing" + RandomHelper.Range(1, 3));
                }
                else if (Input.ButtonPressed(playerIndex, Buttons.A) ||
                    Input.ButtonPressed(playerIndex, Buttons.B) ||
                    Input.ButtonPressed(playerIndex, Buttons.X) ||
                    Input.ButtonPressed(playerIndex, Buttons.Y))
                {
                    // A wrong button restarts the sequence from its first button, which also
                    // clears the typed glyphs on screen.
                    comboIndex = 0;
                    timeSinceInput = 0;

                    Sound.Play("KeyboardError");
                }

                // Resetting here keeps comboIndex a valid index for Draw, which reads
                // buttonCombo[comboIndex] whenever IsAnimating is true.
                if (comboIndex >= buttonCombo.Length)
                {
                    comboIndex = 0;
                    IsAnimating = false;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(keyboard, keyboardPosition, null, Color.White, 0f, keyboardOrigin, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(monitor, monitorPosition, null, Color.White, 0f, monitorOrigin, 1f, SpriteEffects.None, 0f);

            if (IsAnimating)
            {
                if (isWordScreen)
                {
                    spriteBatch.Draw(word, screenPosition, Color.White);
                    // Typed glyphs run left to right fontSpacing pixels apart, so the fourth one
                    // (i = 3) sits 18 pixels right of the start.
                    for (int i = 0; i < comboIndex; i++)
                    {
                        spriteBatch.Draw(fontTextures[fontIndexes[i]], wordFontPosition + new Vector2(i * fontSpacing, 0), Color.White);
                    }
                }
                else
                {
                    spriteBatch.Draw(email, screenPosition, Color.White);
                    for (int i = 0; i < comboIndex; i++)
                    {
                        spriteBatch.Draw(fontTextures[fontIndexes[i]], emailFontPosition + new Vector2(i * fontSpacing, 0), Color.White);
                    }
                }

                // Every button is first drawn dimmed in rows of six: index 7 lands in column 1 of
                // row 1.
                for (int i = 0; i < buttonCombo.Length; i++)
                {
                    spriteBatch.Draw(buttons[buttonCombo[i]], buttonStart + new Vector2(buttonWidth * (i % 6), (i / 6) * buttonHeight), null, new Color(0.6f, 0.6f, 0.6f), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                // The button to press next is drawn again at full brightness over its dimmed copy.
                spriteBatch.Draw(buttons[buttonCombo[comboIndex]], buttonStart + new Vector2(buttonWidth * (comboIndex % 6), (comboIndex / 6) * buttonHeight), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                // Each hand is placed by linear interpolation between its two positions using its
                // percent.
                spriteBatch.Draw(leftHand, Vector2.Lerp(leftPositions[0], leftPositions[1], leftPercent), null, Color.White, 0f, handOrigin, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(rightHand, Vector2.Lerp(rightPositions[0], rightPositions[1], rightPercent), null, Color.White, 0f, handOrigin, 1f, SpriteEffects.None, 0f);
            }
        }

        #endregion

        #region Public Methods

        public void Activate(float time)
        {
            IsAnimating = true;

            comboIndex = 0;

            // A larger time gives a shorter sequence: time 14 gives 18 - 5 = 13 buttons, and time
            // 0 gives 18.
            buttonCombo = new int[(int)(18 - (time / 2.8))];
            fontIndexes = new int[buttonCombo.Length];
            for (int i = 0; i < buttonCombo.Length; i++)
            {
                buttonCombo[i] = RandomHelper.Max(buttons.Length);
                fontIndexes[i] = RandomHelper.Max(fontTextures.Length);
            }

            // The screen, the hands' starting points and their first directions of travel are
            // chosen at random each round.
            isWordScreen = RandomHelper.Next() > 0.5f;

            leftPercent = RandomHelper.Next();
            rightPercent = RandomHelper.Next();
            randomLeft = RandomHelper.Next() * 2 - 1;
            randomRight = RandomHelper.Next() * 2 - 1;
            timeSinceInput = 0;
        }

        #endregion
    }
}
