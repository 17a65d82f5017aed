using UnityEngine;

/// <summary>
/// Stops the hero that touches it for TimeLimit seconds and plays its group tutorial, unless
/// tutorials are off.
/// </summary>
public class HeroStopPoint : MonoBehaviour
{
    public float TimeLimit;
    public Tutorial.ID TutorialID = Tutorial.ID.Invalid;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            GameManager.Instance.PauseHeroForTutorial();
            if (!GameManager.Instance.IsTutorialDisabled())
                Tutorial.Instance.TryToPlay(TutorialID, true);
            GameManager.Instance.ResumeHeroAfterTutorial(TimeLimit);
        }
    }
}
