/*
 * Drives the first story as a chain of numbered scenes. Play waits one frame and starts scene 1. A
 * scene ends when a chosen character's animation completes; that calls NotifySceneOver, and 0.4 s
 * later the next scene plays. Scene 1 leads to scene 2, whose end pauses the story and starts the
 * game, and while IsStoryPaused is set any scene-over notice is ignored. EndStory waits for the
 * hero to pass the camera's MaxX, then the closing scene sets IsStoryOver and plays scene 3; scene
 * 3's scene-over notice plays scene 4, and scene 4's end completes the story.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Story1 : Story
{
    /// <summary>
    /// Set while PlayNextScene is waiting or switching, so a second scene-over notice in that
    /// window exits at once instead of advancing a scene twice.
    /// </summary>
    private bool IsPlayNextSceneCRRunning = false;

    public UnityEngine.GameObject[] KitchenStrips = new UnityEngine.GameObject[3];

    /* MonoBehaviour Functions */

    public override void Play()
    {
        base.Play();

        // The strips are shown only by the kitchen sequence in scene 2.
        foreach (GameObject go in KitchenStrips)
        {
            go.SetActive(false);
        }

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
        if (!IsPlayNextSceneCRRunning)
        {
            IsPlayNextSceneCRRunning = true;
            yield return new WaitForSeconds(0.4f);

            switch (SceneNum)
            {
                case 1:
                    PlayScene(2);
                    break;
                case 2:
                    // Set before the game starts so later scene-over notices are dropped until
                    // PlayClosingScene clears the flag.
                    IsStoryPaused = true;
                    PauseStoryAndStartGame();
                    break;
                case 3:
                    PlayScene(4);
                    break;
                case 4:
                    // Scene 4 ending finishes the story with no delay beyond the 0.4 s wait above.
                    StartCoroutine(GameManager.Instance.CompleteStoryAfter(0.0f));
                    break;
                default:
                    break;
            }

            IsPlayNextSceneCRRunning = false;
        }
    }

    public override void PlayScene(int sceneNum)
    {
        base.PlayScene(sceneNum);

        // Start x per scene number, indexed directly by sceneNum, so only 0 to 5 are valid; for
        // example, scene 2 places every character at -376.5.
        float[] startXs = new float[] { 0.0f, -57.7f, -376.5f, -57.7f, -57.7f, -57.7f };
        foreach (GameObject go in Characters)
        {
            if (go != null)
            {
                // Scene 4 keeps the positions from scene 3 so the walk carries on without a cut;
                // every character is still hidden here and only the listed ones are shown again.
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
                AudioFXManager.Instance.Play(AudioFXId.St0ry1_1);
                TurnCharactersOn(new Character[] { Character.Villager1, Character.Villager2, Character.Elephant });
                break;
            case 2:
                TurnCharactersOn(new Character[] { Character.Villager1, Character.Villager2, Character.Shambhu, Character.Shanti });
                // The kitchen insert starts 25 s into scene 2.
                StartCoroutine(PlayKitchenSceneAfter(25.0f));
                break;
            case 3:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Elephant });
                // Shambhu starts 26 units ahead of the elephant (-335 against -361), and each is
                // then given its own Move value.
                Vector3 pos = Characters[(int)Character.Shambhu].transform.position;
                Characters[(int)Character.Shambhu].transform.position = new Vector3(-335.0f, pos.y, pos.z);
                pos = Characters[(int)Character.Elephant].transform.position;
                Characters[(int)Character.Elephant].transform.position = new Vector3(-361.0f, pos.y, pos.z);
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().Move(15.0f);
                Characters[(int)Character.Elephant].GetComponent<IntroCharacter>().Move(22.0f);
                break;
            case 4:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Elephant, Character.Bag });
                // The bag is dropped at Shambhu's x, and the elephant then walks up to it and stops.
                float sX = Characters[(int)Character.Shambhu].transform.position.x;
                Vector3 tpos = Characters[(int)Character.Bag].transform.position;
                Characters[(int)Character.Bag].transform.position = new Vector3(sX, tpos.y, tpos.z);
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().StopMove();
                Characters[(int)Character.Elephant].GetComponent<IntroCharacter>().StopMoveAtXPos(Characters[(int)Character.Bag].transform.position.x);
                break;
            case 5:
                TurnCharactersOn(new Character[] { Character.Villager1, Character.Villager2, Character.Shambhu });
                break;
            default:
                break;
        }

        // The first scene sets the camera at once; later scenes wait 0.2 s.
        StartCoroutine(SetCameraAfter((sceneNum > 1) ? 0.2f : 0.0f));

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                // Only scene 3 loops its animations, and HandleCharacterAnimationCompletion has no
                // case for it.
                go.GetComponent<IntroCharacter>().PlayAnimation(SceneNum, SceneNum == 3);
            }
        }
    }

    /// <summary>
    /// Freezes the characters on screen, shows the three kitchen strips one by one two seconds
    /// apart, waits two more seconds, then resumes the characters and hides the strips, about 6 s
    /// in all after the delay.
    /// </summary>
    private IEnumerator PlayKitchenSceneAfter(float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                go.GetComponent<IntroCharacter>().PauseAnimation();
            }
        }

        AudioFXManager.Instance.Play(AudioFXId.St0ry1_9);
        KitchenStrips[0].SetActive(true);
        yield return new WaitForSeconds(2.0f);
        KitchenStrips[1].SetActive(true);
        yield return new WaitForSeconds(2.0f);
        KitchenStrips[2].SetActive(true);
        yield return new WaitForSeconds(2.0f);

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                go.GetComponent<IntroCharacter>().ResumeAnimation();
            }
        }

        foreach (GameObject go in KitchenStrips)
        {
            go.SetActive(false);
        }
    }

    public override void PlayClosingScene()
    {
        base.PlayClosingScene();
        // Clearing the pause lets the scene-over notices of scenes 3 and 4 advance the story
        // again.
        IsStoryPaused = false;
        IsStoryOver = true;
        PlayScene(3);
    }

    /// <summary>
    /// Picks, per scene, the one character whose finished animation ends that scene; completions
    /// from any other character, and any completion in scene 3, are ignored.
    /// </summary>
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
            case 4:
                if (c == Character.Shambhu)
                {
                    NotifySceneOver();
                }
                break;
            case 5:
                if (c == Character.Shambhu)
                {
                    StartCoroutine(GameManager.Instance.CompleteStoryAfter(0.0f));
                }
                break;
            default:
                break;
        }
    }

    public override void EndStory()
    {
        Hero heroScript = GameManager.Instance.HeroScript;
        // Scene 3 starts only after the hero crosses the camera's MaxX, and the hero is set to
        // stand idle first.
        StartCoroutine(heroScript.NotifyOnCrossTarget(MainCameraScript.Instance.MaxX, () =>
        {
            heroScript.StandIdle();
            PlayClosingScene();
        }));
    }
}
