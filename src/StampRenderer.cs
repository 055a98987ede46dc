/*
 * Draws the stamp on the desk when idle and only the stamping hand during an action. Neither draw
 * uses the color argument, and the sheet loaded by the base class is not drawn here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle {
    public class StampRenderer : ActionRenderer {
        Texture2D stamp;
        Texture2D stampHand;

        Vector2 stampOrigin;
        Vector2 handOrigin;

        public StampRenderer() { }
        public override void LoadContent(ContentManager content, string prefix) {
            base.LoadContent(content, prefix);
            stamp = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/Stamp", prefix));
            stampHand = content.Load<Texture2D>(string.Format("Textures/{0}/Hands/Stamp", prefix));

            stampOrigin = new Vector2(stamp.Width / 2, stamp.Height / 2);
            // Both origins are integer-floored texture centres, so the given position is where
            // each image is centred.
            handOrigin = new Vector2(stampHand.Width / 2, stampHand.Height / 2);
        }

        public override void DrawStationary(SpriteBatch spriteBatch, Vector2 position) {
            spriteBatch.Draw(stamp, position, null, Color.White, 0, stampOrigin, 1, SpriteEffects.None, 0);
        }

        public override void DrawAnimated(SpriteBatch spriteBatch, Vector2 position, Color color) {
            spriteBatch.Draw(stampHand, position, null, Color.White, 0, handOrigin, 1, SpriteEffects.None, 0);
        }
    }
}
