using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The player's runner: runs to the right while running, collects the coins it touches and wears
/// the golden shield a soldier hands over.
/// </summary>
public class Hero : MonoBehaviour
{
    public float RunSpeed = 15f;
    public GameObject ShieldObj;

    /// <summary>
    /// The level the hero is running in.
    /// </summary>
    [HideInInspector]
    public int HeroLevelId;

    private bool _IsRunning = false;
    public bool IsRunning
    {
        get { return _IsRunning; }
    }

    void Awake()
    {
        ShieldObj.SetActive(false);
    }

    void Update()
    {
        if (_IsRunning)
        {
            transform.position += new Vector3(RunSpeed * Time.deltaTime, 0f, 0f);
        }
    }

    public void Run()
    {
        _IsRunning = true;
        WWisePlayer.Instance.PostSoundEvent(gameObject, "Loop_footsteps_regular", false);
    }

    public void StandIdle()
    {
        _IsRunning = false;
        WWisePlayer.Instance.PostSoundEvent(gameObject, "Stop_Loop_footsteps_regular", false);
    }

    public void ActivateGoldenShield()
    {
        ShieldObj.SetActive(true);
        AchievementsManager.Instance.OnShieldUse();
    }

    /// <summary>
    /// The shield takes an enemy's hit and is gone.
    /// </summary>
    public void NotifyShieldHit()
    {
        ShieldObj.SetActive(false);
    }

    /// <summary>
    /// Calls back once the hero is past x.
    /// </summary>
    public IEnumerator NotifyOnCrossTarget(float x, Action callback)
    {
        while (transform.position.x <= x)
        {
            yield return null;
        }
        callback();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Coin")
        {
            collider.GetComponent<Coin>().Remove();
            GameManager.Instance.UpdateCoinCollectCount(1);
        }
        else if (collider.name == "Ghost_activator")
        {
            StoryManager.Instance.ActivateCharacter(Story.Character.Ghost, collider.transform.position);
        }
    }
}
