/*
 * Drives the whole game through the fixture with simulated pad presses, frame waits and reflected
 * reads of private fields. One test plays a solo round into the high score table and its listing.
 * Another runs split screen from joining a second pad through pausing, restarting and both kinds
 * of ending. A third checks player selection when pad two has control of the menus.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cubicle.Tests
{
    [Collection("game")]
    public class SplitTests
    {
        readonly GameFixture game;

        public SplitTests(GameFixture game) { this.game = game; }

        static Player Desk(Split split, string name) { return (Player)GameFixture.Field(split, name); }
        static PaperStack Paper(Player player) { return (PaperStack)GameFixture.Field(player, "paper"); }

        [Fact]
        public void HighScoresTakeTheFinishedRoundInOrderAndListWithDotLeaders()
        {
            SinglePlayer round = game.PlayIntoRound(false);
            game.Do(() =>
            {
                Options.Instance.HighScores = new HighScore[Options.scores_count];
                // A name of the most characters the name entry takes, wider with its score than
                // the dot leaders' span: the line is listed with no dots.
                Options.Instance.HighScores[0] = new HighScore("WWWWWWWWWWWWWWW", 1000);
                Options.Instance.HighScores[1] = new HighScore("Ann", 990);
                Options.Instance.HighScores[2] = new HighScore("Bob", 100);
            });
            // Uses the solo win formula with the papers on the desk before the round ends.
            int score = 15 * 60 + 100 - Paper((Player)GameFixture.Field(round, "player")).PaperCount;
            game.Elapse(round, 15 * 60);
            game.Until(() => game.Top is GameOver);
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu);
            // With 60 papers the round scores 940, which falls between Ann's 990 and Bob's 100, so
            // the default name Player lands at index 2.
            Assert.Equal(new[] { "Ann", "Player", "Bob" }, new[] { Options.Instance.HighScores[1].Name, Options.Instance.HighScores[2].Name, Options.Instance.HighScores[3].Name });
            // The new score must also be written to the settings file in the storage root.
            Assert.Contains("<Score>" + score + "</Score>", File.ReadAllText(Path.Combine(Microsoft.Xna.Framework.Storage.StorageDevice.Root, "Cubicle_Saves", "Cubicle_Settings.xml")));

            game.Choose("High Scores");
            game.Until(() => game.Top is HighScoreScreen);
            string[] lines = game.Do(() => (string[])GameFixture.Field(game.Top, "scoreStrings"));
            // Only the four filled slots are listed.
            Assert.Equal(4, lines.Length);
            Assert.Equal("WWWWWWWWWWWWWWW  1000", lines[0]);
            // A short name gets a run of at least five dots before its score.
            Assert.Matches("^Player \\.{5,} " + score + "$", lines[2]);
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu);
        }

        [Fact]
        public void SplitScreenJoinsASecondPadPausesRestartsAndEndsWithTheResult()
        {
            game.ToMainMenu(false);
            game.Choose("Split Screen");
            game.Until(() => game.Top is PlayerSelect);
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu);

            // Signing in a gamer on pad two lets its gamertag replace the default name.
            game.Do(() => Gamer.SignedInGamers[PlayerIndex.Two] = new SignedInGamer { Gamertag = "Zed" });
            game.Press(Buttons.A);
            game.Until(() => game.Top is PlayerSelect);
            game.Press(Buttons.A, PlayerIndex.Two);
            Assert.Equal("Zed", game.Do(() => ((string[])GameFixture.Field(game.Top, "names"))[1]));
            game.Press(Buttons.A);
            game.Until(() => game.Top is Split);
            Split split = (Split)game.Top;
            Assert.Equal(PlayerIndex.Two, split.SecondPlayer);

            int count = Paper(Desk(split, "player2")).PaperCount;
            // Relies on both desks starting with the same count: the gesture costs player one a
            // paper and player two none.
            game.Gesture(false, Vector2.UnitY, Vector2.UnitX);
            game.Until(() => Paper(Desk(split, "player1")).PaperCount == count - 1);
            Assert.Equal(count, Paper(Desk(split, "player2")).PaperCount);

            game.Press(Buttons.Start, PlayerIndex.Two);
            // Start on pad two pauses the game and gives pad two control of the pause menu.
            Assert.Equal(PlayerIndex.Two, game.Do(() => GameFixture.Field(game.Top, "controllingIndex")));
            game.Press(Buttons.DPadDown, PlayerIndex.Two);
            game.Press(Buttons.A, PlayerIndex.Two);
            // The entry below the first restarts, which builds a new Split but keeps pad two as
            // second player.
            game.Until(() => game.Top is Split && game.Top != split);
            split = (Split)game.Top;
            Assert.Equal(PlayerIndex.Two, split.SecondPlayer);

            game.Do(() => Paper(Desk(split, "player1")).PaperCount = 101);
            game.Until(() => game.Top is GameOver2p);
            // Player one passing 100 papers loses, so the second desk wins under its gamertag.
            Assert.Equal("Zed", game.Do(() => GameFixture.Field(game.Top, "winner")));
            Assert.Equal("Player1", game.Do(() => GameFixture.Field(game.Top, "loser")));
            game.Press(Buttons.A, PlayerIndex.Two);
            game.Until(() => game.Top is Split && game.Top != split);

            // Clicking the right stick ends this round with Player1 as the winner, and B then
            // leaves the main menu as the only screen.
            game.Press(Buttons.RightStick);
            game.Until(() => game.Top is GameOver2p);
            Assert.Equal("Player1", game.Do(() => GameFixture.Field(game.Top, "winner")));
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu && game.All.Count == 1);
        }
    
        [Fact]
        public void PlayerSelectWaitsForTheOtherPadWhenPadTwoControls()
        {
            game.ToMainMenu(false);
            // Restarts from the title, so pad two becomes the controlling pad.
            game.Do(() => { game.Screens.RemoveAll(); game.Screens.AddScreen(null, new Title()); });
            game.Press(Buttons.A, PlayerIndex.Two);
            game.Until(() => game.Top is MainMenu);
            game.Choose("Split Screen", PlayerIndex.Two);
            game.Until(() => game.Top is PlayerSelect);
            game.Frames(5);
            // Pad two cannot fill the second slot while it controls, so the slot stays empty after
            // five frames.
            Assert.Null(game.Do(() => ((string[])GameFixture.Field(game.Top, "names"))[1]));
            game.Press(Buttons.A, PlayerIndex.One);
            // A press on pad one fills it with the default name and makes pad one the second
            // player.
            Assert.Equal("Player2", game.Do(() => ((string[])GameFixture.Field(game.Top, "names"))[1]));
            Assert.Equal(PlayerIndex.One, game.Do(() => GameFixture.Field(game.Top, "secondPlayerIndex")));
        }
    }
}
