/*
 * Tests the game by driving a real MenuCard through Harness. The constructor resets
 * Configuration.Current and opens the menu, so each test changes the configuration before Play
 * starts a game from it. Play also wraps the engine's event delegate so every game event is
 * recorded in events. StartTurnWhere restarts games until the first roll suits the test, and
 * Settle advances frames until the dice rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

/// <summary>
/// The game's jobs, through a FarkleCard that Play! on the menu screen starts.
/// </summary>
public class GameTests : IDisposable
{
	MenuCard menu;
	FarkleCard card;
	FarkleEngine engine;
	/// <summary>
	/// Filled by the wrapper set in Play and cleared by StartTurnWhere, so assertions see only
	/// events from the turn under test.
	/// </summary>
	List<FarkleGameEvents> events = new List<FarkleGameEvents>();

	public GameTests()
	{
		Harness.ResetConfiguration();
		menu = Harness.OpenMenu();
	}

	public void Dispose()
	{
		menu.Dispose();
	}

	void Play()
	{
		card = Harness.Play(menu);
		engine = Harness.Field<FarkleEngine>(card, "engine");
		FarkleGameDelegate handler = engine.GameEvents;
		// The old handler is captured first and still called, so the card reacts as usual.
		// Assigning the wrapper before capturing would make it call itself.
		engine.GameEvents = e => { events.Add(e); handler(e); };
	}

	DieSprite[] Dice
	{
		get { return Harness.Field<DieSprite[]>(card, "dieSprites"); }
	}

	ButtonSprite Button(string name)
	{
		return Harness.Field<ButtonSprite>(card, name);
	}

	/// <summary>
	/// Frames until the dice have come to rest and the card has handled the roll.
	/// </summary>
	void Settle()
	{
		Harness.FramesUntil(card, () => Dice.All(d => d.State == ""));
		Harness.Frames(card, 1);
	}

	/// <summary>
	/// Starts games until the first player's opening roll scores and meets the condition.
	/// </summary>
	void StartTurnWhere(Func<bool> condition)
	{
		// An opening farkle or a roll failing the condition starts another game; EndGame comes
		// before NewGame on every try, up to 1000 tries.
		for (int i = 0; i < 1000; i++)
		{
			card.EndGame();
			card.NewGame(false);
			Settle();
			if (!engine.Farkled() && condition())
			{
				events.Clear();
				return;
			}
		}
		throw new InvalidOperationException("no such roll");
	}

	DieSprite Holdable()
	{
		return Dice.FirstOrDefault(d => d.Die.CanHold && !d.Die.Held);
	}

	/// <summary>
	/// A die that can be held and scores on its own, a 1 or a 5: one die of a set does not.
	/// </summary>
	DieSprite ScoresAlone()
	{
		return Dice.FirstOrDefault(d => d.Die.CanHold && !d.Die.Held && (d.Die.Value == 1 || d.Die.Value == 5));
	}

	[Fact]
	public void PlayStartsAGameWithTheFirstRollAndTheBreakInHint()
	{
		Configuration.Current.playSoundEffects = true;
		// Enables a third slot, which the engine reports as three players.
		Configuration.Current.players[2].Enabled = true;
		Play();

		// The first roll played its sound through SoundManager and the coredll stand-in.
		Assert.True(card.InGame);
		Assert.Equal(3, engine.NumPlayers);
		Assert.Equal(1, engine.CurrentRollNum);
		Assert.All(Dice, d => Assert.InRange(d.Die.Value, 1, 6));
		// The hint text follows the break-in score that ResetConfiguration leaves.
		Assert.Equal("Roll 350 or better to pass...", Harness.Field<MarqueeTextSprite>(card, "hintSprite").Text);
		Harness.Frames(card, 5);
	}

	[Fact]
	public void AHumanTurnWithTheMouse()
	{
		// With break-in 0, a single held 1 or 5 is enough for the Pass button asserted below.
		Configuration.Current.breakInScore = 0;
		Play();
		// Needs one die that cannot be held, for the rejected click, and one 1 or 5 to hold.
		StartTurnWhere(() => Dice.Any(d => !d.Die.CanHold) && ScoresAlone() != null);

		DieSprite wrong = Dice.First(d => !d.Die.CanHold);
		Harness.Click(card, wrong);
		// The rejected click raises only InvalidAction and leaves Roll disabled.
		Assert.Equal("InvalidAction", string.Join(",", events));
		Assert.False(wrong.Die.Held);
		Assert.False(Button("rollSprite").Enabled);

		DieSprite held = ScoresAlone();
		byte heldValue = held.Die.Value;
		Harness.Click(card, held);
		Assert.True(held.Die.Held);
		Assert.True(Button("rollSprite").Enabled);

		Harness.Frames(card, 1);
		Harness.Click(card, Button("rollSprite"));
		Assert.Equal(2, engine.CurrentRollNum);
		Assert.True(held.Die.Held);
		Assert.Equal(heldValue, held.Die.Value);
		// After Roll the held die keeps its value while every unheld die waits to roll again.
		Assert.All(Dice.Where(d => !d.Die.Held), d => Assert.Equal("ROLLINGWAIT", d.State));

		// A fresh game gives a new opening roll on which the human holds one scorer and passes.
		// The turn score read before passing becomes player 0's score, and player 1 moves next.
		StartTurnWhere(() => ScoresAlone() != null);
		held = ScoresAlone();
		Harness.Click(card, held);
		int turnScore = engine.TurnScore();
		Assert.True(Button("passSprite").Enabled);
		Harness.Click(card, Button("passSprite"));
		Assert.Equal(turnScore, engine.PlayerScore(0));
		Assert.Equal(1, engine.CurrentPlayer);
		Assert.Contains(FarkleGameEvents.DicePassed, events);
	}

	[Fact]
	public void AHumanTurnWithTheKeyboard()
	{
		Configuration.Current.breakInScore = 0;
		Play();
		// After the roll the highlight waits on the first die that can be held, here a 1 or a 5.
		Func<int> highlight = () => Harness.Field<int>(card, "inputHighlightIndex");
		Func<DieSprite> highlighted = () => Dice.SingleOrDefault(d => d.Slot == highlight());
		Func<bool> single = () => highlighted() != null && (highlighted().Die.Value == 1 || highlighted().Die.Value == 5);
		StartTurnWhere(single);
		DieSprite first = highlighted();
		// The first arrow only reveals the highlight without moving it, since Return then holds
		// that same die.
		Assert.False(Harness.Field<bool>(card, "showingInputHighlight"));
		Harness.Key(card, Keys.Right);
		Assert.True(Harness.Field<bool>(card, "showingInputHighlight"));
		Harness.Key(card, Keys.Return);
		Assert.True(first.Die.Held);

		// The arrows go over holdable dice and enabled buttons only, on to Roll.
		for (int i = 0; i < 8 && highlight() != 6; i++)
		{
			Harness.Key(card, Keys.Right);
			Assert.True(highlight() > 5 || Dice.Single(d => d.Slot == highlight()).Die.CanHold);
		}
		Assert.Equal(6, highlight());
		Harness.Key(card, Keys.Return);
		Assert.Equal(2, engine.CurrentRollNum);

		// The highlight still shows on the next turn.
		StartTurnWhere(single);
		Harness.Key(card, Keys.Return);
		// Going left from the dice reaches Pass, so the order wraps.
		for (int i = 0; i < 8 && highlight() != 7; i++)
		{
			Harness.Key(card, Keys.Left);
		}
		Assert.Equal(7, highlight());
		Harness.Key(card, Keys.Return);
		Assert.Equal(1, engine.CurrentPlayer);
	}

	[Fact]
	public void AFarkleShowsTheBannerScoresNothingAndPassesTheDice()
	{
		// A break-in of 10000 cannot be reached, so the human keeps holding and rolling until a
		// farkle, within 100 rolls.
		Configuration.Current.breakInScore = 10000;
		Play();
		StartTurnWhere(() => true);
		for (int i = 0; i < 100 && !engine.Farkled(); i++)
		{
			Harness.Click(card, Holdable());
			Harness.Click(card, Button("rollSprite"));
			Settle();
		}
		Assert.True(engine.Farkled());
		Assert.NotNull(Harness.Field<FarkledSprite>(card, "farkledSprite"));
		// Input stays off while the banner shows, and after it, since player 1 moves next.
		Assert.False(PlayerInput.Current.Enabled);
		Assert.Equal(0, engine.CurrentPlayer);

		Harness.FramesUntil(card, () => Harness.Field<FarkledSprite>(card, "farkledSprite") == null);
		Assert.Equal(1, engine.CurrentPlayer);
		Assert.Equal(0, engine.PlayerScore(0));
		Assert.Equal(1, engine.PlayerTurns(0));
		// The dice went to the computer, so the human cannot hold them for it.
		Assert.False(PlayerInput.Current.Enabled);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AComputerTurnRunsByItselfToAPassOrAFarkle(bool learningMode)
	{
		// Runs once with each learning-mode setting.
		Configuration.Current.learningMode = learningMode;
		// Player 0 is a computer, so frames alone finish its turn with exactly one pass.
		Configuration.Current.players[0].PlayerType = Configuration.PlayerTypes.Computer;
		Play();

		Harness.FramesUntil(card, () => engine.PlayerTurns(0) == 1);
		Assert.Equal(1, engine.CurrentPlayer);
		Assert.Single(events, e => e == FarkleGameEvents.DicePassed);
	}

	[Fact]
	public void TheGameEndsAfterTheOthersLastTurnsAndNamesTheWinner()
	{
		Configuration config = Configuration.Current;
		// A 500 goal and 100 ms computer speed keep the self-running game short, within the 50000
		// frames allowed.
		config.playToScore = 500;
		config.computerSpeed = 100;
		config.players[0].PlayerType = Configuration.PlayerTypes.Computer;
		config.players[2].Enabled = true;
		Play();

		Harness.FramesUntil(card, () => !card.InGame, 50000);
		int goal = events.IndexOf(FarkleGameEvents.PlayerOut);
		Assert.True(goal >= 0);
		// After someone reaches the goal, exactly two more passes follow: the other two players'
		// last turns.
		Assert.Equal(2, events.Skip(goal).Count(e => e == FarkleGameEvents.DicePassed));
		Assert.Equal("WinnerDetermined,GameOver", string.Join(",", events.Skip(events.Count - 2)));

		int best = Enumerable.Range(0, 3).OrderByDescending(i => engine.PlayerScore((byte)i)).First();
		Assert.True(engine.PlayerScore((byte)best) >= 500);
		WinnerSprite winner = Harness.Field<WinnerSprite>(card, "winnerSprite");
		Assert.Equal(config.players[best].PlayerName + " wins!", Harness.Field<string>(winner, "message"));

		GameOverDieSprite[] gameOver = Harness.Field<GameOverDieSprite[]>(card, "gameOverSprites2");
		Assert.All(gameOver, d => Assert.Equal("ROLLINGWAIT", d.State));
		Harness.FramesUntil(card, () => gameOver.All(d => d.State == ""));
		ButtonSprite play = Button("newGameSprite");
		Assert.NotNull(play);

		// An unregistered copy plays one game each start.
		int answered = Harness.Answer(() => Harness.Click(card, play), Harness.Step("Unregistered Copy", f => f.Close()));
		Assert.Equal(1, answered);
		Assert.False(card.InGame);
	}

	[Fact]
	public void TheScoringLegendShowsWhileItsButtonIsPressed()
	{
		Play();
		StartTurnWhere(() => true);
		ImageSprite button = Harness.Field<ImageSprite>(card, "scoringHelpButton");
		MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, button.X + 2, button.Y + 2, 0);

		// The legend shows only between mouse down and mouse up on its button, with a frame drawn
		// between them.
		card.HandleMouseDown(null, e);
		Assert.True(Harness.Field<bool>(card, "showScoringLegend"));
		Harness.Frames(card, 1);
		card.HandleMouseUp(null, e);
		Assert.False(Harness.Field<bool>(card, "showScoringLegend"));
	}
}
