using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the story episodes: the cast, the scene being played, the camera and sound helpers, and
/// the hand-over to the run of the story's levels.
/// </summary>
public class Story : MonoBehaviour
{
    /// <summary>
    /// The value is the character's index in Characters.
    /// </summary>
    public enum Character
    {
        Shambhu = 0,
        Elephant = 1,
        Villager1 = 2,
        Villager2 = 3,
        Bag = 4,
        Shanti = 5,
        Lightning = 6,
        Car = 7,
        CarDoor = 8,
        Rhino = 9,
        Shambhu2 = 10,
        Mud = 11,
        Ghost = 12,
        Tree1 = 13,
        Tree2 = 14,
        Tiger = 15
    }

    public int ID;

    /// <summary>
    /// Indexed by Character; a slot the episode does not use stays empty.
    /// </summary>
    public GameObject[] Characters = new GameObject[16];

    /// <summary>
    /// The episode's dialogue audio, in the order the dialogues are spoken.
    /// </summary>
    public List<AudioFXId> DialogueAudioList = new List<AudioFXId>();

    private int _SceneNum = 0;
    protected int SceneNum
    {
        get { return _SceneNum; }
    }

    protected bool IsStoryPaused = false;

    private bool _IsStoryOver = false;
    public bool IsStoryOver
    {
        get { return _IsStoryOver; }
        protected set { _IsStoryOver = value; }
    }

    /// <summary>
    /// True while the episode's scenes are on screen, not while its level is played.
    /// </summary>
    private bool _IsRunning = false;
    public bool IsRunning
    {
        get { return _IsRunning; }
    }

    private float CameraBaseY;

    public virtual void Init()
    {
        _SceneNum = 0;
        IsStoryPaused = false;
        _IsStoryOver = false;
        _IsRunning = false;
        CameraBaseY = MainCameraScript.Instance.transform.position.y;
        foreach (GameObject go in Characters)
        {
            if (go != null)
                go.SetActive(false);
        }
    }

    /// <summary>
    /// The story starts: its speakers begin their dialogue again from the first line.
    /// </summary>
    public virtual void Play()
    {
        _IsRunning = true;
        StoryManager.Instance.ResetDialogueAudio();
        foreach (GameObject go in Characters)
        {
            StoryCharDialogueController dialogue = go != null ? go.GetComponent<StoryCharDialogueController>() : null;
            if (dialogue != null)
                dialogue.ResetDialogue();
        }
        MainCameraScript.Instance.SetTarget(null, 0f, 0f);
    }

    public virtual void PlayScene(int sceneNum)
    {
        _SceneNum = sceneNum;
    }

    public virtual void NotifySceneOver()
    {
    }

    /// <summary>
    /// A cut to a new scene: the characters stop where they are.
    /// </summary>
    protected void PlaySceneCut()
    {
        StopMovingCharacters();
    }

    protected void TurnCharactersOn(Character[] chars)
    {
        foreach (Character c in chars)
        {
            Characters[(int)c].SetActive(true);
        }
    }

    /// <summary>
    /// After the delay the camera stops following and looks at the scene's cast, offset up by
    /// offset.
    /// </summary>
    protected IEnumerator SetCameraAfter(float delay, float offset = 0f)
    {
        yield return new WaitForSeconds(delay);

        float sumX = 0f;
        int count = 0;
        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                sumX += go.transform.position.x;
                count++;
            }
        }
        MainCameraScript cam = MainCameraScript.Instance;
        cam.SetTarget(null, 0f, 0f);
        if (count > 0)
            cam.SetPosition(sumX / count);
        Vector3 p = cam.transform.position;
        cam.transform.position = new Vector3(p.x, CameraBaseY + offset, p.z);
    }

    /// <summary>
    /// The cast is put away and the run of the story's levels starts.
    /// </summary>
    protected void PauseStoryAndStartGame()
    {
        DisableStoryElements();
        GameManager.Instance.PauseStoryAndStartGame();
    }

    public virtual void PlayClosingScene()
    {
        _IsRunning = true;
    }

    public virtual void HandleCharacterAnimationCompletion(Character c)
    {
    }

    public virtual void EndStory()
    {
    }

    /// <summary>
    /// Skips the opening scenes to the run, or the closing scenes to the end.
    /// </summary>
    public virtual void SkipStory()
    {
        if (IsStoryOver)
        {
            StartCoroutine(GameManager.Instance.CompleteStoryAfter(0f));
        }
        else if (!IsStoryPaused && _IsRunning)
        {
            IsStoryPaused = true;
            PauseStoryAndStartGame();
        }
    }

    public virtual bool ActivateCharacter(Character chr, Vector3 pos)
    {
        return false;
    }

    public virtual void PlayCharacterAnimation(Character chr, int sceneNum, Vector3 pos, bool loop)
    {
    }

    public virtual void NotifyDialogueUpdate(Character chr, int dialId)
    {
    }

    public virtual AudioFXId NextDialogueAudioID(int dialogueId)
    {
        return dialogueId < DialogueAudioList.Count ? DialogueAudioList[dialogueId] : AudioFXId.None;
    }

    /// <summary>
    /// The characters on screen stop moving and hold their animation.
    /// </summary>
    protected void StopCharacters()
    {
        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                go.GetComponent<IntroCharacter>().StopMove();
                go.GetComponent<IntroCharacter>().PauseAnimation();
            }
        }
    }

    protected void StopMovingCharacters()
    {
        foreach (GameObject go in Characters)
        {
            if (go != null)
                go.GetComponent<IntroCharacter>().StopMove();
        }
    }

    protected IEnumerator PlaySFXAfter(string sfxName, float delay)
    {
        yield return new WaitForSeconds(delay);
        WWisePlayer.Instance.PostSoundEvent(gameObject, sfxName, false);
    }

    /// <summary>
    /// After the delay the camera moves by the vector, covering speed of the way each second.
    /// </summary>
    protected IEnumerator MoveCameraBy(Vector3 by, float speed, float delay)
    {
        yield return new WaitForSeconds(delay);

        Transform camT = MainCameraScript.Instance.transform;
        Vector3 startPos = camT.position;
        float t = 0f;
        while (t < 1f)
        {
            t = Mathf.Min(1f, t + speed * Time.deltaTime);
            camT.position = Vector3.Lerp(startPos, startPos + by, t);
            yield return null;
        }
    }

    /// <summary>
    /// The cast is hidden, the scenes' timers stop, the subtitle is cleared and the camera is back
    /// at its base height.
    /// </summary>
    public virtual void DisableStoryElements()
    {
        StopAllCoroutines();
        foreach (GameObject go in Characters)
        {
            if (go != null)
                go.SetActive(false);
        }
        _IsRunning = false;
        InGameUIManager.Instance.SetStorySubtitleText(string.Empty);
        Vector3 p = MainCameraScript.Instance.transform.position;
        MainCameraScript.Instance.transform.position = new Vector3(p.x, CameraBaseY, p.z);
    }
}
