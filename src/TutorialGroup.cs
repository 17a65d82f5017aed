/*
 * Keeps a tutorial ID with a list of tutorial packages, and can write the group to XML or rebuild
 * it from XML. Loading moves this object under the given root, clears the list, then adds one
 * package for each child XML node.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class TutorialGroup: MonoBehaviour {

	List<TutorialPackage> TutorialPackageList = new List<TutorialPackage> ();
	public Tutorial.ID TutorialID = Tutorial.ID.Invalid;

	// Use this for initialization
	void Awake () {
		TutorialPackageList.Clear ();
	}

	public void AddTutorialPackage(TutorialPackage package)
	{
		TutorialPackageList.Add (package);
	}
	/// <summary>
	/// Points the caller's variable at a new list copy, so later adds here do not change it.
	/// </summary>
	public void CopyTutorialPackages(ref List<TutorialPackage> tutPackageList)
	{
		tutPackageList = new List<TutorialPackage> (TutorialPackageList);
	}
		
	public void GetXml(XmlDocument doc, XmlElement xmlE) {
		XmlElement groupElement = (XmlElement)xmlE.AppendChild (doc.CreateElement ("tutorial_group"));
		groupElement.SetAttribute ("id", TutorialID.ToString ());
			
		// Saving reads this object's child transforms, not the list, so a package added only
		// through AddTutorialPackage is not written.
		foreach (Transform child in this.transform) {
			Tutorial.AddTutorialPackageXml (doc, groupElement, child.GetComponent<TutorialPackage> ());
		}
	}
		
	public void LoadFromXml(XmlNode groupNode, Tutorial.ID groupTutId, GameObject tutorialPackagesRoot) {	
		TutorialID = groupTutId;
		
		this.transform.parent = tutorialPackagesRoot.transform;
		
		TutorialPackageList.Clear();

		// Every child node must carry an "id" attribute.
		foreach (XmlNode packageNode in groupNode) {
			Tutorial.ID tut_id = Tutorial.GetIDFromString(packageNode.Attributes["id"].Value);

			GameObject package = Tutorial.LoadTutorialPackageFromXml(packageNode, tut_id, this.gameObject);
			package.GetComponent<BoxCollider2D>().enabled = false;
			
			TutorialPackageList.Add(package.GetComponent<TutorialPackage>());
		}
	}
}
