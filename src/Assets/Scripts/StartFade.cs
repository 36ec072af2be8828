/*
 * On Awake, lowers the fader's alpha by twice the frame delta every 0.05 seconds until it reaches
 * zero, then disables the image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartFade : MonoBehaviour
{
	public Image fader;

	private void Awake()
	{
		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut()
	{
		while (fader.color.a > 0f)
		{
			fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, Mathf.Clamp(fader.color.a - Time.deltaTime * 2f, 0f, 1f));
			yield return new WaitForSeconds(0.05f);
		}
		fader.enabled = false;
	}
}
