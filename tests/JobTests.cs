using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// One short test for each job in the game, played as a player plays it.
public class JobTests
{
	[Fact]
	public void LoadingScreen()
	{
		Open(0);
		Loader loader = UnityEngine.Object.FindObjectOfType<Loader>();
		// After 25 frames the fade and the bar are expected to be part way.
		Engine.Run(0.5f);
		Assert.InRange(loader.fader.color.a, 0.3f, 0.7f);
		Assert.InRange(loader.loadBar.fillAmount, 0.3f, 0.6f);
		Engine.Run(0.8f);
		Assert.Equal(0.9f, loader.loadBar.fillAmount);
		Assert.InRange(loader.fader.color.a, 0.1f, 0.9f);
		Engine.Run(1f);
		Assert.NotNull(Handler);
	}

	[Fact]
	public void LoadingOnDemand()
	{
		// With autoLoad false, "level 1" alone is expected not to bring up the game after two
		// seconds, while "level 1" followed by "level 0" is expected to.
		Open(0, "{ \"autoLoad\": false }");
		Do("level 1", "wait 2");
		Assert.Null(Handler);
		// Each command fails a guard in Game.Do: a level with no number, with a word, or other
		// than 0 or 1, and a wait with no number or with a word.
		Assert.False(Game.Do("level") || Game.Do("level two") || Game.Do("level 2") || Game.Do("wait") || Game.Do("wait soon"));
		Do("level 1", "level 0", "wait 2");
		Assert.NotNull(Handler);
	}

	[Fact]
	public void FadeInOfTheGameLevel()
	{
		Open(1);
		Image fader = UnityEngine.Object.FindObjectOfType<StartFade>().fader;
		// After 25 frames the start fader is expected to be in mid fade; after two seconds in all
		// it is expected to be off.
		Engine.Run(0.5f);
		Assert.True(fader.enabled);
		Assert.InRange(fader.color.a, 0.1f, 0.9f);
		Engine.Run(1.5f);
		Assert.False(fader.enabled);
	}

	[Fact]
	public void TitleScreenAndNewGame()
	{
		Open(1);
		Engine.Run(0.1f);
		DialogueHandler handler = Handler;
		Assert.True(handler.logo.enabled && handler.credits.enabled && !handler.day_UI.enabled);
		Assert.Equal("Click", Line);
		Assert.Contains("music: playing", Engine.Screen());

		Do("click");
		Assert.False(handler.logo.enabled || handler.credits.enabled);
		Assert.Equal("Day 1", handler.day_UI.text);
		Assert.Equal("morning", handler.curTimeOfDay.sprite.name);
		Assert.All(handler.statImages.Concat(handler.emotionSprite), image => Assert.True(image.enabled));
		Assert.Equal("Hello there", Line);
	}

	[Fact]
	public void Reading()
	{
		Open(1);
		// Clears the sounds played so far, so the check at the end counts only the clicks from
		// here on.
		Engine.Screen();
		// Held for 10 frames, the touch begins on the first one and stays Stationary after that;
		// the line is expected to be only partly typed, in the girl's colour from the data.
		Engine.Touch(true);
		Engine.Run(0.2f);
		Engine.Touch(false);
		Assert.Equal("He", Line);
		Assert.Equal(new Color(1f, 0f, 1f), Handler.dialogueText_UI.color);
		// A click and one frame are expected to show the whole line.
		Engine.Click();
		Engine.Frame();
		Assert.Equal("Hello there", Line);
		Engine.Run(0.5f);
		Do("click");
		Assert.Equal("Choose", Line);
		Assert.Equal(new Color(1f, 1f, 1f), Handler.dialogueText_UI.color);
		Assert.Contains("sounds: click, click, click" + Environment.NewLine, Engine.Screen());
	}

