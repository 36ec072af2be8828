using UnityEngine;

[System.Serializable]
public class BGShape
{
    public Sprite[] shape;
}

[System.Serializable]
public class DialogueChoice
{
    public enum choiceType
    {
        normal,
        kill,
        love
    }

    public choiceType typeOfChoice;
    public string text;
    public int path;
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

    [TextArea]
    public string text;
    public DialogueChoice[] choice;
    public bool actionChoices = false;

    public int path;
    public int aftPath;
    public int treePathDayTimeChange;
    public int treePath;

    public bool nextDay = false;
    public bool endGame = false;
    public Sprite portrait;
    public bool noPortrait = false;
    public DialogueHandler.emotion emotionType;
    public int statToChange;
    public int statChangeAmount;
    public speakerType speaker;
}
