/*
 * Checks the title, main menu, options screen, exit box and settings saving on the shared game,
 * pressing virtual pad buttons and reading screen fields by reflection. Saved reads the settings
 * file back from disk, so asserts on it test what was written rather than Options.Instance in
 * memory. The save failure test answers the guide's error box by swapping in its own standard
 * input.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Cubicle.Tests
{
    [Collection("game")]
    public class MenuTests
    {
        static readonly string settings = Path.Combine(StorageDevice.Root, "Cubicle_Saves", "Cubicle_Settings.xml");
        readonly GameFixture game;

        public MenuTests(GameFixture game) { this.game = game; }

        static Options Saved()
        {
            using (Stream stream = File.OpenRead(settings))
                return (Options)new XmlSerializer(typeof(Options)).Deserialize(stream);
        }

        [Fact]
        public void StartPadATakesControlLoadsSettingsAndOpensMainMenu()
        {
            // The title is put up directly, because ToMainMenu would press A on pad One. The
            // settings file is then deleted, so the test expects defaults to load.
            game.Do(() => { game.Screens.RemoveAll(); game.Screens.AddScreen(null, new Title()); });
            if (File.Exists(settings))
                File.Delete(settings);
            game.Frames(2);
            Assert.IsType<Title>(game.Top);

            // A from pad Two is expected to make Two the controlling player and to write the
            // default music volume of 0.7 with 20 high score slots.
            game.Press(Buttons.A, PlayerIndex.Two);

            game.Until(() => game.Top is MainMenu);
            Assert.Equal(PlayerIndex.Two, Input.ControllingPlayer);
            Assert.Equal(0.7f, Saved().MusicVolume);
            Assert.Equal(20, Options.Instance.HighScores.Length);
        }

        [Fact]
        public void MainMenuSkipsTrialEntriesWrapsAndCancelsToTitle()
        {
            game.ToMainMenu();
            MainMenu menu = (MainMenu)game.Top;

            // In trial mode one press down from the first entry is expected to land on index 3.
            // Stick up and back to centre returns to 0, and up from 0 wraps to 4.
            game.Press(Buttons.DPadDown);
            Assert.Equal(3, game.Do(() => (int)GameFixture.Field(menu, "SelectedIndex")));
            game.Stick(VirtualPads.Axis.LeftY, 1);
            game.Stick(VirtualPads.Axis.LeftY, 0);
            Assert.Equal(0, game.Do(() => (int)GameFixture.Field(menu, "SelectedIndex")));
            game.Press(Buttons.DPadUp);
            Assert.Equal(4, game.Do(() => (int)GameFixture.Field(menu, "SelectedIndex")));

            game.Press(Buttons.Back);
            game.Until(() => game.Top is Title);
        }

        [Fact]
        public void ExitAsksAndOnlyYesQuits()
        {
            game.ToMainMenu();
            // Cleared first, because the fixture never resets it and an earlier test may have set
            // it.
            game.ExitRequested = false;
            game.Choose("Exit");
            Assert.IsType<MessageBox>(game.Top);
            game.Press(Buttons.B);
            Assert.IsType<MainMenu>(game.Top);
            game.Frames(3);
            Assert.False(game.ExitRequested);

            // The cursor is still on Exit, so A reopens the box; A on the box asks the game to
            // exit, which the fixture cancels and records.
            game.Press(Buttons.A);
            Assert.IsType<MessageBox>(game.Top);
            game.Press(Buttons.A);
            game.Until(() => game.ExitRequested);
        }

        [Fact]
        public void OptionsBarsSpeedUpWhileHeldResetEmptiesScoresAndBSaves()
        {
            game.ToMainMenu();
            game.Do(() => Options.Instance.HighScores[0] = new HighScore("Ann", 900));
            game.Choose("Options");
            OptionsScreen options = game.Find<OptionsScreen>();
            Assert.Same(options, game.Top);

            game.Hold(Buttons.DPadLeft, true);
            game.Until(() => (float)GameFixture.Field(options, "musicVolume") < 0.7f);
            Assert.True(game.Do(() => (float)GameFixture.Field(options, "musicVolume")) > 0f);
            // While the button is held the step is expected to grow past 1, with up to 1200 frames
            // allowed; by release the volume has reached 0.
            game.Until(() => (float)GameFixture.Field(options, "newDelta") > 1f, 1200);
            game.Hold(Buttons.DPadLeft, false);
            Assert.Equal(0f, game.Do(() => (float)GameFixture.Field(options, "musicVolume")));

            game.Press(Buttons.DPadDown);
            game.Hold(Buttons.DPadLeft, true);
            game.Hold(Buttons.DPadLeft, false);
            float sound = game.Do(() => (float)GameFixture.Field(options, "soundVolume"));
            Assert.InRange(sound, 0f, 0.69f);
            game.Stick(VirtualPads.Axis.LeftX, 0.5f);
            game.Until(() => (float)GameFixture.Field(options, "soundVolume") == 1f);
            game.Stick(VirtualPads.Axis.LeftX, 0);

            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.IsType<MessageBox>(game.Top);
            game.Press(Buttons.A);
            Assert.Null(Options.Instance.HighScores[0]);

            // B leaves the screen and saves, so the music change shows in memory and the sound
            // change in the file.
            game.Press(Buttons.B);
            game.Until(() => game.Top is MainMenu);
            Assert.Equal(0f, Options.Instance.MusicVolume);
            Assert.Equal(1f, Saved().SoundVolume);
        }

        [Fact]
        public void SettingsAreReadBackOnTheNextStart()
        {
            game.ToMainMenu();
            game.Do(() =>
            {
                Options.Instance.MusicVolume = 0.25f;
                Options.Instance.LastNameSaved = "Bea";
                Options.Instance.SaveOptions();
                Options.Initialize();
            });
            Assert.Equal(0.25f, Options.Instance.MusicVolume);
            Assert.Equal("Bea", Options.Instance.LastNameSaved);

            // A save with no device chosen keeps what it saves and writes it once a device is
            // chosen, over the old file or into a new one.
            foreach (float volume in new[] { 0.4f, 0.5f })
            {
                // The second pass deletes the file first, so the save with no device has to create
                // it rather than overwrite it.
                if (volume == 0.5f)
                    File.Delete(settings);
                game.Do(() =>
                {
                    GameFixture.SetField(Options.Instance, "device", null);
                    Options.Instance.MusicVolume = volume;
                    Options.Instance.SaveOptions();
                });
                Assert.Equal(volume, Options.Instance.MusicVolume);
                Assert.Equal(volume, Saved().MusicVolume);
                Assert.Equal("Bea", Saved().LastNameSaved);
            }
        }

        [Fact]
        public void SaveFailureOffersRetryThenDisableSaving()
        {
            game.ToMainMenu();
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            File.Delete(settings);
            // A folder at the file's path makes writing the file fail, which brings up the save
            // error box.
            Directory.CreateDirectory(settings);
            try
            {
                Console.SetOut(console);
                // The two lines answer two error boxes in turn: the first retries and fails again,
                // the second turns saving off.
                Console.SetIn(new StringReader("Retry\nDisable Saving\n"));
                game.Do(() => Options.Instance.MusicVolume = 0.1f);
                game.Do(() => Options.Instance.SaveOptions());
                // The answers are read on the guide's worker thread, so the test waits, frame by
                // frame, until saving is no longer marked in progress.
                game.Until(() => (bool)GameFixture.Field(Options.Instance, "isSaving") == false);
            }
            finally
            {
                Console.SetOut(stdout);
                // Restored even on failure, so later prompts read end of input again and the
                // settings path can be written.
                Console.SetIn(TextReader.Null);
                Directory.Delete(settings);
            }
            // Splitting on the title gives one piece more than its count, so 2 means the error box
            // appeared twice.
            Assert.Equal(2, console.ToString().Split("Error Saving Options").Length - 1);
            Assert.Equal(0.7f, Options.Instance.MusicVolume);
            game.Do(() => Options.Instance.SaveOptions());
            // With saving off, a later save writes no file.
            Assert.False(File.Exists(settings));
        }
    }
}
