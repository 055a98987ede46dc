/*
 * Turns each thumbstick's motion into a short history of flicks in four directions, with one list
 * per stick. Update runs once per frame with the elapsed seconds. It classifies both sticks and
 * appends a direction only when it is not None and differs from that stick's last entry. It clears
 * both lists after more than 0.3 seconds with no new entry, and callers read the lists between
 * updates.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cubicle
{
    public class AnalogInput
    {
        #region Fields

        private List<AnalogLocation> leftLocations;
        private List<AnalogLocation> rightLocations;

        /// <summary>
        /// A direction needs the main axis past greater and the cross axis strictly within plus or
        /// minus lesser: (-0.9, 0.1) gives Left, while (-0.9, 0.3) or (0.7, 0.7) gives None.
        /// </summary>
        private const float lesser = 0.2f;
        private const float greater = 0.8f;

        private PlayerIndex playerIndex;
        private float timeSinceLastInput;

        #endregion

        #region Properties

        public List<AnalogLocation> LeftLocations
        {
            get { return leftLocations; }
            private set { leftLocations = value; }
        }

        public List<AnalogLocation> RightLocations
        {
            get { return rightLocations; }
            private set { rightLocations = value; }
        }

        #endregion

        #region Constructor

        public AnalogInput(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            timeSinceLastInput = 0;

            LeftLocations = new List<AnalogLocation>();
            RightLocations = new List<AnalogLocation>();
        }

        #endregion

        #region Update

        public void Update(float dt)
        {
            timeSinceLastInput += dt;

            AnalogLocation locationToAdd;

            // The timeout is checked before the sticks are read, so a flick after a pause starts a
            // fresh list; the one timer is shared, so input on either stick keeps both lists
            // alive.
            if (timeSinceLastInput > 0.3f && (LeftLocations.Count > 0 || RightLocations.Count > 0))
                Reset();

            locationToAdd = ProcessThumbstick(Input.Thumbstick(playerIndex, Thumbsticks.Left));
            if (locationToAdd != AnalogLocation.None)
            {
                // Holding a stick adds its direction once; since None is never stored, centring
                // the stick and flicking the same way again adds nothing either.
                if (LeftLocations.Count == 0 ||
                    locationToAdd != LeftLocations.Last())
                {
                    LeftLocations.Add(locationToAdd);
                    timeSinceLastInput = 0;
                }
            }

            locationToAdd = ProcessThumbstick(Input.Thumbstick(playerIndex, Thumbsticks.Right));
            if (locationToAdd != AnalogLocation.None)
            {
                if (RightLocations.Count == 0 ||
                    locationToAdd != RightLocations.Last())
                {
                    RightLocations.Add(locationToAdd);
                    timeSinceLastInput = 0;
                }
            }
        }

        private AnalogLocation ProcessThumbstick(Vector2 thumb)
        {
            if (thumb.X < -greater && thumb.Y > -lesser && thumb.Y < lesser)
                return AnalogLocation.Left;
            if (thumb.X > greater && thumb.Y > -lesser && thumb.Y < lesser)
                return AnalogLocation.Right;
            if (thumb.Y > greater && thumb.X > -lesser && thumb.X < lesser)
                return AnalogLocation.Up;
            if (thumb.Y < -greater && thumb.X > -lesser && thumb.X < lesser)
                return AnalogLocation.Down;

            return AnalogLocation.None;
        }

        #endregion

        #region Public Methods

        public void Reset()
        {
            LeftLocations.Clear();
            RightLocations.Clear();
        }

        #endregion
    }
}
