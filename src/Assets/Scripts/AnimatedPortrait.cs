/*
 * Drives a character portrait image: it steps through short frame sequences when the portrait
 * moves from one sprite to another, swaps in static sprites otherwise, and fades images in and
 * out. DialogueHandler reaches it through the static instance, calls UpdateAnimatedPortrait with
 * the old and new sprite, and will not advance dialogue while animating or fading is set.
 * UpdateAnimatedPortrait first checks the new sprite's name for ending keywords, which show an
 * ending CG, play a sound and hide the UI for four seconds through CGTime. Otherwise it looks for
 * an Emotion whose from/to pair matches and lets Update play its frames, or falls back to a static
 * sprite chosen by keyword. The fading flag is raised before each fade and cleared only by a fade
 * started with triggerFadeBool true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One animated transition. It is used only when the portrait changes from exactly fromEmotion to
/// exactly toEmotion.
/// </summary>
[System.Serializable]
public class Emotion
{
    public Texture gif;
    public Sprite fromEmotion; //to differentiate between different emotions that the character's currently on
    public Sprite toEmotion;
    /// <summary>
    /// Frames are shown in list order, and the last one stays on screen afterwards. The initial
    /// capacity of 2 does not limit how many frames can be added.
    /// </summary>
    public List<Sprite> gifFrame = new List<Sprite>(2);
}

public class AnimatedPortrait : MonoBehaviour
{
    [SerializeField] public float speed = 1;
    /// <summary>
    /// Searched from the start by UpdateAnimatedPortrait, and the first entry whose sprite pair
    /// matches wins.
    /// </summary>
    [SerializeField] public Emotion[] emotion = new Emotion[1];
    /// <summary>
    /// Set in Awake, so any object that runs Awake later replaces it.
    /// </summary>
    public static AnimatedPortrait instance;

    public string gifPath;
    /// <summary>
    /// Seconds per frame, counted by Update. With 3 frames and 0.2, frame 0 shows after about 0.2s,
    /// frame 1 after 0.4s, frame 2 after 0.6s, and then animating turns off.
    /// </summary>
    public float frameLength = 0.2f;
    /// <summary>
    /// Indexed by keyword in UpdateAnimatedPortrait: 0 normal, 1 happy, 2 worry, 3 mad, 4 blush.
    /// </summary>
    public Sprite[] staticEmotion;

    /// <summary>
    /// Ending images. Index 0 is used for sprite names containing "kill", 1 for "default" and 2 for
    /// "good".
    /// </summary>
    public Image[] cg;
    public Image portrait;
    public int curEmotion = 0;
    public int curFrame = 0;
    private float curTime = 0;
    public bool animating = false;
    public bool fading = false;
    public GameObject dialogueBox;

    public AudioSource audioSource;
    public AudioSource bgMusicSource;

    /// <summary>
    /// Same index order as cg, so each ending image has its own sound.
    /// </summary>
    public AudioClip[] endingSounds;
    /// <summary>
    /// Deactivated at the start of CGTime and reactivated after its four-second wait.
    /// </summary>
    public GameObject[] hidePls;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Frames advance only while no fade is running, so an animation pauses during a fade and
        // resumes afterwards.
        if (animating)
        {
            if (!fading)
            {
                if (curTime > 0)
                    curTime -= Time.deltaTime;
                else
                {
                    // The current frame is shown before the last-frame check, so the final frame
                    // is displayed before animating is cleared.
                    portrait.sprite = emotion[curEmotion].gifFrame[curFrame];
                    if (curFrame >= emotion[curEmotion].gifFrame.Count - 1)
                    {
                        animating = false;
                    }
                    else
                    {
                        curFrame++;
                        curTime = frameLength;
                    }
                }
            }
        }
        else
        {
            animating = false;
        }
    }

    public void UpdateAnimatedPortrait(Sprite fromSprite, Sprite toSprite, bool nextDay)
    {
        // Any running frame sequence is stopped first, so a new call never continues the previous
        // animation.
        animating = false;
        if (toSprite != null)
        {
            // Names are lowercased before each check, so "Kill" and "KILL" both match. The checks
            // run in this order, so a name containing both "kill" and "good" takes the kill
            // ending.
            if (toSprite.name.ToLower().Contains("kill"))
            {
                bgMusicSource.Stop();
                cg[0].gameObject.SetActive(true);
                fading = true;
                
                // These fades pass triggerFadeBool false, so fading stays set. It is cleared later
                // by the dialogue-box FadeIn inside CGTime.
                if(portrait.enabled)
                {
                    StartCoroutine(FadeOut(portrait, false, false));
                }

                StartCoroutine(CGTime());
                audioSource.PlayOneShot(endingSounds[0]);

                StartCoroutine(FadeIn(cg[0], false, false));

                // Returning here skips the emotion lookup and the static sprite fallback.
                return;
            }
            else if (toSprite.name.ToLower().Contains("default"))
            {
                cg[1].gameObject.SetActive(true);
                fading = true;
                
                if(portrait.enabled)
                {
                    StartCoroutine(FadeOut(portrait, false, false));
                }

                StartCoroutine(CGTime());
                audioSource.PlayOneShot(endingSounds[1]);

                StartCoroutine(FadeIn(cg[1], false, false));

                return;

            }
            else if (toSprite.name.ToLower().Contains("good"))
            {
                cg[2].gameObject.SetActive(true);
                fading = true;

                if (portrait.enabled)
                {
                    StartCoroutine(FadeOut(portrait, false, false));
                }

                StartCoroutine(CGTime());
                audioSource.PlayOneShot(endingSounds[2]);

                StartCoroutine(FadeIn(cg[2], false, false));

                return;
            }
        }

        // A null sprite hides the portrait. FadeOut with triggerFadeBool true clears fading once
        // the image is fully transparent.
        if (toSprite == null)
        {
            fading = true;
            StartCoroutine(FadeOut(portrait, true, false));
            return;
        }
        else if (toSprite != null && !portrait.enabled)
        {
            // StartCoroutine runs FadeIn up to its first yield straight away, so portrait.enabled
            // is already true when the lookup below checks it.
            fading = true;
            StartCoroutine(FadeIn(portrait, true, false));
        }

        for (int i = 0; i < emotion.Length; i++)
        {
            // Equals compares the sprite references, so a transition plays only for the exact pair
            // it was set up with.
            if (emotion[i].fromEmotion.Equals(fromSprite) && emotion[i].toEmotion.Equals(toSprite) && portrait.enabled)
            {
                curEmotion = i;
                curFrame = 0;
                curTime = frameLength;
                
                // When nextDay is true, the change happens behind a screen fade and no animation
                // plays.
                if (!nextDay && portrait.enabled)
                {
                    animating = true;
                }
                else
                {
                    // This jumps straight to the last frame, which is where a played animation
                    // would have ended.
                    portrait.sprite = emotion[curEmotion].gifFrame[emotion[curEmotion].gifFrame.Count - 1];
                }

                return;
            }
        }

        // Used when no Emotion pair matched. For a sprite named "girl_Happy" the lowercased name
        // contains "happy", giving staticEmotion[1]. If no keyword matches, the sprite is left
        // unchanged.
        if (toSprite.name.ToLower().Contains("normal"))
        {
            portrait.sprite = staticEmotion[0];
        }
        else if (toSprite.name.ToLower().Contains("happy"))
        {
            portrait.sprite = staticEmotion[1];
        }
        else if (toSprite.name.ToLower().Contains("worry"))
        {
            portrait.sprite = staticEmotion[2];
        }
        else if (toSprite.name.ToLower().Contains("mad"))
        {
            portrait.sprite = staticEmotion[3];
        }
        else if (toSprite.name.ToLower().Contains("blush"))
        {
            portrait.sprite = staticEmotion[4];
        }
    }

    /// <summary>
    /// Runs alongside the CG fade-in started by UpdateAnimatedPortrait.
    /// </summary>
    IEnumerator CGTime()
    {
        for(int i = 0; i < hidePls.Length; i++)
        {
            hidePls[i].SetActive(false);
        }

        // The fade-out runs as its own coroutine, so the four-second wait starts at the same
        // moment rather than after the fade.
        StartCoroutine(FadeOut(dialogueBox.GetComponent<Image>(), false, true));
        yield return new WaitForSeconds(4f);

        // triggerFadeBool is true here, so fading clears once the dialogue box is opaque again,
        // and that is what unblocks dialogue input after an ending.
        StartCoroutine(FadeIn(dialogueBox.GetComponent<Image>(), true, true));

        for (int i = 0; i < hidePls.Length; i++)
        {
            hidePls[i].SetActive(true);
        }
    }

    /// <summary>
    /// Always starts from transparent black and ends at opaque white, whatever colour the image had
    /// before. isDialogueBox makes the Text on child 0 follow the image's alpha.
    /// </summary>
    public IEnumerator FadeIn(Image fadeObject, bool triggerFadeBool, bool isDialogueBox)
    {
        fadeObject.color = new Color(0, 0, 0, 0);
        fadeObject.enabled = true;
        Text dialogueBoxText = null;
        if (isDialogueBox)
        {
            // GetChild(0) must exist and carry a Text component when isDialogueBox is true.
            dialogueBoxText = fadeObject.transform.GetChild(0).GetComponent<Text>();
        }

        while (fadeObject.color.a < 1)
        {
            // Steps about every 0.05s, scaled by the frame's deltaTime rather than by the time
            // waited. At 60 fps, alpha rises by about 0.25 per step, so it is opaque after 4 steps
            // (about 0.2s), while RGB has reached only about 0.73.
            fadeObject.color = new Color(Mathf.Clamp(fadeObject.color.r + Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.g + Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.b + Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.a + Time.deltaTime * 15, 0f, 1f));
            if (dialogueBoxText != null)
            {
                dialogueBoxText.color = new Color(dialogueBoxText.color.r, dialogueBoxText.color.g, dialogueBoxText.color.b, fadeObject.color.a);
            }
            yield return new WaitForSeconds(0.05f);
        }
        // This snap finishes the colour channels, which rise more slowly than alpha.
        fadeObject.color = new Color(1, 1, 1, 1);
        if (dialogueBoxText != null)
        {
            dialogueBoxText.color = new Color(dialogueBoxText.color.r, dialogueBoxText.color.g, dialogueBoxText.color.b, 1);
        }
        if (triggerFadeBool)
        {
            fading = false;
        }
    }
    /// <summary>
    /// Fades from the image's current colour down to transparent black, then disables the image.
    /// Disabling it is what later portrait.enabled checks rely on.
    /// </summary>
    public IEnumerator FadeOut(Image fadeObject, bool triggerFadeBool, bool isDialogueBox)
    {
        Text dialogueBoxText = null;
        if (isDialogueBox)
        {
            dialogueBoxText = fadeObject.transform.GetChild(0).GetComponent<Text>();
        }

        while (fadeObject.color.a > 0)
        {
            fadeObject.color = new Color(Mathf.Clamp(fadeObject.color.r - Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.g - Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.b - Time.deltaTime * 11, 0f, 1f), Mathf.Clamp(fadeObject.color.a - Time.deltaTime * 15, 0f, 1f));
            // The text alpha is copied after the wait, so the text lags one step behind the image.
            yield return new WaitForSeconds(0.05f);
            if (dialogueBoxText != null)
            {
                dialogueBoxText.color = new Color(dialogueBoxText.color.r, dialogueBoxText.color.g, dialogueBoxText.color.b, fadeObject.color.a);
            }
        }
        fadeObject.color = new Color(0, 0, 0, 0);
        // The disabled state is what UpdateAnimatedPortrait and other code use to tell that the
        // portrait is hidden.
        fadeObject.enabled = false;
        if (dialogueBoxText != null)
        {
            dialogueBoxText.color = new Color(dialogueBoxText.color.r, dialogueBoxText.color.g, dialogueBoxText.color.b, 0);
        }
        if (triggerFadeBool)
        {
            fading = false;
        }
    }
}
