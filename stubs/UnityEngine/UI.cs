// A stand-in for Unity's UI, not the engine: the images and texts that the game's scripts call.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		MiddleCenter
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;

		public TextAnchor alignment;
	}
}
