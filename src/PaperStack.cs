/*
 * Models one player's paper pile and the queue of tasks its sheets carry, and draws the pile, the
 * desk sheet and the task icons. The sheets near the top take the color of their Action in
 * currentActions, whose front entry is the sheet being worked on. A non-shred sheet must first be
 * grabbed from the pile onto the desk (isOnStack false) before its own action applies. Callers
 * test input with CompareInput and WrongAction, then pass the matched action to Complete, which
 * advances the queue and lowers PaperCount. Load must run before any other member, because it
 * creates the lists, the random source, the positions and the textures. AddAction adds used
 * actions until there are four, and after that it recolors one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Cubicle
{
    public class PaperStack
    {
        /// <summary>
        /// Number of sheets a pile holds after Load.
        /// </summary>
        public const int PaperStackStart = 60;
        /// <summary>
        /// Sheets added by each AddPaper call.
        /// </summary>
        public const int PaperGain = 16;
        /// <summary>
        /// Sheets with an index at or below this stand in a straight column and higher ones sway
        /// sideways; the sway phase advances only while PaperCount exceeds it.
        /// </summary>
        public const int MinSway = 70;
        public const int MaxPaper = 100;

        /// <summary>
        /// AddAction brings indexes 0 to 3 into play in this order; grab is reached only by name
        /// and never joins usedActions, so it needs no icon.
        /// </summary>
        public static string[] ActionNames = { "shred", "staple", "stamp", "sign", "grab" };
        /// <summary>
        /// There are seven colors and usedColors holds at most four, so a free color always remains
        /// when AddAction searches for one.
        /// </summary>
        public static Color[] PaperColors = new Color[] { Color.Red, Color.Blue, Color.Yellow, Color.Green, Color.Orange, Color.Purple, Color.HotPink };

        /// <summary>
        /// Number of top sheets tinted by task: the top one and the two beneath it, which read
        /// currentActions indexes 0 to 2.
        /// </summary>
        private const int papersToDisplay = 3;

        /// <summary>
        /// Task queue with the front first. One Action object can appear several times, and its
        /// Color is shared by every sheet that refers to it. Load fills four entries and Complete
        /// refills to three, which DrawPaper relies on when it reads index 2.
        /// </summary>
        private List<Action> currentActions;
        private List<int> paperIndexes;

        private Texture2D[] headerPaper;
        private Texture2D header;
        private Vector2 headerOffset;
        /// <summary>
        /// Action whose icon the large bubble shows; set by AddAction.
        /// </summary>
        private Action mostRecentAction;
        private Dictionary<string, Action> actions;
        private Dictionary<string, Texture2D> icons;
        /// <summary>
        /// Colors currently assigned to usedActions, one per action; AddAction keeps the two lists
        /// in step.
        /// </summary>
        private List<Color> usedColors;
        /// <summary>
        /// Actions in play, at most four, each with its own color.
        /// </summary>
        private List<Action> usedActions;
        private Random random;
        /// <summary>
        /// True while the front sheet still lies on the pile; Complete sets it false once that
        /// sheet has been grabbed onto the desk.
        /// </summary>
        private bool isOnStack = true;
        /// <summary>
        /// Pixels the speech-bubble texture is shifted left of the large bubble: 7 with small
        /// textures and 8 with large ones.
        /// </summary>
        private int textureDifference = 7;

        private Texture2D bubbleSpeech;
        private Texture2D bubbleSmall;
        private Texture2D bubbleLarge;
        private Vector2 smallOrigin;
        private Vector2 largeOrigin;
        /// <summary>
        /// Slot of the small bubble for each used action, by index in usedActions.
        /// </summary>
        private Vector2[] bubblePositions;
        private Vector2 largeBubblePosition;

        private bool bubbleEnabled;
        /// <summary>
        /// Counts down from 1 after EnableSpeechBubble and hides the large bubble once it drops
        /// below 0; while it is above 0.95 the speech texture is used instead.
        /// </summary>
        private float bubbleAlpha;

        private Texture2D paper;
        private Vector2 origin;
        private Vector2 paperStart;
        private Vector2 paperDeskPosition;
        public int PaperCount;
        /// <summary>
        /// Vertical pixels between stacked sheets.
        /// </summary>
        private int paperOffset;
        /// <summary>
        /// Sway phase in radians, advanced while drawing, so the sway moves from frame to frame.
        /// </summary>
        private float sin;

        /// <summary>
        /// Screen position of the top sheet, refreshed only by DrawPaper while that sheet is on the
        /// pile and not animating.
        /// </summary>
        public Vector2 TopOfStack;

        public bool AllActionsLoaded { get { return usedActions.Count == 4; } }

        /// <summary>
        /// A non-shred sheet still on the pile requires grab, tinted with that sheet's color so the
        /// two match. Shred works directly on the pile, and once a sheet is grabbed its own action
        /// is returned. Each read that returns grab rewrites grab's Color in the shared actions
        /// dictionary.
        /// </summary>
        public Action CurrentAction
        {
            get
            {
                if (currentActions[0].Name != "shred" && isOnStack)
                {
                    actions["grab"].Color = currentActions[0].Color;
                    return actions["grab"];
                }
                return currentActions[0];
            }
        }

        public PaperStack(Dictionary<string,Action> actions)
        {
            this.actions = actions;
        }

        /// <summary>
        /// Starts with shred and staple in the first two colors. Top and Bottom use small textures
        /// and their own screen positions, and any other type uses large textures. The staple
        /// renderer's PaperStart is set to the desk position for every type, so the stapling
        /// animation begins at the desk sheet.
        /// </summary>
        public void Load(ContentManager content, PlayerType type)
        {
            random = new Random();

            usedActions = new List<Action>();
            usedColors = new List<Color>();

            currentActions = new List<Action>();
            paperIndexes = new List<int>();

            usedActions.Add(actions[ActionNames[0]]);
            usedColors.Add(PaperColors[0]);

            usedActions.Add(actions[ActionNames[1]]);
            usedColors.Add(PaperColors[1]);

            usedActions[0].Color = PaperColors[0];
            usedActions[1].Color = PaperColors[1];

            currentActions.Add(usedActions[0]);
            currentActions.Add(usedActions[1]);
            // The two extra queue entries are random picks between shred and staple, so the queue
            // may repeat an action.
            currentActions.Add(usedActions[random.Next(usedActions.Count)]);
            currentActions.Add(usedActions[random.Next(usedActions.Count)]);
            paperIndexes.Add(RandomHelper.Range(1, 4));
            paperIndexes.Add(RandomHelper.Range(1, 4));

            bubblePositions = new Vector2[4];
            headerPaper = new Texture2D[4];
            if (type == PlayerType.Top)
            {
                LoadSmallTextures(content);
                paperStart = new Vector2(822, 292);
                paperDeskPosition = new Vector2(602, 312);
                paperOffset = 2;
                bubblePositions[0] = new Vector2(285, 76);
                bubblePositions[1] = new Vector2(365, 76);
                bubblePositions[2] = new Vector2(445, 76);
                bubblePositions[3] = new Vector2(525, 76);
                largeBubblePosition = new Vector2(182, 67);
            }
            else if (type == PlayerType.Bottom)
            {
                LoadSmallTextures(content);
                paperStart = new Vector2(1094, 647);
                paperDeskPosition = new Vector2(872, 662);
                paperOffset = 2;
                bubblePositions[0] = new Vector2(555, 428);
                bubblePositions[1] = new Vector2(635, 428);
                bubblePositions[2] = new Vector2(715, 428);
                bubblePositions[3] = new Vector2(795, 428);
                largeBubblePosition = new Vector2(450, 417);
            }
            else
            {
                paperStart = new Vector2(1055, 466);
                paperDeskPosition = new Vector2(758, 477);
                paperOffset = 2;
                bubblePositions[0] = new Vector2(400, 85);
                bubblePositions[1] = new Vector2(490, 85);
                bubblePositions[2] = new Vector2(580, 85);
                bubblePositions[3] = new Vector2(670, 85);
                largeBubblePosition = new Vector2(270, 100);
                textureDifference = 8;
                (actions["staple"].Renderer as StapleRenderer).PaperEnd = new Vector2(750, 400);
                paper = content.Load<Texture2D>("Textures/Large/Desk/Sheet");
                // Sheets are drawn centered on their positions, and this origin is also used for
                // the desk sheet.
                origin = new Vector2(paper.Width / 2, paper.Height / 2);
                PaperCount = PaperStackStart;
                icons = new Dictionary<string, Texture2D>();
                icons.Add("shredLarge", content.Load<Texture2D>("Textures/Large/Icons/Shred_Large"));
                icons.Add("shredSmall", content.Load<Texture2D>("Textures/Large/Icons/Shred_Small"));
                icons.Add("signLarge", content.Load<Texture2D>("Textures/Large/Icons/Sign_Large"));
                icons.Add("signSmall", content.Load<Texture2D>("Textures/Large/Icons/Sign_Small"));
                icons.Add("stampLarge", content.Load<Texture2D>("Textures/Large/Icons/Stamp_Large"));
                icons.Add("stampSmall", content.Load<Texture2D>("Textures/Large/Icons/Stamp_Small"));
                icons.Add("stapleLarge", content.Load<Texture2D>("Textures/Large/Icons/Stapler_Large"));
                icons.Add("stapleSmall", content.Load<Texture2D>("Textures/Large/Icons/Stapler_Small"));
                bubbleSmall = content.Load<Texture2D>("Textures/Large/Icons/BubbleSmall");
                bubbleLarge = content.Load<Texture2D>("Textures/Large/Icons/BubbleLarge");
                bubbleSpeech = content.Load<Texture2D>("Textures/Large/Icons/BubbleSpeech");
                smallOrigin = new Vector2(bubbleSmall.Width / 2, bubbleSmall.Height / 2);
                largeOrigin = new Vector2(bubbleLarge.Width / 2, bubbleLarge.Height / 2);
                header = content.Load<Texture2D>("Textures/Large/Desk/Header");
                // Sheet1 to Sheet4 fill headerPaper indexes 0 to 3.
                for (int i = 1; i <= 4; i++)
                    headerPaper[i - 1] = content.Load<Texture2D>("Textures/Large/Desk/Sheet" + i);
                headerOffset = new Vector2(-70, -40);
            }
            (actions["staple"].Renderer as StapleRenderer).PaperStart = paperDeskPosition;
        }

        /// <summary>
        /// Loads the small-size sheet, icons and bubbles and resets PaperCount; it writes into
        /// headerPaper, so Load must allocate that array first.
        /// </summary>
        private void LoadSmallTextures(ContentManager content)
        {
            paper = content.Load<Texture2D>("Textures/Small/Desk/Sheet");
            origin = new Vector2(paper.Width / 2, paper.Height / 2);
            PaperCount = PaperStackStart;
            icons = new Dictionary<string, Texture2D>();
            icons.Add("shredLarge", content.Load<Texture2D>("Textures/Small/Icons/Shred_Large"));
            icons.Add("shredSmall", content.Load<Texture2D>("Textures/Small/Icons/Shred_Small"));
            icons.Add("signLarge", content.Load<Texture2D>("Textures/Small/Icons/Sign_Large"));
            icons.Add("signSmall", content.Load<Texture2D>("Textures/Small/Icons/Sign_Small"));
            icons.Add("stampLarge", content.Load<Texture2D>("Textures/Small/Icons/Stamp_Large"));
            icons.Add("stampSmall", content.Load<Texture2D>("Textures/Small/Icons/Stamp_Small"));
            icons.Add("stapleLarge", content.Load<Texture2D>("Textures/Small/Icons/Stapler_Large"));
            icons.Add("stapleSmall", content.Load<Texture2D>("Textures/Small/Icons/Stapler_Small"));
            bubbleSmall = content.Load<Texture2D>("Textures/Small/Icons/BubbleSmall");
            bubbleLarge = content.Load<Texture2D>("Textures/Small/Icons/BubbleLarge");
            bubbleSpeech = content.Load<Texture2D>("Textures/Small/Icons/BubbleSpeech");
            smallOrigin = new Vector2(bubbleSmall.Width / 2, bubbleSmall.Height / 2);
            largeOrigin = new Vector2(bubbleLarge.Width / 2, bubbleLarge.Height / 2);
            header = content.Load<Texture2D>("Textures/Small/Desk/Header");
            for (int i = 1; i <= 4; i++)
                headerPaper[i - 1] = content.Load<Texture2D>("Textures/Small/Desk/Sheet" + i);
            headerOffset = new Vector2(-60, -30);
        }

        public void Update(float dt)
        {
            // Keys 1 to 4 replace the front task and Space completes it, bypassing CompareInput.
            if (Input.KeyPressed(Keys.D1))
                currentActions[0] = actions["shred"];
            else if (Input.KeyPressed(Keys.D2))
                currentActions[0] = actions["stamp"];
            else if (Input.KeyPressed(Keys.D3))
                currentActions[0] = actions["staple"];
            else if (Input.KeyPressed(Keys.D4))
                currentActions[0] = actions["sign"];
            if (Input.KeyPressed(Keys.Space))
            {
                Complete(currentActions[0]);
            }

            if (bubbleEnabled)
            {
                // At 0.05 per unit of dt, the bubble lasts 20 units of dt, and the speech texture
                // shows for the first 1 unit (1.0 down to 0.95).
                bubbleAlpha -= dt * 0.05f;
                if (bubbleAlpha < 0)
                {
                    bubbleEnabled = false;
                }
            }
        }

        public void AddAction()
        {
            Color nextColor;
            Action next = null;

            // While fewer than four actions are in play, the next name in ActionNames joins with a
            // random unused color and is appended to the queue.
            if (usedActions.Count < 4)
            {
                usedActions.Add(actions[ActionNames[usedActions.Count]]);
                mostRecentAction = usedActions.Last();

                while (true)
                {
                    nextColor = PaperColors[random.Next(PaperColors.Length)];
                    if (!usedColors.Contains(nextColor))
                    {
                        usedColors.Add(nextColor);
                        usedActions.Last().Color = nextColor;
                        currentActions.Add(usedActions.Last());
                        break;
                    }
                }
            }
            else
            {
                // Otherwise one action in play is recolored. The new color is drawn before the old
                // one is released, so it always differs from the old one.
                do
                {
                    nextColor = PaperColors[random.Next(PaperColors.Length)];
                } while (usedColors.Contains(nextColor));
                do
                {
                    // Excludes the two front tasks so that the sheet being worked on and the next
                    // one keep their colors; with four actions in play, at least two stay
                    // eligible.
                    next = usedActions[random.Next(usedActions.Count)];
                } while (next == currentActions[0] || next == currentActions[1]);
                // Swapping the color in usedColors keeps exactly one color per action.
                usedColors.Remove(next.Color);
                usedColors.Add(nextColor);
                next.Color = nextColor;
                mostRecentAction = next; 
            }
        }

        /// <summary>
        /// Adds PaperGain sheets, so 60 becomes 76, and plays one of the PaperDrop sounds picked by
        /// RandomHelper.
        /// </summary>
        public void AddPaper()
        {
            PaperCount += PaperGain;
            Sound.Play("PaperDrop" + RandomHelper.Range(1, 3));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            DrawIcons(spriteBatch);
            DrawPaper(spriteBatch);
        }

        /// <summary>
        /// Draws a small bubble for each used action with its icon tinted in that action's color.
        /// Then, while the bubble is enabled, it draws the large bubble with the icon of
        /// mostRecentAction.
        /// </summary>
        private void DrawIcons(SpriteBatch spriteBatch)
        {
            Texture2D texture = null;
            for (int i = 0; i < usedActions.Count; i++)
            {
                spriteBatch.Draw(bubbleSmall, bubblePositions[i], null, Color.White, 0.0f, smallOrigin, 1.0f, SpriteEffects.None, 0.0f);
                texture = icons[usedActions[i].Name + "Small"];
                spriteBatch.Draw(texture, bubblePositions[i], null, usedActions[i].Color, 0.0f, new Vector2(texture.Width / 2, texture.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            }

            if (bubbleEnabled)
            {
                // The speech texture is moved left by textureDifference but still centered with
                // largeOrigin; after the first 0.05 of the countdown, the plain large bubble sits
                // at largeBubblePosition.
                spriteBatch.Draw((bubbleAlpha > 0.95f) ? bubbleSpeech : bubbleLarge, (bubbleAlpha > 0.95f) ? largeBubblePosition - new Vector2(textureDifference, 0) : largeBubblePosition, null, Color.White, 0.0f, largeOrigin, 1.0f, SpriteEffects.None, 0.0f);
                texture = icons[mostRecentAction.Name + "Large"];
                spriteBatch.Draw(texture, largeBubblePosition, null, mostRecentAction.Color, 0.0f, new Vector2(texture.Width / 2, texture.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Draws sheets from the bottom up, each paperOffset pixels higher than the last. With
        /// PaperCount 60 and the front sheet on the pile, sheet 57 gets the color of
        /// currentActions[2], 58 that of [1] and 59 that of [0], and lower sheets are white.
        /// </summary>
        private void DrawPaper(SpriteBatch spriteBatch)
        {
            Color paperColor = Color.White;
            Vector2 position = Vector2.Zero;
            for (int i = 0; i < PaperCount; i++)
            {
                int j = -1;
                // The phase grows by 0.0008 for each sheet above MinSway on every frame, so taller
                // piles sway faster; a pile of 80 adds 9 × 0.0008 per frame.
                if (PaperCount > MinSway && i > MinSway) sin += 0.0008f;
                // Covers the two sheets under the top one, at i = PaperCount-3 and PaperCount-2.
                if (i > PaperCount - papersToDisplay - 1 && i != PaperCount - 1)
                {
                    paperColor = currentActions[PaperCount - i - 1].Color;
                    j = PaperCount - i - 1;
                }
                else if (i == PaperCount - 1 && isOnStack && !(actions["grab"].IsAnimating || actions["shred"].IsAnimating))
                {
                    paperColor = currentActions[0].Color;
                    j = 0;
                    // TopOfStack uses the same sway formula as the drawn sheets above MinSway, and
                    // none at or below it, so a grab or shred starts where the top sheet appears.
                    TopOfStack = new Vector2(i <= MinSway ? paperStart.X : (int)(paperStart.X + Math.Sin(sin) * (i - MinSway) * (i - MinSway) * 0.018f), paperStart.Y - i * paperOffset);
                }
                // The top sheet is skipped while it is on the desk or being grabbed or shredded,
                // so the sheet beneath it shows the color of currentActions[1].
                if (i == PaperCount - 1 && (!isOnStack || actions["grab"].IsAnimating || actions["shred"].IsAnimating))
                    continue;
                    
                // Above MinSway the x offset grows with the square of the height; at i 99 it is 29
                // × 29 × 0.018 ≈ 15.1 pixels times sin(sin).
                if (i <= MinSway)
                    position = new Vector2(paperStart.X, paperStart.Y - i * paperOffset);
                else
                    position = new Vector2((int)(paperStart.X + Math.Sin(sin) * (i - MinSway) * (i - MinSway) * 0.018f), paperStart.Y - i * paperOffset);
                if (j < 0)
                {
                    spriteBatch.Draw(paper, position, null, Color.White, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(paper, position, null, paperColor, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
                }
            }

            // The grabbed sheet is drawn on the desk in the front task's color, except while a
            // staple animation runs.
            if (!isOnStack && !(currentActions[0].Name == "staple" && currentActions[0].IsAnimating))
            {
                spriteBatch.Draw(paper, paperDeskPosition, null, currentActions[0].Color, 0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Does nothing on an empty pile. If the front sheet is on the desk, the next task is shred
        /// and the two use different hands, both can match in one call: the front task fills
        /// leftAction and the shred fills rightAction, each only if that slot is still null.
        /// Otherwise only CurrentAction is tested, and it fills the slot for its hand.
        /// </summary>
        public void CompareInput(AnalogInput input, ref Action leftAction, ref Action rightAction)
        {
            if (PaperCount > 0)
            {
                if (currentActions[0].Hand != currentActions[1].Hand && !isOnStack && currentActions[1].Name == "shred")
                {
                    if (leftAction == null && currentActions[0].CompareInput(input))
                    {
                        leftAction = currentActions[0];
                        input.Reset();
                    }
                    if (rightAction == null && currentActions[1].CompareInput(input))
                    {
                        rightAction = currentActions[1];
                        input.Reset();
                    }
                }
                else if (CurrentAction.CompareInput(input))
                {
                    if (CurrentAction.Hand == ActionHand.Left)
                    {
                        leftAction = CurrentAction;
                        input.Reset();
                    }
                    else
                    {
                        rightAction = CurrentAction;
                        input.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// The second task, when it is a different Action object from the front, is removed
        /// directly. A non-shred front still on the pile only moves to the desk. Otherwise the
        /// front is finished and removed, and the next sheet counts as on the pile. Each removal
        /// lowers PaperCount by one and tops the queue back up to three with a random used action.
        /// </summary>
        public void Complete(Action action)
        {
            if (action == currentActions[1] && currentActions[0] != currentActions[1])
            {
                currentActions.RemoveAt(1);
                if (currentActions.Count < 3)
                    currentActions.Add(usedActions[random.Next(usedActions.Count)]);
                PaperCount--;
            }
            else if (currentActions[0].Name != "shred" && isOnStack)
            {
                isOnStack = false;
            }
            else
            {
                isOnStack = true;

                currentActions.RemoveAt(0);
                if (currentActions.Count < 3)
                    currentActions.Add(usedActions[random.Next(usedActions.Count)]);
                PaperCount--;
            }
        }

        /// <summary>
        /// Restarts the large-bubble countdown from 1.
        /// </summary>
        public void EnableSpeechBubble()
        {
            bubbleEnabled = true;
            bubbleAlpha = 1.0f;
        }

        public void SetActionPaper(Action action)
        {
        }

        /// <summary>
        /// Returns true when the input matches any action other than the ones already matched,
        /// checked with animation state ignored. Right-hand actions are skipped while rightAction
        /// animates, and while leftAction animates every action except shred is skipped.
        /// </summary>
        public bool WrongAction(AnalogInput input, Action leftAction, Action rightAction)
        {
            foreach (Action action in actions.Values)
            {
                if (action == leftAction || action == rightAction)
                {
                    continue;
                }
                if (rightAction != null && rightAction.IsAnimating && action.Hand == ActionHand.Right)
                    continue;
                if (leftAction != null && leftAction.IsAnimating && (action.Name == "grab" || action.Hand == ActionHand.Left))
                    continue;
                if (leftAction != null && leftAction.IsAnimating && action.Name != "shred")
                    continue;
                if (action.CompareInputIgnoreAnimating(input))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
