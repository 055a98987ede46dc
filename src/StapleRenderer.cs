/*
 * Draws the stapler on the desk and animates a staple action in three phases chosen by the public
 * flags and Percent, which are set from outside. First the sheet slides into the stapler, then it
 * rests there, then the stapler is shown pressed down. DrawStationary records the desk and top
 * positions on its first call, and DrawAnimated depends on them. Nothing in this class sets
 * PaperMoving back to true or StaplingDown back to false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle {
    public class StapleRenderer : ActionRenderer {
        Texture2D stapler;
        Texture2D topStaplerNormal;
        Texture2D topStapler;
        Texture2D downStapler;
        Texture2D hand;

        Vector2 origin;
        Vector2 handOrigin;
        Vector2 deskPosition;
        Vector2 topPosition;

        public Vector2 PaperStart;
        public Vector2 PaperEnd;
        public float Percent;
        /// <summary>
        /// Offset from the desk position at which the pressed stapler's top is drawn.
        /// </summary>
        public Vector2 TopOffset;

        bool hasPosition = false;
        public bool PaperMoving = true;
        public bool StaplingDown = false;

        public StapleRenderer() { }
        public override void LoadContent(ContentManager content, string prefix) {
            base.LoadContent(content, prefix);
            stapler = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/Staple", prefix));
            topStaplerNormal = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/StaplerTopNormal", prefix));
            hand = content.Load<Texture2D>(string.Format("Textures/{0}/Hands/Fist",prefix));
            topStapler = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/StaplerDownTop",prefix));
            downStapler = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/StaplerDown",prefix));

            origin = new Vector2(stapler.Width / 2, stapler.Height / 2);
            handOrigin = new Vector2(hand.Width / 2, hand.Height / 2);
        }

        public override void DrawStationary(SpriteBatch spriteBatch, Vector2 position) {
            if (!hasPosition) {
                hasPosition = true;
                deskPosition = position;
                // Captured only on the first call, so if the stapler is later drawn elsewhere the
                // animation still uses these positions.
                topPosition = position + TopOffset;
            }
            spriteBatch.Draw(stapler, position, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);
        }

        public override void DrawAnimated(SpriteBatch spriteBatch, Vector2 position, Color color) {
            if (PaperMoving) {
                spriteBatch.Draw(stapler, deskPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                // The sheet is drawn between the stapler base and its top so it appears inside the
                // stapler. Percent*2 makes it reach the midpoint of PaperStart to PaperEnd at
                // Percent 0.25.
                spriteBatch.Draw(Sheet, Vector2.Lerp(PaperStart, PaperEnd, Percent*2), null, color, 0, SheetOrigin, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(topStaplerNormal, deskPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                // Switched after drawing, so from the next frame the sheet is held at the fixed
                // 0.5 midpoint, which matches the 0.25 cut-over.
                if (Percent > 0.25f) PaperMoving = false;
                
            } else {
                if (!StaplingDown) {
                    spriteBatch.Draw(stapler, deskPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(Sheet, Vector2.Lerp(PaperStart, PaperEnd, 0.5f), null, color, 0, SheetOrigin, 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(topStaplerNormal, deskPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                    // Between Percent 0.25 and 0.4 the stapler stays open. Once Percent passes
                    // 0.4, the pressed sprites are used from the next frame.
                    if (Percent > 0.4f) StaplingDown = true;
                } else {
                    spriteBatch.Draw(downStapler, deskPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(Sheet, Vector2.Lerp(PaperStart, PaperEnd, 0.5f), null, color, 0, SheetOrigin, 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(topStapler, topPosition, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                }
            }
            // The fist is drawn last in every phase so it sits on top.
            spriteBatch.Draw(hand, position, null, Color.White, 0, handOrigin, 1, SpriteEffects.None, 0);
        }
    }
}
