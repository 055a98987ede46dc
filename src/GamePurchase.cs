/*
 * Shows a full-screen end-of-demo popup that offers the purchase flow. On X it opens the
 * marketplace when the controlling player is signed in and allowed to buy content, shows an error
 * box when that player may not buy, and asks for sign-in when no one is signed in. B clears every
 * screen and opens a fresh main menu. The screen closes itself once the game is no longer in trial
 * mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class GamePurchase : GameScreen
    {
        Texture2D background;

        public GamePurchase()
        {
            IsPopup = true;
        }

        public override void LoadContent()
        {
            background = Content.Load<Texture2D>("Textures/Backgrounds/DemoOver");
        }

        public override void HandleInput(GameTime gameTime)
        {
            if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.X))
            {
                // The signed-in check comes first because the privilege lookup needs a gamer
                // object for the controlling player.
                if (Gamer.SignedInGamers[Input.ControllingPlayer] != null)
                {
                    if (Gamer.SignedInGamers[Input.ControllingPlayer].Privileges.AllowPurchaseContent)
                    {
                        Guide.ShowMarketplace(Input.ControllingPlayer);
                    }
                    else
                    {
                        Guide.BeginShowMessageBox("Error", "Player is unable to purchase content", new string[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                    }
                }
                else
                {
                    // Opens one sign-in pane restricted to online profiles, since marketplace
                    // access needs an online account.
                    Guide.ShowSignIn(1, true);
                }
            }
            else if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.B))
            {
                ScreenManager.RemoveAll();
                ScreenManager.AddScreen(null, new MainMenu());
            }

            // This runs on every input pass, not only after X, so a purchase that ends trial mode
            // closes the popup on the next update.
            if (!Guide.IsTrialMode)
                ExitScreen();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            spriteBatch.End();
        }
    }
}
