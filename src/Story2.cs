/*
 * Plays scene 1 one frame after Play. When Villager1's animation finishes, PlayNextScene waits 0.4
 * s, sets IsStoryPaused and hands control to the game. Awake, ActivateCharacter and
 * DisableStoryElements show and hide the ghost directly. PlayCharacterAnimation lets other code
 * place and animate a single character at a given point. When the story ends, the closing step
 * only sets the flags, and completion follows straight after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Episode 2: a single opening scene, then the level, which ends the story once the hero is past
/// the view; the ghost is deployed on request.
/// </summary>
public class Story2 : Story
{
    public Ghost GhostCharacter;

    /* MonoBehaviour Functions */

    void Awake()
    {
        // Kept hidden until ActivateCharacter asks for it.
        GhostCharacter.gameObject.SetActive(false);
    }

    public override void Play()
    {
        base.Play();

        StartCoroutine(PlayFirstScene());
    }

    public override void NotifySceneOver()
    {
        if (!IsStoryPaused)
        {
            StartCoroutine(PlayNextScene());
        }
    }

    /* My Functions */

    private IEnumerator PlayFirstScene()
    {
        yield return null;
        PlayScene(1);
    }

    private IEnumerator PlayNextScene()
    {
        yield return new WaitForSeconds(0.4f);
        switch (SceneNum)
        {
            case 1:
                IsStoryPaused = true;
                PauseStoryAndStartGame();
                break;
            default:
                break;
        }
    }

    public override void PlayScene(int sceneNum)
    {
        base.PlayScene(sceneNum);

        // Indexed by sceneNum, so only 0 to 4 are valid; scene 1 puts every character at -47.7.
        float[] startXs = new float[] { 0.0f, -47.7f, -376.5f, -57.7f, -57.7f };
        foreach (GameObject go in Characters)
        {
            if (go != null)
            {
                if (sceneNum != 4)
                {
                    go.transform.position = new Vector3(startXs[sceneNum], go.transform.position.y, go.transform.position.z);
                    PlaySceneCut();
                }
                go.SetActive(false);
            }
        }

        switch (SceneNum)
        {
            case 1:
                TurnCharactersOn(new Character[] { Character.Villager1, Character.Villager2, Character.Shambhu, Character.Car, Character.Lightning });
                break;
            default:
                break;
        }

        // The first scene sets the camera at once; later scenes wait 0.1 s.
        StartCoroutine(SetCameraAfter((sceneNum > 1) ? 0.1f : 0.0f));

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                go.GetComponent<IntroCharacter>().PlayAnimation(SceneNum, SceneNum == 2);
            }
        }
    }

    public override void PlayClosingScene()
    {
        base.PlayClosingScene();
        // Clears the pause and marks the story over; no closing scene is played here.
        IsStoryPaused = false;
        IsStoryOver = true;
    }

    public override void HandleCharacterAnimationCompletion(Character c)
    {
        switch (SceneNum)
        {
            case 1:
                if (c == Character.Villager1)
                {
                    NotifySceneOver();
                }
                break;
            case 2:
            default:
                break;
        }
    }

    /// <summary>
    /// Only Ghost is handled: it is shown and deployed at pos with the hero's transform passed
    /// along. Any other character returns false and changes nothing.
    /// </summary>
    public override bool ActivateCharacter(Story.Character chr, Vector3 pos)
    {
        if (chr == Character.Ghost)
        {
            GhostCharacter.gameObject.SetActive(true);
            GhostCharacter.Deploy(pos, GameManager.Instance.HeroTransform);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Turns on the one character, moves it to pos and plays its animation for the given sceneNum,
    /// whatever the current SceneNum is.
    /// </summary>
    public override void PlayCharacterAnimation(Character chr, int sceneNum, Vector3 pos, bool loop)
    {
        TurnCharactersOn(new Character[] { chr });
        Characters[(int)chr].transform.position = pos;
        Characters[(int)chr].GetComponent<IntroCharacter>().PlayAnimation(sceneNum, loop);
    }

    public override void DisableStoryElements()
    {
        base.DisableStoryElements();
        // The ghost is not in Characters, so it has to be hidden here.
        GhostCharacter.gameObject.SetActive(false);
    }

    public override void EndStory()
    {
        Hero heroScript = GameManager.Instance.HeroScript;
        // With no closing scene, the story completes once the hero is past the view.
        StartCoroutine(heroScript.NotifyOnCrossTarget(MainCameraScript.Instance.MaxX, () =>
        {
            heroScript.StandIdle();
            PlayClosingScene();
            StartCoroutine(GameManager.Instance.CompleteStoryAfter(0.0f));
        }));
    }
}
