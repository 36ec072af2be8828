/*
 * Gives the tests one way into the game: Open registers both levels again from inline JSON and
 * loads one, and the other helpers read the live handler or feed commands through Game.Do.
 * Engine.Load clears the objects and coroutines of the last test, but Engine.time keeps counting
 * from one test to the next. NewGame, ToSleep and ToLastLine build on each other, and each asserts
 * the line it stops at, so a change to the data or the story fails there first.
 */
using UnityEngine;
using Xunit;

// The stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as a player does, through the example's own levels, from small data of the tests' own.
static class Play
{
	/// <summary>
	/// The default loader data, put into Data as raw JSON: the loading level goes on to level 1 by
	/// itself.
	/// </summary>
	public const string autoLoad = "{ \"autoLoad\": true, \"levelToLoad\": 1 }";

	/// <summary>
	/// Game.Register overwrites both level builders in Engine's dictionary on each call, so data
	/// from an earlier test does not carry over.
	/// </summary>
	public static void Open(int level, string loader = autoLoad)
	{
		Game.Register(Data(loader));
		Engine.Load(level);
	}

	public static DialogueHandler Handler
	{
		// Null while no DialogueHandler sits on an object active in the hierarchy, for instance
		// during level 0, since Engine.Find skips inactive objects.
		get { return Object.FindObjectOfType<DialogueHandler>(); }
	}

	public static string Line
	{
		// Throws a NullReferenceException when Handler is null, so use it only once level 1 is
		// loaded.
		get { return Handler.dialogueText_UI.text; }
	}

	/// <summary>
	/// Fails the test on any command that Game.Do rejects; each accepted command also runs one more
	/// second of frames, so three commands move the game on by at least three seconds.
	/// </summary>
	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(Game.Do(command));
	}

	// From the title screen to the first line of day 1.
	public static DialogueHandler NewGame()
	{
		Open(1);
		Do("click");
		return Handler;
	}

	// Day 1 through the hug and the afternoon to the last line of the night.
	public static DialogueHandler ToSleep()
	{
		NewGame();
		// The "3" picks Hug; the clicks then go through the afternoon and evening lines to the
		// night's last line.
		Do("click", "click", "3", "click", "click", "click", "click", "click", "click");
		Assert.Equal("Sleep", Line);
		return Handler;
	}

	// Past the nightmare to the last line of day 2, which leads to the final tree.
	public static DialogueHandler ToLastLine()
	{
		ToSleep();
		// The "1" picks Ignore in killDialogue1, which leads to Calm; the clicks then go on to day
		// 2's "Last".
		Do("click", "1", "click", "click");
		Assert.Equal("Last", Line);
		return Handler;
	}

	private static string Data(string loader)
	{
		// The $$ raw string lets {{loader}} insert the argument while single braces stay as JSON.
		// Keys match component type names, which Game.Register looks up. The converter turns each
		// string in a Sprite or AudioClip field into a placeholder asset, one per name, which the
		// tests read back through sprite.name.
		return $$"""
		{
		"Loader": {{loader}},
		"DialogueHandler": {
		  "textSpeed": 0.05, "fadeSpeed": 5, "fadeWaitSpeed": 5, "clickToStartText": "Click", "dayText": "Day", "click": "click",
		  "narratorTextColor": { "r": 1, "g": 1, "b": 1, "a": 1 }, "girlTextColor": { "r": 1, "g": 0, "b": 1, "a": 1 },
		  "boyTextColor": { "r": 0, "g": 0, "b": 1, "a": 1 }, "bloodTextColor": { "r": 1, "g": 0, "b": 0, "a": 1 },
		  "actualEmotionSprite": [ "none", "happy", "worry", "mad", "love" ], "timeOfDayIcon": [ "morning", "afternoon", "night" ],
		  "possibleBG": [ "bg1", "bg2" ], "choiceSprite": [ "normal", "kill", "love" ],
		  "dialogue1": [
		    { "speaker": "girl", "text": "Hello there", "choice": [], "portrait": "g_normal", "emotionType": "worry", "statToChange": "hunger", "statChangeAmount": -1 },
		    { "text": "Choose", "actionChoices": true, "choice": [ { "text": "Eat", "treePath": 8, "path": 1 },
		      { "typeOfChoice": "kill", "text": "Hit", "treePath": 9, "path": 1 }, { "typeOfChoice": "love", "text": "Hug", "path": 3 } ] },
		    { "speaker": "boy", "text": "Hug!", "choice": [], "portrait": "g_happy", "emotionType": "love", "statToChange": "joy", "statChangeAmount": 9 },
		    { "text": "Noon", "choice": [], "nextDay": true, "path": 4 },
		    { "text": "Afternoon", "choice": [], "portrait": "g_mad", "emotionType": "happy" },
		    { "text": "Go", "choice": [], "path": 7, "aftPath": 8 },
		    { "text": "Skipped", "choice": [] },
		    { "text": "Evening", "choice": [], "nextDay": true, "path": 8 },
		    { "text": "Night", "choice": [], "noPortrait": true },
		    { "text": "Sleep", "choice": [], "nextDay": true } ],
		  "eatDialogue1": [ { "text": "Yum", "choice": [] }, { "text": "Back", "choice": [], "nextDay": true, "treePath": 1, "path": 1 } ],
		  "playDialogue1": [ { "text": "Ouch", "choice": [], "statToChange": "random", "statChangeAmount": -9, "treePath": 1, "treePathDayTimeChange": 2, "path": 3 } ],
		  "greatSleepDialogue": [ { "text": "Great", "choice": [] }, { "text": "Zz", "choice": [], "nextDay": true } ],
		  "goodSleepDialogue": [ { "text": "Good", "choice": [] } ],
		  "killDialogue1": [ { "text": "K1", "choice": [ { "text": "Ignore", "path": 2 }, { "typeOfChoice": "kill", "text": "Obey", "path": 3 } ] },
		    { "text": "Calm", "choice": [], "nextDay": true },
		    { "speaker": "blood", "text": "Do it", "choice": [], "path": 3333, "treePath": 13, "treePathDayTimeChange": 4 } ],
		  "killDialogue2": [ { "text": "K2", "choice": [] } ],
		  "killDialogueLast": [ { "text": "K0", "choice": [] } ],
		  "killAcceptDialogue": [ { "text": "Kill", "choice": [], "portrait": "cg_kill" } ],
		  "dialogue2": [ { "text": "Day two", "choice": [] }, { "text": "Last", "choice": [], "nextDay": true, "treePath": 16 } ],
		  "dialogueDefaultEnd": [ { "text": "Default", "choice": [], "portrait": "cg_default" }, { "text": "Fin", "choice": [], "nextDay": true, "endGame": true } ],
		  "dialogueHappyEnd": [ { "text": "Happy", "choice": [], "portrait": "cg_good" } ]
		},
		"AnimatedPortrait": {
		  "frameLength": 0.1, "staticEmotion": [ "s_normal", "s_happy", "s_worry", "s_mad", "s_blush" ],
		  "emotion": [ { "fromEmotion": "g_normal", "toEmotion": "g_happy", "gifFrame": [ "f1", "f2" ] } ],
		  "endingSounds": [ "e_kill", "e_default", "e_good" ]
		}
		}
		""";
	}
}
