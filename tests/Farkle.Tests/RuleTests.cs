/*
 * Tests FarkleDice scoring on fixed dice and FarkleEngine's turn rules on real random rolls.
 * ScoringRuleTests checks the score, whether every die was used, and which dice may be held.
 * TurnRuleTests shares one engine, one event list and Configuration.Current within each test.
 * StartWhere restarts games until the opening roll fits a condition, and Hold picks the first
 * unheld die that matches a predicate. Several tests change config fields between calls to CanRoll
 * or CanPass, and the results change with them, so those checks read the configuration at the time
 * of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ObleVia.Farkle;

public class ScoringRuleTests
{
	/// <summary>
	/// Example: {1,1,1,5,2,2} scores 1050, but its two 2s score nothing, so not every die is used;
	/// {2,3,4,6} scores 0.
	/// </summary>
	[Theory]
	[InlineData(new byte[] { 1, 5 }, 150, true)]
	[InlineData(new byte[] { 2, 2, 2 }, 200, true)]
	[InlineData(new byte[] { 4, 4, 4, 4 }, 800, true)]
	[InlineData(new byte[] { 1, 1, 1, 1, 1 }, 4000, true)]
	[InlineData(new byte[] { 3, 3, 3, 3, 3, 3 }, 2400, true)]
	[InlineData(new byte[] { 1, 1, 1, 1, 1, 1 }, 8000, true)]
	[InlineData(new byte[] { 2, 2, 6, 6, 3, 3 }, 500, true)]
	[InlineData(new byte[] { 6, 5, 4, 3, 2, 1 }, 1500, true)]
	[InlineData(new byte[] { 1, 1, 1, 5, 2, 2 }, 1050, false)]
	[InlineData(new byte[] { 2, 2, 2, 2, 3, 3 }, 400, false)]
	[InlineData(new byte[] { 2, 3, 4, 6 }, 0, false)]
	public void ScoreForDice(byte[] dice, int score, bool allDiceUsed)
	{
		bool used;
		Assert.Equal(score, FarkleDice.ScoreForDice(dice, out used));
		Assert.Equal(allDiceUsed, used);
	}

	[Fact]
	public void OnlyScoringFacesCanBeHeld()
	{
		bool used;
		bool[] canHold;
		FarkleDice.ScoreForDice(new byte[] { 3, 3, 3, 4, 6, 6 }, out used, out canHold);
		Assert.Equal(new[] { true, false, true, false, true, false }, canHold);
		// Three pairs score as a whole, so every die in them is holdable.
		FarkleDice.ScoreForDice(new byte[] { 4, 4, 6, 6, 2, 2 }, out used, out canHold);
		Assert.All(canHold, Assert.True);
	}
}

/// <summary>
/// FarkleEngine's turn rules, on real rolls: each test starts games until the roll it needs
/// comes up. Two human players, the first always starting.
/// </summary>
public class TurnRuleTests
{
	FarkleEngine engine = new FarkleEngine();
	List<FarkleGameEvents> events = new List<FarkleGameEvents>();
	Configuration config = Configuration.Current;

	public TurnRuleTests()
	{
		Harness.ResetConfiguration();
		// The second player is made human, so both players' turns are driven only by the test's
		// own calls.
		config.players[1].PlayerType = Configuration.PlayerTypes.Human;
		// Every engine event is recorded, so a test can check exactly which events an action
		// raised.
		engine.GameEvents = e => events.Add(e);
	}

	byte[] Values
	{
		// The six die faces, read in slot order 0 to 5.
		get { return Enumerable.Range(0, 6).Select(i => engine.Dice[(byte)i].Value).ToArray(); }
	}

	void StartWhere(Func<byte[], bool> condition)
	{
		// Up to 20000 games are tried; if no opening roll matches, InvalidOperationException is
		// thrown.
		for (int i = 0; i < 20000; i++)
		{
			engine.StartGame();
			// An opening roll that farkled is skipped, since nothing can be held on it.
			if (!engine.Farkled() && condition(Values))
			{
				events.Clear();
				return;
			}
		}
		throw new InvalidOperationException("no such roll");
	}

	byte IndexOf(Func<FarkleDie, bool> which)
	{
		// First throws if no die matches, so callers must be sure a matching die exists.
		return (byte)Enumerable.Range(0, 6).First(i => which(engine.Dice[(byte)i]));
	}

	void Hold(Func<FarkleDie, bool> which)
	{
		// Held dice are skipped, so repeated calls with the same predicate hold successive
		// matching dice.
		engine.HoldDie(IndexOf(d => !d.Held && which(d)));
	}

	static bool Single(FarkleDie d)
	{
		// 1 and 5 are the faces that score alone; {1,5} scores 150.
		return d.Value == 1 || d.Value == 5;
	}

	[Fact]
	public void NothingHeldOnThisRollCanNeitherRollNorPass()
	{
		// A break-in of 0 lets the first turn pass on any valid hold.
		config.breakInScore = 0;
		StartWhere(v => v.Any(x => x == 1 || x == 5));
		Assert.False(engine.CanRoll());
		Assert.False(engine.CanPass());

		Hold(Single);
		Assert.True(engine.CanRoll());
		Assert.True(engine.CanPass());
	}

	[Fact]
	public void MixedValidAndInvalidHoldsCanNeitherRollNorPass()
	{
		config.breakInScore = 0;
		// A 1 or a 5, and exactly three of a face that scores only as a set.
		StartWhere(v => v.Any(x => x == 1 || x == 5) && new byte[] { 2, 3, 4, 6 }.Any(f => v.Count(x => x == f) == 3));
		// The face is found again from Values, because StartWhere only tells whether a roll
		// matched.
		byte face = new byte[] { 2, 3, 4, 6 }.First(f => Values.Count(x => x == f) == 3);

		Hold(Single);
		Hold(d => d.Value == face);
		Hold(d => d.Value == face);
		// Holding two of the three dice makes an invalid hold, and that blocks both actions even
		// with the valid single held.
		Assert.False(engine.CanRoll());
		Assert.False(engine.CanPass());

		Hold(d => d.Value == face);
		Assert.True(engine.CanRoll());
		Assert.True(engine.CanPass());
	}

	[Fact]
	public void BreakInThenMinimumTurnScore()
	{
		// The roll has exactly one 1 or 5 and no triple, so after holding it the turn score is
		// that one die alone.
		StartWhere(v => v.Count(x => x == 1 || x == 5) == 1 && new byte[] { 2, 3, 4, 6 }.All(f => v.Count(x => x == f) < 3));
		Hold(Single);
		Assert.True(engine.CanRoll());
		// Under the reset configuration this turn score is below the break-in, so only rolling is
		// allowed.
		Assert.False(engine.CanPass());

		// With the break-in made, the first player banks the turn.
		config.breakInScore = engine.TurnScore();
		Assert.True(engine.CanPass());
		int banked = engine.TurnScore();
		engine.Pass();
		Assert.Equal(banked, engine.PlayerScore(0));

		// Round to the first player again: now the minimum turn score counts, not the break-in.
		for (int i = 0; i < 1000 && !(engine.CurrentPlayer == 0 && !engine.Farkled() && Values.Any(x => x == 1 || x == 5)); i++)
		{
			// A farkled roll has nothing to hold, so it is passed at once.
			if (!engine.Farkled())
			{
				Hold(d => d.CanHold);
			}
			engine.Pass();
		}
		Assert.Equal(0, engine.CurrentPlayer);
		// The break-in is set out of reach. CanPass still follows minTurnScore alone, which shows
		// the break-in no longer applies to a player who has banked.
		config.breakInScore = 10000;
		config.minTurnScore = 10000;
		Hold(Single);
		Assert.False(engine.CanPass());
		config.minTurnScore = 0;
		Assert.True(engine.CanPass());
	}

	[Fact]
	public void SixHeldDiceAreHotDice()
	{
		config.breakInScore = 0;
		// The roll must score with all six dice used.
		StartWhere(v => { bool used; return FarkleDice.ScoreForDice(v, out used) > 0 && used; });
		int score = FarkleDice.ScoreForDice(Values, out bool _);
		for (int i = 0; i < 6; i++)
		{
			// Each call holds the next unheld die.
			Hold(d => true);
		}
		Assert.Equal(score, engine.TurnScore());

		config.mustRollOnSixHeld = true;
		// With six dice held and this option on, passing is refused, so the player must roll.
		Assert.False(engine.CanPass());
		config.mustRollOnSixHeld = false;
		Assert.True(engine.CanPass());

		// Rolling again banks the six and brings them all back.
		engine.Roll();
		// This is the second roll of the turn.
		Assert.Equal(2, engine.CurrentRollNum);
		Assert.All(Enumerable.Range(0, 6), i => Assert.False(engine.DieHeld((byte)i)));
		// All six dice come back unheld with fresh faces, and the earlier score is kept.
		Assert.All(Values, v => Assert.InRange(v, 1, 6));
		Assert.Equal(score, engine.TurnScore());
	}

	[Fact]
	public void OnlyThisRollsDiceCanBeLetGo()
	{
		byte first = 0;
		FarkleDie earlier = null;
		// The loop repeats until the second roll does not farkle, so a die from the first roll is
		// still held.
		do
		{
			StartWhere(v => v.Any(x => x == 1 || x == 5));
			first = IndexOf(Single);
			engine.HoldDie(first);
			// The die object is kept so that its held state can be checked after the failed
			// unhold.
			earlier = engine.Dice[first];
			engine.Roll();
		} while (engine.Farkled());

		events.Clear();
		engine.UnholdDie(first);
		// Letting go of a die held on an earlier roll raises only InvalidAction and leaves the die
		// held.
		Assert.Equal("InvalidAction", string.Join(",", events));
		Assert.True(earlier.Held);

		// A die from the current roll can be held and then let go again.
		byte second = IndexOf(d => !d.Held && d.CanHold);
		engine.HoldDie(second);
		engine.UnholdDie(second);
		Assert.False(engine.DieHeld(second));
		Assert.True(earlier.Held);
	}
}
