using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    /// <summary>
    /// One desk action: it matches a stick gesture against a stored sequence, then moves along a
    /// cubic Bezier path with eased speed and raises actionEvent when done.
    /// </summary>
    public class Action
    {
        // Our action event, to let everyone know we're done!
        EventHandler<EventArgs> actionEvent;

        // Bezier curve that the action follows.
        BezierCurve bezierCurve;

        // Analog input that the action expects from the player in order to animate.
        List<AnalogLocation> analogStream;

        // Curve that dictates the speed of the action as it progresses along the bezier curve.
        Curve curve;

        // Helpers
        public float Percent;

        /// <summary>
        /// While true, Update advances Percent and Draw uses the animated renderer instead of the
        /// desk sprite.
        /// </summary>
        public bool IsAnimating;
        Vector2 location;

        // This is the renderer responsible for drawing this specific action.
        public ActionRenderer Renderer { get; private set; }

        // Which hand should this action be associated with?
        public ActionHand Hand { get; set; }

        // Length of time it takes to animate the action, in seconds.
        public float TimeToAnimate { get; set; }

        // Name of the action.
        public string Name { get; set; }

        // Color used when drawing the animated action.
        public Color Color { get; set; }

        // If true, the action can be done at any time/in any order (stapling behavior).
        public bool InAnyOrder { get; set; }

        // Where should the action be drawn when it is inactive?
        public Vector2 DeskPosition { get; set; }

        // Name of texture for current hand graphic.
        public string HandTextureName { get; set; }

        // If false, reaching to papers does not include a stack of papers in game.
        public bool HasItem { get; set; }

        /// <summary>
        /// CreateBezierCurve, CreateSpeedCurve and CreateAnalogInput must all run before Update or
        /// CompareInput, which use the curve and stream unguarded.
        /// </summary>
        public Action(EventHandler<EventArgs> actionEvent, ActionRenderer renderer)
        {
            this.actionEvent = actionEvent;

            Renderer = renderer;
            InAnyOrder = false;

            HasItem = true;
            HandTextureName = null;
        }

        public void LoadContent(ContentManager content, string prefix)
        {
            //Load the image for this action.
            Renderer.LoadContent(content, prefix);
        }

        public void CreateBezierCurve(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            bezierCurve = new BezierCurve(p1, p2, p3, p4);
        }

        public void CreateSpeedCurve(params CurveKey[] keys)
        {
            curve = new Curve();

            foreach (CurveKey key in keys)
                curve.Keys.Add(key);

        }//end CreateSpeedCurve()

        /// <summary>
        /// Sum of the expected locations as ints; only filled when InAnyOrder is set before
        /// CreateAnalogInput and it adds to any earlier total if called again.
        /// </summary>
        int sum = 0;
        public void CreateAnalogInput(params AnalogLocation[] locations)
        {
            analogStream = new List<AnalogLocation>();
            analogStream.AddRange(locations);

            // For any-order actions the gesture is reduced to a sum, so any permutation of the
            // same locations matches.
            if (InAnyOrder)
            {
                for (int i = 0; i < locations.Length; i++)
                    sum += (int)locations[i];
            }
        }

        /// <summary>
        /// Compares only the newest analogStream.Count entries from the stick matching Hand, so
        /// older input before the gesture does not block a match.
        /// </summary>
        public bool CompareInput(AnalogInput input)
        {
            // Check if the running input stream from left analog stick is long enough to compare to this action
            if (input.LeftLocations.Count >= analogStream.Count && Hand == ActionHand.Left)
            {
                // A success sets IsAnimating, starting the animation on the next Update.
                if (!InAnyOrder)
                    return CompareInOrder(input.LeftLocations, input);
                else
                    return CompareInAnyOrder(input.LeftLocations, input);
            } // Otherwise check the right analog stick
            else if (input.RightLocations.Count >= analogStream.Count && Hand == ActionHand.Right)
            {
                if (!InAnyOrder)
                    return CompareInOrder(input.RightLocations, input);
                else
                    return CompareInAnyOrder(input.RightLocations, input);
            }

            // False if the history is shorter than the gesture or the Hand has no matching stream.
            return false;
        }

        // We need to compare the input in order.
        bool CompareInOrder(List<AnalogLocation> locations, AnalogInput input)
        {
            // Get the same sized section from the location history
            List<AnalogLocation> section = locations.GetRange(locations.Count - analogStream.Count, analogStream.Count);

            // "Compare" - this is not optimized and could be very slow!
            for (int i = 0; i < analogStream.Count; i++)
                if (section[i] != analogStream[i])
                    return false;

            // Set it off!
            IsAnimating = true;

            return true;
        }

        // We can compare any order.
        bool CompareInAnyOrder(List<AnalogLocation> locations, AnalogInput input)
        {
            // Different multisets can sum alike; with locations 1, 2, 3 as ints, the sequence 2,
            // 2, 2 sums to 6 and would match 1, 2, 3.
            int inputSum = 0;

            // Get the same sized section from the location history
            List<AnalogLocation> section = locations.GetRange(locations.Count - analogStream.Count, analogStream.Count);
            

            // "Compare" - this is not optimized and could be very slow!
            for (int i = 0; i < section.Count; i++)
                inputSum += (int)section[i];

            // The tail length equals analogStream.Count, so only the totals can differ.
            if (inputSum == sum)
            {
                // Set it off!
                IsAnimating = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a match without starting the animation and clears the input on success so the
        /// same gesture is not matched twice.
        /// </summary>
        public bool CompareInputIgnoreAnimating(AnalogInput input)
        {
            // A running action is never matched again until it completes.
            if (IsAnimating)
                return false;

            bool result = false;

            // Check if the running input stream from left analog stick is long enough to compare to this action
            if (input.LeftLocations.Count >= analogStream.Count && Hand == ActionHand.Left)
            {
                if (!InAnyOrder)
                    result = CompareInOrder(input.LeftLocations, input);
                else
                    result = CompareInAnyOrder(input.LeftLocations, input);
            } // Otherwise check the right analog stick
            else if (input.RightLocations.Count >= analogStream.Count && Hand == ActionHand.Right)
            {
                if (!InAnyOrder)
                    result = CompareInOrder(input.RightLocations, input);
                else
                    result = CompareInAnyOrder(input.RightLocations, input);
            }

            // "Immediately" stop animating (will not animate)
            // Hack for stapling, so it can happen out of order.
            if (result)
                input.Reset();

            // Cancels the IsAnimating that a successful compare sets, so matching here never
            // starts the animation.
            IsAnimating = false;

            return result;
        }

        public void Update(float dt, Vector2 topOfStack)
        {
            Renderer.TopOfStack = topOfStack;

            if (IsAnimating)
            {
                // With TimeToAnimate at 0.5 seconds and dt at 1/60, Percent grows about 0.033 per
                // frame and the action ends after 30 frames.
                Percent += (dt / TimeToAnimate);
                // The speed curve maps elapsed fraction to path progress, letting the action ease;
                // Calculate clamps inputs above 1 to the end point.
                location = bezierCurve.Calculate(curve.Evaluate(Percent));

                if (Renderer is StapleRenderer)
                {
                    (Renderer as StapleRenderer).Percent += dt;
                }

                // Completion falls on the first frame past 1, so the last drawn location can
                // overshoot slightly by the curve's value there.
                if (Percent >= 1.0f) // Hack: Ends the action if the timer has been surpassed in the animate method...ideally do this more robustly...
                {
                    Complete();
                }
            }
        }

        /// <summary>
        /// Resets state before firing actionEvent, so a handler that starts the action again begins
        /// from Percent 0.
        /// </summary>
        public void Complete() // Called from update when percent > 1
        {
            if (IsAnimating)
            {
                Percent = 0.0f;
                location = bezierCurve.Calculate(0);
                IsAnimating = false;
                // actionEvent must not be null; it is invoked unchecked with null args.
                actionEvent(this, null);

                // The staple renderer keeps its own timer and flags, reset here so the next staple
                // starts from the top.
                if (Renderer is StapleRenderer)
                {
                    (Renderer as StapleRenderer).Percent = 0.0f;
                    (Renderer as StapleRenderer).PaperMoving = true;
                    (Renderer as StapleRenderer).StaplingDown = false;
                }
            }
        }

        /// <summary>
        /// Inactive actions sit at DeskPosition; animating ones are drawn at the curve location in
        /// Color.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!IsAnimating)
                Renderer.DrawStationary(spriteBatch, DeskPosition);
            else
                Renderer.DrawAnimated(spriteBatch, location, Color);
        }
    }
}
