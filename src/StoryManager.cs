/*
 * Holds the active story and the dialogue state shared by the characters. ChooseStory activates
 * the one child of the _Stories object whose ID matches, and most other calls forward to that
 * story. Dialogue playback first plays the next dialogue audio, whose index is a counter kept here
 * and mapped to an audio id by the story. It then shows each subtitle line in turn, and Update
 * clears the last line once its timer runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoryItem
{
    public string Header;
    public string Synopsis;
    public string XmlNumString;
}

public class StoryManager : MonoBehaviour
{
    private static StoryManager _Instance = null;

    private int StoryId;
    private int DialogueId;

    private Story _ActiveStory;
    public Story ActiveStory
    {
        get { return _ActiveStory; }
    }

    public bool IsStoryOver
    {
        get
        {
            return _ActiveStory.IsStoryOver;
        }
    }

    public bool IsStoryRunning
    {
        get
        {
            return _ActiveStory.IsRunning;
        }
    }

    public int DebugStoryID;

    public List<StoryItem> StoryItemList = new List<StoryItem>();

    private float DialogueClearTimer;

    public static StoryManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Found on first access and cached.
                _Instance = (StoryManager)FindObjectOfType(typeof(StoryManager));
            }
            return _Instance;
        }
    }

    /* MonoBehaviour Functions */

    void Update()
    {
        if (DialogueClearTimer > 0.0f)
        {
            DialogueClearTimer -= Time.deltaTime;
            if (DialogueClearTimer <= 0.0f)
            {
                Debug.Log("Clear dialogue");
                InGameUIManager.Instance.SetStorySubtitleText(string.Empty);
            }
        }
    }

    /* My Functions */

    public void ChooseStory(int storyId)
    {
        // Story IDs start at 1 while StoryItemList is indexed from 0, so story 1 reads entry 0.
        StoryId = storyId - 1;
        Transform tr = GameObject.Find("_Stories").transform;
        // Every child must have a Story component; if no child matches, _ActiveStory keeps its
        // earlier value.
        foreach (Transform c in tr)
        {
            Story s = c.GetComponent<Story>();
            if (s.ID == storyId)
            {
                _ActiveStory = s;
                s.gameObject.SetActive(true);
            }
            else
            {
                s.gameObject.SetActive(false);
            }
        }
        _ActiveStory.Init();
    }

    public void DisableStoryElements()
    {
        _ActiveStory.DisableStoryElements();
    }

    public List<int> GetCurrentStoryXmlNumList()
    {
        List<string> xmlNumStrings = Utils.StringToStringList(StoryItemList[StoryId].XmlNumString);
        List<int> xmlNumList = new List<int>();
        foreach (string xStr in xmlNumStrings)
        {
            // int.Parse throws a FormatException on any entry that is not a number.
            xmlNumList.Add(int.Parse(xStr));
        }
        return xmlNumList;
    }

    public void ResetDialogueAudio()
    {
        DialogueId = 0;
    }

    public AudioFXId NextDialogueAudioID()
    {
        // The story receives the number of lines requested since the last reset, and then the
        // count goes up; the first request after a reset passes 0.
        AudioFXId id = _ActiveStory.NextDialogueAudioID(DialogueId);
        DialogueId++;
        return id;
    }

    public void ResetDialogueID()
    {
        DialogueId = 0;
    }

    public void PlayClosingScene()
    {
        _ActiveStory.PlayClosingScene();
    }

    public void SkipStory()
    {
        _ActiveStory.SkipStory();
    }

    public void EndStory()
    {
        // Reactivated because the story's coroutines cannot start on an inactive object.
        if (!_ActiveStory.gameObject.activeSelf)
        {
            _ActiveStory.gameObject.SetActive(true);
        }
        _ActiveStory.EndStory();
    }

    public bool ActivateCharacter(Story.Character chr, Vector3 pos)
    {
        bool result = false;
        // Returns false when no story has been chosen.
        if (_ActiveStory)
        {
            result = _ActiveStory.ActivateCharacter(chr, pos);
        }
        return result;
    }

    /* Co-Routines */

    public IEnumerator UpdateDialogue(List<string> stringList, List<float> durationList)
    {
        AudioFXManager.Instance.Play(NextDialogueAudioID());
        // Cancels a pending clear from the previous dialogue so it cannot blank these lines.
        DialogueClearTimer = 0.0f;
        for (int i = 0; i < stringList.Count; i++)
        {
            string dialogueStr = stringList[i];
            InGameUIManager.Instance.SetStorySubtitleText(dialogueStr);
            // Each line stays at least 2 s, and durationList must be at least as long as
            // stringList. With durations 1.5 and 3, the first line shows for 2 s and the second
            // for 3 s.
            float delay = Mathf.Max(2.0f, durationList[i]);
            if (i < stringList.Count - 1)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                // The last line is not waited on: Update clears it after delay, so the coroutine
                // returns as soon as the last line appears.
                DialogueClearTimer = delay;
            }
        }
    }
}
