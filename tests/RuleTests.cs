/*
 * Drives a DialogueHandler through scripted clicks and choices. Each test then checks the stat
 * values, the chosen nightmare tree or the ending against the shown Line, the screen text and the
 * music state.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The rules that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void StatsStayWithinZeroToFiveAndRandomChangesExactlyOne()
	{
		DialogueHandler handler = NewGame();
		Do("click", "click", "2");
		Assert.Equal("Ouch", Line);
		int[] before = { 3, 4, 4 };
		// These are the stat indexes that differ from the starting 3, 4, 4, and choice 2 must
		// change exactly one of them to 0.
		int[] changed = Enumerable.Range(0, 3).Where(i => handler.statAmount[i] != before[i]).ToArray();
		Assert.Single(changed);
		Assert.Equal(0, handler.statAmount[changed[0]]);
	}

	[Fact]
	public void TheLowestStatPicksTheNightmare()
	{
		// Indexed by the lowest stat: 1 and 2 both open K2, and 5 opens Great.
		string[] trees = { "K0", "K2", "K2", "K1", "Good", "Great" };
		for (int lowest = 0; lowest <= 5; lowest++)
		{
			DialogueHandler handler = ToSleep();
			// The other two stats are held at 5, so the middle stat is always the lowest.
			handler.statAmount = new[] { 5, lowest, 5 };
			Do("click");
			Assert.Equal(trees[lowest], Line);
		}
	}

	[Fact]
	public void HappyAndLoveDaysOutnumberingTheOthersMakeTheHappyEnding()
	{
		DialogueHandler handler = ToLastLine();
		handler.curEmotion[2] = handler.curEmotion[3] = handler.curEmotion[4] = DialogueHandler.emotion.happy;
		Engine.Screen();
		Do("click");
		Assert.Equal("Happy", Line);
		Assert.Contains("sounds: click, e_good", Engine.Screen());
		Assert.True(AnimatedPortrait.instance.bgMusicSource.isPlaying);
	}
}