	[Fact]
	public void Choices()
	{
		DialogueHandler handler = NewGame();
		Do("click", "click");
		GameObject[] options = handler.dialogueOptions;
		// The data gives three choices, so the fourth option is expected to stay hidden.
		Assert.Equal(new[] { true, true, true, false }, options.Select(o => o.activeSelf));
		// Child 1 is the text, because BuildGame adds choiceIcon before the choice text.
		Assert.Equal(new[] { "Eat", "Hit", "Hug" }, options.Take(3).Select(o => o.transform.GetChild(1).GetComponent<Text>().text));
		Assert.Equal(new[] { "normal", "kill", "love" }, options.Take(3).Select(o => Icon(o).sprite.name));

		Do("1");
		Assert.Equal("Yum", Line);
		Assert.False(options[0].activeSelf);
		Do("click", "click");
		Assert.Equal("Choose", Line);
		Assert.Equal(0.5f, Icon(options[0]).color.a);
		Assert.Equal(1f, Icon(options[2]).color.a);
		// Option 1 is inactive now, so Game.Do skips GoToPath and the line is expected to stay.
		Do("1");
		Assert.Equal("Choose", Line);
		Do("3");
		Assert.Equal("Hug!", Line);
	}

	[Fact]
	public void Stats()
	{
		DialogueHandler handler = NewGame();
		Assert.Equal(new[] { 3, 4, 4 }, handler.statAmount);
		Assert.Equal(3, handler.hungerBars.Count(bar => bar.enabled));
		Do("click", "click", "3");
		// The data adds 9 to joy on Hug, yet 5 is expected.
		Assert.Equal(new[] { 3, 5, 4 }, handler.statAmount);
		Assert.Equal(5, handler.joyBars.Count(bar => bar.enabled));
	}

	[Fact]
	public void Moods()
	{
		DialogueHandler handler = NewGame();
		Assert.Equal("worry", handler.emotionSprite[0].sprite.name);
		Do("click", "click", "3");
		Assert.Equal("love", handler.emotionSprite[0].sprite.name);
		Do("click", "click");
		// The Afternoon data names happy, yet the mood is expected to stay love.
		Assert.Equal("Afternoon", Line);
		Assert.Equal("love", handler.emotionSprite[0].sprite.name);
	}

	[Fact]
	public void TimeOfDayAndDays()
	{
		DialogueHandler handler = NewGame();
		Do("click", "click", "3", "click");
		Color background = DialogueHandler.bgColor;
		Sprite shape = handler.bgShapeImage[0].sprite;
		// The click leaves Noon, whose data sets nextDay. After 5 frames a fade is expected part
		// way, then a new background colour and shape sprite.
		Engine.Click();
		Engine.Run(0.1f);
		Assert.True(handler.fadeImage.enabled);
		Assert.InRange(handler.fadeImage.color.a, 0.1f, 0.9f);
		Engine.Run(1f);
		Assert.False(handler.fadeImage.enabled);
		Assert.Equal("Afternoon", Line);
		Assert.Equal("afternoon", handler.curTimeOfDay.sprite.name);
		Assert.NotEqual(background, DialogueHandler.bgColor);
		Assert.NotSame(shape, handler.bgShapeImage[0].sprite);

		Do("click", "click");
		Assert.Equal("Evening", Line);
		Do("click");
		Assert.Equal("Night", Line);
		Assert.Equal("night", handler.curTimeOfDay.sprite.name);

		Do("click");
		// Stats are full before the night's last clicks; day 2's first line is expected next.
		handler.statAmount = new[] { 5, 5, 5 };
		Do("click", "click", "click");
		Assert.Equal("Day 2", handler.day_UI.text);
		Assert.Equal("morning", handler.curTimeOfDay.sprite.name);
		Assert.Equal("Day two", Line);

		NewGame();
		// Option 2 is Hit, which goes to playDialogue1; Ouch then leads back to path 3, the hug.
		Do("click", "click", "2", "click");
		Assert.Equal("Hug!", Line);
	}

	[Fact]
	public void Nightmares()
	{
		// From Sleep a click is expected to bring K1; option 2 is Obey (path 3), which gives "Do
		// it" and then the kill line.
		ToSleep();
		Do("click");
		Assert.Equal("K1", Line);
		Do("2");
		Assert.Equal("Do it", Line);
		Do("click");
		Assert.Equal("Kill", Line);
	}

	[Fact]
	public void Endings()
	{
		DialogueHandler handler = ToLastLine();
		Engine.Screen();
		Do("click");
		Assert.Equal("Default", Line);
		// cg[1] is cgDefault in the order BuildGame makes the CGs, and e_default is
		// endingSounds[1].
		Assert.True(AnimatedPortrait.instance.cg[1].gameObject.activeSelf);
		Assert.Contains("sounds: click, e_default", Engine.Screen());
		Assert.True(AnimatedPortrait.instance.bgMusicSource.isPlaying);
		Do("wait 4", "click", "click");
		Assert.Equal("Click", Line);
		Assert.True(handler.logo.enabled);
		Assert.False(handler.day_UI.enabled);
	}

