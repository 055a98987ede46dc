/*
 * Lets a second controller join before a split-screen game starts. names holds the two display
 * names, null while still unknown, and secondPlayerIndex equals the controlling player until
 * another pad presses A. Each frame HandleInput fills in the names from signed-in profiles or a
 * fixed default, starts Split with the second pad once both are known, and leaves on B, while Draw
 * shows the names and the matching controller pictures.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    /// <summary>
    /// The Ready screen asks for controllers to join play
    /// </summary>
    public class PlayerSelect : GameScreen
    {
        #region Fields
        Texture2D background;
        SpriteFont font;
        List<Texture2D> controllers;
        Vector2 controllerOnePosition,  controllerTwoPosition;
        string[] names;
        PlayerIndex secondPlayerIndex;
        #endregion

        public PlayerSelect()
        {
            IsPopup = true;
        }


        public override void LoadContent()
        {
            font = Content.Load<SpriteFont>("Fonts/largeFont");
            background = Content.Load<Texture2D>("Textures/Backgrounds/PlayerSelect");
            controllers = new List<Texture2D>();
            // Contr1 to Contr4 are added in order so a PlayerIndex cast to int picks its picture:
            // PlayerIndex.One, value 0, gets Contr1.
            for (int i = 1; i <= 4; i++)
                controllers.Add(Content.Load<Texture2D>("Textures/Contr" + i));
            controllerOnePosition = new Vector2(565, 230);
            controllerTwoPosition = new Vector2(565, 356);

            names = new string[2];
            names[0] = null;
            names[1] = null;
            // The controlling player is asked to sign in when no profile is signed in on that pad.
            if (Gamer.SignedInGamers[Input.ControllingPlayer] == null)
                Guide.ShowSignIn(1, false);
            secondPlayerIndex = Input.ControllingPlayer;
        }

        
        public override void HandleInput(GameTime gameTime)
        {
            // Filled on the first frame the controlling player's profile is present, which may
            // come after the sign-in guide closes.
            if (names[0] == null && Gamer.SignedInGamers[Input.ControllingPlayer] != null)
                names[0] = Gamer.SignedInGamers[Input.ControllingPlayer].Gamertag;

            // Player two's name is resolved once, after some other pad has pressed A and the sign-in
            // guide has closed; a profile on that pad gives its gamertag, otherwise the fixed
            // "Player2" is used.
            if (names[1] == null)
            {
                if (secondPlayerIndex != Input.ControllingPlayer && Gamer.SignedInGamers[secondPlayerIndex] != null)
                {
                    names[1] = Gamer.SignedInGamers[secondPlayerIndex].Gamertag;
                }
                else if (secondPlayerIndex != Input.ControllingPlayer)
                {
                    // Stays null while the guide is visible, so this branch runs again next frame
                    // and a profile signed in meanwhile still gives its gamertag.
                    names[1] = Guide.IsVisible ? null : "Player2";
                }
                else if(Input.ButtonPressedAnyone(Buttons.A, out PlayerIndex joined))
                {
                    // If the pad reporting A is the controlling player's own, the index does not
                    // change and the screen keeps waiting for a different pad.
                    secondPlayerIndex = joined;
                    if (secondPlayerIndex != Input.ControllingPlayer && Gamer.SignedInGamers[secondPlayerIndex] == null)
                        Guide.ShowSignIn(1, false);
                }
            }
            else if(names[1] != null && (Input.ButtonPressed(Input.ControllingPlayer, Buttons.A) || Input.ButtonPressed(secondPlayerIndex, Buttons.A)))
            {
                this.ScreenManager.RemoveAll();
                this.ScreenManager.AddScreen(null, new Split(secondPlayerIndex));
            }
            // The second pad's B only counts once it has joined.
            if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.B) || (names[1] != null && Input.ButtonPressed(secondPlayerIndex, Buttons.B)))
            {
                ExitScreen();
            }
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, TransitionWhite);
            if (names[0] != null)
                spriteBatch.DrawString(font, names[0], new Vector2(490, 274), Color.Black);
            spriteBatch.DrawString(font, names[1] != null ? names[1] : "Press A to Login", new Vector2(490, 401), Color.Black);
            spriteBatch.Draw(controllers[(int)Input.ControllingPlayer], controllerOnePosition, Color.White);
            if (names[1] != null)
                spriteBatch.Draw(controllers[(int)secondPlayerIndex], controllerTwoPosition, Color.White);
            spriteBatch.End();
        }
    }
}
