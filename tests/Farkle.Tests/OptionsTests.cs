/*
 * Drives the Options dialog from the menu's "Options..." item through Harness, which runs a step
 * on the opened form and then lets the test check what the dialog changed. The first test edits
 * the fields and clicks OK. It then checks the menu's frame-rate sprite, the text of settings.xml
 * and a reload of Configuration.Current. The second test works inside a running game: a name
 * change keeps the game going, Cancel discards every edit, and a new player count closes the
 * dialog with Abort and ends the game.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

public class OptionsTests
{
	public OptionsTests()
	{
		// xUnit builds a new instance for each test, so every test starts from a reset
		// configuration.
		Harness.ResetConfiguration();
	}

	static void ClickOk(Form f)
	{
		Harness.Field<MenuItem>(f, "MENU_OK").PerformClick();
	}

	[Fact]
	public void OkSavesTheOptionsAndTheyTakeEffect()
	{
		MenuCard menu = Harness.OpenMenu();
		Harness.Answer(() => menu.HandleMenuItem("Options...", null), Harness.Step("Options", f =>
		{
			Assert.Equal("Player 1", Harness.Field<TextBox[]>(f, "PLAYER_NAME")[0].Text);
			// The third name box is disabled while the player count allows only two players.
			Assert.False(Harness.Field<TextBox[]>(f, "PLAYER_NAME")[2].Enabled);
			Harness.Field<NumericUpDown>(f, "NUM_PLAYERS").Value = 3;
			// Raising NUM_PLAYERS enables that box straight away, within the same dialog, before
			// OK is clicked.
			Assert.True(Harness.Field<TextBox[]>(f, "PLAYER_NAME")[2].Enabled);
			Harness.Field<TextBox[]>(f, "PLAYER_NAME")[0].Text = "Alice";
			Harness.Field<ComboBox[]>(f, "PLAYER_TYPE")[2].SelectedIndex = 0;
			// Index 1 of this list is read back below as a playToScore of 10000.
			Harness.Field<ComboBox>(f, "PLAY_TO_SCORE").SelectedIndex = 1;
			Harness.Field<NumericUpDown>(f, "BREAK_IN_SCORE").Value = 500;
			Harness.Field<CheckBox>(f, "SHOW_FRAME_RATE").Checked = true;
			ClickOk(f);
		}));

		// The menu screen now shows its frame rate.
		Harness.Frames(menu, 2);
		// The sprite shows text only after a frame has run, which is why Harness.Frames is called
		// above.
		Assert.StartsWith("FPS:", Harness.Field<FpsSprite>(menu, "fpsSprite").Text);

		Configuration config = Configuration.Current;
		// settings.xml is read from the folder of the assembly that defines Configuration.
		string settings = File.ReadAllText(Path.Combine(Utility.GetAssemblyPath(typeof(Configuration).Assembly), "settings.xml"));
		Assert.Contains("playerName=\"Alice\"", settings);
		// Reloading from the file makes the asserts below check what was written to disk, not only
		// the in-memory values.
		config.Load();
		Assert.Equal("Alice", config.players[0].PlayerName);
		Assert.True(config.players[2].Enabled);
		Assert.Equal(Configuration.PlayerTypes.Human, config.players[2].PlayerType);
		// The fourth player stays disabled because the count was set to 3.
		Assert.False(config.players[3].Enabled);
		Assert.Equal(10000, config.playToScore);
		Assert.Equal(500, config.breakInScore);
	}

	[Fact]
	public void InAGameOnlyAChangeTheGameCannotTakeEndsIt()
	{
		MenuCard menu = Harness.OpenMenu();
		// Harness.Play starts a game from this menu and returns its card, so card.InGame can be
		// checked after each dialog.
		FarkleCard card = Harness.Play(menu);

		// A name alone: the game goes on with it.
		Harness.Answer(() => menu.HandleMenuItem("Options...", null), Harness.Step("Options", f =>
		{
			Harness.Field<TextBox[]>(f, "PLAYER_NAME")[1].Text = "Robo";
			ClickOk(f);
		}));
		Assert.True(card.InGame);
		Assert.Equal("Robo", Configuration.Current.players[1].PlayerName);

		// Cancel changes nothing.
		Harness.Answer(() => menu.HandleMenuItem("Options...", null), Harness.Step("Options", f =>
		{
			Harness.Field<NumericUpDown>(f, "NUM_PLAYERS").Value = 4;
			Harness.Field<TextBox[]>(f, "PLAYER_NAME")[1].Text = "Other";
			Harness.Field<MenuItem>(f, "MENU_CANCEL").PerformClick();
		}));
		Assert.True(card.InGame);
		Assert.Equal("Robo", Configuration.Current.players[1].PlayerName);
		Assert.False(Configuration.Current.players[2].Enabled);

		// Another number of players closes with Abort, and the menu ends the game.
		DialogResult result = DialogResult.None;
		Harness.Answer(() => menu.HandleMenuItem("Options...", null), Harness.Step("Options", f =>
		{
			// The handler records how the dialog closed, because that result is not otherwise
			// visible once Answer returns.
			f.FormClosed += delegate { result = f.DialogResult; };
			Harness.Field<NumericUpDown>(f, "NUM_PLAYERS").Value = 3;
			ClickOk(f);
		}));
		// Abort is the result that makes the menu end the game, as the next assert shows.
		Assert.Equal(DialogResult.Abort, result);
		Assert.False(card.InGame);
		Assert.True(Configuration.Current.players[2].Enabled);
	}
}
