/*
 * Plays an opening in which the group moves while the camera follows the car. The hand-over to the
 * game comes partway through the dialogue rather than when an animation ends. When dialogue audio
 * 4 is requested, the characters stop, the rhino later runs off, and 8 s after that request the
 * story pauses and the game starts. After the game, EndStory waits for the hero to pass the
 * camera's MaxX, and the closing scene plays scene 2, a looping walk of Shambhu and the rhino. A
 * scene-over notice in scene 2 plays scene 3, and Shambhu2's animation ending in scene 3 completes
 * the story.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Story3 : Story
{
    /// <summary>
    /// Set during PlayNextScene's 0.4 s wait and switch, so overlapping notices advance at most one
    /// scene.
    /// </summary>
    private bool IsPlayNextSceneCRRunning = false;

    /* MonoBehaviour Functions */

    void Awake()
    {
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
        if (!IsPlayNextSceneCRRunning)
        {
            IsPlayNextSceneCRRunning = true;
            yield return new WaitForSeconds(0.4f);

            switch (SceneNum)
            {
                // Scene 1 does not move on here; it ends through NextDialogueAudioID.
                case 1:
                    break;
                case 2:
                    PlayScene(3);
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

        // Start x per scene, indexed by sceneNum; scenes 1 and 2 start every character at -57.7
        // before the switch moves some of them.
        float[] startXs = new float[] { 0.0f, -57.7f, -57.7f, -335.0f };
        bool usePredefinedCameraPos = false;
        foreach (GameObject go in Characters)
        {
            if (go != null)
            {
                if (sceneNum != 3)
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
                TurnCharactersOn(new Character[] { Character.Villager1, Character.Shambhu, Character.Shanti, Character.Car, Character.Rhino });
                float distToTravel = -10.0f;
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.Shanti].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.Car].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.Villager1].GetComponent<IntroCharacter>().Move(distToTravel);
                Vector3 tpos = Characters[(int)Character.Rhino].transform.position;
                // The rhino starts 240 units left of where the position loop put it, for example
                // at -297.7 from -57.7.
                Characters[(int)Character.Rhino].transform.position = new Vector3(tpos.x - 240.0f, tpos.y, tpos.z);

                float offset = -10.0f;
                // Camera snaps to the car plus offset, then follows it, so the default
                // camera setup is skipped.
                MainCameraScript.Instance.SetPosition(Characters[(int)Character.Car].transform.position.x + offset);
                MainCameraScript.Instance.SetTarget(Characters[(int)Character.Car].transform, 0.05f, offset);
                usePredefinedCameraPos = true;
                break;
            case 2:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Rhino });
                Vector3 pos = Characters[(int)Character.Shambhu].transform.position;
                Characters[(int)Character.Shambhu].transform.position = new Vector3(-335.0f, pos.y, pos.z);
                pos = Characters[(int)Character.Rhino].transform.position;
                Characters[(int)Character.Rhino].transform.position = new Vector3(-361.0f, pos.y, pos.z);
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().Move(15.0f);
                Characters[(int)Character.Rhino].GetComponent<IntroCharacter>().Move(20.0f);
                break;
            case 3:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Rhino, Character.Shambhu2, Character.Mud });
                // tp is Shambhu's position as scene 2 left it, because scene 3 skips the position
                // reset. The rhino stops at its x, the mud takes its x and z but keeps its own y,
                // and Shambhu2 takes the position exactly.
                Vector3 tp = Characters[(int)Character.Shambhu].transform.position;
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().StopMove();
                Characters[(int)Character.Rhino].GetComponent<IntroCharacter>().StopMoveAtXPos(tp.x);
                Characters[(int)Character.Mud].transform.position = new Vector3(tp.x, Characters[(int)Character.Mud].transform.position.y, tp.z);
                Characters[(int)Character.Shambhu2].transform.position = tp;
                break;
            default:
                break;
        }

        if (!usePredefinedCameraPos)
        {
            // Later scenes wait 0.1 s before setting the camera.
            StartCoroutine(SetCameraAfter((sceneNum > 1) ? 0.1f : 0.0f));
        }

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                // Only scene 2, the walk, loops its animations.
                go.GetComponent<IntroCharacter>().PlayAnimation(SceneNum, SceneNum == 2);
            }
        }
    }

    public override void PlayClosingScene()
    {
        base.PlayClosingScene();
        IsStoryPaused = false;
        IsStoryOver = true;
        // Clearing the pause lets scene 2's scene-over notice reach PlayNextScene and start scene
        // 3.
        PlayScene(2);
    }

    /// <summary>
    /// Only Shambhu2 finishing in scene 3 has an effect: the story completes with no delay.
    /// </summary>
    public override void HandleCharacterAnimationCompletion(Character c)
    {
        switch (SceneNum)
        {
            case 3:
                if (c == Character.Shambhu2)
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
        StartCoroutine(heroScript.NotifyOnCrossTarget(MainCameraScript.Instance.MaxX, () =>
        {
            heroScript.StandIdle();
            PlayClosingScene();
        }));
    }

    /// <summary>
    /// StoryManager's dialogue counter starts at 0, so id 4 is the fifth line requested since the
    /// last reset. At that line the characters stop and the timed hand-over to the game begins,
    /// while the base class still picks the audio.
    /// </summary>
    public override AudioFXId NextDialogueAudioID(int dialogueId)
    {
        if (dialogueId == 4)
        {
            StopCharacters();
            StartCoroutine(PauseStoryAfter(8.0f, 4.5f));
        }
        return base.NextDialogueAudioID(dialogueId);
    }

    /// <summary>
    /// Adds up frame time until delay. On the first frame past rhinoRunTime, the rhino gets its
    /// looping scene 2 animation and a Move, so with 8 and 4.5 it runs for about 3.5 s before the
    /// game starts.
    /// </summary>
    private IEnumerator PauseStoryAfter(float delay, float rhinoRunTime)
    {
        float t = 0.0f;
        bool rhinoRunStarted = false;
        while (t < delay)
        {
            t += Time.deltaTime;
            if (!rhinoRunStarted && t > rhinoRunTime)
            {
                Characters[(int)Character.Rhino].GetComponent<IntroCharacter>().PlayAnimation(2, true);
                Characters[(int)Character.Rhino].GetComponent<IntroCharacter>().Move(32.0f);
                rhinoRunStarted = true;
            }
            yield return null;
        }
        IsStoryPaused = true;
        PauseStoryAndStartGame();
    }
}