	[Fact]
	public void Portrait()
	{
		DialogueHandler handler = NewGame();
		Image picture = handler.newPortrait;
		Assert.True(picture.enabled);
		Assert.Equal(1f, picture.color.a);
		Assert.Equal("s_normal", picture.sprite.name);
		Do("click", "click");
		// GoToPath(3) picks Hug, whose g_happy portrait has an animation from g_normal with frames
		// f1 and f2 and a frameLength of 0.1; 8 frames and then 10 more are expected to show each
		// frame in turn.
		handler.GoToPath(3);
		Engine.Run(0.16f);
		Assert.Equal("f1", picture.sprite.name);
		Engine.Run(0.2f);
		Assert.Equal("f2", picture.sprite.name);
		Do("click", "click");
		Assert.Equal("s_mad", picture.sprite.name);
		Do("click", "click", "click");
		Assert.False(picture.enabled);

		Do("click", "click", "2");
		Assert.True(AnimatedPortrait.instance.bgMusicSource.isPlaying);
		Engine.Screen();
		// cg[0] is cgKill and e_kill is endingSounds[0]; the HUD and the dialogue box are expected
		// to hide and to come back after three seconds.
		Do("click");
		Assert.True(AnimatedPortrait.instance.cg[0].gameObject.activeSelf);
		Assert.False(AnimatedPortrait.instance.bgMusicSource.isPlaying);
		Assert.Contains("sounds: click, e_kill", Engine.Screen());
		Assert.False(handler.day_UI.gameObject.activeSelf || AnimatedPortrait.instance.dialogueBox.GetComponent<Image>().enabled);
		Do("wait 3");
		Assert.True(handler.day_UI.gameObject.activeSelf && AnimatedPortrait.instance.dialogueBox.GetComponent<Image>().enabled);
	}

	[Fact]
	public void BackgroundAndOptionWobble()
	{
		DialogueHandler handler = NewGame();
		Do("click", "click");
		List<float> moves = new List<float>();
		List<float> turns = new List<float>();
		// 300 frames make six seconds of wobble.
		for (int frame = 0; frame < 300; frame++)
		{
			Engine.Frame();
			for (int i = 0; i < handler.bgShapeImage.Length; i++)
			{
				OptionShaker shaker = handler.bgShapeImage[i].GetComponent<OptionShaker>();
				RectTransform shape = shaker.GetComponent<RectTransform>();
				moves.Add(shape.anchoredPosition.x);
				Assert.InRange(shape.anchoredPosition.x, -shaker.moveAmount, shaker.moveAmount);
				turns.Add(Mathf.DeltaAngle(0f, shape.eulerAngles.z));
				Assert.InRange(turns.Last(), -shaker.rotateAmount, shaker.rotateAmount);
				Assert.InRange(shape.localScale.x, 1f - shaker.scaleAmount, 1f + shaker.scaleAmount);
				// For shape 1 this is bgColor plus (-0.15, -0.05, -0.15, 0), compared exactly.
				Color expected = DialogueHandler.bgColor + new Color(-0.05f, 0.05f, -0.05f, 0f) - new Color(0.1f, 0.1f, 0.1f, 0f) * i;
				Assert.Equal(expected, handler.bgShapeImage[i].color);
			}
			foreach (GameObject option in handler.dialogueOptions.Take(3))
			{
				Color color = option.transform.GetChild(1).GetComponent<Text>().color;
				// The choice texts use the random colour change and are expected to stay dark,
				// from 0 to 0.2 in each channel.
				Assert.All(new[] { color.r, color.g, color.b }, c => Assert.InRange(c, 0f, 0.2f));
			}
		}
		// Over the run each shape is expected to swing to both sides.
		Assert.True(moves.Min() < 0f && moves.Max() > 0f);
		Assert.True(turns.Min() < 0f && turns.Max() > 0f);
	}

	[Fact]
	public void EscapeQuits()
	{
		NewGame();
		Do("esc");
		Assert.False(Engine.running);
	}

	private static Image Icon(GameObject option)
	{
		// Child 0 is the icon image, which BuildGame adds first.
		return option.transform.GetChild(0).GetComponent<Image>();
	}
}
