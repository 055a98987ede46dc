/*
 * Shows the two-player result popup, naming the winner and the loser by gamertag when signed in,
 * otherwise by fixed player labels. The constructor decides the outcome and the draw flag, which
 * LoadContent then uses to choose the background. In HandleInput, either player can restart split
 * screen with A or Start, or return to the main menu with B, and every screen is removed first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class GameOver2p : GameScreen
    {
        string winner;
        string loser;
        SpriteFont font;
        Texture2D background;

        Vector2 winnerPosition;
        Vector2 loserPosition;

        PlayerIndex secondIndex;

		bool isDraw = false;

        public GameOver2p(Player player1, Player player2)
            {
                // This screen is a popup.
                IsPopup = true;

                // The first name is looked up by whoever Input currently marks as controlling, not
                // by player1's own index. The second name comes from player2's index.
                string p1Tag = (Gamer.SignedInGamers[Input.ControllingPlayer] != null) ? Gamer.SignedInGamers[Input.ControllingPlayer].Gamertag : "Player1";
                string p2Tag = (Gamer.SignedInGamers[player2.PlayerIndex] != null) ? Gamer.SignedInGamers[player2.PlayerIndex].Gamertag : "Player2";
                // When both players lost, the names keep player1-first order and isDraw selects
                // the other background.
                if (player2.HasLost && player1.HasLost)
                {
                    winner = p1Tag;
                    loser = p2Tag;
                
                    isDraw = true;
                }
                else if (player1.HasLost)
                {
                    winner = p2Tag;
                    loser = p1Tag;
                }
                else
                {
                    winner = p1Tag;
                    loser = p2Tag;
                }

                // Kept so HandleInput can poll the second pad and start the new split screen for
                // the same second player.
                secondIndex = player2.PlayerIndex;
            }

            public override void LoadContent()
            {
                font = Content.Load<SpriteFont>("Fonts/mediumFont");
                winnerPosition = new Vector2(564, 307);
                loserPosition = new Vector2(564, 352);

				// The background depends on isDraw, so the constructor must have set it before
				// content loads.
				if(!isDraw)
	                background = Content.Load<Texture2D>("Textures/Backgrounds/GameOver2p");
				else
					background = Content.Load<Texture2D>("Textures/Backgrounds/GameOver2pLosers");

            }

            public override void HandleInput(GameTime gameTime)
            {
                if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.Start) || Input.ButtonPressed(Input.ControllingPlayer, Buttons.A) || Input.ButtonPressed(secondIndex, Buttons.A) || Input.ButtonPressed(secondIndex, Buttons.Start))
                {
                    ScreenManager.RemoveAll();
                    ScreenManager.AddScreen(null, new Split(secondIndex));
                }
                else if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.B) || Input.ButtonPressed(secondIndex, Buttons.B))
                {
                    ScreenManager.RemoveAll();
                    ScreenManager.AddScreen(null, new MainMenu());
                }
            }

            public override void Draw(SpriteBatch spriteBatch)
            {
                spriteBatch.Begin();

                spriteBatch.Draw(background, Vector2.Zero, Color.White);

                spriteBatch.DrawString(font, winner, winnerPosition, Color.Black);
                spriteBatch.DrawString(font, loser, loserPosition, Color.Black);

                spriteBatch.End();
            }
        
    
    }//end CLASS
}//end NAMESPACE
