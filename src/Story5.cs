/*
 * Plays a car ride as scene 1 with the camera following the car, until the car has moved 200
 * units. Then the moving characters stop and scene 2 plays in place, and the tiger's animation
 * ending there starts the game. After the game, EndStory waits for the hero to pass the camera's
 * MaxX, and the closing scene plays scene 3. Scene 3 shows the landing terrain, pans the camera
 * and completes the story after a fixed 10 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Story5 : Story
{
    public GameObject LandingTerrain;
    /* MonoBehaviour Functions */

    public override void Play()
    {
        base.Play();

        LandingTerrain.SetActive(false);
        StartCoroutine(PlayFirstScene());
    }

    /* My Functions */

    private IEnumerator PlayFirstScene()
    {
        yield return null;
        PlayScene(1);
    }

    /// <summary>
    /// Only scene 1 has a successor; any other scene number does nothing.
    /// </summary>
    private IEnumerator PlayNextScene(float delay = 0.0f)
    {
        yield return new WaitForSeconds(delay);
        switch (SceneNum)
        {
            case 1:
                PlayScene(2);
                break;
            default:
                break;
        }
    }

    public override void PlayScene(int sceneNum)
    {
        base.PlayScene(sceneNum);

        // Indexed by sceneNum: scene 1 starts everyone at -403 and scene 3 at -89, while scene 2
        // keeps the positions the ride ended at.
        float[] startXs = new float[] { 0.0f, -403.0f, -294.0f, -89.0f };
        foreach (GameObject go in Characters)
        {
            if (go != null)
            {
                if (sceneNum != 2)
                {
                    go.transform.position = new Vector3(startXs[sceneNum], go.transform.position.y, go.transform.position.z);
                    PlaySceneCut();
                }
                go.SetActive(false);
            }
        }

        bool usePredefinedCameraPos = false;
        switch (SceneNum)
        {
            case 1:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Car, Character.CarDoor, Character.Tiger });
                float distToTravel = 30.0f;
                Characters[(int)Character.Shambhu].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.CarDoor].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.Car].GetComponent<IntroCharacter>().Move(distToTravel);
                Characters[(int)Character.Tiger].GetComponent<IntroCharacter>().Move(distToTravel);

                float offset = 10.0f;
                MainCameraScript.Instance.SetPosition(Characters[(int)Character.Car].transform.position.x + offset);
                MainCameraScript.Instance.SetTarget(Characters[(int)Character.Car].transform, 0.1f, offset);
                usePredefinedCameraPos = true;
                // For example, if the car starts at -403, the ride ends once its x passes -203.
                StartCoroutine(StopCarAfter(200.0f));
                break;
            case 2:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Car, Character.CarDoor, Character.Tiger });
                StartCoroutine(PlaySFXAfter("Shambu_Screaming_3", 0.7f));
                break;
            case 3:
                TurnCharactersOn(new Character[] { Character.Shambhu, Character.Tiger, Character.Tree1 });
                LandingTerrain.SetActive(true);
                StartCoroutine(MoveCameraBy(new Vector3(15.0f, 0.0f, 0.0f), 0.5f, 2.0f));
                // The story completes 10 s after scene 3 starts, whatever the animations are
                // doing.
                StartCoroutine(GameManager.Instance.CompleteStoryAfter(10.0f));
                break;
            default:
                break;
        }

        // Scene 2 does not reset the camera, so the setup from scene 1 stays in place.
        if (!usePredefinedCameraPos && sceneNum != 2)
        {
            StartCoroutine(SetCameraAfter((sceneNum > 1) ? 0.1f : 0.0f));
        }

        foreach (GameObject go in Characters)
        {
            if (go != null && go.activeSelf)
            {
                go.GetComponent<IntroCharacter>().PlayAnimation(SceneNum, SceneNum == 2);
            }
        }
    }

    /// <summary>
    /// Polls the car's x every frame and keeps waiting while the car is at most dx to the right of
    /// where it started. There is no other exit, so the wait lasts as long as the car stays within
    /// that range.
    /// </summary>
    private IEnumerator StopCarAfter(float dx)
    {
        Transform carT = Characters[(int)Character.Car].transform;
        float carStartX = carT.position.x;
        while (true)
        {
            if (carT.position.x - carStartX > dx)
            {
                break;
            }
            yield return null;
        }
        StopMovingCharacters();
        StartCoroutine(PlayNextScene());
    }

    public override void PlayClosingScene()
    {
        base.PlayClosingScene();
        IsStoryPaused = false;
        IsStoryOver = true;
        PlayScene(3);
    }

    public override void HandleCharacterAnimationCompletion(Character c)
    {
        Debug.Log(c);
        switch (SceneNum)
        {
            case 2:
                if (c == Character.Tiger)
                {
                    PauseStoryAndStartGame();
                }
                break;
            default:
                break;
        }
    }

    public override void DisableStoryElements()
    {
        base.DisableStoryElements();
        // The terrain is shown only by scene 3, so it is hidden here along with the other story
        // elements.
        LandingTerrain.SetActive(false);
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
