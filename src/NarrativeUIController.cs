/*
 * Shows an Ink story as a scrolling conversation on a UI screen. PushRoutine reads the narrative
 * id from the screen info and passes it to StartNarrative. StartNarrative loads the script into
 * the NarrativeEngine on this object and starts the NarrativeUpdate coroutine. That loop advances
 * the story and renders each line through RenderTextItem, which builds a bubble and then scrolls
 * with ScrollToBottom. When the story waits for a choice, the loop builds buttons whose callback
 * SelectedChoice picks an option and clears choicesGameObject, so the next choice point can build
 * new buttons. When the story finishes, the post-narrative routine runs and the screen closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using MisaFen;
using TMPro;

public class NarrativeUIController : UIScreen
{
    public const string PRREFAB_NAME = "all_narrative";
    public const string KEY_NARRATIVE_ID = "narrative_id";

    [Header("Narrative UI")]
    private NarrativeEngine narrativeEngine;
    public GameObject Content;
    private GameObject choicesGameObject = null;
    private NarrativeTextController currentTextController;
    private NarrativeChoiceController currentChoiceController;
    private NarrativeActors narrativeActors;
    public ScrollRect Scroller;

    [Header("Text Prefabs")]
    public GameObject DialogueLeftPrefab;
    public GameObject DialogueRightPrefab;
    public GameObject DialogueActionPrefab;

    [Header("Choice Prefabs")]
    public GameObject TwoChoicePrefab;
    public GameObject OneChoicePrefab;
    public GameObject ChoiceMadePrefab;

    [Header("Stage Prefabs")]
    public GameObject NarrativeActorsPrefab;
    public GameObject NarrativeActorsParent;

    [Header("Formatting Prefabs")]
    public GameObject EmptySpacePrefab;

    [InkOverride]
    public float TextCharacterSpeed = 20.0f; // Speed in characters per second.
    [InkOverride]
    public float SentenceWaitTime = 1.5f;
    [InkOverride]
    public bool InstantText = true;
    [InkOverride]
    public float ScrollerVelocity = 500.0f;

    /// <summary>
    /// Portrait sprites per character name and state, exposed through PortraitSprites for other
    /// components to read and fill.
    /// </summary>
    private Dictionary<string, Dictionary<CharacterState, Sprite>> portraitSprites = new Dictionary<string, Dictionary<CharacterState, Sprite>>();

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        narrativeEngine = GetComponent<NarrativeEngine>();

        // Without an actors prefab, narrativeActors stays null and RenderTextItem skips focusing a
        // speaker.
        if (NarrativeActorsPrefab != null)
        {
            GameObject actors = Instantiate(NarrativeActorsPrefab, NarrativeActorsParent.transform) as GameObject;

            if (actors != null)
            {
                narrativeActors = actors.GetComponent<NarrativeActors>();
            }
        }
    }

    public bool ChoicesDisplayed
    {
        get
        {
            // NarrativeUpdate checks this so it builds only one set of choice buttons while the
            // story waits; SelectedChoice clears the reference.
            return choicesGameObject != null;
        }
    }

    public NarrativeActors NarrativeActors
    {
        get
        {
            return narrativeActors;
        }
    }

    public Dictionary<string, Dictionary<CharacterState, Sprite>> PortraitSprites
    {
        get
        {
            return portraitSprites;
        }
    }

    public override void Setup()
    {
    }

    public override IEnumerator PushRoutine(ScreenInfo info)
    {
        // The narrative starts before the base push routine is returned, so the story is loaded
        // while the screen is still being pushed.
        string narrativeScript = info.TryGet<string>(KEY_NARRATIVE_ID);
        StartNarrative(narrativeScript);

        return base.PushRoutine(info);
    }

    public void StartNarrative(string jsonFilename)
    {
        NarrativeScriptData scriptData = NarrativeScriptDataManager.Instance.GetData(jsonFilename);
        // With no script data, or no engine at 195, no coroutine starts, so nothing else will
        // close the screen.
        if (scriptData == null)
        {
            return;
        }

        if (narrativeEngine != null)
        {
            narrativeEngine.LoadNarrative(scriptData);
            // The overrides are applied after loading, and this controller is handed over so the
            // fields marked InkOverride can take part. The function binding reads
            // narrativeEngine.Story, so it also follows the load.
            narrativeEngine.ApplyInkOverrides(this);

            NarrativeController.Instance.BindExternalFunctions(narrativeEngine.Story);

            StartCoroutine(NarrativeUpdate());
        }
    }

    public bool HasNarrativeFinished()
    {
        // With no engine there is nothing to run, so the narrative counts as finished.
        if (narrativeEngine == null)
        {
            return true;
        }

        return narrativeEngine.HasFinished;
    }

    private IEnumerator RenderTextItem()
    {
        string characterName = narrativeEngine.CharacterName;
        string text = narrativeEngine.LocalizedText; // This is the translated version of the text.

        GameObject textItem = null;
        // The prefab is chosen in priority order: a choice the player just made, then action text,
        // then dialogue. Dialogue goes on the right if the speaker is in the roster and on the
        // left otherwise. JustMadeChoice is reset here so that only the first line after a choice
        // uses the choice-made bubble.
        if (narrativeEngine.JustMadeChoice)
        {
            textItem = Instantiate(ChoiceMadePrefab, Content.transform);
            narrativeEngine.JustMadeChoice = false;
        }
        else if (narrativeEngine.IsActionText)
        {
            textItem = Instantiate(DialogueActionPrefab, Content.transform);
        }
        else
        {
            bool rightSide = NarrativeController.Instance.CharacterInRoster(characterName);

            if (rightSide)
            {
                textItem = Instantiate(DialogueRightPrefab, Content.transform);
            }
            else
            {
                textItem = Instantiate(DialogueLeftPrefab, Content.transform);
            }
        }

        textItem.SetActive(true);
        // The spacer is resized after the new item is active, because only active children are
        // counted in its height.
        AdjustEmptySpace();

        currentTextController = textItem.GetComponent<NarrativeTextController>();
        if (currentTextController == null)
        {
            DebugUtils.LogErrorFormat("No text controller component in the text item.");
        }

        currentTextController.SetNamePortrait(this, characterName, CharacterState.Normal);

        if (narrativeActors != null)
        {
            narrativeActors.FocusCharacter(characterName);
        }

        if (InstantText == false)
        {
            var characters = text.ToCharArray();
            // Typewriter mode: at 20 characters per second each character waits 0.05 s, so a
            // 40-character line takes 2 s to appear.
            float waitFor = 1.0f / TextCharacterSpeed;
            currentTextController.SetText(string.Empty);

            // The view scrolls once, before typing starts, so that the empty bubble is visible
            // while it fills.
            yield return StartCoroutine(ScrollToBottom());

            var sb = new System.Text.StringBuilder();
            foreach (var character in characters)
            {
                sb.Append(character);
                currentTextController.SetText(sb.ToString());

                yield return new WaitForSeconds(waitFor);
            }
        }
        else
        {
            currentTextController.SetText(text);
        }

        yield return null;
    }

    private void AdjustEmptySpace()
    {
        // Keeps the content at least as tall as the scroll view by giving the leftover height to
        // the EmptySpace child and placing it last. Each active non-spacer child counts its
        // LayoutElement.minHeight plus the top padding, bottom padding and spacing. Example: a
        // view 800 high with two children of minHeight 100, padding 10 + 10 and spacing 5 uses 2 ×
        // 125 = 250, so the spacer's preferredHeight becomes 550.
        GameObject emptySpace = Content.FindInChildren("EmptySpace");

        if (emptySpace != null)
        {
            // Total up everything's height.
            float heightTotal = 0.0f;
            for (int i = 0; i < Content.transform.childCount; ++i)
            {
                GameObject childObj = Content.transform.GetChild(i).gameObject;

                if (childObj != emptySpace)
                {
                    if (childObj.activeInHierarchy == false)
                        continue;

                    LayoutElement layout = childObj.GetComponent<LayoutElement>();
                    VerticalLayoutGroup group = Content.GetComponent<VerticalLayoutGroup>();

                    heightTotal += layout.minHeight;
                    heightTotal += (group.padding.top + group.padding.bottom + group.spacing);
                }
            }

            RectTransform scrollerRect = Scroller.gameObject.GetComponent<RectTransform>();
            float empty = scrollerRect.GetHeight() - heightTotal;
            // When the items already fill the view, the spacer is hidden instead of being given a
            // zero or negative height.
            if (empty <= 0.0f)
            {
                emptySpace.SetActive(false);
            }
            else
            {
                LayoutElement emptyLayout = emptySpace.GetComponent<LayoutElement>();
                emptySpace.transform.SetAsLastSibling();
                emptyLayout.preferredHeight = empty;
                emptySpace.SetActive(true);
            }
        }
    }

    private IEnumerator ScrollToBottom()
    {
        // Yield two frames... 
        Canvas.ForceUpdateCanvases();

        // The layout gets a frame to rebuild before the scroller is pushed, so the push acts on
        // the new content height.
        yield return null;

        if (Scroller != null)
        {
            // A positive y velocity lets the ScrollRect's inertia carry the content toward the
            // newest item instead of jumping there.
            Scroller.velocity = new Vector2(0.0f, ScrollerVelocity); // Moving up.
        }

        Canvas.ForceUpdateCanvases();
        yield return null;
    }

    private IEnumerator NarrativeUpdate()
    {
        // Each pass either starts the story, on the first pass, or continues it, and then renders
        // a line or shows choices. Tags from the last choice are run first at every pass.
        while (narrativeEngine.HasFinished == false)
        {
            narrativeEngine.ExecuteLastChoiceTags();

            bool canContinue = false;
            if (narrativeEngine.HasStarted == false)
            {
                canContinue = narrativeEngine.StartNarrative();
            }
            else
            {
                canContinue = narrativeEngine.Continue();
            }

            if (canContinue)
            {
                // Some comment lines can be processed as nothing. 
                if (narrativeEngine.LocalizedText == string.Empty)
                {
                    // This continue skips the one-frame yield at the end of the loop, so
                    // consecutive empty lines are used up in the same frame.
                    continue;
                }

                narrativeEngine.ExecuteNarrativeTags();

                yield return StartCoroutine(RenderTextItem());
                yield return StartCoroutine(ScrollToBottom());

                // The reading pause scales with length at 20 characters per second but is never
                // shorter than SentenceWaitTime. With the default of 1.5 s, a 60-character line
                // waits 3 s and a 10-character line waits 1.5 s.
                float waitTime = Mathf.Max(narrativeEngine.LocalizedText.Length / 20.0f, SentenceWaitTime);
                yield return new WaitForSeconds(waitTime);
            }
            else if (ChoicesDisplayed == false && narrativeEngine.WaitingForChoice)
            {
                // Exactly two choices use the two-button prefab, and any other count uses the
                // one-choice prefab. Every choice is then added to the controller.
                List<string> choices = narrativeEngine.LocalizedChoices;
                if (choices.Count == 2)
                {
                    choicesGameObject = Instantiate(TwoChoicePrefab, Content.transform);
                }
                else
                {
                    choicesGameObject = Instantiate(OneChoicePrefab, Content.transform);
                }

                choicesGameObject.SetActive(true);
                AdjustEmptySpace();

                currentChoiceController = choicesGameObject.GetComponent<NarrativeChoiceController>();

                foreach (var choice in narrativeEngine.LocalizedChoices)
                {
                    currentChoiceController.AddChoice(choice, SelectedChoice);
                }

                // Wait a minimal amount of time for the old buttons to be destroyed.
                yield return new WaitForSeconds(.001f);
                yield return StartCoroutine(ScrollToBottom());
            }

            yield return null;
        }

        // Tags from a final choice are run once more, because the loop exits before its next pass
        // could run them.
        narrativeEngine.ExecuteLastChoiceTags();
        yield return StartCoroutine(NarrativeController.Instance.OnPostNarrative());

        CloseScreen();
    }

    private void SelectedChoice(int choiceIndex, Button button)
    {
        var lornetiaText = button.transform.GetComponentInChildren<LORNETIATextMeshProUGUI>();
        narrativeEngine.ChooseOption(choiceIndex);

        // Clearing this makes ChoicesDisplayed false, so the next time the engine waits for a
        // choice, new buttons are built.
        choicesGameObject = null;
    }
}
