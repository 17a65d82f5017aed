/*
 * Lays out a group of coins between a min and a max marker, either as a grid or along a diagonal
 * line, and manages them while they scroll past the camera. A group moves from PreActive to Active
 * when its min marker comes within two units of the camera's right edge. It then takes coins from
 * the pool, staggers their animation frames and drives their per-frame update itself. Coins that
 * pass two units left of the camera go back to the pool, and once none remain the group returns
 * itself to the pool. Static GetXml and LoadFromXml write groups out and rebuild them as XML,
 * using a shared static list that ClearData also empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

[ExecuteInEditMode]
public class CoinController : MonoBehaviour 
{
    public enum State
    {
        PreActive,
        Active,
        PostActive
    }

    /// <summary>
    /// Shared across all groups; filled by both GetXml and LoadFromXml and emptied by both GetXml
    /// and ClearData.
    /// </summary>
    private static List<CoinController> CoinControllerList = new List<CoinController>();
    /// <summary>
    /// Index-aligned with CoinTList: entry i in both lists is the same coin, and every add and
    /// remove touches both lists.
    /// </summary>
    private List<Coin> CoinScriptList = new List<Coin>();
    private List<Transform> CoinTList = new List<Transform>();

    /// <summary>
    /// Child markers named min and max. Their positions bound the coin area and are the values
    /// stored in XML.
    /// </summary>
    private Transform MinT;
    private Transform MaxT;
    public bool IsDiagonal;
    private MainCameraScript CamScript;
    private float CoinW;
    private float CoinH;
    private State MyState;

    void Awake()
    {
        MinT = transform.Find("min");
        MaxT = transform.Find("max");
    }

    void Start()
    {        
        // The class also runs in edit mode, so gameplay setup only happens in play mode, while
        // OnDrawGizmos only draws outside it.
        if (Application.isPlaying)
        {
            CamScript = MainCameraScript.Instance;
            CoinScriptList.Clear();
            CoinTList.Clear();

            // Borrows one coin from the pool just to measure its first child sprite, then returns
            // it at once. CoinW and CoinH set the spacing used in ConstructCoinArray.
            GameObject coinGo = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Env_Coin);
            SpriteRenderer coinSR = coinGo.transform.GetChild(0).GetComponent<SpriteRenderer>();
            CoinW = coinSR.bounds.size.x;
            CoinH = coinSR.bounds.size.y;
            coinGo.GetComponent<Coin>().ReturnToPool();
            MyState = State.PreActive;
        }
    }

    void Update()
    {
        if (Application.isPlaying)
        {            
            switch (MyState)
            { 
                case State.PreActive:
                    // A level export makes every group build its coins at once, whatever the
                    // camera position.
                    if (LevelXmlGenerator.Instance.IsLevelExportingToXml || MinT.position.x < (CamScript.MaxX + 2))
                    {
                        ConstructCoinArray();
                        StartCoroutine(AnimateCoins());
                        MyState = State.Active;
                    }
                    break;

                case State.Active:
                    foreach (Coin script in CoinScriptList)
                        script._Update();

                    float minX = CamScript.MinX - 2;
                    // Walks backwards so RemoveAt does not shift entries still to be checked. Both
                    // lists are trimmed at the same index to stay aligned.
                    for (int i = CoinTList.Count - 1; i >= 0; i--)
                    {
                        if (CoinTList[i].position.x < minX)
                        {
                            CoinScriptList[i].ReturnToPool();
                            CoinScriptList.RemoveAt(i);
                            CoinTList.RemoveAt(i);
                        }
                    }

                    // Once every coin is gone, whether scrolled off or collected, the group
                    // returns itself to the pool and leaves the shared list. Its state stays
                    // Active until OnEnable sets it back to PreActive.
                    if (CoinScriptList.Count == 0)
                    {
                        PoolManager.Instance.ReturnObjectToPool(ObjectPool.PoolType.Env_Coin_Region, gameObject);
                        CoinControllerList.Remove(this);
                    }
                    break;

                case State.PostActive:
                    break;
            }
        }
    }

    /// <summary>
    /// Both layouts offset the first coin by half a coin plus a one-unit gap from the min marker,
    /// and space coins by coin size plus gap. Grid example: with CoinW 1, a 9-unit width gives numC
    /// = (int)(9 / 2) = 4, so coins sit at min.x + 1.5, 3.5, 5.5 and 7.5. A width under 2 gives no
    /// columns and no coins.
    /// </summary>
    void ConstructCoinArray()
    {
        float DX = 1f;
        float DY = 1f;

        Vector3 minP = MinT.position;
        Vector3 maxP = MaxT.position;

        float firstX = CoinW / 2 + DX;
        float firstY = CoinH / 2 + DY;
        
        if (IsDiagonal)
        {
            Vector3 diffV = maxP - minP;
            Vector3 incrV = (diffV.normalized * (CoinW + DX));
            // Diagonal example: from min to max is (6, 8), a length of 10. With CoinW 1 the step
            // along the line is 2, so numF = 5 and each coin moves by (1.2, 1.6) from the one
            // before.
            int numF = (int)(diffV.magnitude / (CoinW + DX));
            for (int a = 0; a < numF; a++)
            { 
                Transform coinT = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Env_Coin).transform;
                coinT.position = new Vector3(firstX + minP.x + (a * incrV.x), firstY + minP.y + (a * incrV.y), HelperData.CoinZ);
                Coin s = coinT.GetComponent<Coin>();
                s.Deploy(this);
                CoinScriptList.Add(s);
                CoinTList.Add(coinT);
            }
        }
        else
        {
            int numC = (int)((maxP - minP).x / (CoinW + DX));
            int numR = (int)((maxP - minP).y / (CoinH + DY));

            for (int y = 0; y < numR; y++)
            {
                for (int x = 0; x < numC; x++)
                {
                    Transform coinT = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Env_Coin).transform;
                    coinT.position = new Vector3(firstX + minP.x + (CoinW + DX) * x, firstY + minP.y + (CoinH + DY) * y, HelperData.CoinZ);
                    Coin s = coinT.GetComponent<Coin>();
                    s.Deploy(this);
                    CoinScriptList.Add(s);
                    CoinTList.Add(coinT);
                }
            }
        }
    }

    /// <summary>
    /// Gives neighbouring coins start frames a fifth of the cycle apart, counting from the last
    /// coin. With 10 frames the increment is 2 and frames run 0, 2, 4, 6, 8, 0 and so on. With
    /// fewer than five frames the increment truncates to 0, so every coin starts on frame 0. All of
    /// this happens before the single yield.
    /// </summary>
    IEnumerator AnimateCoins()
    {
        int numFrames = Coin.NumCoinFrames;
        int frame = 0;
        int frameIncr = (int)(numFrames * 0.2f);

        for (int i = CoinScriptList.Count - 1; i >= 0; i--)
        {
            if (!CoinScriptList[i])
                Debug.LogError("Animation : CoinScriptList[ i ] is null !");
            else
                CoinScriptList[i].StartAnimation(frame);

            frame += frameIncr;
            if (frame >= numFrames)
                frame -= numFrames;
        }
        yield return null;
    }

    /// <summary>
    /// Called from Coin.Remove. Removing by value keeps both lists aligned, because each coin and
    /// its transform sit at the same index.
    /// </summary>
    public void NotifyCoinRemoval(Coin coin)
    {
        CoinScriptList.Remove(coin);
        CoinTList.Remove(coin.transform);
    }

    void OnDrawGizmos()
    {
        // In the editor, draws a grid group's area as a green rectangle through the two markers;
        // diagonal groups get no outline.
        if (!Application.isPlaying && !IsDiagonal && MinT != null && MaxT != null)
        {
            Color c = Gizmos.color;
            Gizmos.color = Color.green;

            Gizmos.DrawLine(MinT.position, new Vector3(MinT.position.x, MaxT.position.y, MinT.position.z));
            Gizmos.DrawLine(new Vector3(MinT.position.x, MaxT.position.y, MinT.position.z), MaxT.position);
            Gizmos.DrawLine(MaxT.position, new Vector3(MaxT.position.x, MinT.position.y, MinT.position.z));
            Gizmos.DrawLine(new Vector3(MaxT.position.x, MinT.position.y, MinT.position.z), MinT.position);
            
            Gizmos.color = c;
        }
    }

    /// <summary>
    /// Rebuilds the shared list from the root's children, so each group is written once.
    /// </summary>
    public static XmlElement GetXml(XmlDocument doc, Transform coinGroupRoot)
    {
        CoinControllerList.Clear();
        foreach (Transform t in coinGroupRoot)
        {
            CoinController cc = t.GetComponent<CoinController>();
            if (cc != null)
                CoinControllerList.Add(cc);
        }

        XmlElement coinGroupListXml = doc.CreateElement("coin_group_list");
        coinGroupListXml.SetAttribute("count", CoinControllerList.Count.ToString());

        foreach (CoinController cc in CoinControllerList)
        {
            XmlElement coinControllerXml = (XmlElement)coinGroupListXml.AppendChild(doc.CreateElement("coin_controller"));

            coinControllerXml.SetAttribute("is_diagonal", cc.IsDiagonal ? "1" : "0");
            // Writes two decimals in invariant culture, so the separator is a point whatever the
            // locale; LoadFromXml parses these values back with Utils.Vector3FromString.
            coinControllerXml.SetAttribute("min_point", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MinT.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MinT.position.y) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MinT.position.z));
            coinControllerXml.SetAttribute("max_point", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MaxT.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MaxT.position.y) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", cc.MaxT.position.z));
        }

        return coinGroupListXml;
    }

    /// <summary>
    /// Takes one region object from the pool per coin_controller child, moves its markers to the
    /// stored points plus the level offset, and sets the layout flag. No coins are built here;
    /// Update builds them later, once the camera check in PreActive passes.
    /// </summary>
    public static void LoadFromXml(XmlNode rootNode, Transform coinRegionRootT)
    {
        Vector3 levelPosOffset = LevelXmlGenerator.Instance.LevelPositionOffset;
        XmlNode coinGroupListNode = rootNode.SelectSingleNode("coin_group_list");
        foreach (XmlNode coinControllerNode in coinGroupListNode)
        {
            GameObject coinGroupGo = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Env_Coin_Region);
            Transform coinGroupT = coinGroupGo.transform;
            coinGroupT.parent = coinRegionRootT.transform;

            coinGroupT.Find("min").position = Utils.Vector3FromString(coinControllerNode.Attributes["min_point"].Value) + levelPosOffset;
            coinGroupT.Find("max").position = Utils.Vector3FromString(coinControllerNode.Attributes["max_point"].Value) + levelPosOffset;
            
            CoinController coinController = coinGroupT.GetComponent<CoinController>();
            coinController.IsDiagonal = coinControllerNode.Attributes["is_diagonal"].Value == "1";
            
            CoinControllerList.Add(coinController);
        }
    }

    /// <summary>
    /// Walks backwards and logs instead of throwing on destroyed entries, then empties the list. A
    /// group still in play keeps its coins and goes back to the pool by itself once they are gone.
    /// </summary>
    public static void ClearData()
    {
        for (int i = CoinControllerList.Count - 1; i >= 0; i--)
        {
            if (CoinControllerList[i] == null)
                Debug.LogError("CoinControllerList[ i ] is null !");
            else if (CoinControllerList[i].MyState != State.Active)
                PoolManager.Instance.ReturnObjectToPool(ObjectPool.PoolType.Env_Coin_Region, CoinControllerList[i].gameObject);
        }

        CoinControllerList.Clear();
    }

    /// <summary>
    /// Pooled groups are re-enabled for reuse, so each reuse starts again in PreActive and builds
    /// fresh coins.
    /// </summary>
    void OnEnable()
    {
        MyState = State.PreActive;
    }

    void OnDisable()
    {
        // Stops AnimateCoins if the group is disabled before the coroutine finishes.
        StopAllCoroutines();
    }
}
