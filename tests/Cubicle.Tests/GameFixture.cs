/*
 * Runs one game on a background thread for every test class in the "game" collection and lets test
 * threads act on it. The constructor clears standard input, removes the Storage folder, attaches
 * the virtual pads without keyboard mapping and starts the game. It returns only once pad Two
 * reads as connected. Test threads reach the game through Do, which queues a step for the Stepper
 * component to run during the game's next update and blocks for the result. Until, Frames and the
 * pad helpers are built on Do and on the frame count, and Field and SetField read private state by
 * reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Cubicle.Tests
{
    /// <summary>
    /// One running BaseGame for the whole run (MonoGame allows one Game a process), on its own
    /// thread, driven through the virtual pads. Steps handed in run on the game thread each frame,
    /// after Input.Update and before the screens update.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// Frame is bumped with Interlocked here and read the same way by Frames on test threads.
        /// The loop drains the whole queue, so steps queued between two updates all run, in order,
        /// in the next one.
        /// </summary>
        class Stepper : GameComponent
        {
            public readonly ConcurrentQueue<System.Action> Steps = new ConcurrentQueue<System.Action>();
            public long Frame;
            public Stepper(Game game) : base(game) { }
            public override void Update(GameTime gameTime)
            {
                Interlocked.Increment(ref Frame);
                while (Steps.TryDequeue(out System.Action step))
                    step();
            }
        }

        public Game Game;
        public ScreenManager Screens;
        public bool ExitRequested;
        Stepper stepper;
        Thread thread;

        public GameFixture()
        {
            // With a null reader every ReadLine the guide makes returns null at once, so any
            // message box or keyboard the game opens closes as cancelled instead of waiting,
            // unless a test swaps in its own reader.
            Console.SetIn(TextReader.Null);
            if (Directory.Exists(StorageDevice.Root))
                Directory.Delete(StorageDevice.Root, true);
            // Keyboard mapping stays off, because its loop would rewrite both pads from the
            // keyboard every few milliseconds and undo what the tests set.
            VirtualPads.Start(false);
            ManualResetEventSlim started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                Game = (Game)Activator.CreateInstance(typeof(BaseGame), true);
                stepper = new Stepper(Game);
                Game.Components.Add(stepper);
                // Cancelling keeps the one Game alive for later tests; the flag still lets a test
                // see that exit was asked for.
                Game.Exiting += (s, e) => { ExitRequested = true; e.Cancel = true; };
                // One update a frame, so the pads are read anew before every update the tests count.
                Game.IsFixedTimeStep = false;
                // Set before Run, because Run does not return while the game goes on; Game and
                // stepper are assigned by then, which Do needs.
                started.Set();
                Game.Run();
            });
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
            // After SDL reports both pads attached, the fixture still waits until MonoGame reads
            // pad Two as connected, polling once a frame for up to 600 frames.
            VirtualPads.WaitUntilAttached();
            Until(() => GamePad.GetState(PlayerIndex.Two).IsConnected);
            Screens = Do(() => Game.Components.OfType<ScreenManager>().First());
        }

        /// <summary>
        /// Called on the game thread itself, as from inside a step, it runs inline, since waiting
        /// there for the next update would never end. A step's exception comes back wrapped in an
        /// AggregateException from Result, and a step not taken within 30 seconds throws
        /// TimeoutException.
        /// </summary>
        public T Do<T>(Func<T> step)
        {
            if (Thread.CurrentThread == thread)
                return step();
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            stepper.Steps.Enqueue(() =>
            {
                try { done.SetResult(step()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (!done.Task.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the game did not take the step");
            return done.Task.Result;
        }

        public void Do(System.Action step) { Do(() => { step(); return 0; }); }

        /// <summary>
        /// Frame is bumped at the start of Stepper.Update, so this returns once count more updates
        /// have begun, possibly while the last one is still running.
        /// </summary>
        public void Frames(int count)
        {
            long end = Interlocked.Read(ref stepper.Frame) + count;
            while (Interlocked.Read(ref stepper.Frame) < end)
                Thread.Sleep(1);
        }

        /// <summary>Waits, frame by frame, until the condition holds on the game thread.</summary>
        public void Until(Func<bool> condition, int frames = 600)
        {
            // Each Do waits for the next update, so the condition is checked about once a frame;
            // the failure message lists the screens and, if a round is open, its state.
            for (int i = 0; i < frames; i++)
            {
                if (Do(condition))
                    return;
            }
            Assert.Fail("condition not reached in " + frames + " frames: " + string.Join(",", All) + " " + Do(() => DebugState()));
        }

        public void Hold(Buttons button, bool down, PlayerIndex pad = PlayerIndex.One)
        {
            VirtualPads.SetButton(pad, button, down);
            Frames(2);
        }

        public void Press(Buttons button, PlayerIndex pad = PlayerIndex.One)
        {
            Hold(button, true, pad);
            Hold(button, false, pad);
        }

        public void Stick(VirtualPads.Axis axis, float value, PlayerIndex pad = PlayerIndex.One)
        {
            VirtualPads.SetAxis(pad, axis, value);
            Frames(2);
        }

        /// <summary>Moves a stick through the points, two frames each, then lets it go.</summary>
        public void Gesture(bool left, params Vector2[] points)
        {
            // The appended Vector2.Zero releases the stick so the gesture ends; each point is held
            // three frames, and only pad One moves.
            foreach (Vector2 point in points.Append(Vector2.Zero))
            {
                VirtualPads.SetAxis(PlayerIndex.One, left ? VirtualPads.Axis.LeftX : VirtualPads.Axis.RightX, point.X);
                VirtualPads.SetAxis(PlayerIndex.One, left ? VirtualPads.Axis.LeftY : VirtualPads.Axis.RightY, point.Y);
                Frames(3);
            }
        }

        /// <summary>
        /// Single Player from the main menu, then through the intro pages and the shred, grab and
        /// staple hints as a player meets them, into free play.
        /// </summary>
        public SinglePlayer PlayIntoRound(bool trial)
        {
            ToMainMenu(trial);
            Choose("Single Player");
            Until(() => Top is Tutorial);
            SinglePlayer round = Find<SinglePlayer>();
            for (int page = 0; page < 4; page++)
                Press(Buttons.A);
            // Right stick up then right is the shred gesture. Each wait on the tutorial state
            // keeps the next gesture from arriving before its hint is up.
            Gesture(false, Vector2.UnitY, Vector2.UnitX);
            Until(() => Top is Tutorial && (TutorialStates)Field(Top, "state") == TutorialStates.Grab);
            Gesture(false, Vector2.UnitY, -Vector2.UnitX);
            Until(() => Top is Tutorial && (TutorialStates)Field(Top, "state") == TutorialStates.Staple);
            Gesture(true, Vector2.UnitY, -Vector2.UnitY);
            Until(() => Top is SinglePlayer && Field(Field(round, "player"), "leftAction") == null);
            return round;
        }

        /// <summary>Hands the round one long frame, as if that much unfrozen play had passed.</summary>
        public void Elapse(GameScreen round, double seconds)
        {
            // HandleInput is called directly with zero total time and the given elapsed time, so a
            // round's timers can jump by minutes in one step.
            Do(() => round.HandleInput(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds))));
        }

        /// <summary>
        /// Copied on the game thread, so the test thread reads a snapshot while the game goes on
        /// changing screens.
        /// </summary>
        public List<GameScreen> All { get { return Do(() => ((List<GameScreen>)Field(Screens, "screens")).ToList()); } }
        public GameScreen Top { get { return All.Last(); } }
        public T Find<T>() where T : GameScreen { return All.OfType<T>().LastOrDefault(); }

        public static object Field(object target, string name)
        {
            // Only instance fields found on the runtime type are looked up, so a private field
            // declared in a base class is not found; an unknown name leaves GetField returning
            // null and the call throwing NullReferenceException.
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>Back to the title as a new trial player, then A on pad One: the main menu.</summary>
        public void ToMainMenu(bool trial = true)
        {
            Do(() =>
            {
                Guide.IsTrialMode = trial;
                Gamer.SignedInGamers[PlayerIndex.One] = null;
                Gamer.SignedInGamers[PlayerIndex.Two] = null;
                Screens.RemoveAll();
                Screens.AddScreen(null, new Title());
            });
            Frames(2);
            Press(Buttons.A);
            Until(() => Top is MainMenu);
        }

        /// <summary>Moves the main menu cursor to the entry and selects it.</summary>
        public void Choose(string entry, PlayerIndex pad = PlayerIndex.One)
        {
            MenuScreen menu = (MenuScreen)Top;
            List<MenuEntry> entries = Do(() => (List<MenuEntry>)menu.GetType().GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu));
            // At most one DPadDown per entry, so a missing entry ends the loop instead of cycling
            // forever, and the Assert after it then fails.
            for (int i = 0; i < entries.Count && entries[Do(() => (int)Field(menu, "SelectedIndex"))].Text != entry; i++)
                Press(Buttons.DPadDown, pad);
            Assert.Equal(entry, entries[Do(() => (int)Field(menu, "SelectedIndex"))].Text);
            Press(Buttons.A, pad);
        }

        public void Dispose() { }

        string DebugState()
        {
            SinglePlayer round = Find<SinglePlayer>();
            if (round == null) return "";
            object player = Field(round, "player");
            PaperStack paper = (PaperStack)Field(player, "paper");
            AnalogInput input = (AnalogInput)Field(player, "input");
            return string.Format("tut={0} cur={1} left={2} right={3} count={4} L=[{5}] R=[{6}] completed={7} ringing={8} tutstate={9}",
                Field(round, "tutorialScreen"), paper.CurrentAction.Name, (Field(player, "leftAction") as Action)?.Name, (Field(player, "rightAction") as Action)?.Name,
                paper.PaperCount, string.Join(" ", input.LeftLocations), string.Join(" ", input.RightLocations), Field(player, "completedAction"),
                ((Phone)Field(player, "phone")).IsRinging, Field(round, "tutorialState"));
        }
    }

    /// <summary>
    /// Test classes marked Collection("game") share this one fixture, and xUnit runs the tests of
    /// one collection one at a time, so only one test drives the game at once.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
