using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public enum Directions
    {
        Left,
        Right,
        Up,
        Down
    }

    public enum Thumbsticks
    {
        Left,
        Right
    }

    public enum Triggers
    {
        Left,
        Right
    }

    /// <summary>
    /// Input handles keyboard and gamepad input.
    /// </summary>
    public static class Input
    {
        //A constant that defines how many players we allow.
        const int maxPlayers = 4;

        //Sensitivity of the thumbstick and trigger.
        private const float threshold = .7f;

        //Gamepad and keyboard state variables.
        private static GamePadState[] gpStates;
        /// <summary>
        /// Holds last frame's pad states so ButtonPressed and the threshold checks can detect an
        /// edge, true for exactly one frame per press.
        /// </summary>
        private static GamePadState[] prevGpStates;

        private static KeyboardState kbState;
        /// <summary>
        /// Starts as a default state with no keys down, so the first Update only fills kbState and
        /// nothing reads as newly pressed from stale data.
        /// </summary>
        private static KeyboardState prevKbState;

        //True if a specific player is controlling the screen.
        private static bool isControlling = false;

        //The current player only for 1 player or splitscreen.
        private static PlayerIndex controllingPlayer;
        /// <summary>
        /// Only meaningful while isControlling is true; after SetControllingPlayer(null) it keeps
        /// the last player set, which GameOver2p still reads.
        /// </summary>
        public static PlayerIndex ControllingPlayer { get { return controllingPlayer; } private set { controllingPlayer = value; } }

        //This are all the different inputs. Usually these are all you will
        //need to handle in a game and will work for GamePads.
        public static bool MenuUp
        {
            get
            {
                // With a controlling player set, only that pad can move the menu; otherwise the
                // first connected pad that acts wins.
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.DPadUp) || ThumbstickThreshold(ControllingPlayer, Thumbsticks.Left, Directions.Up);

                return ButtonPressedAnyone(Buttons.DPadUp) || ThumbstickThresholdAnyone(Thumbsticks.Left, Directions.Up);
            }
        }
        public static bool MenuDown
        {
            get
            {
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.DPadDown) || ThumbstickThreshold(ControllingPlayer, Thumbsticks.Left, Directions.Down);

                return ButtonPressedAnyone(Buttons.DPadDown) || ThumbstickThresholdAnyone(Thumbsticks.Left, Directions.Down);
            }
        }
        public static bool MenuLeft
        {
            get
            {
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.DPadLeft) || ThumbstickThreshold(ControllingPlayer, Thumbsticks.Left, Directions.Left);

                return ButtonPressedAnyone(Buttons.DPadLeft) || ThumbstickThresholdAnyone(Thumbsticks.Left, Directions.Left);
            }
        }
        public static bool MenuRight
        {
            get
            {
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.DPadRight) || ThumbstickThreshold(ControllingPlayer, Thumbsticks.Left, Directions.Right);

                return ButtonPressedAnyone(Buttons.DPadRight) || ThumbstickThresholdAnyone(Thumbsticks.Left, Directions.Right);
            }
        }
        /// <summary>
        /// Both A and Start select, so either fires the entry once per press.
        /// </summary>
        public static bool MenuSelect
        {
            get
            {
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.A) || ButtonPressed(ControllingPlayer, Buttons.Start);

                return ButtonPressedAnyone(Buttons.A) ||
               ButtonPressedAnyone(Buttons.Start);
            }
        }
        /// <summary>
        /// B and Back both cancel; MainMenu maps cancel to returning to the title.
        /// </summary>
        public static bool MenuCancel
        {
            get
            {
                if (isControlling)
                    return ButtonPressed(ControllingPlayer, Buttons.B) || ButtonPressed(ControllingPlayer, Buttons.Back);
                return ButtonPressedAnyone(Buttons.B) || ButtonPressedAnyone(Buttons.Back);
            }
        }

        /// <summary>
        /// Null means any connected pad may drive menus; a value locks menu input to that pad only.
        /// </summary>
        public static void SetControllingPlayer(PlayerIndex? playerIndex)
        {
            // If we have a specific player, then we are controlling a 
            // 1 player screen or a spliscreen.
            if (playerIndex != null)
            {
                ControllingPlayer = playerIndex.Value;
                isControlling = true;
            }
            else	// If we have no specific player, then we are not controlling anyone.
            {
                isControlling = false;
            }
        }

        /// <summary>
        /// Must run before Update or any query, since every array access here assumes both arrays
        /// exist with maxPlayers entries.
        /// </summary>
        public static void Initialize()
        {
            //Make our array of states.
            gpStates = new GamePadState[maxPlayers];
            prevGpStates = new GamePadState[maxPlayers];

        }//end Initialize()


        /// <summary>
        /// Required update method for input in the game. Call this before any other updates.
        /// </summary>
        public static void Update()
        {
            // PlayerIndex One to Four map to 0 to 3, so maxPlayers must not exceed 4 or the cast
            // gives an invalid PlayerIndex.
            for (int i = 0; i < maxPlayers; i++)
            {
                // Copy the old state before reading the new one; swapping this order would make
                // current and previous equal and no press would ever register.
                prevGpStates[i] = gpStates[i];
                gpStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            prevKbState = kbState;
            kbState = Keyboard.GetState();

        }//end Update()

        //This will check to make sure the gamepad type is an xbox controller.
        private static bool CheckGamePadType(PlayerIndex playerIndex)
        {
            // A pad that is not connected reports no usable type, so this doubles as a connection
            // check for the "Anyone" loops.
            GamePadType gpt = GamePad.GetCapabilities(playerIndex).GamePadType;

            return (gpt == GamePadType.GamePad || gpt == GamePadType.ArcadeStick || gpt == GamePadType.BigButtonPad);

        }//end CheckGamePadType()


        /// <summary>
        /// Indicates whether a key is currently being held.
        /// </summary>
        /// <param name="key">The key to check for.</param>
        /// <returns>True if down, false otherwise.</returns>
        public static bool KeyDown(Keys key)
        {
            // Level check: true every frame the key is held, unlike KeyPressed.
            return kbState.IsKeyDown(key);

        }//end KeyDown()


        /// <summary>
        /// Indicates whether a key was just pressed. This will mean the
        /// key was released in the last state and down in this state.
        /// </summary>
        /// <param name="key">The key to check for.</param>
        /// <returns>True if down and the last state is up, false otherwise.</returns>
        public static bool KeyPressed(Keys key)
        {
            //Make sure we are checking for a game pad.
            CheckGamePadType(PlayerIndex.One);

            // The CheckGamePadType result above is discarded and has no effect on this return.
            return (kbState.IsKeyDown(key) && prevKbState.IsKeyUp(key));

        }//end KeyPressed()


        /// <summary>
        /// Checks to see if a button is currently down.
        /// </summary>
        /// <param name="playerIndex">What player we are checking for.</param>
        /// <param name="button">What button are we checking for.</param>
        /// <returns>True if the button is currently pressed.</returns>
        public static bool ButtonDown(PlayerIndex playerIndex, Buttons button)
        {
            // Throws if Initialize has not run, since the state arrays are still null.
            return gpStates[(int)playerIndex].IsButtonDown(button);

        }//end ButtonDown()


        /// <summary>
        /// Checks to see if a button was just pressed. Just Pressed is when the button was off
        /// last state, but is pressed this state.
        /// </summary>
        /// <param name="playerIndex">What player we are checking for.</param>
        /// <param name="button">What button we are checking for.</param>
        /// <returns>True if the button was just pressed.</returns>
        public static bool ButtonPressed(PlayerIndex playerIndex, Buttons button)
        {
            // Edge check: a held button is true only on the first frame, so holding A does not
            // repeat a selection.
            return (gpStates[(int)playerIndex].IsButtonDown(button) && prevGpStates[(int)playerIndex].IsButtonUp(button));

        }//end ButtonPressed()


        /// <summary>
        /// Scans pads in index order and reports the lowest index that pressed; playerIndex is One
        /// when nothing was pressed, so check the return value first.
        /// </summary>
        public static bool ButtonPressedAnyone(Buttons button, out PlayerIndex playerIndex)
        {
            // Default.
            playerIndex = PlayerIndex.One;

            for (int i = 0; i < maxPlayers; i++)
            {
                //Check connected.
                if (!CheckGamePadType((PlayerIndex)i))
                    continue;

                // Pads that fail the type check are skipped even if their state shows a press.
                if (gpStates[i].IsButtonDown(button) && prevGpStates[i].IsButtonUp(button))
                {
                    playerIndex = (PlayerIndex)i;

                    return true;
                }

            }

            //If there was no input.
            return false;

        }//end ButtonPressedAnyone()

        // Version for if we don't care 
        public static bool ButtonPressedAnyone(Buttons button)
        {
            for (int i = 0; i < maxPlayers; i++)
            {
                //Check connected.
                if (!CheckGamePadType((PlayerIndex)i))
                    continue;

                if (gpStates[i].IsButtonDown(button) && prevGpStates[i].IsButtonUp(button))
                {
                    return true;
                }
            }

            return false;
        }//end ButtonPressedAnyone()

        /// <summary>
        /// Fires only when the stick crosses the threshold this frame, so holding it at full tilt
        /// moves a menu one step, not one per frame.
        /// </summary>
        public static bool ThumbstickThreshold(PlayerIndex playerIndex, Thumbsticks thumbstick, Directions direction)
        {
            // Starts with the left thumbstick.
            Vector2 thumbPos = Thumbstick(playerIndex, thumbstick);
            // Previous position is taken from the same stick as the current one, left by default
            // and swapped for the right below.
            Vector2 prevThumbPos = prevGpStates[(int)playerIndex].ThumbSticks.Left;

            // Correct for right thumbstick if necessary.
            if (thumbstick == Thumbsticks.Right)
                prevThumbPos = prevGpStates[(int)playerIndex].ThumbSticks.Right;

            // Correct for -x or -y direction.
            if (direction == Directions.Left || direction == Directions.Down)
            {
                // Negating both vectors lets one "greater than threshold" test cover left and
                // down; for example X = -0.8 becomes 0.8, which passes 0.7.
                thumbPos *= -1;
                prevThumbPos *= -1;
            }

            //Check direction.
            if (direction == Directions.Left || direction == Directions.Right)
                return (thumbPos.X > threshold && prevThumbPos.X <= threshold);
            else
                return (thumbPos.Y > threshold && prevThumbPos.Y <= threshold);

        }//end ThumbstickThreshold()


        /// <summary>
        /// Same edge test as ThumbstickThreshold, run over every connected pad, returning on the
        /// first pad that crosses.
        /// </summary>
        public static bool ThumbstickThresholdAnyone(Thumbsticks stick, Directions direction)
        {
            bool thumbResult = false;

            // For each player on the current device.
            for (int i = 0; i < maxPlayers; i++)
            {
                //Check connected.
                if (!CheckGamePadType((PlayerIndex)i))
                    continue;

                Vector2 thumbPos = Thumbstick((PlayerIndex)i, stick);
                // Previous position comes from the same stick as thumbPos, left by default.
                Vector2 prevThumbPos = prevGpStates[i].ThumbSticks.Left;

                // Correct for right thumbstick if necessary.
                if (stick == Thumbsticks.Right)
                    prevThumbPos = prevGpStates[i].ThumbSticks.Right;

                // Correct for -x or -y direction.
                if (direction == Directions.Left || direction == Directions.Down)
                {
                    thumbPos *= -1;
                    prevThumbPos *= -1;
                }

                //Check direction.
                if (direction == Directions.Left || direction == Directions.Right)
                    thumbResult = (thumbPos.X > threshold && prevThumbPos.X <= threshold);
                else
                    thumbResult = (thumbPos.Y > threshold && prevThumbPos.Y <= threshold);

                if (thumbResult)
                    return thumbResult;
            }

            return false;

        }//end ThumbstickThresholdAnyone()

        /// <summary>
        /// Gets the current position of a thumbstick.
        /// </summary>
        /// <param name="playerIndex">What player is it to check.</param>
        /// <param name="thumbstick">Which stick are we checking.</param>
        /// <returns>The position of the thumbstick.</returns>
        public static Vector2 Thumbstick(PlayerIndex playerIndex, Thumbsticks thumbstick)
        {
            // Default to the left thumbstick.
            Vector2 vector = gpStates[(int)playerIndex].ThumbSticks.Left;

            // Correct if its the right thumbstick.
            if (thumbstick == Thumbsticks.Right)
                vector = gpStates[(int)playerIndex].ThumbSticks.Right;

            // Raw position in -1 to 1 on each axis with no edge test; callers wanting one-shot
            // behaviour should use the threshold versions.
            return vector;

        }//end Thumbstick()


        /// <summary>
        /// Checks to see if the thumbstick is past threshhold and was not last state.
        /// </summary>
        /// <param name="playerIndex">What index are we checking for.</param>
        /// <param name="thumbstick">What thumbstick are we checking for.</param>
        /// <returns>A Vector if past threshold, Zero if not.</returns>
        public static Vector2 ThumbstickThreshold(PlayerIndex playerIndex, Thumbsticks thumbstick)
        {
            //Check the left thumb stick.
            if (thumbstick == Thumbsticks.Left)
            {
                Vector2 current = gpStates[(int)playerIndex].ThumbSticks.Left;
                Vector2 previous = prevGpStates[(int)playerIndex].ThumbSticks.Left;

                // Compares squared lengths to skip a square root; 0.7 squared is 0.49, so a push
                // of (0.5, 0.5), length squared 0.5, counts as past.
                if (current.LengthSquared() > threshold * threshold && previous.LengthSquared() < threshold * threshold)
                {
                    // Returns the full current vector so the caller gets the direction, not only a
                    // flag.
                    return current;
                }
            }
            else //Check the right thumb stick.
            {
                Vector2 current = gpStates[(int)playerIndex].ThumbSticks.Right;
                Vector2 previous = prevGpStates[(int)playerIndex].ThumbSticks.Right;

                if (current.LengthSquared() > threshold * threshold && previous.LengthSquared() < threshold * threshold)
                {
                    return current;
                }
            }

            //If not past threshold.
            return Vector2.Zero;

        }//ThumbstickThreshold()


        /// <summary>
        /// Check to see if a trigger is past threshold and was not last state.
        /// </summary>
        /// <param name="playerIndex">What index we are checking for.</param>
        /// <param name="trigger">What trigger are we checking against.</param>
        /// <returns>True if past threshold and was not last state.</returns>
        public static bool TriggerThreshold(PlayerIndex playerIndex, Triggers trigger)
        {
            if (trigger == Triggers.Left)
            {
                // Uses >= here while the stick checks use >, so a trigger resting exactly at 0.7
                // counts as pressed.
                return (gpStates[(int)playerIndex].Triggers.Left >= threshold &&
                    prevGpStates[(int)playerIndex].Triggers.Left < threshold);
            }
            else
            {
                return (gpStates[(int)playerIndex].Triggers.Right >= threshold &&
                 prevGpStates[(int)playerIndex].Triggers.Right < threshold);
            }

        }//end TriggerThreshold()


        /// <summary>
        /// Watches and returns the float value of the trigger.
        /// </summary>
        /// <param name="playerIndex">What player are we checking.</param>
        /// <param name="trigger">What trigger are we checking.</param>
        /// <returns>The float value of the trigger.</returns>
        public static float Trigger(PlayerIndex playerIndex, Triggers trigger)
        {
            // Trigger value is 0 when released and 1 when fully pulled.
            if (trigger == Triggers.Left)
                return gpStates[(int)playerIndex].Triggers.Left;
            else
                return gpStates[(int)playerIndex].Triggers.Right;

        }//end Trigger()


        /// <summary>
        /// Used to indicate whether a gamepad has been disconnected.
        /// </summary>
        /// <returns>True if the gamepad has been disconnected, false otherwise.</returns>
        public static bool Disconnected(PlayerIndex playerIndex)
        {
            // True only on the frame the connection drops; later frames return false because both
            // states read disconnected.
            return (prevGpStates[(int)playerIndex].IsConnected && !gpStates[(int)playerIndex].IsConnected);

        }//end Disconnected()

    }//end CLASS Input

}//end NAMESPACE Cubicle
