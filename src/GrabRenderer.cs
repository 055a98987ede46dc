/*
 * Draws a grab action as the paper sheet, tinted with the given color, with an untinted hand over
 * it, both centred on TopOfStack offset by position. It does not override DrawStationary, so
 * nothing is drawn when idle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle {
    public class GrabRenderer : ActionRenderer {
        Texture2D hand;

        Vector2 origin;
        
        public GrabRenderer() { }
        public override void LoadContent(ContentManager content, string prefix) {
            base.LoadContent(content, prefix);
            hand = content.Load<Texture2D>(string.Format("Textures/{0}/Hands/Grab", prefix));

            origin = new Vector2(hand.Width / 2, hand.Height / 2);
        }

        public override void DrawAnimated(SpriteBatch spriteBatch, Vector2 position, Color color) {
            spriteBatch.Draw(Sheet, TopOfStack + position, null, color, 0, SheetOrigin, 1, SpriteEffects.None, 0);
            // Drawn second so the hand sits over the sheet.
            spriteBatch.Draw(hand, TopOfStack + position, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
        }
    }
}
