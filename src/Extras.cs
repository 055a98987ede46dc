/*
 * Draws a desk clock whose hour hand sweeps from -2π/3 to upright and whose seconds hand turns
 * twice over fifteen minutes of accumulated update time. LoadContent must run before Update or
 * Draw, because it resets the timer and loads the textures. Draw places all three sprites at one
 * shared position and rotates each hand about its own origin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public class Extras
    {
	    const float clockStart = -2*MathHelper.Pi/3;
		const float clockEnd = 0f;
        private Texture2D clock;
        private Texture2D hour;
        private Texture2D seconds;	// I avoid "second" not because I think there are more than one of them, but because "sec" is a CS abbreviation for "section" and thus should be avoided.

        private Vector2 clockPosition;

        private Vector2 clockOrigin;
        private Vector2 hourOrigin;
        private Vector2 secondsOrigin;

		private float timeSinceStart;

        private float hourRotation;
        private float secondsRotation;

	    public Extras()
	    {
		   
	    }

        public void LoadContent(ContentManager content, string prefix)
        {
			timeSinceStart = 0.0f;
			hourRotation = clockStart;
			secondsRotation = 0.0f;

            clock = content.Load<Texture2D>(String.Format("Textures/{0}/Desk/Clock", prefix));
            hour = content.Load<Texture2D>(String.Format("Textures/{0}/Desk/HourHand", prefix));
            seconds = content.Load<Texture2D>(String.Format("Textures/{0}/Desk/SecondsHand", prefix));

            clockOrigin = new Vector2(clock.Width / 2, clock.Height / 2);
            // Hands pivot horizontally centred and 8 pixels above their bottom edge, so rotating
            // swings the long part around the clock centre.
            hourOrigin = new Vector2(hour.Width / 2, hour.Height - 8);
            secondsOrigin = new Vector2(seconds.Width / 2, seconds.Height - 8);

            clockPosition = new Vector2(850, 125);
        }

		public void Update(float dt)
		{
			timeSinceStart += dt;

			// Both hands take the fraction timeSinceStart / 900 seconds. At 450 s that is 0.5,
			// giving an hour rotation of -π/3 and a seconds rotation of 2π (one full turn). Lerp
			// does not clamp, so both hands keep turning past 900 s.
			hourRotation = MathHelper.Lerp(clockStart, clockEnd, timeSinceStart / (15 * 60));
			secondsRotation = MathHelper.Lerp(0, 2*MathHelper.TwoPi, timeSinceStart / (15 * 60));
		}

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(clock, clockPosition, null, Color.White, 0.0f, clockOrigin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(hour, clockPosition, null, Color.White, hourRotation, hourOrigin, 1f, SpriteEffects.None, 0); // hour hand
            spriteBatch.Draw(seconds, clockPosition, null, Color.White, secondsRotation, secondsOrigin, 1f, SpriteEffects.None, 0); // seconds hand
        }
    }
}
