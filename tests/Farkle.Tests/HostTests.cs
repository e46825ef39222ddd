/*
 * Checks that Configuration survives a save and load through settings.xml next to the program's
 * assembly. A second check shows that Utility.GetAssemblyPath finds the help page in the same
 * directory. The constructor resets the shared configuration first.
 */
using System.IO;
using System.Reflection;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

public class HostTests
{
	public HostTests()
	{
		Harness.ResetConfiguration();
	}

	[Fact]
	public void SettingsComeBackFromSettingsXmlBesideTheProgram()
	{
		Configuration config = Configuration.Current;
		string path = Path.Combine(Path.GetDirectoryName(typeof(Configuration).Assembly.Location), "settings.xml");
		// Deleting the file first means the existence check proves Save wrote it.
		File.Delete(path);
		config.playSoundEffects = false;
		config.mustRollOnSixHeld = true;
		config.computerSpeed = 100;
		config.minTurnScore = 250;
		// Ampersand, quotes and angle brackets check that the name is escaped and restored
		// exactly.
		config.players[1].PlayerName = "Bob & \"Co\" <2>";
		config.players[1].PlayerType = Configuration.PlayerTypes.Human;
		config.players[3].Enabled = true;
		config.registrationKey = "wrong";
		config.Save();

		Assert.True(File.Exists(path));
		// Resetting clears every value in memory, so the asserts below can pass only if Load
		// restored them from the file.
		config.ResetToDefaults();
		config.players[3].Enabled = false;
		config.registrationKey = "";
		config.Load();

		Assert.False(config.playSoundEffects);
		Assert.True(config.mustRollOnSixHeld);
		Assert.Equal(100, config.computerSpeed);
		Assert.Equal(250, config.minTurnScore);
		Assert.Equal("Bob & \"Co\" <2>", config.players[1].PlayerName);
		Assert.Equal(Configuration.PlayerTypes.Human, config.players[1].PlayerType);
		Assert.True(config.players[3].Enabled);
		Assert.Equal("wrong", config.registrationKey);
		// A wrong key is kept as text but leaves the copy unregistered.
		Assert.False(config.registered);

		// Rewrites the file with the reset settings so later tests do not load this test's values.
		Harness.ResetConfiguration();
		config.Save();
	}

	[Fact]
	public void HelpOpensTheHelpPageBesideTheProgram()
	{
		MenuCard menu = Harness.OpenMenu();
		// The Help button hands this page to the device's browser, here the coredll stand-in.
		Harness.Click(menu, Harness.Field<MenuHelpButtonSprite>(menu, "helpSprite"));

		string page = Path.Combine(Utility.GetAssemblyPath(typeof(MenuCard).Assembly), "FarkleHelp.htm");
		Assert.Equal(Path.GetDirectoryName(typeof(MenuCard).Assembly.Location), Path.GetDirectoryName(page));
		Assert.Contains("name=\"RegisteringFarkle\"", File.ReadAllText(page));
	}
}
