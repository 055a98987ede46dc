/*
 * Tests game rules by building objects directly inside the shared game fixture and checking the
 * results, often by reading private fields through GameFixture.Field. The rules covered are
 * gesture matching, the paper stack's action queue, the phone's call timing, winning and losing,
 * the high score table and the two-desk result. Stick and Gesture build input and actions without
 * any screen. Load first returns the game to the main menu, then creates and loads a Player inside
 * game.Do.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Cubicle.Tests
{
    /// <summary>
    /// Every test in the "game" collection shares one fixture and the static Options.Instance, so
    /// xUnit runs them one after another, never in parallel.
    /// </summary>
    [Collection("game")]
    public class RulesTests
    {
        readonly GameFixture game;

        public RulesTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Puts the given locations, in order, on the left or right stick list of a player-one
        /// input.
        /// </summary>
        static AnalogInput Stick(bool left, params AnalogLocation[] locations)
        {
            AnalogInput input = new AnalogInput(PlayerIndex.One);
            (left ? input.LeftLocations : input.RightLocations).AddRange(locations);
            return input;
        }

        /// <summary>
        /// The handler does nothing, so only matching and the animating flag are under test.
        /// </summary>
        static Action Gesture(ActionHand hand, bool anyOrder, params AnalogLocation[] locations)
        {
            Action action = new Action((s, e) => { }, new ActionRenderer());
            action.Hand = hand;
            action.InAnyOrder = anyOrder;
            action.CreateAnalogInput(locations);
            return action;
        }

        /// <summary>
        /// The Player is created and its content loaded inside game.Do, with a new ContentManager
        /// rooted at "Content" on the game's services.
        /// </summary>
        Player Load(PlayerType type)
        {
            game.ToMainMenu();
            return game.Do(() =>
            {
                Player player = new Player(PlayerIndex.One, type);
                player.LoadContent(new ContentManager(game.Game.Services, "Content"));
                return player;
            });
        }

        [Fact]
        public void GesturesMatchTheirTailInOrderOrInAnyOrder()
        {
            // Only the tail of the input must match, so the leading Right in Right, Up, Down is
            // ignored, and a match starts the animation.
            Action staple = Gesture(ActionHand.Left, false, AnalogLocation.Up, AnalogLocation.Down);
            Assert.True(staple.CompareInput(Stick(true, AnalogLocation.Right, AnalogLocation.Up, AnalogLocation.Down)));
            Assert.True(staple.IsAnimating);
            // Reversed order fails, and so does the right order on the right stick for a left-hand
            // gesture.
            Assert.False(Gesture(ActionHand.Left, false, AnalogLocation.Up, AnalogLocation.Down).CompareInput(Stick(true, AnalogLocation.Down, AnalogLocation.Up)));
            Assert.False(Gesture(ActionHand.Left, false, AnalogLocation.Up, AnalogLocation.Down).CompareInput(Stick(false, AnalogLocation.Up, AnalogLocation.Down)));

            Action sign = Gesture(ActionHand.Left, true, AnalogLocation.Left, AnalogLocation.Up, AnalogLocation.Right, AnalogLocation.Down);
            // In any order, Down, Right, Up, Left matches Left, Up, Right, Down, but Left, Up,
            // Right, Up fails because Down never comes.
            Assert.True(sign.CompareInput(Stick(true, AnalogLocation.Down, AnalogLocation.Right, AnalogLocation.Up, AnalogLocation.Left)));
            Assert.False(Gesture(ActionHand.Left, true, AnalogLocation.Left, AnalogLocation.Up, AnalogLocation.Right, AnalogLocation.Down)
                .CompareInput(Stick(true, AnalogLocation.Left, AnalogLocation.Up, AnalogLocation.Right, AnalogLocation.Up)));

            AnalogInput wrong = Stick(false, AnalogLocation.Up, AnalogLocation.Right);
            Action shred = Gesture(ActionHand.Right, false, AnalogLocation.Up, AnalogLocation.Right);
            // CompareInputIgnoreAnimating matches without starting the animation and empties the
            // matched stick's list.
            Assert.True(shred.CompareInputIgnoreAnimating(wrong));
            Assert.False(shred.IsAnimating);
            Assert.Empty(wrong.RightLocations);
        }

        [Fact]
        public void PaperQueueGrabsBeforeFinishingAndLetsTheNextShredGoFirst()
        {
            // Checks counts after a queue of staple, shred, staple is completed out of turn.
            Player player = Load(PlayerType.Single);
            PaperStack paper = (PaperStack)GameFixture.Field(player, "paper");
            Dictionary<string, Action> actions = (Dictionary<string, Action>)GameFixture.Field(paper, "actions");
            List<Action> queue = (List<Action>)GameFixture.Field(paper, "currentActions");
            game.Do(() =>
            {
                queue.Clear();
                queue.AddRange(new[] { actions["staple"], actions["shred"], actions["staple"] });
                // Completing grab while staple is current leaves the count at 60 and staple still
                // current.
                paper.Complete(actions["grab"]);
            });
            Assert.Equal(60, paper.PaperCount);
            Assert.Equal("staple", paper.CurrentAction.Name);

            // A shred completed ahead of the queue still takes one paper, 60 to 59, without moving
            // the queue.
            game.Do(() => paper.Complete(actions["shred"]));
            Assert.Equal(59, paper.PaperCount);
            Assert.Equal("staple", paper.CurrentAction.Name);
            Assert.Equal(3, queue.Count);

            game.Do(() => paper.Complete(actions["staple"]));
            // Finishing staple takes the count to 58, and the queue is back to three with the
            // paper on the stack.
            Assert.Equal(58, paper.PaperCount);
            Assert.Equal(3, queue.Count);
            Assert.True((bool)GameFixture.Field(paper, "isOnStack"));
        }

        [Fact]
        public void PhoneIntervalShrinksEachCallDownToItsFloor()
        {
            Player player = Load(PlayerType.Single);
            Phone phone = (Phone)GameFixture.Field(player, "phone");
            // One 32.5-second update makes the phone ring, leaves 0.5 seconds carried into the
            // next wait and cuts the interval to 31.2.
            game.Do(() => phone.Update(32.5f, null, null));
            Assert.True(phone.IsRinging);
            Assert.Equal(31.2f, (float)GameFixture.Field(phone, "timeBetweenCall"), 3);
            Assert.Equal(0.5f, (float)GameFixture.Field(phone, "timeSinceLastCall"), 3);

            // Thirty 40-second updates each outlast the interval, yet it stops shrinking at 15.
            game.Do(() => { for (int call = 0; call < 30; call++) phone.Update(40f, null, null); });
            Assert.Equal(15f, (float)GameFixture.Field(phone, "timeBetweenCall"));
        }

        [Fact]
        public void OnlyASoloDeskWinsAtFifteenMinutesAndAnyDeskLosesPastAHundredPapers()
        {
            Player solo = Load(PlayerType.Single);
            game.Do(() => solo.HandleInput(15 * 60));
            Assert.True(solo.HasWon);
            // A solo win scores seconds plus 100 minus papers left: 900 + 100 - 60 = 940.
            Assert.Equal(15 * 60 + 100 - 60, solo.Score);

            Player top = Load(PlayerType.Top);
            game.Do(() => top.HandleInput(15 * 60));
            Assert.False(top.HasWon);
            // More than 100 papers makes even a top desk lose, and its score stays at 900.
            game.Do(() => { ((PaperStack)GameFixture.Field(top, "paper")).PaperCount = 101; top.HandleInput(0.5f); });
            Assert.True(top.HasLost);
            Assert.Equal(900, top.Score);
        }

        static void Save(int score)
        {
            // Runs GameOver's private SaveScore for a new GameOver holding the given score.
            typeof(GameOver).GetMethod("SaveScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new GameOver(score), null);
        }

        [Fact]
        public void ScoreTableStaysSortedAndKeepsTwenty()
        {
            game.ToMainMenu(false);
            game.Do(() =>
            {
                // Fills the table with 1000, 990, ..., 810, one entry per slot.
                Options.Instance.HighScores = new HighScore[Options.scores_count];
                for (int i = 0; i < Options.scores_count; i++)
                    Options.Instance.HighScores[i] = new HighScore("P" + i, 1000 - i * 10);
                Save(905);
            });
            HighScore[] table = Options.Instance.HighScores;
            Assert.Equal(20, table.Length);
            // 905 goes in after 910, at index 10. Each lower entry shifts down one place, so 900
            // moves to index 11, 820 ends at index 19 and 810 drops off.
            Assert.Equal(905, table[10].Score);
            Assert.Equal(900, table[11].Score);
            Assert.Equal(820, table[19].Score);

            // A score below every entry leaves the full table unchanged.
            game.Do(() => Save(5));
            Assert.Equal(820, Options.Instance.HighScores[19].Score);
        }

        [Fact]
        public void BothDesksLosingShowsTheLosersScreen()
        {
            Player one = Load(PlayerType.Top);
            Player two = game.Do(() => new Player(PlayerIndex.Two, PlayerType.Bottom));
            one.HasLost = two.HasLost = true;
            GameOver2p both = game.Do(() => new GameOver2p(one, two));
            // When both desks lose it is a draw, and winner holds "Player1".
            Assert.True((bool)GameFixture.Field(both, "isDraw"));
            Assert.Equal("Player1", GameFixture.Field(both, "winner"));

            two.HasLost = false;
            GameOver2p single = game.Do(() => new GameOver2p(one, two));
            Assert.False((bool)GameFixture.Field(single, "isDraw"));
            // With only the first desk lost, the second is the winner and there is no draw.
            Assert.Equal("Player2", GameFixture.Field(single, "winner"));
        }
    }
}
