/*
 * A swipeable carousel of story pages. Display lays the children of PageRootT side by side, one
 * page-width apart, and jumps to page 0. Update then tracks mouse drags, moves the strip with the
 * pointer, and on release scrolls to the next or previous page or snaps back. GoToPage animates
 * the strip and SelectPage commits the page and its dot. StartStory and the unlock helpers act
 * only on the page in view and show short notices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryScreen : MonoBehaviour {

	int CurrPageId = 0;
	
	[HideInInspector]
	public List<GameObject> StoryItemList = new List<GameObject>();
	public Transform PageRootT;
	
	public List<Image> PageDotImageList = new List<Image>();
	public GameObject NotEnoughCoinNotifObj;
	
	/// <summary>
	/// Vector3.zero means no press is being tracked; both the release and drag handling check it.
	/// </summary>
	Vector3 DragOrigin = Vector3.zero;
	/// <summary>
	/// Set when the pointer moves more than 3 pixels during a press, so StartStory ignores a press
	/// that was really a drag.
	/// </summary>
	bool IgnoreButtonPress = false;
	bool IsTouched = false;
	float ItemW;
	
	bool IsPageScrollingOn = false;
	bool IsIssueNotEnoughCoinNotificationRunning = false;

	public void Display()
	{
		CreateStoryPanel();
		StartCoroutine (GoToPage (0, true));
	}

	void Update() {
		if (!IsPageScrollingOn) {
			// Handle mouse input for background click
			if (Input.GetMouseButtonDown (0)) {
				DragOrigin = Input.mousePosition;
				IgnoreButtonPress = false;
				IsTouched = true;
			}

			// On release, a drag over 60 pixels right goes back a page, over 60 left goes forward,
			// and anything shorter snaps back to the current page.
			if (Input.GetMouseButtonUp (0) && DragOrigin != Vector3.zero) {
				float dragX = (Input.mousePosition - DragOrigin).x;

				if (Mathf.Abs (dragX) > 60f) {
					if (dragX > 0f) {
						GotoPreviousPage ();
					} else {
						GotoNextPage ();
					}
				} else {
					GoBackToSamePage ();
				}

				DragOrigin = Vector3.zero;
				IsTouched = false;
			}

			// Move page with mouse drag
			if (IsTouched && Input.GetMouseButton (0) && DragOrigin != Vector3.zero) {
				float dx = (Input.mousePosition - DragOrigin).x;
				// The strip follows the pointer from the current page's resting x; e.g. page 2,
				// width 800 and a 100-pixel drag right gives -1500.
				float tarX = CurrPageId * (-ItemW) + dx;
				PageRootT.localPosition = new Vector3 (tarX, PageRootT.localPosition.y, PageRootT.localPosition.z);

				if (Mathf.Abs (dx) > 3f) {
					IgnoreButtonPress = true;
				}
			}
		}
	}

	void CreateStoryPanel()
	{
		StoryItemList.Clear ();
		
		// we get the list of all the storyitems
		foreach(Transform item in PageRootT) {
			StoryItemList.Add(item.gameObject);
		}
		// width of one story item
		ItemW = StoryItemList[0].GetComponent<RectTransform>().rect.width;
		
		float offX = 0;
		for(int iter=0;iter<StoryItemList.Count;iter++){
			StoryItemList[iter].GetComponent<RectTransform>().localPosition = new Vector3(offX,-31,0);
			offX += ItemW;
		}
		
		NotEnoughCoinNotifObj.SetActive (false);
		
		//////////////////////////////////////////////////////////
		//INITIALISE VALUES
		DragOrigin = Input.mousePosition;
		IsTouched = false;
	}

	IEnumerator GoToPage(int pageId, bool immediate = false)
	{
		// The index is clamped to 0–4, so at most five pages can be reached however many children
		// exist.
		int pId = Mathf.Clamp (pageId, 0, 4);
		float tarX = pId * (-ItemW);
		
		if (immediate)
		{
			PageRootT.localPosition = new Vector3(tarX,PageRootT.localPosition.y,PageRootT.localPosition.z);
			// An immediate jump sets no flag and still reaches the reset at the end.
			SelectPage(pId);
		}
		else if (!IsPageScrollingOn)
		{
			// Only one animated scroll runs at a time, and the flag also makes Update ignore input
			// until it ends.
			IsPageScrollingOn = true;
			// Moves at 1000 units per second toward the target and snaps to it once the strip
			// passes it.
			float dx = 1000 * ((tarX > PageRootT.localPosition.x) ? 1 : -1);
			
			while(true)
			{
				PageRootT.localPosition += new Vector3(dx * Time.deltaTime, 0f,0f);
				
				if ((dx > 0f && PageRootT.localPosition.x > tarX) ||
				    (dx < 0f && PageRootT.localPosition.x < tarX))
				{
					PageRootT.localPosition = new Vector3(tarX,PageRootT.localPosition.y,PageRootT.localPosition.z);
					break;
				}
				yield return null;
			}
			SelectPage(pId);
		}
		// A press during a scroll leaves the running scroll to clear the flag.
		else yield break;
		IsPageScrollingOn=false;
	}

	void SelectPage(int pageId)
	{
		// show the dot on the selected page
		for(int iter=0;iter<PageDotImageList.Count;iter++)
		{
			PageDotImageList[iter].color = (iter == pageId) ? new Color(1f,1f,1f,1f) : new Color(0.3f,0.3f,0.3f,1f);
		}
		
		// Re-snaps the strip so it rests exactly on the page even after a drag.
		PageRootT.localPosition = new Vector3(-ItemW * pageId, PageRootT.localPosition.y, PageRootT.localPosition.z);
		
		CurrPageId = pageId;
	}

	public void GotoPreviousPage()
	{
		StartCoroutine(GoToPage(CurrPageId -1));
	}
	
	public void GotoNextPage()
	{
		StartCoroutine(GoToPage(CurrPageId+1));
	}
	
	void GoBackToSamePage()
	{
		StartCoroutine(GoToPage(CurrPageId));
	}

	public void StartStory(GameObject storyItem, int storyID, bool isLocked)
	{
		// A story starts only from a real tap on the page in view while no scroll runs.
		if(!IgnoreButtonPress && !IsPageScrollingOn && storyItem == StoryItemList[CurrPageId])
		{
			if(isLocked){
				ShowError("Unlock to play");
			}
			else{
				InGameUIManager.Instance.TurnStoryScreen(false);
				StoryManager.Instance.ChooseStory(storyID);
				GameManager.Instance.StartStory();	
			}
		}
	}
	
	public bool TryUnlockStory(int numCoins)
	{
		// Passes when the balance covers numCoins, and spends them.
		if(GameDataManager.Instance.TotalCoins >= numCoins){
			GameDataManager.Instance.TotalCoins -= numCoins;
			return true;			
		}
		ShowError("Not enough coins");
		return false;
	}
	
	public void ShowError(string text){
		NotEnoughCoinNotifObj.transform.Find ("Text").GetComponent<Text>().text = text;
		StartCoroutine(IssueNotEnoughCoinNotification());
	}
	
	IEnumerator IssueNotEnoughCoinNotification()
	{
		// While a notice is up, further calls only change its text, which ShowError sets first;
		// the running coroutine still hides it after one second.
		if(!IsIssueNotEnoughCoinNotificationRunning){
			IsIssueNotEnoughCoinNotificationRunning = true;
			
			NotEnoughCoinNotifObj.SetActive(true);
			
			yield return new WaitForSeconds(1f);
			
			NotEnoughCoinNotifObj.SetActive(false);
			IsIssueNotEnoughCoinNotificationRunning = false;
		}
	}
}
