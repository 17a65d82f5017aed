/*
 * Runs in-level tutorials. Levels load trigger packages and groups from XML. When the player
 * touches a package, TryToPlay checks whether the tutorial is already completed in PlayerPrefs and
 * whether GameManager allows it, then calls Play. Play shows the hand gesture, the character and
 * the message, schedules the unlocking of objects held by TutorialLock, and then either pauses the
 * hero and completes itself after 3 seconds or freezes time until NotifyTutorialCompletion is
 * called. Groups play their packages one after another, each time completion is notified, and the
 * group's ID is marked completed when the last step finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Names an object whose TutorialLock is destroyed when tutorial LockId plays at group step Step.
/// Step -1 stands for a single, non-group play.
/// </summary>
public class TutorialLockIdObjectPair
{
	public GameObject Obj;
	public Tutorial.ID LockId;
	public int Step;


	public TutorialLockIdObjectPair(GameObject obj, Tutorial.ID lockId, int step)
	{
		Obj = obj;
		LockId = lockId;
		Step = step;
	}


	public TutorialLockIdObjectPair()
	{
	}
}

public class Tutorial : MonoBehaviour 
{
	public enum ID
	{
		CutChain,
		TapWood,
		CutChain_To_Kill_Enemy,
		CutChain_To_Drop_Crate,
		Generic_PickUp_Collection,
		Fly_PickUp_Collection,
		Shield_PickUp_Collection,
		TapWood_To_Drop_Bird,
		TapWood_To_Slide_Crate,
		FixedPivot,
		CutFirstPlank,
		DontCutPlank,
		FirstPuzzle,
		PuzzleIntro,
		Invalid
	}

	enum TutorialType
	{
		Single,
		Group,
		None
	}
	/// <summary>
	/// Set by TryToPlay before Play and reset to None by FinishTutorial. It decides whether Play
	/// shows the character and message and whether completion moves to the next group step.
	/// </summary>
	TutorialType CurrentTutorialType = TutorialType.None;
	public ID ActiveTutorialID = ID.Invalid;

	public HandGesture HandGestureScript;

	public GameObject Character;

	/// <summary>
	/// Indexed by (int)ID, so the list order must follow the ID enum.
	/// </summary>
	public List<GameObject> MessagesList = new List<GameObject>();

	static Tutorial _Instance = null;
	

	public HandGesture SecondaryHandGestureScript;
	public HandGesture SecondaryTapHandGestureScript;
	private GameObject SecondaryGestureTargetPivot;

	List<TutorialLockIdObjectPair> LockIdObjectPairList = new List<TutorialLockIdObjectPair>();
	List<TutorialGroup> TutorialGroupList = new List<TutorialGroup>();
	/// <summary>
	/// The steps still to play in the running group. It is null until a group starts.
	/// </summary>
	List<TutorialPackage> GroupTutorialPackageList;
	/// <summary>
	/// Play reads this before PlayNextGroupTutorialStep increments it, so the first step uses 0.
	/// </summary>
	int GroupTutorialStep;

	public static Tutorial Instance 
	{
		get 
		{
			if(_Instance == null) {
				// The lookup runs only while no instance is cached.
				_Instance = (Tutorial) FindObjectOfType(typeof(Tutorial));
			}
			return _Instance;
		}
	}

	void Awake()
	{
		foreach(GameObject obj in MessagesList)
		{
			obj.SetActive(false);
		}
		LockIdObjectPairList.Clear();
	}

	public void TryToPlay(TutorialPackage package) 
	{
		// Completion is stored in PlayerPrefs under the enum name.
		if( IsTutorialCompleted(package.TutorialID.ToString()) ) {
			return;
		}

		bool res = GameManager.Instance.NotifyTutorialAvailable(package.TutorialID);
		if(res) {
			CurrentTutorialType = TutorialType.Single;
			ActiveTutorialID = package.TutorialID;
			Play(package);
		}
	}

	public void TryToPlay(ID tutId, bool isGroupTutorial) {
		if( IsTutorialCompleted(tutId.ToString()) ) {
			return;
		}

		bool res = false;
		// A group skips the GameManager check here. Each step calls NotifyTutorialAvailable later
		// and does not look at its result.
		if(isGroupTutorial) {
			res = true;
			CurrentTutorialType = TutorialType.Group;
		} else {
			res = GameManager.Instance.NotifyTutorialAvailable(tutId);
			CurrentTutorialType = TutorialType.Single;
		}
		if(res) {
			ActiveTutorialID = tutId;
			Play(tutId, isGroupTutorial);
		}
	}

	public void Play(TutorialPackage package)
	{
		ID tutId = package.TutorialID;
		// The positions are copied out before the package goes back to the pool on the next line.
		Vector2 gesturePos = package.NoHandGesture ? Vector3.zero : package.GesturePosT.position;
		Vector2 charPos = package.CharacterPosT.position;
		PoolManager.Instance.ReturnObjectToPool(ObjectPool.PoolType.Tutorial_Package, package.gameObject);
		if(!package.NoHandGesture) {
			HandGestureScript.gameObject.SetActive(true);
			// IDs that are not listed, such as the pickup lessons, stay Invalid, which only stops
			// any running hand animation.
			HandGesture.GestureType gestureType = HandGesture.GestureType.Invalid;
			switch(tutId) {
			case ID.CutChain:
			case ID.CutChain_To_Kill_Enemy:
			case ID.CutChain_To_Drop_Crate:
			case ID.FixedPivot:
			case ID.CutFirstPlank:
				gestureType = HandGesture.GestureType.Cut;
				break;
			case ID.TapWood:
			case ID.TapWood_To_Drop_Bird:
			case ID.TapWood_To_Slide_Crate:
				gestureType = HandGesture.GestureType.Tap;
				break;
			}
			HandGestureScript.PlayGesture(gestureType, gesturePos);
		}

		// Group steps show only the hand gesture, with no character or message.
		if(CurrentTutorialType == TutorialType.Single) {
			Character.SetActive(true);
			Character.transform.position = charPos;
			MessagesList[(int)tutId].SetActive(true);
		}

		// -1 matches the default Step of TutorialLock. Group steps pass their index instead. The
		// unlock uses ActiveTutorialID, which for a group stays the group's ID, not the step
		// package's ID.
		int groupStep = (CurrentTutorialType == TutorialType.Single) ? -1 : GroupTutorialStep;
		StartCoroutine( UnlockObjectLinkedWithTutorial(ActiveTutorialID, groupStep) );

		// Pickup lessons and DontCutPlank pause the hero and finish on a 3-second timer. All other
		// lessons stop the footsteps and wait for NotifyTutorialCompletion from elsewhere.
		switch (tutId) {
		case ID.Generic_PickUp_Collection:
		case ID.Fly_PickUp_Collection:
		case ID.Shield_PickUp_Collection:
		case ID.DontCutPlank:
			GameManager.Instance.PauseHeroForTutorial();
			StartCoroutine( CompleteTutorialAfter(tutId, 3.0f) );
			break;
		default:
			WWisePlayer.Instance.PostSoundEvent(GameManager.Instance.HeroScript.gameObject, "Stop_Loop_footsteps_regular", false);
			// CutChain and group steps keep time running. Every other single lesson freezes time.
			if(CurrentTutorialType == TutorialType.Single && tutId != ID.CutChain) {
				Time.timeScale = 0.0f;
			}
			break;
		}
	}

	void Play(ID tutId, bool isGroupTutorial= false)
	{
		if(isGroupTutorial) {
			PlayGrouupTutorial(tutId);
		}
	}
	

	IEnumerator CompleteTutorialAfter(ID tutId, float tutorialDuration) 
	{
		// WaitForSeconds uses scaled time, and these lessons leave timeScale unchanged in Play.
		yield return new WaitForSeconds(tutorialDuration);
		switch(tutId) {
			case ID.Generic_PickUp_Collection:
				PickUpManager.Instance.UnlockGenericPickUps();
			break;
			case ID.Fly_PickUp_Collection:
				PickUpManager.Instance.UnlockFlyPickUp();
			break;
			case ID.Shield_PickUp_Collection:
				PickUpManager.Instance.UnlockShieldPickUp();
			break;
		}

		NotifyTutorialCompletion(tutId);
		GameManager.Instance.ResumeHeroAfterTutorial();
	}

	
	public void NotifyTutorialCompletion(Tutorial.ID tutId)
	{
		// A group only finishes after its final step has been completed. The hero then resumes 0.5
		// after finishing.
		if(CurrentTutorialType == TutorialType.Single) {
			FinishTutorial();
		} else {
			if(GroupTutorialPackageList.Count > 0) {
				PlayNextGroupTutorialStep();
			} else {
				FinishTutorial();
				GameManager.Instance.ResumeHeroAfterTutorial(0.5f);
			}
		}
	}

	void FinishTutorial()
	{
		// MarkTutorialAsCompleted never stores CutChain, so that lesson can play again.
		MarkTutorialAsCompleted(ActiveTutorialID.ToString());
		Character.SetActive(false);
		HandGestureScript.gameObject.SetActive(false);
		foreach(GameObject obj in MessagesList)
		{
			obj.SetActive(false);
		}
		// Only lessons that froze time in Play get timeScale 1 back. Footsteps restart only if the
		// hero is running, undoing the stop in Play.
		switch (ActiveTutorialID) {
		case ID.Generic_PickUp_Collection:
		case ID.Fly_PickUp_Collection:
		case ID.Shield_PickUp_Collection:
		case ID.DontCutPlank:
			break;
		default:
			Time.timeScale = 1f;
			if( GameManager.Instance.HeroScript.IsRunning ) {
				WWisePlayer.Instance.PostSoundEvent(GameManager.Instance.HeroScript.gameObject
			                                      ,"Loop_footsteps_regular", false);
			}
			break;
		}

		// Clears the active state so that IsTutorialCompleted alone gates the next TryToPlay.
		ActiveTutorialID = ID.Invalid;
		CurrentTutorialType = TutorialType.None;
	}

	/// <summary>
	/// Invalid is returned for any unknown string.
	/// </summary>
	public static Tutorial.ID GetIDFromString(string idStr) 
	{
		Tutorial.ID id = ID.Invalid;
		// An unknown or empty string returns Invalid.
		switch(idStr) {
		case "CutChain":
			id = ID.CutChain;
			break;
		case "CutFirstPlank":
			id = ID.CutFirstPlank;
			break;
		case "DontCutPlank":
			id = ID.DontCutPlank;
			break;
		case "TapWood":
			id = ID.TapWood;
			break;
		case "CutChain_To_Kill_Enemy":
			id = ID.CutChain_To_Kill_Enemy;
			break;
		case "CutChain_To_Drop_Crate":
			id = ID.CutChain_To_Drop_Crate;
			break;
		case "Generic_PickUp_Collection":
			id = ID.Generic_PickUp_Collection;
			break;
		case "Fly_PickUp_Collection":
			id = ID.Fly_PickUp_Collection;
			break;
		case "Shield_PickUp_Collection":
			id = ID.Shield_PickUp_Collection;
			break;
		case "TapWood_To_Drop_Bird":
			id = ID.TapWood_To_Drop_Bird;
			break;
		case "TapWood_To_Slide_Crate":
			id = ID.TapWood_To_Slide_Crate;
			break;
		case "FixedPivot":
			id = ID.FixedPivot;
			break;
		case "FirstPuzzle":
			id = ID.FirstPuzzle;
			break;
		case "PuzzleIntro":
			id = ID.PuzzleIntro;
			break;
		}
		return id;
	}

	void PlayGrouupTutorial(Tutorial.ID tutId)
	{	
		GroupTutorialPackageList = null;

		TutorialGroup grp = null;
		for(int i = 0; i < TutorialGroupList.Count; ++i) {
			// Only the first group with this ID is used. Removing it means a later call with the
			// same ID finds nothing to play.
			if(TutorialGroupList[i].TutorialID == tutId) {
				grp = TutorialGroupList[i];
				grp.CopyTutorialPackages(ref GroupTutorialPackageList);
				break;
			}
		}

		if(grp) {
			TutorialGroupList.Remove(grp);
			GroupTutorialStep = 0;
			PlayNextGroupTutorialStep();
		}
	}

	void PlayNextGroupTutorialStep() 
	{
		// Needs a non-empty list. NotifyTutorialCompletion checks Count > 0 before it calls this.
		GameManager.Instance.NotifyTutorialAvailable(GroupTutorialPackageList[0].TutorialID);
		Play(GroupTutorialPackageList[0]);
		// The head of the list is removed after Play, so each completion moves to the next
		// package.
		GroupTutorialPackageList.RemoveAt(0);
		++GroupTutorialStep;
	}

	public void AddLockIdObjectPair(GameObject obj, Tutorial.ID lockId, int step)
	{
		bool found = false;
		foreach(TutorialLockIdObjectPair pair in LockIdObjectPairList)
		{
			// Duplicates are detected by object and lock ID only. When the same pair is registered
			// again, the first Step is kept.
			if(pair.LockId == lockId && pair.Obj == obj) {
				found = true;
				break;
			}
		}
		if(!found) {
			LockIdObjectPairList.Add( new TutorialLockIdObjectPair(obj, lockId, step) );
		}
	}

	public IEnumerator UnlockObjectLinkedWithTutorial(ID tutId, int tutStep)
	{
		float t = 0f;
		// This delay of about 0.5 is summed from AvgTimeStep, so it also runs while timeScale is
		// 0.
		while(t < 0.5f) {
			t += GameManager.Instance.AvgTimeStep;
			yield return null;
		}
		// The loop runs backwards because it removes matching entries while it goes.
		for(int i = LockIdObjectPairList.Count-1; i >= 0; --i) {
			TutorialLockIdObjectPair TLO = LockIdObjectPairList[i];
			if(TLO.LockId == tutId && TLO.Step == tutStep) {
				Destroy(TLO.Obj.GetComponent<TutorialLock>());
				LockIdObjectPairList.Remove(TLO);
			}
		}
	}

	public bool IsTutorialCompleted(string tutIdStr) {
		// A missing key reads as 0, which means not completed.
		return (PlayerPrefs.GetInt(tutIdStr, 0 ) == 1);
	}

	public void ResetTutorial(ID tutId) {
		PlayerPrefs.SetInt(tutId.ToString(), 0);
		PlayerPrefs.Save();
	}

	void MarkTutorialAsCompleted(string tutIdStr)
	{
		if( tutIdStr == "CutChain" ) { 
			return;
		}

		PlayerPrefs.SetInt(tutIdStr, 1);
		PlayerPrefs.Save();
	}

	public IEnumerator PlaySecondaryHandSwipeGesture(Vector3 pos, float duration, GameObject pivot)
	{
		SecondaryHandGestureScript.gameObject.SetActive(true);
		SecondaryHandGestureScript.PlayGesture(HandGesture.GestureType.Cut, pos);
		SecondaryGestureTargetPivot = pivot;

		float t = 0f;
		// The loop ends when the duration runs out or when NotifyChainBreak clears the pivot.
		// Time.deltaTime does not advance while timeScale is 0.
		while(t < duration && SecondaryGestureTargetPivot) {
			t += Time.deltaTime;
			yield return null;
		}

		SecondaryHandGestureScript.gameObject.SetActive(false);
	}

	public void PlaySecondaryHandTapGesture(Vector3 pos)
	{
		SecondaryTapHandGestureScript.gameObject.SetActive(true);
		SecondaryTapHandGestureScript.PlayGesture(HandGesture.GestureType.Tap, pos);
	}

	public void NotifyTrunkTapTutorialOver()
	{
		SecondaryTapHandGestureScript.gameObject.SetActive(false);
	}

	public void NotifyChainBreak(GameObject pivot)
	{
		// Only a break of the watched pivot stops the swipe hint.
		if(pivot == SecondaryGestureTargetPivot) {
			SecondaryGestureTargetPivot = null;
		}
	}



	public XmlElement GetXml(XmlDocument doc, GameObject tutorialPackagesRoot)
	{
		XmlElement rootXMLNode = doc.CreateElement("tutorial_packages_list");

		TutorialPackage package = null;
		TutorialGroup group = null;

		// Each direct child must carry either a TutorialPackage or a TutorialGroup. Any other
		// child is logged and skipped.
		foreach(Transform t in tutorialPackagesRoot.transform) {
			package = t.GetComponent<TutorialPackage>();
			if(package) {
				AddTutorialPackageXml(doc, rootXMLNode, package);
			} else {
				group = t.GetComponent<TutorialGroup>();
				if(group) {
					group.GetXml(doc, rootXMLNode);
				} else {
					Debug.LogError("Unknown tutorial package type");
				}
			}
		}

		return rootXMLNode;
	}


	public void LoadFromXml(XmlNode rootNode, GameObject tutorialPackagesRoot)
	{
		// Loading does nothing if tutorials are disabled, so no packages or groups are created.
		if( rootNode == null || GameManager.Instance.IsTutorialDisabled() ) {
			return;
		}

		XmlNode tutorialsNode = rootNode.SelectSingleNode("tutorial_packages_list");
		
		Tutorial.ID tutId;
		TutorialGroup group;
		foreach(XmlNode childNode in tutorialsNode) {
			// Every child needs an "id" attribute. An unknown name becomes Invalid.
			tutId = GetIDFromString( childNode.Attributes["id"].Value );
			if(childNode.Name == "tutorial_group") {
				// Groups are taken from the pool and kept until TryToPlay is called with
				// isGroupTutorial set.
				group = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Tutorial_Group).GetComponent<TutorialGroup>();
				group.LoadFromXml(childNode, tutId, tutorialPackagesRoot);
				TutorialGroupList.Add(group);
			} else {
				LoadTutorialPackageFromXml(childNode, tutId, tutorialPackagesRoot);
			}
		}
	}

	public static void AddTutorialPackageXml(XmlDocument doc, XmlElement xmlE, TutorialPackage package)
	{
		Transform t = package.transform;
		XmlElement newElem = (XmlElement)xmlE.AppendChild( doc.CreateElement("tutorial_package"));
		newElem.SetAttribute("id", package.TutorialID.ToString());
		// Positions are written as x,y,z with three decimals in the invariant culture, for example
		// "1.500,-2.000,0.000", so the output does not depend on the device locale.
		newElem.SetAttribute("pos", string.Format(CultureInfo.InvariantCulture, "{0:0.000}",t.position.x)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",t.position.y)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",t.position.z) );
		// hand_pos is omitted when there is no gesture point. The loader then sets NoHandGesture.
		if(package.GesturePosT) {
			newElem.SetAttribute("hand_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.GesturePosT.position.x)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.GesturePosT.position.y)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.GesturePosT.position.z) );
		}
		newElem.SetAttribute("char_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.CharacterPosT.position.x)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.CharacterPosT.position.y)+","+string.Format(CultureInfo.InvariantCulture, "{0:0.000}",package.CharacterPosT.position.z) );
	}
	
	public static GameObject LoadTutorialPackageFromXml(XmlNode node, ID tutId, GameObject tutorialPackagesRoot)
	{
		// The level offset is added to all three loaded positions.
		Vector3 levelOffset = LevelXmlGenerator.Instance.LevelPositionOffset;
		GameObject t = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.Tutorial_Package);
		Transform gestureT = t.transform.Find("GesturePosition");
		Transform characterT = t.transform.Find("CharacterPosition");
		TutorialPackage tp = t.GetComponent<TutorialPackage>();
		tp.TutorialID = tutId;
		t.transform.position = Utils.Vector3FromString(node.Attributes["pos"].Value) + levelOffset;
		t.transform.parent = tutorialPackagesRoot.transform;
		XmlAttribute handPos = node.Attributes["hand_pos"];
		if(handPos != null) {
			gestureT.position = Utils.Vector3FromString(handPos.Value) + levelOffset;
			tp.NoHandGesture = false;
		} else {
			tp.NoHandGesture = true;
		}
		// Turns the trigger collider on so that the player's touch can fire TryToPlay.
		t.GetComponent<BoxCollider2D>().enabled = true;
		characterT.position = Utils.Vector3FromString(node.Attributes["char_pos"].Value) + levelOffset;
		
		return t;
	}
}
