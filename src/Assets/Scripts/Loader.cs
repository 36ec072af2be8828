/*
 * Fades the fader image out at start, loads a scene in the background with activation held back,
 * and fills the load bar with its progress. After the fade-out ends and loading reaches 0.9, where
 * a held async load waits, it fades the image back in and then activates the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
	private AsyncOperation sync;

	public int levelToLoad = -3;

	public bool autoLoad;

	private bool done;

	public Image loadBar;

	public Image fader;

	public float fadeSpd = 1f;

	// Use this for initialization
	void Start ()
	{
		loadBar.fillAmount = 0f;
		StartCoroutine(PrepareScene());
	}

	void Update()
	{
		if (sync != null && !done)
		{
			loadBar.fillAmount = sync.progress;
			if (sync.progress >= 0.9f && faded)
			{
				// done keeps Update from starting the fade-in again on later frames.
				done = true;
				StartCoroutine(SceneLoad());
			}
		}
	}

	private bool faded = false;

	public void GoToLevel(int level)
	{
		// Only the first request after the fade-out is accepted, while levelToLoad still holds -3.
		if (!faded || (faded && levelToLoad != -3))
			return;

		levelToLoad = level;
		sync = Application.LoadLevelAsync(levelToLoad);
		sync.allowSceneActivation = false;
	}

	IEnumerator PrepareScene()
	{
		if (autoLoad)
		{
			sync = Application.LoadLevelAsync(levelToLoad);
			sync.allowSceneActivation = false;
		}

		while (fader.color.a > 0)
		{
			fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, Mathf.Clamp(fader.color.a - Time.deltaTime * fadeSpd, 0, 1));
			yield return new WaitForSeconds(0.02f);
		}

		faded = true;
	}

	IEnumerator SceneLoad()
	{
		while (fader.color.a < 1)
		{
			fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, Mathf.Clamp(fader.color.a + Time.deltaTime * fadeSpd, 0, 1));
			yield return new WaitForSeconds(0.02f);
		}

		sync.allowSceneActivation = true;
		
	}
}
