/*
 * Runs one desk of the game. It builds five named Action objects and places them for a Top, Bottom
 * or Single layout, then ties them to a PaperStack, a Phone and a Computer. Each frame,
 * HandleInput checks for a win or loss and updates input, paper, phone and computer. When neither
 * phone nor computer is animating, the paper stack matches stick input to any free hand slot, and
 * the running actions advance. Each hand holds at most one action, in leftAction or rightAction.
 * When an action ends it raises OnEndAction, which frees the slot and completes the paper.
 * LoadContent must run before HandleInput or Draw, because it creates every one of these objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class Player
    {
        public PlayerIndex PlayerIndex;
        /// <summary>
        /// Keyed by the same strings later set as each action's Name; sounds and drawing compare
        /// those Name strings.
        /// </summary>
        private Dictionary<string, Action> actions;

        /// <summary>
        /// The running action for each hand, or null when that hand is free; CompareInput fills
        /// them by reference and Reset clears them.
        /// </summary>
        private Action leftAction;
        private Action rightAction;
        private AnalogInput input;
        private PaperStack paper;
        
        private PlayerType type;

        private Phone phone;
        private Computer computer;

        private Texture2D stampShadow;
        private Texture2D stackShadow;
        private Vector2 stampShadowPosition;
        private Vector2 stackShadowPosition;

        private SoundEffectInstance[] shredSounds;

        public bool HasWon = false;
        public bool HasLost = false;
        public int Score = 0;
        /// <summary>
        /// Seconds summed from the dt passed to HandleInput; used for the single-player win and as
        /// the score on a loss.
        /// </summary>
        private float totalTime = 0;
        /// <summary>
        /// Latched flag that CompletedAction reports once and then clears.
        /// </summary>
        private bool completedAction = false;

        public Player(PlayerIndex playerIndex, PlayerType type)
        {
            input = new AnalogInput(playerIndex);
            PlayerIndex = playerIndex;
            this.type = type;
        }

        /// <summary>
        /// Setup shared by every layout; each action gets OnEndAction as its callback. The grab and
        /// shred curves start at the zero vector and mirror each other on the x axis, so unlike the
        /// other curves they are set here and not per layout.
        /// </summary>
        private void LoadAll()
        {
            actions = new Dictionary<string, Action>();

            actions.Add("shred", new Action(OnEndAction, new ShredRenderer()));
            actions.Add("stamp", new Action(OnEndAction, new StampRenderer()));
            actions.Add("staple", new Action(OnEndAction, new StapleRenderer()));
            actions.Add("sign", new Action(OnEndAction, new SignRenderer()));
            actions.Add("grab", new Action(OnEndAction, new GrabRenderer()));
            
            actions["staple"].Name = "staple";
            actions["staple"].TimeToAnimate = .5f;
            actions["staple"].Hand = ActionHand.Left;
            actions["staple"].CreateAnalogInput(new AnalogLocation[] { AnalogLocation.Up, AnalogLocation.Down });
            actions["staple"].CreateSpeedCurve(new CurveKey(0.0f, 0.0f), new CurveKey(1.0f, 1.0f));
            
            actions["stamp"].Name = "stamp";
            actions["stamp"].TimeToAnimate = .5f;
            actions["stamp"].Hand = ActionHand.Right;
            actions["stamp"].CreateAnalogInput(new AnalogLocation[] { AnalogLocation.Up, AnalogLocation.Down });
            actions["stamp"].CreateSpeedCurve(new CurveKey(0.0f, 0.0f), new CurveKey(1.0f, 1.0f));

            actions["shred"].Name = "shred";
            actions["shred"].TimeToAnimate = .5f;
            actions["shred"].Hand = ActionHand.Right;
            actions["shred"].CreateAnalogInput(new AnalogLocation[] { AnalogLocation.Up, AnalogLocation.Right });
            actions["shred"].CreateSpeedCurve(new CurveKey(0.0f, 0.0f), new CurveKey(1.0f, 1.0f));
            actions["shred"].HasItem = false;
            actions["shred"].HandTextureName = "HandGrab";

            actions["sign"].Name = "sign";
            actions["sign"].TimeToAnimate = .45f;
            actions["sign"].Hand = ActionHand.Left;
            // Only sign sets InAnyOrder, and it is the only action that lists all four stick
            // locations.
            actions["sign"].InAnyOrder = true;
            actions["sign"].CreateAnalogInput(new AnalogLocation[] { AnalogLocation.Left, AnalogLocation.Up, AnalogLocation.Right, AnalogLocation.Down });
            actions["sign"].CreateSpeedCurve(new CurveKey(0.0f, 0.0f), new CurveKey(1.0f, 1.0f));
            
            actions["grab"].Name = "grab";
            actions["grab"].TimeToAnimate = .5f;
            actions["grab"].Hand = ActionHand.Right;
            actions["grab"].Color = Color.Black;
            actions["grab"].CreateAnalogInput(new AnalogLocation[] { AnalogLocation.Up, AnalogLocation.Left });
            actions["grab"].CreateSpeedCurve(new CurveKey(0.0f, 0.0f), new CurveKey(1.0f, 1.0f));
            actions["grab"].HasItem = false;
            actions["grab"].HandTextureName = "HandGrab";

            actions["grab"].CreateBezierCurve(Vector2.Zero, new Vector2(-77.0f, 0.0f), new Vector2(-105.0f, -8.0f), new Vector2(-137.0f, 26.0f));
            actions["shred"].CreateBezierCurve(Vector2.Zero, new Vector2(77.0f, 0.0f), new Vector2(105f, -8.0f), new Vector2(137.0f, 26.0f));

            // Loaded as instances named Shred1 to Shred3, so PlayActionSound can check whether one
            // is already playing and Pause can stop them.
            shredSounds = new SoundEffectInstance[3];
            for (int i = 0; i < 3; i++)
                shredSounds[i] = Sound.LoadInstance("Shred" + (i + 1));
        }

        /// <summary>
        /// Full-size coordinates for the single-player desk. LoadBottom and LoadTop set the same
        /// members for the split-screen halves. The casts rely on LoadAll having created staple
        /// with a StapleRenderer.
        /// </summary>
        private void LoadSingle()
        {
            actions["staple"].CreateBezierCurve(new Vector2(707.0f, 295.0f), new Vector2(718.0f, 136.0f), new Vector2(740.0f, 214.0f), new Vector2(737.0f, 358.0f));
            actions["stamp"].CreateBezierCurve(new Vector2(650.0f, 375.0f), new Vector2(695.0f, 195.0f), new Vector2(735.0f, 150.0f), new Vector2(751.0f, 445.0f));
            actions["sign"].CreateBezierCurve(new Vector2(684.0f, 476.0f), new Vector2(750.0f, 555.0f), new Vector2(743.0f, 410.0f), new Vector2(843.0f, 508.0f));

            actions["sign"].DeskPosition = new Vector2(846.0f, 347.0f);
            actions["stamp"].DeskPosition = new Vector2(650.0f, 375.0f);
            actions["staple"].DeskPosition = new Vector2(753.0f, 391.0f);
            (actions["staple"].Renderer as StapleRenderer).PaperEnd = new Vector2(765.0f, 448.0f);
            (actions["staple"].Renderer as StapleRenderer).TopOffset = new Vector2(1.0f, -3.0f);

            stampShadowPosition = new Vector2(595.0f, 412.0f);
            stackShadowPosition = new Vector2(913.0f, 422.0f);
        }

        /// <summary>
        /// Besides the split-screen coordinates, this and LoadTop also set the sign renderer's
        /// EmptyOffset to 0, which LoadSingle leaves as it is.
        /// </summary>
        private void LoadBottom()
        {
            actions["staple"].CreateBezierCurve(new Vector2(785.0f, 495.0f), new Vector2(777.0f, 386.0f), new Vector2(838.0f, 396.0f), new Vector2(851.0f, 545.0f));
            actions["stamp"].CreateBezierCurve(new Vector2(764.0f, 564.0f), new Vector2(792.0f, 463.0f), new Vector2(838.0f, 474.0f), new Vector2(851.0f, 631.0f));
            actions["sign"].CreateBezierCurve(new Vector2(811.0f, 689.0f), new Vector2(839.0f, 665.0f), new Vector2(900.0f, 700.0f), new Vector2(925.0f, 676.0f));

            actions["sign"].DeskPosition = new Vector2(924.0f, 548.0f);
            actions["stamp"].DeskPosition = new Vector2(762.0f, 571.0f);
            actions["staple"].DeskPosition = new Vector2(847.0f, 584.0f);
            (actions["staple"].Renderer as StapleRenderer).PaperEnd = new Vector2(870.0f, 580.0f);
            (actions["staple"].Renderer as StapleRenderer).TopOffset = new Vector2(2.0f, -3.0f);
            (actions["sign"].Renderer as SignRenderer).EmptyOffset = 0;

            stampShadowPosition = new Vector2(712.0f, 598.0f);
            stackShadowPosition = new Vector2(980.0f, 610.0f);
        }

        private void LoadTop()
        {
            actions["staple"].CreateBezierCurve(new Vector2(486.0f, 134.0f), new Vector2(509.0f, 73.0f), new Vector2(594.0f, 74.0f), new Vector2(576.0f, 200.0f));
            actions["stamp"].CreateBezierCurve(new Vector2(492.0f, 220.0f), new Vector2(504.0f, 114.0f), new Vector2(580.0f, 131.0f), new Vector2(586.0f, 272.0f));
            actions["sign"].CreateBezierCurve(new Vector2(561.0f, 331.0f), new Vector2(596.0f, 320.0f), new Vector2(637.0f, 369.0f), new Vector2(670.0f, 342.0f));

            actions["sign"].DeskPosition = new Vector2(654.0f, 197.0f);
            actions["stamp"].DeskPosition = new Vector2(492.0f, 220.0f);
            actions["staple"].DeskPosition = new Vector2(576.0f, 233.0f);
            (actions["staple"].Renderer as StapleRenderer).PaperEnd = new Vector2(604.0f, 232.0f);
            (actions["staple"].Renderer as StapleRenderer).TopOffset = new Vector2(2.0f, -3.0f);
            (actions["sign"].Renderer as SignRenderer).EmptyOffset = 0;

            stampShadowPosition = new Vector2(441.0f, 248.0f);
            stackShadowPosition = new Vector2(708.0f, 258.0f);
        }

        /// <summary>
        /// LoadAll must come before the layout method, because the layout methods index entries
        /// that LoadAll creates. Phone takes the paper and computer, so both are built first.
        /// Calling this again rebuilds all of them but keeps the score, the time and the win and
        /// loss flags.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            LoadAll();
            if (type == PlayerType.Top)
            {
                LoadTop();
                stampShadow = content.Load<Texture2D>("Textures/Backgrounds/SmallStampShadow");
                stackShadow = content.Load<Texture2D>("Textures/Backgrounds/SmallStackShadow");
            }
            else if (type == PlayerType.Bottom)
            {
                LoadBottom();
                stampShadow = content.Load<Texture2D>("Textures/Backgrounds/SmallStampShadow");
                stackShadow = content.Load<Texture2D>("Textures/Backgrounds/SmallStackShadow");
            }
            else
            {
                LoadSingle();
                stampShadow = content.Load<Texture2D>("Textures/Backgrounds/StampShadow");
                stackShadow = content.Load<Texture2D>("Textures/Backgrounds/StackShadow");
            }
            paper = new PaperStack(actions);
            computer = new Computer(PlayerIndex);
            phone = new Phone(paper, computer, PlayerIndex);
            
            paper.Load(content, type);
            phone.LoadContent(content, type);
            computer.LoadContent(content, type);
            
            // Single-player uses the "Large" action assets; both split-screen halves use "Small".
            string size = type == PlayerType.Single ? "Large" : "Small";
            foreach (Action action in actions.Values)
                action.LoadContent(content, size);
        }

        public void HandleInput(float dt)
        {
            totalTime += dt;

            // Single-player wins after 900 seconds. The score is 900 plus the room left under the
            // limit, so ending 5 sheets under MaxPaper scores 905. Because of the else, the loss
            // check is skipped once this holds.
            if (type == PlayerType.Single && totalTime >= (60 * 15))
            {
                HasWon = true;
                Score = ((60 * 15) + (PaperStack.MaxPaper - paper.PaperCount));
            }
            else if (paper.PaperCount > PaperStack.MaxPaper)
            {
                HasLost = true;
                // The score on a loss is the whole seconds survived, with the fraction dropped.
                Score = (int)totalTime;
            }

            input.Update(dt);
            paper.Update(dt);
            phone.Update(dt, leftAction, rightAction);
            // Answering the phone on its first ring also counts as a completed action.
            if (phone.FirstRing() && phone.AnsweredPhone())
                completedAction = true;

            // The computer is frozen while the phone animates.
            if (!phone.IsAnimating)
                computer.Update(dt);
            
            // Actions advance only when neither the computer nor the phone is animating. On a
            // frame with zero dt, they are also held while the phone is still on its first ring.
            if (!(computer.IsAnimating || phone.IsAnimating) && (dt > 0 || !(phone.FirstRing() && phone.IsRinging))) //Stops time while computer is opening.
            {
                if ((leftAction == null || rightAction == null))
                {
                    // These record which slots were empty before CompareInput, so only a newly
                    // filled slot plays its start sound. At most one sound plays per frame, and
                    // left is checked first. If no slot was filled, a wrong input plays the error
                    // sound.
                    bool left = (leftAction == null);
                    bool right = (rightAction == null);

                    paper.CompareInput(input, ref leftAction, ref rightAction);

                    if (left && leftAction != null)
                        PlayActionSound(leftAction);
                    else if (right && rightAction != null)
                        PlayActionSound(rightAction);
                    else if (paper.WrongAction(input, leftAction, rightAction))
                        Sound.Play("KeyboardError");
                }

                // Both active actions are told the current top sheet each frame.
                if (leftAction != null)
                    leftAction.Update(dt, paper.TopOfStack);
                if (rightAction != null)
                    rightAction.Update(dt, paper.TopOfStack);
            }
        }

        /// <summary>
        /// Shadows are drawn first, then computer, paper and phone, then idle actions, and last the
        /// running actions, so they appear on top.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The stack shadow only appears once the stack holds more than 3 sheets.
            if(paper.PaperCount > 3)
                spriteBatch.Draw(stackShadow, stackShadowPosition, Color.White);

            // The stamp shadow is hidden while the right hand holds a stamp that is idle or past
            // 30% of its animation. Below 30% the shadow fades by 1 minus three times the percent,
            // so at 0.2 every channel is 0.4.
            if (rightAction == null || rightAction.Name != "stamp" || (rightAction.IsAnimating && rightAction.Percent < .3f))
            {
                spriteBatch.Draw(stampShadow, stampShadowPosition, (rightAction != null && rightAction.Name == "stamp" && rightAction.Percent < .3f) ? new Color(1.0f - (rightAction.Percent * 3.0f), 1.0f - (rightAction.Percent * 3.0f), 1.0f - (rightAction.Percent * 3.0f), 1.0f - (rightAction.Percent * 3.0f)) : Color.White);
            }

            computer.Draw(spriteBatch);
            paper.Draw(spriteBatch);
            phone.Draw(spriteBatch);

            foreach (Action action in actions.Values)
                if (action != leftAction && action != rightAction)
                    action.Draw(spriteBatch);

            // The paper is attached to each running action just before it draws, so the action
            // renders with the sheet it works on.
            if (leftAction != null)
            {
                paper.SetActionPaper(leftAction);
                leftAction.Draw(spriteBatch);
            }
            if (rightAction != null)
            {
                paper.SetActionPaper(rightAction);
                rightAction.Draw(spriteBatch);
            }
        }

        /// <summary>
        /// Frees the slot that matches the action's Hand, then lets the stack record the finished
        /// action.
        /// </summary>
        private void Reset(Action action)
        {
            if (action.Hand == ActionHand.Left)
                leftAction = null;
            else
                rightAction = null;

            paper.Complete(action);
        }

        private void PlayActionSound(Action action)
        {
            // Sign and grab play a random numbered variant chosen by RandomHelper.Range(1, 3).
            if (action.Name == "sign")
            {
                Sound.Play(action.Name + RandomHelper.Range(1, 3));
            }
            else if (action.Name == "grab")
            {
                Sound.Play("PaperSwipe" + RandomHelper.Range(1, 3));
            }
            else if (action.Name == "shred")
            {
                // A new shred sound starts only when none of the three is playing. The early
                // return also skips setting completedAction.
                for (int i = 0; i < shredSounds.Length; i++)
                    if (shredSounds[i].State == SoundState.Playing)
                        return;
                shredSounds[RandomHelper.Max(shredSounds.Length)].Play();
            }
            // Stamp and staple play nothing here; their sounds play when they end, in OnEndAction.
            completedAction = true;
        }

        /// <summary>
        /// The sender must be an Action, since it is cast without a check.
        /// </summary>
        public void OnEndAction(object sender, EventArgs e)
        {
            Reset((Action)sender);
            if (((Action)sender).Name == "staple" || ((Action)sender).Name == "stamp")
                Sound.Play(((Action)sender).Name + RandomHelper.Range(1, 3));
        }

        public void Pause()
        {
            phone.Pause();
            // The shred instances are stopped rather than paused, so Unpause has nothing to
            // restart for them.
            for (int i = 0; i < shredSounds.Length; i++)
                shredSounds[i].Stop();
        }

        public void Unpause()
        {
            phone.Unpause();
        }

        public bool NewTutorial(TutorialStates tutorialState)
        {
            // Matches when the current action's name equals the enum member's name in lower case;
            // a member named Stamp matches "stamp".
            return (paper.CurrentAction.Name == Enum.GetName(typeof(TutorialStates), tutorialState).ToLower());
        }

        public bool FirstPhone()
        {
            return phone.FirstRing() && phone.IsRinging;
        }

        /// <summary>
        /// Returns true once per latched completion, then clears the flag.
        /// </summary>
        public bool CompletedAction()
        {
            if (completedAction)
            {
                completedAction = false;
                return true;
            }
            return false;
        }
    }
}
