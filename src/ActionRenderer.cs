/*
 * Base class for the desk action renderers: LoadContent loads a paper sheet texture and centres
 * its origin. Subclasses override the two draw hooks, which draw nothing here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle {
    public class ActionRenderer {
        public Texture2D Sheet;
        public Vector2 TopOfStack { get; set; }
        public Vector2 SheetOrigin;
        public Texture2D Header;
        public Vector2 HeaderOffset;

        public ActionRenderer() { }
        public virtual void LoadContent(ContentManager content, string prefix) {
            Sheet = content.Load<Texture2D>(string.Format("Textures/{0}/Desk/Sheet",prefix));
            // Integer division floors the centre, so a 65-pixel-wide sheet gets an x origin of 32.
            SheetOrigin = new Vector2(Sheet.Width / 2, Sheet.Height / 2);
        }

        public virtual void DrawStationary(SpriteBatch spriteBatch, Vector2 position) { }
        public virtual void DrawAnimated(SpriteBatch spriteBatch, Vector2 position, Color color) { }
    }
}
