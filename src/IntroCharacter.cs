using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// A character of a story's scenes: it walks, and plays its Spine animation for each scene.
/// </summary>
public class IntroCharacter : MonoBehaviour
{
    public Story.Character CharacterID;

    /// <summary>
    /// The character's animation in each scene, indexed by scene number.
    /// </summary>
    [SpineAnimation]
    public string[] SceneAnimations = new string[0];

    private SkeletonAnimation SA;
    private float MoveSpeed;
    private bool IsMoving = false;
    private bool HasStopX = false;
    private float StopX;

    void Awake()
    {
        SA = GetComponent<SkeletonAnimation>();
        SA.state.Complete += OnAnimationComplete;
    }

    void Update()
    {
        if (IsMoving)
        {
            Vector3 pos = transform.position;
            pos.x += MoveSpeed * Time.deltaTime;
            // The stop position is reached when the character gets to it from either side.
            if (HasStopX && (MoveSpeed > 0f ? pos.x >= StopX : pos.x <= StopX))
            {
                pos.x = StopX;
                StopMove();
            }
            transform.position = pos;
        }
    }

    /// <summary>
    /// Moves on at speed (units per second, negative to the left) until stopped.
    /// </summary>
    public void Move(float speed)
    {
        MoveSpeed = speed;
        IsMoving = true;
        HasStopX = false;
    }

    public void StopMove()
    {
        IsMoving = false;
        HasStopX = false;
    }

    public void StopMoveAtXPos(float x)
    {
        StopX = x;
        HasStopX = true;
    }

    public void PlayAnimation(int sceneNum, bool loop)
    {
        SA.timeScale = 1f;
        SA.state.SetAnimation(0, SceneAnimations[sceneNum], loop);
    }

    public void PauseAnimation()
    {
        SA.timeScale = 0f;
    }

    public void ResumeAnimation()
    {
        SA.timeScale = 1f;
    }

    public void NotifyDialogueUpdate(int dialogueId)
    {
        StoryManager.Instance.ActiveStory.NotifyDialogueUpdate(CharacterID, dialogueId);
    }

    void OnAnimationComplete(TrackEntry trackEntry)
    {
        StoryManager.Instance.ActiveStory.HandleCharacterAnimationCompletion(CharacterID);
    }
}
