// A stand-in for Unity, not the engine: the levels by index, the frame loop and its coroutines, the input
// and a plain text screen in place of the renderer. The host registers a builder for each level, loads one,
// queues the player's input and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		// Each frame advances game time by this one fixed step: Time.deltaTime.
		public const float step = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>();

		private static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();

		private static readonly List<Routine> routines = new List<Routine>();

		private static bool loaded;

		internal static AsyncOperation loading;

		public static double time { get; private set; }

		public static bool running { get; internal set; }

		private class Routine
		{
			public IEnumerator body;
			public double due;
		}

		public static void Register(int level, Action build)
		{
			levels[level] = build;
		}

		// The current level's objects and their coroutines are gone; the level is built, then woken.
		public static void Load(int level)
		{
			objects.Clear();
			routines.Clear();
			loading = null;
			loaded = false;
			levels[level]();
			loaded = true;
			running = true;
			Wake();
		}

		public static void Click()
		{
			Input.nextClick = true;
		}

		public static void Press(KeyCode key)
		{
			Input.nextKey = key;
		}

		// A finger put on the screen stays there, one touch, until it is lifted.
		public static void Touch(bool down)
		{
			Input.finger = down;
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / step) && running; i++)
				Frame();
		}

		public static void Frame()
		{
			time += step;
			Input.NextFrame();
			loading?.Advance();

			foreach (MonoBehaviour behaviour in Live())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					behaviour.Send("Start");
				}
			}
			foreach (MonoBehaviour behaviour in Live())
				behaviour.Send("Update");

			foreach (Routine routine in routines.Where(r => r.due <= time + 1e-6).ToList())
				Resume(routine);

			if (loading != null && loading.allowSceneActivation && loading.progress >= 0.9f)
				Load(loading.level);
		}

		// Awake, once, on each behaviour whose object is active in the hierarchy.
		internal static void Wake()
		{
			if (!loaded)
				return;
			foreach (MonoBehaviour behaviour in Components<MonoBehaviour>().ToList())
			{
				if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
				{
					behaviour.awoken = true;
					behaviour.Send("Awake");
				}
			}
		}

		internal static T Find<T>() where T : Component
		{
			return Components<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		private static IEnumerable<T> Components<T>()
		{
			return objects.SelectMany(o => o.components).OfType<T>();
		}

		private static List<MonoBehaviour> Live()
		{
			return Components<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
		}

		// Runs at once up to the first yield; then again on the first frame at or after the wait.
		internal static void StartCoroutine(IEnumerator body)
		{
			Routine routine = new Routine { body = body };
			routines.Add(routine);
			Resume(routine);
		}

		private static void Resume(Routine routine)
		{
			if (!routine.body.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			float wait = routine.body.Current is WaitForSeconds seconds ? seconds.seconds : 0f;
			routine.due = time + Math.Max(wait, step);
		}

		// Each visible Image and Text by object name, then the music and the sounds played since the last print.
		public static string Screen()
		{
			StringBuilder screen = new StringBuilder();
			foreach (GameObject gameObject in objects.Where(o => o.activeInHierarchy))
			{
				foreach (Graphic graphic in gameObject.components.OfType<Graphic>().Where(g => g.enabled && g.color.a > 0f))
				{
					Color c = graphic.color;
					screen.Append(gameObject.name).Append(": ");
					screen.Append(graphic is Text text ? "\"" + text.text + "\"" : ((Image)graphic).sprite?.name ?? "-");
					if (c.r != 1f || c.g != 1f || c.b != 1f || c.a != 1f)
						screen.Append(" #").Append(Hex(c.r)).Append(Hex(c.g)).Append(Hex(c.b)).Append(Hex(c.a));
					if (graphic is Image image && image.fillAmount < 1f)
						screen.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
					screen.AppendLine();
				}
			}
			List<AudioSource> sources = Components<AudioSource>().ToList();
			screen.Append("music: ").AppendLine(sources.Any(s => s.isPlaying) ? "playing" : "off");
			screen.Append("sounds: ").AppendLine(string.Join(", ", sources.SelectMany(s => s.played).Select(clip => clip?.name)));
			sources.ForEach(s => s.played.Clear());
			return screen.ToString();
		}

		private static string Hex(float value)
		{
			return ((int)Math.Round(Mathf.Clamp(value, 0f, 1f) * 255f)).ToString("X2");
		}
	}

	public static class Application
	{
		public static void Quit()
		{
			// Unity closes the player here. This stub only stops Run from stepping more frames.
			Engine.running = false;
		}

		public static AsyncOperation LoadLevelAsync(int level)
		{
			Engine.loading = new AsyncOperation { level = level };
			return Engine.loading;
		}
	}

	// Progress rises frame by frame to 0.9 and holds there until the scene may be activated.
	public class AsyncOperation
	{
		internal int level;

		public float progress { get; private set; }

		public bool allowSceneActivation { get; set; } = true;

		internal void Advance()
		{
			progress = Math.Min(0.9f, progress + 0.9f * Time.deltaTime);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Stationary
	}

	public struct Touch
	{
		public TouchPhase phase { get; internal set; }
	}

	// A click or a key queued by the host holds for the next frame only; a finger's touch begins on its first frame.
	public static class Input
	{
		internal static bool nextClick;

		internal static KeyCode? nextKey;

		internal static bool finger;

		private static bool click;

		private static KeyCode? key;

		public static Touch[] touches { get; private set; } = new Touch[0];

		public static bool GetMouseButtonDown(int button)
		{
			// Only the left button is ever down in this stub, while Unity reports the other
			// buttons as well.
			return button == 0 && click;
		}

		public static bool GetKeyDown(KeyCode code)
		{
			return key == code;
		}

		internal static void NextFrame()
		{
			click = nextClick;
			key = nextKey;
			nextClick = false;
			nextKey = null;
			touches = finger ? new[] { new Touch { phase = touches.Length == 0 ? TouchPhase.Began : TouchPhase.Stationary } } : Array.Empty<Touch>();
		}
	}
}
