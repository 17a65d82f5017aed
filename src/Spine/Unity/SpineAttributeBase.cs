using System;
namespace Spine.Unity {

	/// Extended by attributes that show a dropdown in the editor with spine names as options.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public abstract class SpineAttributeBase : UnityEngine.PropertyAttribute {
		public bool fallbackToTextField = false;
		public string dataField = string.Empty; // Used by AtlasRegion, BoneAttribute, SlotAttribute, and SkinAttribute to specify atlasAsset or skeletonDataAsset.
		public string startsWith = string.Empty;
		public bool includeNone = true;
	}

	/// <summary>
	/// Derives from PropertyAttribute directly, so it has none of the dataField, startsWith or
	/// includeNone options of SpineAttributeBase.
	/// </summary>
	public class SpineAtlasRegion : UnityEngine.PropertyAttribute {
		public string atlasAssetField;

		public SpineAtlasRegion (string atlasAssetField = "") {
			this.atlasAssetField = atlasAssetField;
		}
	}
}
