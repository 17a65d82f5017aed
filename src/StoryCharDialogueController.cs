/*
 * Steps a character through its dialogue entries, one entry per showing of its chat_pointer child.
 * The updater waits for the pointer's PolygonCollider2D to be enabled, starts the subtitles for
 * the current entry, waits for the collider to be disabled, then moves to the next entry. It reads
 * EndDialogueList once the active story is over and DialogueList before that, and it stops when
 * the index runs past the chosen list. The index is saved in PlayerPrefs on disable and read back
 * on enable, so hiding the character resumes where it left off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryCharDialogueController : MonoBehaviour
{
    private PolygonCollider2D PolygonCollider;

    private int DialogueId;

    private bool isCRRunning;

    public List<Dialogue> DialogueList = new List<Dialogue>();
    public List<Dialogue> EndDialogueList = new List<Dialogue>();

    private string IdStr = string.Empty;

    private void Awake()
    {
        // IdStr is set nowhere else, so each Awake makes a new GUID key and starts progress at 0;
        // saved progress lasts only for this object's lifetime.
        IdStr = (IdStr == string.Empty) ? System.Guid.NewGuid().ToString() : IdStr;
        PlayerPrefs.SetInt(IdStr + "_did", 0);
    }

    private void OnEnable()
    {
        // StopAllCoroutines in OnDisable can leave the flag set, so it is cleared before the
        // updater restarts.
        isCRRunning = false;
        DialogueId = PlayerPrefs.GetInt(IdStr + "_did", 0);
        StartCoroutine("DialogueUpdater");
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        PlayerPrefs.SetInt(IdStr + "_did", DialogueId);
        PlayerPrefs.Save();
    }

    private IEnumerator DialogueUpdater()
    {
        if (!isCRRunning)
        {
            isCRRunning = true;
            // Looked up once per run; if the chat_pointer child is missing, the updater stops with
            // an exception.
            PolygonCollider2D pCol = transform.Find("chat_pointer").GetComponent<PolygonCollider2D>();
            yield return new WaitForSeconds(0.2f);
            while (true)
            {
                bool dialogueOver = false;
                if (StoryManager.Instance.ActiveStory.IsStoryOver)
                {
                    if (DialogueId >= EndDialogueList.Count)
                    {
                        dialogueOver = true;
                    }
                }
                else
                {
                    if (DialogueId >= DialogueList.Count)
                    {
                        dialogueOver = true;
                    }
                }
                if (dialogueOver)
                {
                    break;
                }

                while (true)
                {
                    yield return null;
                    if (pCol && pCol.enabled)
                    {
                        break;
                    }
                }

                StartCoroutine(UpdateDialogue());
                while (true)
                {
                    yield return null;
                    if (pCol && !pCol.enabled)
                    {
                        break;
                    }
                }

                DialogueId++;
            }
            isCRRunning = false;
        }
    }

    public void ResetDialogue()
    {
        // This does not restart an updater that has finished; that needs the object to be enabled
        // again.
        DialogueId = 0;
        PlayerPrefs.SetInt(IdStr + "_did", DialogueId);
        PlayerPrefs.Save();
    }

    private IEnumerator UpdateDialogue()
    {
        bool isStoryOver = StoryManager.Instance.ActiveStory.IsStoryOver;
        // The pointer may hide and move DialogueId on before the subtitles end, so the line
        // played is kept for the notice.
        int dialogueId = DialogueId;
        List<string> stringList = isStoryOver ? EndDialogueList[DialogueId].StringsList : DialogueList[DialogueId].StringsList;
        List<float> durationList = isStoryOver ? EndDialogueList[DialogueId].DurationList : DialogueList[DialogueId].DurationList;
        yield return StartCoroutine(StoryManager.Instance.UpdateDialogue(stringList, durationList));
        GetComponent<IntroCharacter>().NotifyDialogueUpdate(dialogueId);
    }
}
