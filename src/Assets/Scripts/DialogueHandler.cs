/*
 * Runs a seven-day dialogue game: a click or touch reveals typewritten lines from the current
 * array of Dialogue entries, shows choice buttons, and changes three stats and a per-day emotion
 * icon. Update sends input to the title-start, skip-typing or ProcessDialogue step. When an entry
 * with nextDay is passed, goToNextDay hands each frame to NextDay, which fades to black, advances
 * the entry, time slot, day and array, then fades back in. Entries link by 1-based path numbers,
 * and treePath numbers choose another array through GetDialogueTree. GoToPath jumps to a chosen
 * option. Dialogue waits on AnimatedPortrait.instance's animating and fading flags, and ResetGame
 * clears them.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BGShape
{
    public Sprite[] shape;
}

[System.Serializable]
public class DialogueChoice
{
    /// <summary>
    /// Chooses which of the three choiceSprite icons the button shows: 0 for normal, 1 for kill, 2
    /// for love.
    /// </summary>
    public enum choiceType
    {
        normal,
        kill,
        love
    }

    public choiceType typeOfChoice;
    public string text;
    /// <summary>
    /// 1-based index of the entry to show in the target array. GoToPath subtracts one.
    /// </summary>
    public int path;
    /// <summary>
    /// When not 0, a GetDialogueTree number whose array replaces the current one before path is
    /// applied.
    /// </summary>
    public int treePath;
}

[System.Serializable]
public class Dialogue
{
    public enum speakerType
    {
        none,
        girl,
        boy,
        blood
    }

    /// <summary>
    /// Apart from none and random, the value minus one is the statAmount index: hunger 0, joy 1,
    /// stamina 2.
    /// </summary>
    public enum statType { none, hunger, joy, stamina, random }

    [TextArea]
    public string text;
    public DialogueChoice[] choice;
    public bool actionChoices = false;

    /// <summary>
    /// 1-based index of the next entry. ProcessDialogue uses path-1, while NextDay uses the value
    /// as stored. 0 means the following entry, or index 0 after a day transition, and 3333 jumps to
    /// curKillDialogue.
    /// </summary>
    public int path;
    /// <summary>
    /// Replaces path when curTime is 2 at the moment the entry is passed.
    /// </summary>
    public int aftPath;
    /// <summary>
    /// The treePath switch happens when this value minus one equals curTime. In NextDay, a value of
    /// 0 also switches. Example: 3 switches while curTime is 2.
    /// </summary>
    public int treePathDayTimeChange;
    /// <summary>
    /// GetDialogueTree number. Kept at 0 to stay in the current array.
    /// </summary>
    public int treePath;

    /// <summary>
    /// The click after this entry starts the fade transition instead of advancing normally.
    /// </summary>
    public bool nextDay = false;
    /// <summary>
    /// When this entry leads into a transition, NextDay shows the title screen and resets the game
    /// instead of advancing time.
    /// </summary>
    public bool endGame = false;
    public Sprite portrait;
    /// <summary>
    /// Hides the portrait. A null portrait without this flag keeps the previous one showing.
    /// </summary>
    public bool noPortrait = false;
    public DialogueHandler.emotion emotionType;
    /// <summary>
    /// random picks one of the three stats each time the entry is shown.
    /// </summary>
    public statType statToChange;
    public int statChangeAmount;
    public speakerType speaker;
}

public class DialogueHandler : MonoBehaviour 
{
    bool gameStart = false;

    bool endGameAfterFade = false;

    AudioSource audioSource;

    public AudioClip click;

	#region public

    /// <summary>
    /// Days run 1 to 7 during play. Reaching 8 in NextDay ends the game.
    /// </summary>
    [Range(1,7)]public int curDay = 1;
    /// <summary>
    /// Time slot within a day. curTimeOfDay shows timeOfDayIcon[curTime-1].
    /// </summary>
    [Range(1,3)]public int curTime = 1;

    public Image portrait;

    public Image newPortrait;

    public Image logo;

    public enum emotion { none, happy, worry, mad, love };

    /// <summary>
    /// One emotion per day, indexed curDay-1. Recreated in ResetDialogue and read by
    /// GetDialogueTree(16) to pick the ending.
    /// </summary>
    public emotion[] curEmotion = new emotion[7];

    public Sprite[] actualEmotionSprite = new Sprite[5];

    public Image[] emotionSprite = new Image[7];

    /// <summary>
    /// Index 0 hunger, 1 joy, 2 stamina. Each is clamped to 0..5 in ProcessDialogue.
    /// </summary>
    [Range(0,5)]public int[] statAmount = new int[3];

    public Image[] statImages = new Image[3];

    public Image[] hungerBars = new Image[5];

    public Image[] joyBars = new Image[5];

    public Image[] staminaBars = new Image[5];

    public Text day_UI;

    public Image curTimeOfDay;

    public Sprite[] timeOfDayIcon = new Sprite[3];

    public Dialogue[] dialogue1;

    public Dialogue[] dialogue2;

    public Dialogue[] dialogue3;

    public Dialogue[] dialogue4;

    public Dialogue[] dialogue5;

    public Dialogue[] dialogue6;

    public Dialogue[] dialogue7;

    public Dialogue[] dialogueDefaultEnd;

    public Dialogue[] dialogueHappyEnd;

    public Dialogue[] eatDialogue1;

    public Dialogue[] eatDialogue2;

    public Dialogue[] eatDialogue3;

    public Dialogue[] eatDialogue4;

    public Dialogue[] eatDialogue5;

    public Dialogue[] eatDialogue6;

    public Dialogue[] eatDialogue7;

    public Dialogue[] playDialogue1;

    public Dialogue[] playDialogue2;

    public Dialogue[] playDialogue3;

    public Dialogue[] playDialogue4;

    public Dialogue[] playDialogue5;

    public Dialogue[] playDialogue6;

    public Dialogue[] playDialogue7;

    public Dialogue[] sleepDialogue1;

    public Dialogue[] sleepDialogue2;

    public Dialogue[] sleepDialogue3;

    public Dialogue[] sleepDialogue4;

    public Dialogue[] sleepDialogue5;

    public Dialogue[] sleepDialogue6;

    public Dialogue[] sleepDialogue7;

    public Dialogue[] talkDialogue1;

    public Dialogue[] talkDialogue2;

    public Dialogue[] talkDialogue3;

    public Dialogue[] talkDialogue4;

    public Dialogue[] talkDialogue5;

    public Dialogue[] talkDialogue6;

    public Dialogue[] talkDialogue7;

    public Dialogue[] killAcceptDialogue;

    public Dialogue[] killDialogue1;

    public Dialogue[] killDialogue2;

    public Dialogue[] killDialogueLast;

    public Dialogue[] goodSleepDialogue;

    public Dialogue[] greatSleepDialogue;

    bool nighttimeStatTime = false;

    public float textSpeed = 0.2f;

    public Text dialogueText_UI;

    float curTextSpeed;

    /// <summary>
    /// Number of characters TypeWrite has revealed so far. It restarts at 1 for each entry.
    /// </summary>
    int curChar = 1;

    /// <summary>
    /// Index of the shown entry in curDialogueTree.
    /// </summary>
    int curDialogue = 0;

    /// <summary>
    /// Target index for entries whose path is 3333. It is reset to 0 each new day and at game
    /// reset.
    /// </summary>
    int curKillDialogue = 0;

    private Dialogue[] curDialogueTree;

    /// <summary>
    /// False while TypeWrite is still revealing text. A click in that state fills in the text
    /// instead of advancing.
    /// </summary>
    bool doneReadingDialogue = true;

    /// <summary>
    /// Set while choice buttons are up. ProcessDialogue then draws buttons instead of advancing,
    /// until GoToPath clears it.
    /// </summary>
    bool choiceTime = false;

    public Color narratorTextColor;

    public Color girlTextColor;

    public Color boyTextColor;

    public Color bloodTextColor;

    public GameObject[] dialogueOptions = new GameObject[4];

    /// <summary>
    /// Marks action choices already taken tonight, indexed by button number minus one. Cleared at
    /// each night and at game reset.
    /// </summary>
    bool[] pickedAction = new bool[4];

    public Image fadeImage;

    /// <summary>
    /// While set, Update skips input and runs NextDay every frame.
    /// </summary>
    bool goToNextDay = false;

    public float fadeSpeed;

    /// <summary>
    /// Goes from 1 to 0 at fadeSpeed per second in each fade phase of NextDay.
    /// </summary>
    float curFadeTime = 1f;

    public float fadeWaitSpeed;

    /// <summary>
    /// Hold time after each fade, going from 1 to 0 at fadeWaitSpeed per second.
    /// </summary>
    float curFadeWaitTime = 1f;

    /// <summary>
    /// False during the fade to black and true during the fade back in.
    /// </summary>
    bool startingNextDay = false;

    /// <summary>
    /// Set when a transition finishes, so the next click can pass an entry flagged nextDay without
    /// starting another transition.
    /// </summary>
    bool doneNextDay = false;

    /// <summary>
    /// Makes the click that starts a game also show its first entry, without advancing past it.
    /// </summary>
    bool restartedGame = false;

    /// <summary>
    /// Set by GetDialogueTree(11). ProcessDialogue then skips one choice/nextDay check.
    /// </summary>
    bool enteredTalkTree = false;

    public Sprite finalShapeSprite;

    /// <summary>
    /// Index of the last background sprite, which HandleBG avoids repeating. 9999 matches no index,
    /// so any shape is allowed.
    /// </summary>
    int randomShape = 9999;

    public Image[] bgShapeImage = new Image[7];

    /// <summary>
    /// Static, and written on each HandleBG call. This class does not read it.
    /// </summary>
    public static Color bgColor;

    public Sprite[] possibleBG;

    public BGShape[] bgShape = new BGShape[5];

    public Sprite[] choiceSprite = new Sprite[3];

    public Text credits;

    /// <summary>
    /// Flips on every ResetDialogue call. The title music plays only when it was false.
    /// </summary>
    bool onTitleScreen = false;

    public string clickToStartText;

    public string dayText;

    #endregion

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        for (int i = 0; i < dialogueOptions.Length; i++)
        {
            dialogueOptions[i].SetActive(false);
        }
    }

    void Start()
    {
        curTextSpeed = textSpeed;
        ResetDialogue();
        onTitleScreen = true;
        ResetGame();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        if (!goToNextDay)
        {
            // Only the first touch's Began phase counts, so a held touch does not keep advancing.
            if (Input.GetMouseButtonDown(0) || (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began))
            {
                audioSource.PlayOneShot(click);

                // fadeImage is enabled only during a transition, so this start cannot run while
                // the screen is fading.
                if (!gameStart && !fadeImage.enabled)
                {
                    ResetDialogue();
                    ResetGame();
                    credits.enabled = false;
                    day_UI.text = dayText + " 1";
                    day_UI.enabled = true;
                    for (int i = 0; i < emotionSprite.Length; i++)
                    {
                        emotionSprite[i].enabled = true;
                    }
                    for (int i = 0; i < statImages.Length; i++)
                    {
                        statImages[i].enabled = true;
                    }

                    doneNextDay = false;

                    gameStart = true;

                    restartedGame = true;


                }

                // On the starting click gameStart has just turned true, so the same click also
                // falls through here and shows the first entry.
                if (gameStart)
                {
                    // Advancing waits for the text to finish and for the portrait to stop
                    // animating and fading.
                    if (doneReadingDialogue && !AnimatedPortrait.instance.animating && !AnimatedPortrait.instance.fading)
                    {
                        // restartedGame routes the first click of a game to ProcessDialogue(true),
                        // which shows entry 0 of dialogue1 rather than skipping past it.
                        if (!restartedGame)
                        {
                            ProcessDialogue(false);
                        }
                        else
                        {
                            logo.enabled = false;
                            dialogueText_UI.text = string.Empty;
                            dialogueText_UI.alignment = TextAnchor.UpperLeft;
                            curTimeOfDay.sprite = timeOfDayIcon[0];
                            curTimeOfDay.enabled = true;
                            ProcessDialogue(true);

                            restartedGame = false;
                        }
                    }
                    else
                    {
                        dialogueText_UI.text = curDialogueTree[curDialogue].text;

                        curChar = 1;

                        curTextSpeed = textSpeed;

                        doneReadingDialogue = true;
                    }
                }
            }

            // Runs after the click handling, so text fills in during the frames between clicks.
            if (gameStart && !doneReadingDialogue)
            {
                TypeWrite();
            }
        }
        else
        {
            NextDay();
        }
    }

    /// <summary>
    /// Game state goes back to day 1, time slot 1, entry 0 of dialogue1, with gameStart false so
    /// the next click starts a new game. Stats and visuals are left to ResetDialogue.
    /// </summary>
    void ResetGame()
    {
        AnimatedPortrait.instance.animating = false;
        AnimatedPortrait.instance.fading = false;
        AnimatedPortrait.instance.curEmotion = 0;
        AnimatedPortrait.instance.curFrame = 0;

        credits.enabled = true;
        gameStart = false;

        curDay = 1;
        curTime = 1;

        curDialogue = 0;

        enteredTalkTree = false;

        // Path 1 is dialogue1 and does not depend on curDay or stats.
        curDialogueTree = GetDialogueTree(1);

        curChar = 1;

        doneReadingDialogue = true;

        choiceTime = false;

        nighttimeStatTime = false;

        curKillDialogue = 0;

        // A fresh array is all false, so every action choice is available again.
        pickedAction = new bool[4];
    }

    /// <summary>
    /// Returns the screen to the title view. Logo, background and prompt are shown, and the
    /// portrait, CGs, day, time and emotion icons are hidden.
    /// </summary>
    void ResetDialogue()
    {
        // The flag flips each call. Start calls this with it false, which plays the title music.
        // The game-start click calls it with it true and stays silent. The end of a game plays the
        // music again.
        if (!onTitleScreen)
        {
            audioSource.Play();
            onTitleScreen = true;
        }
        else
        {
            onTitleScreen = false;
        }

        logo.enabled = true;

        portrait.enabled = false;
        newPortrait.enabled = portrait.enabled;

        portrait.color = new Color(1f,1f,1f,0f);
        portrait.sprite = null;

        newPortrait.color = portrait.color;
        newPortrait.sprite = null;

        for (int i = 0; i < AnimatedPortrait.instance.cg.Length; i++)
        {
            AnimatedPortrait.instance.cg[i].gameObject.SetActive(false);
        }

        // Resetting to 9999 lets HandleBG pick any shape, including the one last shown.
        randomShape = 9999;
        HandleBG();

        /* actual reset */

        curTimeOfDay.enabled = false;

        curEmotion = new emotion[7];

        day_UI.enabled = false;

        for (int i = 0; i < emotionSprite.Length; i++)
        {
            emotionSprite[i].enabled = false;
        }
        for (int i = 0; i < statImages.Length; i++)
        {
            statImages[i].enabled = false;
        }

        // Stats are zeroed and drawn first, so every bar is hidden on the title screen. The value
        // 4 set below shows on the bars only from the next HandleStatIcons call.
        statAmount = new int[3];
        HandleStatIcons();
        for (int i = 0; i < statAmount.Length; i++)
        {
            statAmount[i] = 4;
        }

        dialogueText_UI.color = narratorTextColor;
        dialogueText_UI.text = string.Empty;
        dialogueText_UI.alignment = TextAnchor.MiddleCenter;
        dialogueText_UI.text = clickToStartText;

        HandleEmotionIcons();
    }

    /// <summary>
    /// A four-part transition: fade to black, hold, move the story forward, fade back in, hold.
    /// Example: fadeSpeed 2 and fadeWaitSpeed 1 give 0.5s fade, 1s hold, 0.5s fade, 1s hold.
    /// </summary>
    void NextDay()
    {
        // Mathf.Lerp clamps its t, so once this value goes below 0 the alpha stays at its end
        // value.
        curFadeTime -= fadeSpeed * Time.deltaTime;

        // First phase: alpha goes 0 to 1 as curFadeTime drops. The second phase reverses it.
        if (!startingNextDay)
        {
            fadeImage.enabled = true;

            fadeImage.color = new Color(fadeImage.color.r,fadeImage.color.g,fadeImage.color.b,Mathf.Lerp(1f,0f,curFadeTime));
        }
        else
        {
            fadeImage.color = new Color(fadeImage.color.r,fadeImage.color.g,fadeImage.color.b,Mathf.Lerp(0f,1f,curFadeTime));
        }


        // The hold only starts once the fade has fully reached its end value.
        if (curFadeTime <= 0f)
        {
            if (curFadeWaitTime > 0f)
            {
                curFadeWaitTime -= fadeWaitSpeed * Time.deltaTime;
            }
            else
            {
                // Both timers are restored to 1 so the other phase starts from the beginning.
                curFadeTime = 1f;
                curFadeWaitTime = 1f;

                if (!startingNextDay)
                {
                    // The index of the entry that triggered the transition. Its endGame and
                    // treePath fields decide what follows.
                    int oldPath = curDialogue;

                    // Unlike ProcessDialogue, path and aftPath are used here without subtracting
                    // one. 0 lands on index 0.
                    if (curTime == 2 && curDialogueTree[curDialogue].aftPath != 0)
                    {
                        curDialogue = curDialogueTree[curDialogue].aftPath;
                    }else if (curDialogueTree[curDialogue].path != 0)
                    {
                        curDialogue = curDialogueTree[curDialogue].path;
                    }
                    else
                    {
                        curDialogue = 0;
                    }

                    // Every transition gets a new background colour and shape.
                    HandleBG();

                    bool endGame = false;

                    if (curDialogueTree[oldPath].endGame)
                    {
                        endGame = true;
                    }

                    if (!endGame)
                    {
                        // Slots 1 and 2 move to the next slot in the same day. Slot 3 leads into
                        // the night.
                        if (curTime < 3)
                        {
                            curTime++;

                            // Checked against the new curTime. Example: treePathDayTimeChange 3
                            // switches when curTime goes from 2 to 3, and 0 switches at any slot.
                            if ((curDialogueTree[oldPath].treePath != 0 && curDialogueTree[oldPath].treePathDayTimeChange-1 == curTime) || (curDialogueTree[oldPath].treePath != 0 && curDialogueTree[oldPath].treePathDayTimeChange == 0))
                            {
                                curDialogueTree = GetDialogueTree(curDialogueTree[oldPath].treePath);
                            }
                        }
                        else
                        {	//next day
                            // The end of slot 3 runs twice before day 7. The first pass switches
                            // to a stat-based night array and keeps curTime at 3. The second pass
                            // starts the next day.
                            pickedAction = new bool[4];
                            /* STAT REACTION */
                            if (!nighttimeStatTime && curDay < 7)
                            {
                                nighttimeStatTime = true;

                                CheckStatsForNightmare();
                            }
                            else
                            {
                                // On day 7 this reaches 8, and the check below then goes to the
                                // title screen instead of showing an entry.
                                curDay++;

                                // A treePath on the last entry of the night wins. Otherwise the
                                // new day's own array is used.
                                if ((curDialogueTree[oldPath].treePath != 0 && curDialogueTree[oldPath].treePathDayTimeChange-1 == curTime) || (curDialogueTree[oldPath].treePath != 0 && curDialogueTree[oldPath].treePathDayTimeChange == 0))
                                {
                                    curDialogueTree = GetDialogueTree(curDialogueTree[oldPath].treePath);
                                }
                                else
                                {
                                    curDialogueTree = GetDialogueTree(curDay);
                                }

                                curTime = 1;

                                nighttimeStatTime = false;

                                curKillDialogue = 0;
                            }
                        }

                        // The icon matches the slot index minus one.
                        switch (curTime)
                        {
                            case 1: curTimeOfDay.sprite = timeOfDayIcon[0]; break;
                            case 2: curTimeOfDay.sprite = timeOfDayIcon[1]; break;
                            case 3: curTimeOfDay.sprite = timeOfDayIcon[2]; break;
                        }
                    }

                    // On day 8 or an endGame entry, the title screen is shown under the black
                    // fade. The second phase then calls ResetGame.
                    if (curDay < 8 && !endGame)
                    {
                        day_UI.text = dayText + " " + curDay;

                        dialogueText_UI.text = curDialogueTree[curDialogue].text;

                        // add is true, so the entry just chosen is shown as is. goToNextDay is
                        // still set, so any portrait animation jumps straight to its last frame.
                        ProcessDialogue(true);

                        // Set after ProcessDialogue so the text appears complete instead of being
                        // typed.
                        doneReadingDialogue = true;
                    }
                    else
                    {
                        if (endGame)
                        {
                            endGameAfterFade = true;
                        }

                        ResetDialogue();
                    }

                    // The next frames fade back in from black.
                    startingNextDay = true;
                }
                else
                {
                    // Hiding fadeImage here is what lets the title screen's click start a new
                    // game.
                    fadeImage.enabled = false;
                    goToNextDay = false;
                    startingNextDay = false;
                    // The entry now shown may itself have nextDay set. This flag keeps the next
                    // click from starting another transition right away.
                    doneNextDay = true;
                    // The ending reset runs only after the screen is visible again. The title view
                    // was already prepared by ResetDialogue.
                    if (curDay >= 8 || endGameAfterFade)
                    {
                        endGameAfterFade = false;

                        ResetGame();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches to the night array through GetDialogueTree(12), which picks the array by the lowest
    /// stat.
    /// </summary>
    void CheckStatsForNightmare()
    {
        // Starts at the stat maximum 5, so with stats 4, 2 and 5 the lowest is 2.
        int lowestStat = 5;

        for (int i = 0; i < statAmount.Length; i++)
        {
            if (statAmount[i] < lowestStat)
            {
                lowestStat = statAmount[i];
            }
        }

        switch (lowestStat)
        {
            case 3:
                curKillDialogue = 0;
                break;
            case 2:
                curKillDialogue = 0;
                break;
            case 1:
                curKillDialogue = 0;
                break;
            case 0:
                curKillDialogue = 0;
                break;
        }

        // Reached only from the first pass at the end of slot 3. curDialogue was already set by
        // NextDay.
        curDialogueTree = GetDialogueTree(12);
    }

    /// <summary>
    /// Handles one click. With add false it moves past the shown entry. With add true it shows
    /// curDialogue as it stands. After moving, it applies the entry's speaker colour, portrait,
    /// emotion and stat change and starts typing, or draws the entry's choice buttons instead.
    /// </summary>
    void ProcessDialogue(bool add)
    {
        // These checks look at the entry on screen before moving. nextDay and choices take effect
        // on the click after the entry is shown.
        if (!enteredTalkTree)
        {
            // A shown entry with choices never advances by click. Its buttons are redrawn until
            // GoToPath is called.
            if (curDialogueTree[curDialogue].choice.Length > 0)
            {
                choiceTime = true;
            }
            else
            {
                // This return leaves all state untouched. NextDay then advances the entry itself.
                if (curDialogueTree[curDialogue].nextDay && !doneNextDay)
                {
                    goToNextDay = true;
                    return;
                }
            }
        }
        else
        {
            // Skipped once after entering a talk array, so its first entry is shown as text before
            // its own choices come up on the next click.
            enteredTalkTree = false;
        }

        if (!choiceTime)
        {
            // add is used by GoToPath, NextDay and game start, where curDialogue already points at
            // the entry to show.
            if (!gameStart || add)
            {
                gameStart = true;
            }
            else
            {
                // The old array and index are kept because a tree switch below replaces
                // curDialogueTree, while path numbers still come from the entry just passed.
                int oldPath = curDialogue;

                Dialogue[] oldTree = curDialogueTree;

                bool addPath = false;

                // 3333 is a marker path. It jumps to curKillDialogue instead of a fixed entry.
                if (curDialogueTree[curDialogue].path == 3333)
                {
                    addPath = true;
                }

                bool changedDialogueTree = false;

                // Example: treePath 9 with treePathDayTimeChange 2 while curTime is 1 switches to
                // the day's play array at index 0.
                if (curDialogueTree[curDialogue].treePath != 0 && curDialogueTree[curDialogue].treePathDayTimeChange-1 == curTime)
                {
                    changedDialogueTree = true;
                    curDialogueTree = GetDialogueTree(curDialogueTree[curDialogue].treePath);
                    if (!addPath)
                    {
                        curDialogue = 0;
                    }
                }

                // A path set on the passed entry overrides the index 0 from a tree switch.
                // Example: path 5 lands on index 4 of the new array.
                if (!addPath)
                {
                    if (oldTree[oldPath].path != 0)
                    {
                        if (curTime == 2 && oldTree[oldPath].aftPath != 0)
                        {
                            curDialogue = oldTree[oldPath].aftPath - 1;
                        }
                        else
                        {
                            curDialogue = oldTree[oldPath].path - 1;
                        }
                    }else if ((oldTree[oldPath].treePath == 0 && !changedDialogueTree) || (oldTree[oldPath].treePath != 0 && oldTree[oldPath].treePathDayTimeChange-1 != curTime))
                    {
                        curDialogue += 1;
                    }
                }
                else
                {
                    // Also applies after a tree switch, so 3333 with a treePath lands on
                    // curKillDialogue in the new array.
                    curDialogue = curKillDialogue;
                }
            }

            for (int i = 0; i < dialogueOptions.Length; i++)
            {
                dialogueOptions[i].SetActive(false);
            }

            switch (curDialogueTree[curDialogue].speaker)
            {
                case Dialogue.speakerType.none:
                    dialogueText_UI.color = narratorTextColor;
                    break;
                case Dialogue.speakerType.girl:
                    dialogueText_UI.color = girlTextColor;
                    break;
                case Dialogue.speakerType.boy:
                    dialogueText_UI.color = boyTextColor;
                    break;
                case Dialogue.speakerType.blood:
                    dialogueText_UI.color = bloodTextColor;
                    break;
            }

            // The animation lookup needs the sprite from before this entry, so it is passed before
            // portrait.sprite is replaced.
            if (curDialogueTree[curDialogue].portrait != null)
            {
                portrait.enabled = true;
                // goToNextDay is true only during a NextDay transition, which makes the portrait
                // jump straight to its final frame.
                AnimatedPortrait.instance.UpdateAnimatedPortrait(portrait.sprite,curDialogueTree[curDialogue].portrait,goToNextDay);
                portrait.sprite = curDialogueTree[curDialogue].portrait;
            }
            else if (curDialogueTree[curDialogue].noPortrait)
            {
                // A null target makes AnimatedPortrait fade the portrait out.
                portrait.enabled = false;
                AnimatedPortrait.instance.UpdateAnimatedPortrait(portrait.sprite, null, goToNextDay);
            }

            // Once a day is set to love it stays love. Other emotions replace each other in entry
            // order.
            if (curDialogueTree[curDialogue].emotionType != emotion.none
                && curEmotion[curDay-1] != emotion.love)
            {
                curEmotion[curDay-1] = curDialogueTree[curDialogue].emotionType;
            }

            if (curDialogueTree[curDialogue].statToChange != Dialogue.statType.none)
            {
                // Random.Range with ints excludes the upper bound, so random picks index 0, 1 or
                // 2.
                int statIndex = Random.Range(0,3);
                if (curDialogueTree[curDialogue].statToChange != Dialogue.statType.random)
                {
                    // Example: joy is enum value 2, so it changes statAmount[1].
                    statIndex = (int)curDialogueTree[curDialogue].statToChange - 1;
                }
                // Example: stat 4 with statChangeAmount 3 is clamped to 5, and 1 with -3 is
                // clamped to 0.
                statAmount[statIndex] = Mathf.Clamp(statAmount[statIndex] + curDialogueTree[curDialogue].statChangeAmount, 0, 5);
            }

            // Any shown entry clears this, so a later nextDay entry can start a new transition.
            doneNextDay = false;

            choiceTime = false;

            // Starts TypeWrite on the next frames of Update.
            doneReadingDialogue = false;
        }
        else
        {
            // Each button needs a Text on child 1 and an Image on child 0. Choice i is drawn on
            // dialogueOptions[i].
            for (int i = 0; i < curDialogueTree[curDialogue].choice.Length; i++)
            {
                dialogueOptions[i].transform.GetChild(1).GetComponent<Text>().text = curDialogueTree[curDialogue].choice[i].text;

                switch (curDialogueTree[curDialogue].choice[i].typeOfChoice)
                {
                    case DialogueChoice.choiceType.normal: dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().sprite = choiceSprite[0]; break;
                    case DialogueChoice.choiceType.kill: dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().sprite = choiceSprite[1]; break;
                    case DialogueChoice.choiceType.love: dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().sprite = choiceSprite[2]; break;
                }

                Color oldColor = dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().color;

                // Already taken action choices are drawn at half alpha, and GoToPath ignores
                // clicks on them. Other choices are drawn at full alpha.
                if (pickedAction[i] && curDialogueTree[curDialogue].actionChoices)
                {
                    dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().color = new Color(oldColor.r,oldColor.g,oldColor.b,.5f);
                }
                else
                {
                    dialogueOptions[i].transform.GetChild(0).GetComponent<Image>().color = new Color(oldColor.r,oldColor.g,oldColor.b,1f);
                }

                // Buttons stay visible until a later text branch or GoToPath hides them.
                dialogueOptions[i].SetActive(true);
            }
        }

        HandleStatIcons();
        HandleEmotionIcons();
    }

    /// <summary>
    /// Bar i is on when the stat is at least i+1. Example: hunger 3 shows hungerBars 0-2 and hides
    /// 3-4. The joy and stamina arrays are walked with the hunger array's length.
    /// </summary>
    void HandleStatIcons()
    {
        for (int i = 0; i < hungerBars.Length; i++)
        {
            if (statAmount[0] >= i+1)
            {
                hungerBars[i].enabled = true;
            }
            else
            {
                hungerBars[i].enabled = false;
            }

            if (statAmount[1] >= i+1)
            {
                joyBars[i].enabled = true;
            }
            else
            {
                joyBars[i].enabled = false;
            }

            if (statAmount[2] >= i+1)
            {
                staminaBars[i].enabled = true;
            }
            else
            {
                staminaBars[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Each day's slot shows the sprite for that day's emotion, in the same order as the emotion
    /// enum.
    /// </summary>
    void HandleEmotionIcons()
    {
        for (int i = 0; i < emotionSprite.Length; i++)
        {
            switch (curEmotion[i])
            {
                case emotion.none: emotionSprite[i].sprite = actualEmotionSprite[0]; break;
                case emotion.happy: emotionSprite[i].sprite = actualEmotionSprite[1]; break;
                case emotion.worry: emotionSprite[i].sprite = actualEmotionSprite[2]; break;
                case emotion.mad: emotionSprite[i].sprite = actualEmotionSprite[3]; break;
                case emotion.love: emotionSprite[i].sprite = actualEmotionSprite[4]; break;
            }
        }
    }

    /// <summary>
    /// Called every frame while text is unread. Every textSpeed seconds it shows one more
    /// character. Example: "Hi!" with 0.2 shows "H", "Hi" and "Hi!" about 0.2s apart, then marks it
    /// read.
    /// </summary>
    void TypeWrite()
    {
        // The timer restarts at textSpeed after each character, so the first character also waits
        // one full interval.
        if (curTextSpeed <= 0f)
        {
            curTextSpeed = textSpeed;

            // Each step replaces the whole text with a longer prefix, so rich text tags may show
            // partly while typing.
            dialogueText_UI.text = curDialogueTree[curDialogue].text.Substring(0,curChar);

            // curChar goes back to 1 at the end, ready for the next entry.
            if (curChar >= curDialogueTree[curDialogue].text.Length)
            {
                doneReadingDialogue = true;
                curChar = 1;
            }
            else
            {
                curChar++;
            }
        }
        else
        {
            curTextSpeed -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Maps a path number to an array. 1-7 are the day arrays, 8-11 the action arrays for the
    /// current day, 12 the night array chosen by stats, 13-15 fixed arrays, and 16 the ending.
    /// Unknown numbers return null.
    /// </summary>
    Dialogue[] GetDialogueTree(int path)
    {
        switch (path)
        {
            case 1: return dialogue1;
            case 2: return dialogue2;
            case 3: return dialogue3;
            case 4: return dialogue4;
            case 5: return dialogue5;
            case 6: return dialogue6;
            case 7: return dialogue7;
            case 8: return GetActionDialogue("eat",curDay-1);
            case 9: return GetActionDialogue("play",curDay-1);
            case 10: return GetActionDialogue("sleep",curDay-1);
            // The flag makes ProcessDialogue show the first talk entry as text before its choices.
            case 11: enteredTalkTree = true; return GetActionDialogue("talk",curDay-1);
            // Lowest stat to array: 5 great sleep, 4 good sleep, 3 killDialogue1, 1 or 2
            // killDialogue2, 0 killDialogueLast.
            case 12: /* NIGHTMARES */
                int lowestStat = 5;

                for (int i = 0; i < statAmount.Length; i++)
                {
                    if (statAmount[i] < lowestStat)
                    {
                        lowestStat = statAmount[i];
                    }
                }

                switch (lowestStat)
                {
                    case 5: return greatSleepDialogue;
                    case 4: return goodSleepDialogue;
                    case 3: return killDialogue1;
                    case 1:
                    case 2: return killDialogue2;
                    case 0: return killDialogueLast;
                }
                break;
            case 13: return killAcceptDialogue;
            case 14: return goodSleepDialogue;
            case 15: return greatSleepDialogue;
            // Counts how many days were happy or love against all others. The larger group picks
            // the ending. Example: 4 love/happy and 3 others gives dialogueHappyEnd.
            case 16: /* FINAL */
                int[] emotions = new int[2]; // none/mad/worry, happy/love
                for (int i = 0; i < curEmotion.Length; i++)
                {
                    switch (curEmotion[i])
                    {
                        case emotion.none: case emotion.worry: case emotion.mad: emotions[0]++; break;
                        case emotion.happy: case emotion.love: emotions[1]++; break;
                    }
                }

                emotion tempEndEmotion = emotion.none;
                int tempEndNum = 0;

                // The comparison is strict, so a tie keeps the first group and gives the default
                // ending.
                for (int i = 0; i < emotions.Length; i++)
                {
                    if (emotions[i] > tempEndNum)
                    {
                        tempEndNum = emotions[i];

                        switch (i)
                        {
                            case 0: tempEndEmotion = emotion.none; break;
                            case 1: tempEndEmotion = emotion.love; break;
                        }
                    }
                }

                switch (tempEndEmotion)
                {
                    case emotion.none: return dialogueDefaultEnd;
                    case emotion.love: return dialogueHappyEnd;
                }
                break;
        }

        return null;
    }

    /// <summary>
    /// index is curDay-1, so days 1-7 pick arrays 1-7. Any other action or index returns null.
    /// </summary>
    Dialogue[] GetActionDialogue(string action, int index)
    {
        switch (action)
        {
            case "eat":
                switch (index)
                {
                    case 0: return eatDialogue1;
                    case 1: return eatDialogue2;
                    case 2: return eatDialogue3;
                    case 3: return eatDialogue4;
                    case 4: return eatDialogue5;
                    case 5: return eatDialogue6;
                    case 6: return eatDialogue7;
                }
                break;
            case "play":
                switch (index)
                {
                    case 0: return playDialogue1;
                    case 1: return playDialogue2;
                    case 2: return playDialogue3;
                    case 3: return playDialogue4;
                    case 4: return playDialogue5;
                    case 5: return playDialogue6;
                    case 6: return playDialogue7;
                }
                break;
            case "sleep":
                switch (index)
                {
                    case 0: return sleepDialogue1;
                    case 1: return sleepDialogue2;
                    case 2: return sleepDialogue3;
                    case 3: return sleepDialogue4;
                    case 4: return sleepDialogue5;
                    case 5: return sleepDialogue6;
                    case 6: return sleepDialogue7;
                }
                break;
            case "talk":
                switch (index)
                {
                    case 0: return talkDialogue1;
                    case 1: return talkDialogue2;
                    case 2: return talkDialogue3;
                    case 3: return talkDialogue4;
                    case 4: return talkDialogue5;
                    case 5: return talkDialogue6;
                    case 6: return talkDialogue7;
                }
                break;
            case "kill":
                switch (index)
                {
                    case 0: return killDialogue1;
                    case 1:
                    case 2: return killDialogue2;
                    case 3: return killDialogueLast;
                }
                break;
        }

        return null;
    }

    /// <summary>
    /// choice is the 1-based button number. Picks the option's target entry, switching array first
    /// when treePath is set, and shows it with ProcessDialogue(true). Action choices already taken
    /// are ignored.
    /// </summary>
    public void GoToPath(int choice)
    {
        // Repeat clicks are blocked only for entries marked actionChoices. Normal choices can be
        // picked any number of times.
        if (!pickedAction[choice-1] || !curDialogueTree[curDialogue].actionChoices)
        {
            if (curDialogueTree[curDialogue].actionChoices)
            {
                pickedAction[choice-1] = true;
            }

            // Read before the array is replaced, because the option belongs to the entry in the
            // current array.
            int path = curDialogueTree[curDialogue].choice[choice-1].path - 1;
            if (curDialogueTree[curDialogue].choice[choice-1].treePath != 0)
            {
                // Example: an option with treePath 8 and path 1 opens the eat array for the
                // current day at index 0.
                curDialogueTree = GetDialogueTree(curDialogueTree[curDialogue].choice[choice-1].treePath);
            }
            curDialogue = path;

            choiceTime = false;

            // curDialogue already holds the target, so add is true and no further step is taken.
            ProcessDialogue(true);

            for (int i = 0; i < dialogueOptions.Length; i++)
            {
                dialogueOptions[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Picks a random background colour and a new random background sprite. Every bgShapeImage gets
    /// the same sprite.
    /// </summary>
    void HandleBG()
    {
        float[] RGB = new float[3];
        float equalDistance = 0.05f;

        for (int i = 0; i < RGB.Length; i++)
        {
            if (i == 0)
            {
                RGB[i] = Random.Range(0.3f,0.65f);
            }
            else
            {
                // Green and blue are rolled again while they lie within 0.05 of red. Example: red
                // 0.5 rejects 0.52 and accepts 0.58. Green and blue are not compared with each
                // other.
                do
                {
                    RGB[i] = Random.Range(0.3f,0.65f);
                }
                while (RGB[0] < Mathf.Clamp(RGB[i] + equalDistance,0f,1f) && RGB[0] > Mathf.Clamp(RGB[i] - equalDistance,0f,1f));
            }
        }

        bgColor = new Color(RGB[0], RGB[1], RGB[2]);

        int shapeRandomizer;

        // Rolled again until the index differs from the previous one, so the same shape never
        // shows twice in a row unless randomShape was reset to 9999.
        do
        {
            shapeRandomizer = Random.Range(0,possibleBG.Length);
        }
        while (shapeRandomizer == randomShape);

        randomShape = shapeRandomizer;

        for (int i = 0; i < bgShapeImage.Length; i++)
        {
            bgShapeImage[i].sprite = possibleBG[shapeRandomizer];
        }
    }
}
