/*
 * Plays scene 1 one frame after Play and starts the game as soon as the elephant's animation in
 * that scene finishes; there is no scene-over chain. After the game, EndStory waits for the hero
 * to pass the camera's MaxX, and the closing scene plays scene 4, which adds Tree2 and a delayed
 * elephant sound. Tree2's animation ending completes the story 3 s later. NotifyDialogueUpdate
 * adds a camera move and a sound timed to dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Story4 : Story
{
    /* MonoBehaviour Functions */

    public override void Play()
    {
        base.Play();

        StartCoroutine(PlayFirstScene());
    }

    /* My Functions */

    private IEnumerator PlayFirstScene()
    {
        yield return null;
        PlayScene(1);
    }

    public override void PlayScene(int sceneNum)
    {
        base.PlayScene(sceneNum);

        // Indexed by sceneNum, so only 0 to 4 are valid; scene 4 keeps the positions the
        // characters already have.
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
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Villager1, Character.Villager2, Character.Elephant });
                break;
            case 4:
                // The scream plays 0.7 s into the closing scene.
                StartCoroutine(PlaySFXAfter("ep4_elephantscreaming", 0.7f));
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Villager1, Character.Villager2, Character.Elephant, Character.Tree2});
                break;
            default:
                break;
        }

        // Scenes 3 and up pass an 8.7 camera offset, which NotifyDialogueUpdate later meets with a
        // -8.7 move on y.
        float cameraOffset = (sceneNum >= 3) ? 8.7f : 0.0f;
        StartCoroutine(SetCameraAfter((sceneNum > 1) ? 0.1f : 0.0f, cameraOffset));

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
        IsStoryPaused = false;
        IsStoryOver = true;
        PlayScene(4);
    }

    public override void HandleCharacterAnimationCompletion(Character c)
    {
        Debug.Log(c);
        switch (SceneNum)
        {
            case 1:
                if (c == Character.Elephant)
                {
                    PauseStoryAndStartGame();
                }
                break;
            case 4:
                if (c == Character.Tree2)
                {
                    StartCoroutine(GameManager.Instance.CompleteStoryAfter(3.0f));
                }
                break;
            default:
                break;
        }
    }

    public override void NotifyDialogueUpdate(Story.Character chr, int dialId)
    {
        Debug.Log("dialId : " + dialId);
        // Happens only after the story is over, and only on Villager1's first closing line.
        if (IsStoryOver && chr == Character.Villager1 && dialId == 0)
        {
            StartCoroutine(MoveCameraBy(new Vector3(0.0f, -8.7f, 0.0f), 0.2f, 0.0f));
        }
        // Dialogue 3 from any character, before or after the game, schedules the scream 6 s later.
        if (dialId == 3)
        {
            StartCoroutine(PlaySFXAfter("Shambu_Screaming_3", 6.0f));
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
}
