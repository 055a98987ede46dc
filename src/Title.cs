/*
 * Title screen that shows the logo and a start prompt and waits for any controller. The first pad
 * to press A or Start becomes the controlling player, then the options are initialized and the
 * main menu is added.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class Title : GameScreen
    {
        #region Variables

        Texture2D logo;
        Vector2 logoPosition;

        Texture2D start;
        Vector2 startPosition;

        #endregion

        #region Public Constructor

        public Title()
        {
            
        }

        #endregion

        #region LoadContent

        public override void LoadContent()
        {
            logo = Content.Load<Texture2D>("Textures/CubeLogo");
            start = Content.Load<Texture2D>("Textures/PressStart");

            // The logo is centred on the screen; the prompt is centred horizontally with its
            // bottom edge on the safe area's bottom.
            logoPosition = BaseGame.Center - logo.Center();
            startPosition = new Vector2(BaseGame.Center.X - start.Width / 2, BaseGame.SafeArea.Bottom - start.Height);

            // Clearing the controlling player lets any pad claim control from this screen.
            Input.SetControllingPlayer(null);
        }

        #endregion

        #region HandleInput

        public override void HandleInput(GameTime gameTime)
        {
            PlayerIndex index;

            // The out parameter names the pad that pressed, and A is checked before Start.
            if (Input.ButtonPressedAnyone(Buttons.A, out index) ||
                Input.ButtonPressedAnyone(Buttons.Start, out index))
            {
                Input.SetControllingPlayer(index);
                Options.Initialize();

                ScreenManager.AddScreen(this, new MainMenu());
            }
        }

        #endregion

        #region Draw

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(logo, logoPosition, Color.White);
            spriteBatch.Draw(start, startPosition, Color.White);

            spriteBatch.End();
        }

        #endregion
    }
}
