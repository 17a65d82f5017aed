/*
 * Animates one pooled pickup coin by showing one child sprite at a time, and can pull it toward
 * the hero before sending it back to its pool. Its owning CoinController calls Deploy, then
 * StartAnimation, then _Update once a frame. Remove reports to that controller before the coin
 * returns to the pool. Magnet state, attraction range, value multiplier and hero transform are
 * static, so they apply to every coin at once, and InitStaticData resets them.
 */
using UnityEngine;
using System.Collections;

public class Coin : PoolableObject
{
    /// <summary>
    /// Set by the first coin that runs Init, to that coin's child frame count; CoinController reads
    /// it to stagger start frames across a group.
    /// </summary>
    public static int NumCoinFrames = -1;
    private static int _ValueMultiplier = 1;

    private static bool CanAttract = false;
    private static float AttractRange;
    private bool IsInitialized;
    private bool IsAnimating;
    private SpriteRenderer[] SRArray;
    private float FrameDur;
    private float AnimTimer;
    private int FrameId;
    private int FrameCount;
    private CoinController Controller;
    private bool IsGettingAttracted;
    private static Transform HeroT;

    public int NumFrames
    {
        get { return FrameCount; }
    }

    /// <summary>
    /// Read-only from outside; only SetValueMultiplier changes it, and InitStaticData puts it back
    /// to 1.
    /// </summary>
    public static int ValueMultiplier
    {
        get { return _ValueMultiplier; }
    }

    void Start()
    {
        Init();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Start and OnEnable both reach Init, and the IsInitialized flag makes the child scan run
        // once per coin, however often the pool re-enables it.
        if (!IsInitialized)
            Init();

        IsGettingAttracted = false;
    }

    public override void OnDisable()
    {
        // Stops an attraction in progress, so a coin that has gone back to the pool does not keep
        // moving toward the hero.
        base.StopAllCoroutines();
        base.OnDisable();
    }

    public static void InitStaticData(Transform heroT)
    {
        CanAttract = false;
        AttractRange = 20f;
        _ValueMultiplier = 1;
        HeroT = heroT;
    }

    void Init()
    {
        if (!IsInitialized)
        {
            SRArray = new SpriteRenderer[transform.childCount];

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);

                // A child only fills the slot matching its own index, so array order is frame
                // order.
                if (t.name == "coin_sheet_" + i)
                {
                    SRArray[i] = t.GetComponent<SpriteRenderer>();
                    SRArray[i].enabled = false;
                }
            }

            FrameCount = SRArray.Length;
            IsAnimating = false;
            IsInitialized = true;
            IsGettingAttracted = false;
        }

        if (NumCoinFrames < 0)
            NumCoinFrames = FrameCount;
    }

    /// <summary>
    /// Called by the owning CoinController each frame while its group is active, not by Unity
    /// itself.
    /// </summary>
    public void _Update()
    {
        if (IsAnimating)
        {
            AnimTimer -= Time.deltaTime;
            if (AnimTimer <= 0)
            {
                SRArray[FrameId].enabled = false;
                FrameId++;
                // Wraps the cycle: with eight frames, frame 7 is followed by frame 0.
                if (FrameId == FrameCount)
                    FrameId = 0;
                SRArray[FrameId].enabled = true;
                AnimTimer = FrameDur;
            }
        }

        if (CanAttract && !IsGettingAttracted)
        {
            // Only horizontal distance counts. The IsGettingAttracted flag keeps a second
            // coroutine from starting while one is running.
            if (Mathf.Abs(MyTransform.position.x - HeroT.position.x) < AttractRange)
                StartCoroutine(GetAttractedToHero());
        }
    }

    IEnumerator GetAttractedToHero()
    {
        IsGettingAttracted = true;

        float t = 0;
        float dur = 2;
        Vector3 coinTargetOffsetV = new Vector3(1, 0, 0);
        while (t < dur)
        {
            // The lerp factor grows from 0 toward 1 over two seconds and the target follows the
            // hero. The coin therefore closes in faster as time passes and ends near a point one
            // unit right of the hero.
            MyTransform.position = Vector3.Lerp(MyTransform.position, (HeroT.position + coinTargetOffsetV), (t / dur));
            t += Time.deltaTime;

            yield return null;
        }
        IsGettingAttracted = false;
        // Plays no explosion effect, but the coin still tells its controller and goes back to the
        // pool.
        Remove(false);
    }

    public void Deploy(CoinController controller)
    {
        Controller = controller;
    }

    /// <summary>
    /// startFrameId must be a valid index into the child frames; each frame stays up for 0.07
    /// seconds.
    /// </summary>
    public void StartAnimation(int startFrameId)
    {
        FrameDur = 0.07f;
        AnimTimer = FrameDur;
        FrameId = startFrameId;
        
        foreach (SpriteRenderer sr in SRArray)
            sr.enabled = false;

        SRArray[startFrameId].enabled = true;
        IsAnimating = true;
    }

    public void Remove(bool playExplosionFX = true)
    {
        if (playExplosionFX)
        {
            GameObject fxObj = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Env_Coin_Explosion);
            fxObj.transform.position = MyTransform.position;
            // The effect goes back to its pool once its particles are gone.
            fxObj.GetComponent<CFX_AutoDestructShuriken>().Deploy();
            WWisePlayer.Instance.PostSoundEvent(gameObject, "Coins", false);
        }

        // Controller comes from Deploy, so Deploy must run before Remove.
        Controller.NotifyCoinRemoval(this);
        ReturnToPool();
    }

    public static void SetMagnetPower(bool isOn)
    {
        CanAttract = isOn;
    }

    public static void SetValueMultiplier(int multiplier)
    {
        _ValueMultiplier = multiplier;
    }
}
