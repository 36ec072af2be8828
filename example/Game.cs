// Does Unity's part for the game's scripts, and no more: builds the levels on the stand-in as the scenes
// would, reads what Unity's inspector would hold from a JSON data file, and turns a player's commands into
// clicks, key presses and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
	// Registers level 0 (loading) and level 1 (the game), as Unity's build settings list the scenes.
	public static void Register(string json)
	{
		JObject data = JObject.Parse(json);
		// One converter for all the components of a Register call, so the same name in the
		// Loader's, the handler's and the portrait's data gives the same placeholder. Each
		// Register call starts a fresh cache.
		JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new AssetConverter() } });
		Action<Component> read = component =>
		{
			// Looked up by the type's short name, such as "DialogueHandler". A component with no
			// entry keeps the values the builder gave it.
			if (data[component.GetType().Name] is JToken fields)
				serializer.Populate(fields.CreateReader(), component);
		};
		// The builders run on every Engine.Load, so loading a level again builds it from scratch.
		Engine.Register(0, () => BuildLoading(read));
		Engine.Register(1, () => BuildGame(read));
	}

	// A command as a player gives it; the game then runs on for a second. False for an unknown command, a level
	// other than the two registered, or a wait with no number.
	public static bool Do(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank or empty command splits to no words and counts as a click.
		switch (words.FirstOrDefault() ?? "click")
		{
			case "click":
				Engine.Click();
				break;
			case "esc":
				Engine.Press(KeyCode.Escape);
				break;
			// "level 2", "level two" and a bare "level" all fall to default. In a level with no
			// Loader the command is still accepted and only the second runs.
			case "level" when int.TryParse(words.ElementAtOrDefault(1), out int level) && (level == 0 || level == 1):
				UnityEngine.Object.FindObjectOfType<Loader>()?.GoToLevel(level);
				break;
			// The invariant culture makes "0.5" parse the same on every machine. The second added
			// below runs too, so "wait 4" runs 5 seconds.
			case "wait" when float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
				Engine.Run(seconds);
				break;
			// Option n is dialogueOptions[n - 1]. A hidden option is ignored, yet the command is
			// still accepted and time still runs.
			case "1": case "2": case "3": case "4":
				int option = int.Parse(words[0]);
				DialogueHandler handler = UnityEngine.Object.FindObjectOfType<DialogueHandler>();
				if (handler != null && handler.dialogueOptions[option - 1].activeInHierarchy)
					handler.GoToPath(option);
				break;
			default:
				return false;
		}
		// One second is 50 frames at Engine.step 0.02.
		Engine.Run(1f);
		return true;
	}

	private static void BuildLoading(Action<Component> read)
	{
		Loader loader = new GameObject("loader").AddComponent<Loader>();
		loader.loadBar = Make<Image>("loadBar");
		loader.fader = Make<Image>("fader");
		loader.fader.color = new Color(0f, 0f, 0f);
		read(loader);
	}

	private static void BuildGame(Action<Component> read)
	{
		GameObject game = new GameObject("game");
		AudioSource music = game.AddComponent<AudioSource>();
		DialogueHandler handler = game.AddComponent<DialogueHandler>();

		for (int i = 0; i < handler.bgShapeImage.Length; i++)
		{
			// Each shape gets its own index as its hue shift.
			handler.bgShapeImage[i] = Make<Image>("shape" + (i + 1));
			Shake(handler.bgShapeImage[i], OptionShaker.colorChangeType.hueShift).hueShiftNumber = i;
		}
		handler.logo = Make<Image>("logo");
		handler.credits = Make<Text>("credits");
		handler.credits.text = "A game in seven days";

		// The HUD, which a CG hides: moods, stats, day and time of day.
		List<GameObject> hud = new List<GameObject>();
		Func<string, Image> hudImage = name =>
		{
			Image image = Make<Image>(name);
			hud.Add(image.gameObject);
			return image;
		};
		for (int i = 0; i < handler.emotionSprite.Length; i++)
			handler.emotionSprite[i] = hudImage("mood" + (i + 1));
		string[] stats = { "hunger", "joy", "stamina" };
		// These are the handler's own arrays, so filling bars[i][j] fills hungerBars, joyBars and
		// staminaBars. The order must match statImages: hunger, joy, stamina.
		Image[][] bars = { handler.hungerBars, handler.joyBars, handler.staminaBars };
		for (int i = 0; i < stats.Length; i++)
		{
			handler.statImages[i] = hudImage(stats[i]);
			for (int j = 0; j < bars[i].Length; j++)
				bars[i][j] = hudImage(stats[i] + (j + 1));
		}
		handler.day_UI = Make<Text>("day");
		// Added by hand because hudImage makes only Images.
		hud.Add(handler.day_UI.gameObject);
		handler.curTimeOfDay = hudImage("timeOfDay");

		Image dialogueBox = Make<Image>("dialogueBox");
		// The text is a child of the box, so deactivating the box's object hides the text as well.
		handler.dialogueText_UI = Make<Text>("dialogue", dialogueBox);
		for (int i = 0; i < handler.dialogueOptions.Length; i++)
		{
			GameObject option = new GameObject("option" + (i + 1));
			// Child order is relied on: child 0 is the icon and child 1 is the choice text.
			Make<Image>("choiceIcon" + (i + 1), option.transform);
			Shake(Make<Text>("choice" + (i + 1), option.transform), OptionShaker.colorChangeType.random);
			handler.dialogueOptions[i] = option;
		}

		handler.portrait = Make<Image>("portrait");
		handler.newPortrait = Make<Image>("newPortrait");
		AnimatedPortrait animator = new GameObject("portraitAnimator").AddComponent<AnimatedPortrait>();
		animator.portrait = handler.newPortrait;
		animator.audioSource = animator.gameObject.AddComponent<AudioSource>();
		animator.bgMusicSource = music;
		animator.dialogueBox = dialogueBox.gameObject;
		animator.hidePls = hud.ToArray();
		// The order is kill, default, good, the same order as the data's endingSounds. The tests
		// read cg[0] as kill and cg[1] as default.
		animator.cg = new[] { "cgKill", "cgDefault", "cgGood" }.Select(name => Make<Image>(name)).ToArray();
		foreach (Image cg in animator.cg)
			cg.gameObject.SetActive(false);

		handler.fadeImage = Make<Image>("fade");
		handler.fadeImage.color = new Color(0f, 0f, 0f);
		handler.fadeImage.enabled = false;
		StartFade startFade = Make<StartFade>("startFader");
		startFade.fader = startFade.gameObject.AddComponent<Image>();
		startFade.fader.color = new Color(0f, 0f, 0f);

		// Read after all the wiring, so the data overrides only the fields it names. Awake runs
		// later, after the builder returns.
		read(handler);
		read(animator);
	}

	private static T Make<T>(string name, Component parent = null) where T : Component, new()
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent?.transform);
		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// The wobble test checks positions, turns and scales against these amounts.
	/// </summary>
	private static OptionShaker Shake(Component target, OptionShaker.colorChangeType colorChange)
	{
		OptionShaker shaker = target.gameObject.AddComponent<OptionShaker>();
		shaker.colorChange = colorChange;
		shaker.moveAmount = 4f;
		shaker.rotateAmount = 3f;
		shaker.scaleAmount = 0.05f;
		shaker.switchSpeed = 0.5f;
		return shaker;
	}

	// Sprites, clips and textures are named in the data: one placeholder for each name, as one asset in Unity.
	private class AssetConverter : JsonConverter
	{
		private readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

		public override bool CanConvert(Type type)
		{
			return type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture);
		}

		public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
		{
			// A null or non-string token gives no asset.
			if (!(reader.Value is string name))
				return null;
			// The type is part of the key, so "Sprite/click" and "AudioClip/click" are separate
			// objects.
			string key = type.Name + "/" + name;
			if (!assets.TryGetValue(key, out UnityEngine.Object asset))
				assets[key] = asset = (UnityEngine.Object)Activator.CreateInstance(type, name);
			return asset;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
