/*
 * Checks startup. MainForm must have an icon, and the menu screen must roll its idle dice on a
 * timer. The Casino theme must place every named point and rectangle inside the client area for
 * each screen type. It must also supply the images, fonts and brushes, with the proportions the
 * sprites slice them into. A rejected registration key must leave the configuration unregistered.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

public class StartTests
{
	public StartTests()
	{
		Harness.ResetConfiguration();
	}

	[Fact]
	public void MainFormLoadsItsIconAndTheMenuScreenRollsItsDice()
	{
		MainForm form = new MainForm();
		Assert.NotNull(form.Icon);

		MenuCard menu = new MenuCard();
		menu.Initialize(form);
		menu.Run();
		// A die is rolling while its State is not empty.
		MenuCardDieSprite[] dice = Harness.Field<MenuCardDieSprite[]>(menu, "dieSprites");
		// The first roll comes after a second, the next four seconds later.
		int rolls = 0;
		for (int i = 0; i < 120; i++)
		{
			// A roll is counted on a frame where every die was idle before and at least one is
			// rolling after; two such starts are expected in 120 frames.
			bool rolling = dice.Any(d => d.State != "");
			Harness.Frames(menu, 1);
			if (!rolling && dice.Any(d => d.State != ""))
			{
				rolls++;
			}
		}
		// The menu is paused so that it stops advancing after the count.
		menu.Pause();
		Assert.Equal(2, rolls);
	}

	/// <summary>
	/// A second instance of the theme, so that the shared one's images stay in use.
	/// </summary>
	class ThemeProbe : FarkleTheme
	{
		/// <summary>
		/// Builds its own Casino theme and passes that name to the base.
		/// </summary>
		public ThemeProbe() : base("Casino")
		{
		}
	}

	/// <summary>
	/// Every image the theme must supply, whatever the screen type.
	/// </summary>
	static readonly string[] images = { "Background", "BackgroundMenu", "Dice", "DieShadow", "HighlightHint", "HighlightSlot",
		"HighlightButton", "Button", "BackgroundTableDivider", "GameOver", "Thinking", "Farkled", "Pointer", "Human", "Computer",
		"ScoringLegend", "ScoringLegendButton" };

	static string[] PointNames()
	{
		// Names with the "Menu." prefix belong to the menu screen. The loops add indexed names:
		// six die slots with False and True variants, five dividers, and four pointers and player
		// icons.
		var names = new[] { "Menu.BitmapPos", "Menu.NewGameButtonPos", "Menu.HelpButtonPos", "Menu.HighlightNewGameButtonPos",
			"Menu.HighlightHelpButtonPos", "RollButtonPos", "PassButtonPos", "ThinkingSpritePos", "NewGameButtonPos",
			"HighlightNewGameButtonPos", "HighlightRollButtonPos", "HighlightPassButtonPos", "ScoringLegend" }.ToList();
		for (int i = 0; i < 6; i++)
		{
			names.AddRange(new[] { "Menu.DieSlotPos." + i, "DieSlotPos." + i + ".False", "DieSlotPos." + i + ".True", "HighlightSlotPos." + i });
		}
		for (int i = 0; i < 5; i++)
		{
			names.Add("DividerSlotPos." + i);
		}
		for (int i = 0; i < 4; i++)
		{
			names.AddRange(new[] { "PointerPos." + i, "PlayerIcon." + i });
		}
		return names.ToArray();
	}

	static string[] RectNames()
	{
		var names = new[] { "Menu.VersionStringRect", "PlayerNameHeaderRect", "PlayerScoreHeaderRect", "CurrentPlayerNameRect",
			"TurnScoreLabelRect", "TurnScoreRect", "WinnerNameRect" }.ToList();
		for (int i = 0; i < 4; i++)
		{
			names.AddRange(new[] { "PlayerNameRect." + i, "PlayerScoreRect." + i });
		}
		return names.ToArray();
	}

	/// <summary>
	/// Each case pairs a screen type with the client area the theme's positions must fit.
	/// </summary>
	[Theory]
	[InlineData(FarkleScreenInfo.ScreenType.Portrait, 240, 268)]
	[InlineData(FarkleScreenInfo.ScreenType.Landscape, 320, 188)]
	[InlineData(FarkleScreenInfo.ScreenType.Square, 240, 188)]
	public void ThemeResolvesEveryNameInsideTheClientArea(FarkleScreenInfo.ScreenType screenType, int width, int height)
	{
		ThemeProbe theme = new ThemeProbe();
		// screenType is static, so it is saved and restored in the finally block, and other tests
		// keep the original.
		FarkleScreenInfo.ScreenType saved = FarkleScreenInfo.screenType;
		FarkleScreenInfo.screenType = screenType;
		try
		{
			// Positions for the new screen type are reloaded here, before any lookup.
			theme.HandleScreenChange();
			Rectangle client = new Rectangle(0, 0, width, height);
			foreach (string name in PointNames())
			{
				// The name is passed as the message, so a failure shows which entry fell outside.
				Assert.True(client.Contains(theme.GetPoint(name)), name);
			}
			foreach (string name in RectNames())
			{
				Assert.True(client.Contains(theme.GetRect(name)), name);
			}
		}
		finally
		{
			FarkleScreenInfo.screenType = saved;
		}
		foreach (string name in images)
		{
			Assert.NotNull(theme.GetImage(name));
		}
		// The shapes that the sprites cut the images into.
		Assert.Equal(3 * theme.GetImage("Dice").Height, theme.GetImage("Dice").Width);
		// With Width = 3 × Height and a die half the height, the Dice image is a grid six dice
		// wide and two high.
		int die = theme.GetImage("Dice").Height / 2;
		Assert.Equal(new Size(die, die), theme.GetImage("DieShadow").Size);
		// The hint strip holds eight frames, each 4 pixels larger than a die in both directions.
		Assert.Equal(new Size(8 * (die + 4), die + 4), theme.GetImage("HighlightHint").Size);
		// GameOver is a strip of seven square frames, and Thinking, below, is a strip of eight.
		Assert.Equal(7 * theme.GetImage("GameOver").Height, theme.GetImage("GameOver").Width);
		Assert.Equal(8 * theme.GetImage("Thinking").Height, theme.GetImage("Thinking").Width);
		Assert.Equal(4, theme.GetImage("BackgroundTableDivider").Width);
		// Button must have an even height, so that it can be cut into two equal halves.
		Assert.Equal(0, theme.GetImage("Button").Height % 2);
		foreach (string name in new[] { "NORMAL", "BOLD", "SCORE" })
		{
			Assert.NotNull(theme.GetFont(name));
		}
		foreach (string name in new[] { "BLACK", "WHITE", "SHADOW", "BACKGROUND" })
		{
			Assert.NotNull(theme.GetBrush(name));
		}
		theme.Dispose();
	}

	[Fact]
	public void AWrongKeyLeavesTheCopyUnregistered()
	{
		MenuCard menu = Harness.OpenMenu();
		// Answer returns how many dialogs it answered. Here there are three: the key is entered
		// and OK clicked, the result message is closed, and the reopened Register Farkle form is
		// cancelled.
		int answered = Harness.Answer(() => menu.HandleMenuItem("Registration...", null),
			Harness.Step("Register Farkle", f =>
			{
				Harness.Field<TextBox>(f, "REGISTRATION_KEY").Text = "12345";
				Harness.Field<MenuItem>(f, "MENU_OK").PerformClick();
			}),
			Harness.Step("Registration", f => f.Close()),
			Harness.Step("Register Farkle", f => Harness.Field<MenuItem>(f, "MENU_CANCEL").PerformClick()));

		Assert.Equal(3, answered);
		Assert.False(Configuration.Current.registered);
		// A rejected key is not stored; the field stays empty.
		Assert.Equal("", Configuration.Current.registrationKey);
		Assert.Equal("Version 1.0 (Unregistered Trial)", Harness.Field<string>(menu, "versionString"));
	}
}
