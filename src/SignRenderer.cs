/*
 * Draws the pen cup on the desk and, during a sign action, the empty cup plus a hand holding the
 * pen. DrawStationary records where the cup sits, and DrawAnimated reuses that spot. If
 * DrawAnimated runs before any stationary draw, deskPosition is still the zero vector.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle {
    public class SignRenderer : ActionRenderer {
        Texture2D penCup;
        Texture2D cupNoPen;
        Texture2D hand;

        Vector2 cupOrigin;
        Vector2 handOrigin;
        Vector2 deskPosition;
        public int EmptyOffset = 4;

        bool hasPosition = false;

        public SignRenderer() { }
        public override void LoadContent(ContentManager content, string prefix) {
            base.LoadContent(content, prefix);

            penCup = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/PenCup", prefix));
            cupNoPen = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/PenCup2", prefix));
            hand = content.Load<Texture2D>(string.Format("Textures/{0}/Hands/Pen", prefix));

            cupOrigin = new Vector2(penCup.Width / 2, penCup.Height / 2);
            // A fixed pivot for the pen hand rather than the texture centre, so position marks
            // that point of the hand.
            handOrigin = new Vector2(53, 115);
        }

        public override void DrawStationary(SpriteBatch spriteBatch, Vector2 position) {
            if (!hasPosition) {
                hasPosition = true;
                // Captured only on the first call and shifted down by EmptyOffset pixels (4 by
                // default); later positions are ignored.
                deskPosition = position + new Vector2(0, EmptyOffset);
            }
            spriteBatch.Draw(penCup, position, null, Color.White, 0, cupOrigin, 1, SpriteEffects.None, 1);
        }

        public override void DrawAnimated(SpriteBatch spriteBatch, Vector2 position, Color color) {
            spriteBatch.Draw(cupNoPen, deskPosition, null, Color.White, 0, cupOrigin, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(hand, position, null, Color.White, 0, handOrigin, 1, SpriteEffects.None, 0);
        }
    }
}
