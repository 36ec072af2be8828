/*
 * Makes a UI element wobble by switching between two phases, each timed by a countdown from 1 that
 * drops by switchSpeed per second. One phase drifts toward (+moveAmount, -moveAmount), rotates
 * positive and grows. The other drifts the opposite way, rotates negative and shrinks. Scale and
 * rotation stay clamped around the values captured in Start. Optionally it eases a Text colour
 * toward random dark tones, or tints an Image from DialogueHandler.bgColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionShaker : MonoBehaviour
{
	public enum colorChangeType
	{
		none,
		random,
		hueShift
	}

	public colorChangeType colorChange;

	public int hueShiftNumber;

	private float curSwitchTime;

	private bool flipAction;

	public float switchSpeed;

	public float rotateAmount;

	public float scaleAmount;

	private Image optionImage;

	private Text optionText;

	private Vector2 firstPos;

	private float firstRot;

	private Vector3 firstScale;

	private RectTransform rectTransform;

	private float[] randomColors = new float[3];

	public float moveAmount;

	private void Awake()
	{
		// Picks a random starting phase.
		if (Random.Range(0, 2) != 0)
		{
			flipAction = !flipAction;
		}
		if (colorChange == colorChangeType.random)
		{
			randomColors[0] = Random.Range(0f, 0.2f);
			randomColors[1] = Random.Range(0f, 0.2f);
			randomColors[2] = Random.Range(0f, 0.2f);
			optionText = GetComponent<Text>();
			optionText.color = new Color(randomColors[0], randomColors[1], randomColors[2], 1f);
		}
		else
		{
			// For none, no component is fetched, and Update never reads optionText or optionImage.
			if (colorChange != colorChangeType.hueShift)
			{
				return;
			}
			optionImage = GetComponent<Image>();
		}
	}

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		firstPos = rectTransform.anchoredPosition;
		firstRot = transform.eulerAngles.z;
		firstScale = transform.localScale;
		// Each phase lasts 1/switchSpeed seconds, e.g. 0.5 s at switchSpeed 2.
		curSwitchTime = 1f;
	}

	private void Update()
	{
		if (curSwitchTime <= 0f)
		{
			if (colorChange == colorChangeType.random)
			{
				randomColors[0] = Random.Range(0f, 0.2f);
				randomColors[1] = Random.Range(0f, 0.2f);
				randomColors[2] = Random.Range(0f, 0.2f);
			}
			flipAction = !flipAction;
			curSwitchTime = 1f;
		}
		else
		{
			curSwitchTime -= switchSpeed * Time.deltaTime;
		}
		if (flipAction)
		{
			// With t = curSwitchTime, a timer near 1 barely moves the element, and the pull toward
			// the target grows each frame as the timer falls.
			rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(firstPos.x + moveAmount, firstPos.y - moveAmount), rectTransform.anchoredPosition, curSwitchTime);
			transform.Rotate(new Vector3(0f, 0f, rotateAmount * Time.deltaTime));
			transform.localScale += Vector3.one * (scaleAmount * Time.deltaTime);
		}
		else
		{
			rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(firstPos.x - moveAmount, firstPos.y + moveAmount), rectTransform.anchoredPosition, curSwitchTime);
			transform.Rotate(new Vector3(0f, 0f, -rotateAmount * Time.deltaTime));
			transform.localScale -= Vector3.one * (scaleAmount * Time.deltaTime);
		}
		// Limits each axis to firstScale ± scaleAmount (1 and 0.2 give 0.8 to 1.2), so growth
		// stops while the phase keeps running.
		transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x, firstScale.x - scaleAmount, firstScale.x + scaleAmount), Mathf.Clamp(transform.localScale.y, firstScale.y - scaleAmount, firstScale.y + scaleAmount), Mathf.Clamp(transform.localScale.z, firstScale.z - scaleAmount, firstScale.z + scaleAmount));
		// DeltaAngle gives a signed offset in -180..180, so wrapping past 360 doesn't break the
		// ±rotateAmount clamp.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, firstRot + Mathf.Clamp(Mathf.DeltaAngle(firstRot, transform.eulerAngles.z), -rotateAmount, rotateAmount));
		if (colorChange == colorChangeType.random)
		{
			optionText.color = new Color(Mathf.Lerp(randomColors[0], optionText.color.r, curSwitchTime), Mathf.Lerp(randomColors[1], optionText.color.g, curSwitchTime), Mathf.Lerp(randomColors[2], optionText.color.b, curSwitchTime), 1f);
		}
		else if (colorChange == colorChangeType.hueShift)
		{
			// Each hueShiftNumber step darkens every channel by 0.1 after a small green tint, e.g.
			// 2 shifts r, g, b by -0.25, -0.15, -0.25.
			optionImage.color = DialogueHandler.bgColor + new Color(-0.05f, 0.05f, -0.05f, 0f) - new Color(0.1f, 0.1f, 0.1f, 0f) * hueShiftNumber;
		}
	}
}
