/*
 * Drives one story entry in a menu. Awake fills its title, shadow and description texts. Each
 * enable reads the lock state from PlayerPrefs. While locked, it shows a lock badge with the coin
 * cost and tints the background. Selecting and buying go through the StoryScreen popup got from
 * InGameUIManager, and a successful purchase saves the unlock and redraws the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryMenuItem : MonoBehaviour 
{
    public int StoryID;

    public string HeaderText;
    public string DescrText;
    public int CoinsToUnlock;

    bool IsLocked;

    GameObject LockObj;

    Image BGImage;
    StoryScreen StoryScreenScript;

    void Awake()
    {
        LockObj = transform.Find("Lock").gameObject;
        BGImage = gameObject.GetComponent<Image>();

        transform.Find("Title").GetComponent<Text>().text = HeaderText;
        transform.Find("TitleShadow").GetComponent<Text>().text = HeaderText;
        transform.Find("DescrText").GetComponent<Text>().text = DescrText;

        StoryScreenScript = null;
    }

    void OnEnable()
    {
        // The popup script is cached after the first enable, so later enables skip the lookup.
        if (StoryScreenScript == null)
        {
            GameObject go = InGameUIManager.Instance.GetPopUpScreen(PopUpScreenID.StoryScreen);
            StoryScreenScript = go.GetComponent<StoryScreen>();
        }
        
		CheckLock();    
        Refresh();
    }

    void CheckLock()
    {
        // A missing key reads as 1, so every story starts locked until Unlock writes 0 for its ID.
        IsLocked = PlayerPrefs.GetInt("story_lock_" + StoryID.ToString(), 1) == 1;
    }

    void Unlock()
    {
         PlayerPrefs.SetInt("story_lock_" + StoryID.ToString(), 0);
		 PlayerPrefs.Save();
        IsLocked = false;
        Refresh();
    }

    void Refresh()
    {
        LockObj.SetActive(IsLocked);

        if(IsLocked)
            transform.Find("Lock").Find("CoinsToUnlockText").GetComponent<Text>().text = CoinsToUnlock.ToString();

        BGImage.color = IsLocked ? new Color(221.0f / 255.0f, 145.0f / 255.0f, 71.0f / 255.0f) : Color.white;
    }

    public void Select()
    {
		StoryScreenScript.StartStory(gameObject, StoryID, IsLocked);
    }

    public void TryUnlock()
    {
        if(StoryScreenScript.TryUnlockStory(CoinsToUnlock))
        {
            Unlock();
        }
    }
}
