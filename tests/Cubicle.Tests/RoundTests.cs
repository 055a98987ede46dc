/*
 * Plays rounds on the shared game through the virtual pads, keyboard events and direct HandleInput
 * calls, checking the state of papers, phone, computer, music and screens through private fields.
 * Elapse jumps a round's clock to reach timed events such as a ringing phone, game over or the
 * trial popup without waiting. OnConsole captures what the guide prints and feeds it answers, for
 * name entry and purchase prompts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Cubicle.Tests
{
    [Collection("game")]
    public class RoundTests
    {
        readonly GameFixture game;

        public RoundTests(GameFixture game) { this.game = game; }

        static object Player(SinglePlayer round) { return GameFixture.Field(round, "player"); }
        static PaperStack Paper(SinglePlayer round) { return (PaperStack)GameFixture.Field(Player(round), "paper"); }
        static Phone Phone(SinglePlayer round) { return (Phone)GameFixture.Field(Player(round), "phone"); }
        static List<Action> Queue(PaperStack paper) { return (List<Action>)GameFixture.Field(paper, "currentActions"); }

        /// <summary>
        /// Standard output and input are swapped only while act runs, so any guide prompt has to
        /// open and be answered inside act. Afterwards input goes back to a null reader, so later
        /// prompts cancel at once.
        /// </summary>
        string OnConsole(string answers, System.Action act)
        {
            StringWriter output = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(output);
            Console.SetIn(new StringReader(answers));
            try { act(); }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(TextReader.Null);
            }
            return output.ToString();
        }

        [Fact]
        public void TutorialsPageFreezePlayAndCloseOnAFinishedAction()
        {
            game.ToMainMenu();
            game.Choose("Single Player");
            game.Until(() => game.Top is Tutorial);
            Tutorial intro = (Tutorial)game.Top;
            SinglePlayer round = game.Find<SinglePlayer>();
            game.Press(Buttons.A);
            Assert.Equal(TutorialStates.Organizing, game.Do(() => GameFixture.Field(intro, "state")));
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Assert.Equal(TutorialStates.Shred, game.Do(() => GameFixture.Field(intro, "state")));
            // After four A presses the intro is on the shred hint and is expected to hold back the
            // round's input.
            Assert.True(intro.SkipInput);

            // Five seconds handed to the round while the hint is up are expected to leave its
            // total time at 0.
            game.Elapse(round, 5);
            Assert.Equal(0f, game.Do(() => (float)GameFixture.Field(Player(round), "totalTime")));

            game.Gesture(false, Vector2.UnitY, Vector2.UnitX);
            game.Until(() => !game.All.Contains(intro));
            game.Until(() => game.Top is Tutorial && (TutorialStates)GameFixture.Field(game.Top, "state") == TutorialStates.Grab);
            Assert.Equal(59, Paper(round).PaperCount);
        }

        [Fact]
        public void GesturesFinishTheirPapersAndAWrongOneIsRefused()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            PaperStack paper = Paper(round);
            Dictionary<string, Action> actions = game.Do(() => (Dictionary<string, Action>)GameFixture.Field(paper, "actions"));
            // Two papers are added and the action queue is replaced with shred, stamp, sign and
            // staple in that order, so the test knows what each paper asks for.
            game.Do(() =>
            {
                paper.AddAction();
                paper.AddAction();
                Queue(paper).Clear();
                Queue(paper).AddRange(new[] { actions["shred"], actions["stamp"], actions["sign"], actions["staple"] });
            });
            int count = paper.PaperCount;

            // A left stick circle while the top paper asks for a shred is expected to change
            // nothing, with no left action left held even 40 frames later.
            game.Gesture(true, -Vector2.UnitX, Vector2.UnitY, Vector2.UnitX, -Vector2.UnitY);
            game.Frames(40);
            Assert.Equal(count, paper.PaperCount);
            Assert.Null(game.Do(() => GameFixture.Field(Player(round), "leftAction")));

            // Each finishing gesture is followed by up then left on the right stick, and the test
            // waits for the next queued action to become current before the next gesture.
            game.Gesture(false, Vector2.UnitY, Vector2.UnitX);
            game.Until(() => paper.PaperCount == count - 1);
            game.Gesture(false, Vector2.UnitY, -Vector2.UnitX);
            game.Until(() => paper.CurrentAction.Name == "stamp");
            game.Gesture(false, Vector2.UnitY, -Vector2.UnitY);
            game.Until(() => paper.PaperCount == count - 2);
            game.Gesture(false, Vector2.UnitY, -Vector2.UnitX);
            game.Until(() => paper.CurrentAction.Name == "sign");
            game.Gesture(true, -Vector2.UnitY, Vector2.UnitX, Vector2.UnitY, -Vector2.UnitX);
            game.Until(() => paper.PaperCount == count - 3);
            game.Gesture(false, Vector2.UnitY, -Vector2.UnitX);
            game.Until(() => paper.CurrentAction.Name == "staple");
            game.Gesture(true, Vector2.UnitY, -Vector2.UnitY);
            game.Until(() => paper.PaperCount == count - 4);
        }

        [Fact]
        public void PhoneRingsAnswersWithLeftTriggerAndAMissedCallAddsPapers()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            PaperStack paper = Paper(round);
            Phone phone = Phone(round);
            int count = paper.PaperCount;

            game.Elapse(round, 33);
            Assert.True(phone.IsRinging);
            game.Until(() => game.Top is Tutorial && (TutorialStates)GameFixture.Field(game.Top, "state") == TutorialStates.Phone);
            // Full left trigger and release answers the call, which is expected to add
            // PaperStack.PaperGain papers at once.
            game.Stick(VirtualPads.Axis.TriggerLeft, 1);
            game.Stick(VirtualPads.Axis.TriggerLeft, 0);
            Assert.False(phone.IsRinging);
            Assert.Equal(count + PaperStack.PaperGain, paper.PaperCount);
            Assert.Equal(3, game.Do(() => ((List<Action>)GameFixture.Field(paper, "usedActions")).Count));
            game.Until(() => game.Top is SinglePlayer && !phone.IsAnimating);

            game.Elapse(round, 32);
            Assert.True(phone.IsRinging);
            // 10.5 more seconds with the phone unanswered end the ring; the total of 3 × PaperGain
            // over the start means the missed call added 2 × PaperGain on top of the answered one.
            game.Elapse(round, 10.5);
            Assert.False(phone.IsRinging);
            Assert.Equal(count + 3 * PaperStack.PaperGain, paper.PaperCount);
        }

        /// <summary>Every draw between 0 and 1 comes out 0.75, so an answered call always starts the computer.</summary>
        class HighDraws : Random
        {
            public override double NextDouble() { return 0.75; }
        }

        [Fact]
        public void ComputerTakesTheShownButtonsAndAWrongOneRestarts()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            PaperStack paper = Paper(round);
            Phone phone = Phone(round);
            Computer computer = (Computer)GameFixture.Field(Player(round), "computer");
            FieldInfo generator = typeof(RandomHelper).GetField("random", BindingFlags.NonPublic | BindingFlags.Static);
            Random random = game.Do(() => (Random)generator.GetValue(null));
            // The shared generator is swapped for one that always draws 0.75, and put back in
            // finally, so later tests get their own draws again.
            game.Do(() => { paper.AddAction(); paper.AddAction(); generator.SetValue(null, new HighDraws()); });
            try
            {
                game.Elapse(round, 33);
                game.Until(() => phone.IsRinging);
                game.Stick(VirtualPads.Axis.TriggerLeft, 1);
                game.Stick(VirtualPads.Axis.TriggerLeft, 0);
            }
            finally
            {
                game.Do(() => generator.SetValue(null, random));
            }
            Assert.True(computer.IsAnimating);
            Buttons[] face = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y };
            int[] combo = game.Do(() => (int[])GameFixture.Field(computer, "buttonCombo"));

            game.Press(face[combo[0]]);
            Assert.Equal(1, game.Do(() => (int)GameFixture.Field(computer, "comboIndex")));
            // (combo[1] + 1) % 4 always names a different face button, e.g. 3 (Y) gives 0 (A), so
            // this press is wrong and the combo restarts at 0.
            game.Press(face[(combo[1] + 1) % 4]);
            Assert.Equal(0, game.Do(() => (int)GameFixture.Field(computer, "comboIndex")));
            foreach (int button in combo)
                game.Press(face[button]);
            Assert.False(computer.IsAnimating);
        }

        /// <summary>
        /// xdotool sends real key events to the display; the fixture maps no keys to pads, so they
        /// reach only the game's own keyboard handling. Three frames after each event let the game
        /// read it.
        /// </summary>
        void Key(string key)
        {
            Process.Start("xdotool", "keydown " + key).WaitForExit();
            game.Frames(3);
            Process.Start("xdotool", "keyup " + key).WaitForExit();
            game.Frames(3);
        }

        [Fact]
        public void NumberKeysReplaceTheTopTaskAndSpaceCompletesIt()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            PaperStack paper = Paper(round);
            int count = paper.PaperCount;
            string[] tasks = { "shred", "stamp", "staple", "sign" };
            // Keys 1 to 4 are expected to put shred, stamp, staple and sign in turn at the head of
            // the queue; the wait runs inside the same pass, so key is read before it changes.
            for (int key = 1; key <= 4; key++)
            {
                Key(key.ToString());
                game.Until(() => Queue(paper)[0].Name == tasks[key - 1]);
            }
            Key("space");
            game.Until(() => paper.CurrentAction.Name == "sign");
            Key("space");
            game.Until(() => paper.PaperCount == count - 1);
        }

        [Fact]
        public void PausePausesMusicAndPhoneAndItsEntriesDoWhatTheySay()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            // Detaching pad One in SDL is expected to bring up the pause screen; it is attached
            // again and the test waits until MonoGame reads it as connected before pressing A.
            VirtualPads.Connect(PlayerIndex.One, false);
            game.Until(() => game.Top is Pause);
            VirtualPads.Connect(PlayerIndex.One, true);
            game.Until(() => GamePad.GetState(PlayerIndex.One).IsConnected);
            game.Press(Buttons.A);
            game.Until(() => game.Top is SinglePlayer);

            game.Elapse(round, 33);
            game.Until(() => game.Top is Tutorial);
            SoundEffectInstance ring = game.Do(() => (SoundEffectInstance)GameFixture.Field(Phone(round), "ringSound"));
            int song = game.Do(() => (int)GameFixture.Field(round, "musicIndex"));
            game.Until(() => (int)GameFixture.Field(round, "musicIndex") != song, 1200);
            game.Press(Buttons.Start);
            Assert.IsType<Pause>(game.Top);
            // Paused from the phone hint, both the music and the ring sound are expected to pause,
            // and to play again once the pause screen closes.
            Assert.Equal(MediaState.Paused, game.Do(() => MediaPlayer.State));
            Assert.Equal(SoundState.Paused, game.Do(() => ring.State));
            game.Press(Buttons.A);
            game.Until(() => game.Find<Pause>() == null && MediaPlayer.State == MediaState.Playing && ring.State == SoundState.Playing);

            game.Press(Buttons.Start);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            // Start, down, A is expected to replace the round with a new one that opens on its
            // intro hint.
            game.Until(() => game.Top is Tutorial && game.Find<SinglePlayer>() != round);
            for (int page = 0; page < 4; page++)
                game.Press(Buttons.A);
            game.Press(Buttons.Start);
            game.Until(() => game.Top is Pause);
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.A);
            game.Until(() => game.Top is MainMenu && game.All.Count == 1);
        }

        [Fact]
        public void MusicPlaysTheTwoSongsInTurn()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            // Each song change can take up to 1200 frames, so index 1 and then 0 show both songs
            // played in turn.
            game.Until(() => (int)GameFixture.Field(round, "musicIndex") == 1, 1200);
            game.Until(() => (int)GameFixture.Field(round, "musicIndex") == 0, 1200);
        }

        [Fact]
        public void GameOverScoresAsksForANameAndSavesOnlyOutOfTrial()
        {
            SinglePlayer round = game.PlayIntoRound(true);
            int count = Paper(round).PaperCount;
            game.Do(() => Options.Instance.HighScores = new HighScore[Options.scores_count]);
            game.Elapse(round, 15 * 60);
            game.Until(() => game.Top is GameOver);
            GameOver over = (GameOver)game.Top;
            // Fifteen minutes plus 100 minus the papers left, e.g. 57 papers left gives 900 + 100
            // - 57 = 943.
            Assert.Equal(15 * 60 + 100 - count, game.Do(() => (int)GameFixture.Field(over, "score")));

            // Y presses open the keyboard three times: "Alice" is taken, the long name brings up
            // "Name is too long" and "Zoë" brings up "Invalid Character", each answered with
            // button 1, and the name stays "Alice".
            string said = OnConsole("Alice\nA very long name indeed\n1\nZoë\n1\n", () =>
            {
                for (int i = 0; i < 3; i++)
                {
                    game.Press(Buttons.Y);
                    game.Until(() => !Guide.IsVisible);
                    game.Frames(5);
                    // A second wait after five frames catches an error box that opens after the
                    // keyboard closes.
                    game.Until(() => !Guide.IsVisible);
                }
            });
            Assert.Contains("Name is too long", said);
            Assert.Contains("Invalid Character", said);
            Assert.Equal("Alice", game.Do(() => GameFixture.Field(over, "name")));

            game.Press(Buttons.A);
            game.Until(() => game.Top is Tutorial);
            // A in trial starts a new round, and no score is expected to be saved.
            Assert.Null(Options.Instance.HighScores[0]);

            round = game.Find<SinglePlayer>();
            // Out of trial and with 101 papers, half a second is expected to end the new round.
            game.Do(() => { Guide.IsTrialMode = false; Paper(round).PaperCount = 101; });
            game.Elapse(round, 0.5);
            game.Until(() => game.Top is GameOver);
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu);
            // With no name entered, leaving with B is expected to save the score under "Player".
            Assert.Equal("Player", Options.Instance.HighScores[0].Name);
            Assert.Equal(0, Options.Instance.HighScores[0].Score);
        }

        [Fact]
        public void TrialPopupOffersPurchaseAndClosesOnceBought()
        {
            SinglePlayer round = game.PlayIntoRound(true);
            game.Elapse(round, 96);
            game.Until(() => game.Top is GamePurchase);

            SignedInGamer gamer = new SignedInGamer();
            string said = OnConsole("", () =>
            {
                // With nobody signed in, X is expected to ask for a sign-in. A gamer without
                // purchase privilege gets an error box, which the empty input cancels. Once the
                // privilege is granted, X opens the marketplace, which buys nothing, so the game
                // stays a trial.
                game.Press(Buttons.X);
                game.Do(() => Gamer.SignedInGamers[PlayerIndex.One] = gamer);
                game.Press(Buttons.X);
                game.Until(() => !Guide.IsVisible);
                game.Do(() => gamer.Privileges.AllowPurchaseContent = true);
                game.Press(Buttons.X);
            });
            Assert.Contains("sign in", said);
            Assert.Contains("Player is unable to purchase content", said);
            Assert.Contains("marketplace", said);
            Assert.True(Guide.IsTrialMode);

            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu && game.All.Count == 1);

            round = game.PlayIntoRound(true);
            game.Elapse(round, 96);
            game.Until(() => game.Top is GamePurchase);
            // Ending the trial while the popup is open is expected to close it and return to the
            // round.
            game.Do(() => Guide.IsTrialMode = false);
            game.Until(() => game.Top is SinglePlayer);
        }
    }
}
