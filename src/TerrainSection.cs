using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

[ExecuteInEditMode]
public class TerrainSection : MonoBehaviour
{
	#region Inner class

	private class TerrainNodeInfo
	{
		public float X;
		public float Y;

		public TerrainNodeInfo() { }

		public TerrainNodeInfo(float x, float y)
		{
			X = x; Y = y;
		}

		public Vector2 Vector { get { return new Vector2(X, Y); } set { X = value.x; Y = value.y; } }
	}

	private class CrossSectionNodeInfo
	{
		public float X;
		public float Y;

		public float U;
		public float V;

		public CrossSectionNodeInfo() { }

		public CrossSectionNodeInfo(float x, float y, float u, float v)
		{
			X = x; Y = y; U = u; V = v;
		}

		public CrossSectionNodeInfo(TerrainNodeInfo tNodeInfo, float u, float v)
		{
			X = tNodeInfo.X; Y = tNodeInfo.Y; U = u; V = v;
		}

		public Vector2 Vector { get { return new Vector2(X, Y); } }
		public Vector2 UV { get { return new Vector2(U, V); } }
	}

	private class PerpVecData
	{
		public Vector2 Up;
		public Vector2 Down;

		public Vector2 NextUp;
		public Vector2 NextDown;

		public PerpVecData() { }
		public PerpVecData(Vector2 up, Vector2 down)
		{
			Up = up.normalized;
			Down = down.normalized;
		}

		public void SetPerpPos(Vector2 up, Vector2 down)
		{
			Up = up.normalized;
			Down = down.normalized;
		}

		public void SetNextPerpPos(Vector2 nextUp, Vector2 nextDown)
		{
			NextUp = nextUp.normalized;
			NextDown = nextDown.normalized;
		}
	}

	private class GrassMeshData
	{
		public Vector2 P0;
		public Vector2 P1;
		public Vector2 P2;
		public Vector2 P3;

		public Vector2 UV0;
		public Vector2 UV1;
		public Vector2 UV2;
		public Vector2 UV3;

		public GrassMeshData() { }
		public GrassMeshData(Vector2 p0, Vector2 uv0, Vector2 p1, Vector2 uv1, Vector2 p2, Vector2 uv2, Vector2 p3, Vector2 uv3)
		{
			P0 = p0; UV0 = uv0; P1 = p1; UV1 = uv1; P2 = p2; UV2 = uv2; P3 = p3; UV3 = uv3;
		}
	}
	#endregion

	#region Variables

	private static float GrassW = 3f;
	public float CrossSectionTexW = 10f;
	public float CrossSectionTexH = 10f;
	public float GrassSurfaceHeightRatio = 0.8f;

	private float BaseY;
	public Transform LocalBaseT;
	public bool IsInverted = false;

	public GameObject PosIndicatorPrefab;
	public GameObject GrassSegmentsRoot;
	public GameObject TerrainSegmentsRoot;
	public GameObject ControlPointsRoot;

	//materials
	public string GrassMaterialName;
	public string GrassNightMaterialName;
	public string StoneMaterialName;
	public string DarkStoneMaterialName;
	public string StoneTileMaterialName;
	public string GrassCapMaterialName;
	public string GrassCapNightMaterialName;
	public string StoneCapMaterialName;
	public string DarkStoneCapMaterialName;
	public string TileCapMaterialName;


	/// <summary>
	/// If this is a floating terrain section, it is not based on the base plain.
	/// </summary>
	public bool IsFloating = false;

	private float LocalBaseY;
	private bool ContainStoneTiles = false;

	public bool DontInitializeOnAwake = false;

	//Stone tiles
	private Transform StoneLT;
	private Transform StoneRT;
	private Transform NightRT;

	//Left and right limit transforms
	private Transform LeftLimitT;
	public Transform LeftLimitTransform { get { return LeftLimitT; } }
	private Transform RightLimitT;
	public Transform RightLimitTransform { get { return RightLimitT; } }

	//Camera script reference
	private MainCameraScript CameraScript;

	//Terrain nodes info list
	private List<TerrainNodeInfo> TNInfoList = new List<TerrainNodeInfo>();

	//Cross section nodes info list
	private List<CrossSectionNodeInfo> CSNInfoList = new List<CrossSectionNodeInfo>();

	//Grass positions computed from node data
	private List<Vector2> GrassPosList = new List<Vector2>();

	//Grass edge vertices list
	private List<Vector2> EdgeVerticies = new List<Vector2>();

	//Grass perpendicular vectors
	private List<PerpVecData> PerpVecDataList = new List<PerpVecData>();

	//Grass mesh data
	private List<GrassMeshData> GrassMeshDataList = new List<GrassMeshData>();

	private Vector3 StoneTile_L_LimitPos = Vector3.zero;
	private Vector3 StoneTile_R_LimitPos = Vector3.zero;
	private Vector3 Night_R_LimitPos = Vector3.zero;
	[SerializeField]
	private bool _IsAllStoneSegment = false;
	public bool IsAllStoneSegment
	{
		get { return _IsAllStoneSegment; }
		// Any write, even false, marks the section as containing stone tiles.
		set { _IsAllStoneSegment = value; ContainStoneTiles = true; }
	}

	[SerializeField]
	private bool _IsNightTerrain = false;
	public bool IsNightTerrain
	{
		get { return _IsNightTerrain; }
		set { _IsNightTerrain = value; }
	}



	//Is this terrain already done processing
	private bool _IsProcessed = false;
	public bool IsProcessed { get { return _IsProcessed; } }

	private bool _IsInitialized = false;
	public bool IsInitialized { get { return _IsInitialized; } }

	private float _RespawnMarkerX = -1f;
	public float RespawnMarkerX { get { return _RespawnMarkerX; } }
	public float LeftLimitX { get { return LeftLimitT.position.x; } }
	public float RightLimitX { get { return RightLimitT.position.x; } }

	public Vector3 FirstControlPointPos { get { return TNInfoList[0].Vector; } }
	public Vector3 LastControlPointPos { get { return TNInfoList[TNInfoList.Count - 1].Vector; } }

	public float BottomCornerXOffset = 0f;
	public float BottomYOffset = 0f;

	#endregion

	#region Unity methods

	private void Awake()
	{
		if (!Application.isPlaying)
			MeshUtility.Instance.Initialize();

		// Initialize cleans the control points root, so the fallback comes first.
		if (ControlPointsRoot == null)
			ControlPointsRoot = transform.Find("Control points").gameObject;

		if (!DontInitializeOnAwake)
			Initialize();

		LeftLimitT = transform.Find("L");
		RightLimitT = transform.Find("R");
		CameraScript = MainCameraScript.Instance;
	}

	private void OnEnable()
	{
		IsFloating = false;
		_IsProcessed = false;
		_IsInitialized = false;

		// Pooled sections reset their per-use state each time they are enabled, the night marker
		// of their last use included. This reads LeftLimitT, so a section enabled before Awake has
		// run would throw.
		ContainStoneTiles = _IsAllStoneSegment;
		NightRT = null;
		_RespawnMarkerX = LeftLimitT.position.x;
	}

	private void OnDisable()
	{
		StopAllCoroutines();

		if (Application.isPlaying)
		{
			Transform sTL = transform.Find("Stone_L");
			Transform sTR = transform.Find("Stone_R");

			if (sTL != null) Destroy(sTL.gameObject);
			if (sTR != null) Destroy(sTR.gameObject);
		}
	}
	#endregion

	public void Initialize()
	{
		if (!_IsInitialized)
		{
			BaseY = IsFloating ? LocalBaseY : TerrainMaker.Instance.BasePosT.position.y;

			// In play mode, data is generated only for levels loaded from XML.
			if (LevelXmlGenerator.Instance.IsLevelLoadedFromXml || !Application.isPlaying)
				GenerateTerrainData();

			_IsInitialized = true;
		}

	}

	private void GenerateTerrainData()
	{
		//Clean up pools
		CleanPools(false);

		EdgeVerticies.Clear();

		// The order matters: nodes are read and sorted, grass is walked from them, nodes are
		// snapped onto the grass, and then the ground slices are built from the snapped nodes.
		ProcessTerrainNodes();
		GenerateGrassTop();
		ReAdjustTerrainNodes();
		GenerateCrossSectionSegments();
	}

	public void FinishProcessing()
	{
		_IsProcessed = true;
	}

	//Clean up this terrain section
	public IEnumerator InitiateClean()
	{
		CleanPools(true);

		float extraBufferX = TerrainMaker.Instance.IsGapFillModeOn ? 40f : 0;

		// This waits until the camera's MinX is 40 units past the right limit, or 80 units in
		// gap-fill mode, before the section returns to the pool.
		while (CameraScript.MinX - RightLimitT.position.x < 40f + extraBufferX)
			yield return new WaitForSeconds(.5f);

		PoolManager.Instance.ReturnObjectToPool(ObjectPool.PoolType.Terrain_Section, gameObject);
		TerrainMaker.Instance.NotifyTerrainSectionRemoval(this);
	}

	public void CleanPools(bool returnToPool = false)
	{
		//Clean up pools
		foreach (string tag in new List<string>() {"grass_segment", "terrain_cross_section", "terrain_node" })
		{
			Transform pRootT = null;

			switch (tag)
			{
				case "grass_segment": pRootT = GrassSegmentsRoot.transform; break;
				case "terrain_cross_section": pRootT = TerrainSegmentsRoot.transform; break;
				case "terrain_node": pRootT = ControlPointsRoot.transform; break;
			}

			//Return each object to the pool, or destroy it unless it is a terrain node
			if (pRootT != null)
			{
				List<GameObject> childList = new List<GameObject>();
				foreach (Transform child in pRootT) childList.Add(child.gameObject);

				for (int i = childList.Count - 1; i >= 0; i--)
				{
					if (returnToPool)
					{
						if (tag == "terrain_node")
							PoolManager.Instance.ReturnObjectToPool(ObjectPool.PoolType.Terrain_CP, childList[i]);
						else
                            childList[i].GetComponent<PoolableObject>().ReturnToPool();
					}
					else if (tag != "terrain_node")
					{
						// Destroy is not allowed in edit mode.
						if (Application.isPlaying)
							Destroy(childList[i]);
						else
							DestroyImmediate(childList[i]);
					}

				}//for
			}//if
		}//foreach
	}

	#region Terrain methods
	// Update is called once per frame
	void Update()
	{
	}

	private void ProcessTerrainNodes()
	{
		_IsNightTerrain = LevelXmlGenerator.Instance.IsInNightMode;

		TNInfoList.Clear();

		foreach (Transform c in transform.Find("Control points"))
		{
			if (c.tag == "terrain_node")
				TNInfoList.Add(new TerrainNodeInfo(c.position.x, c.position.y));
		}

		TNInfoList.Sort(delegate (TerrainNodeInfo x, TerrainNodeInfo y)
		{
			return x.X.CompareTo(y.X);
		});

		if (!Application.isPlaying)
		{
			StoneLT = transform.Find("Stone_L");
			StoneRT = transform.Find("Stone_R");
			NightRT = transform.Find("Night_R");

			if (StoneLT != null || StoneRT != null || NightRT != null)
			{
				if (StoneLT != null) StoneTile_L_LimitPos = StoneLT.position;
				if (StoneRT != null) StoneTile_R_LimitPos = StoneRT.position;
				if (NightRT != null) Night_R_LimitPos = NightRT.position;

				ContainStoneTiles = true;
			}
			else ContainStoneTiles = _IsAllStoneSegment;
		}
	}

	private void GenerateCrossSectionSegments()
	{
		float edgeX = 0f;
		CSNInfoList.Clear();

		CSNInfoList.Add(new CrossSectionNodeInfo(TNInfoList[0], 0f, FindV(TNInfoList[0].Y)));

		//From 1 since 0 is added
		int i = 1;

		// The first texture edge lies one texture width right of the first node, and U is measured
		// from edgeX - CrossSectionTexW.
		edgeX = CSNInfoList[0].X + CrossSectionTexW;
		bool lastNodeCrossed = false;

		while (true)
		{
			// Consumes nodes left of the current texture edge; i stays valid because the loop
			// breaks as soon as it reaches TNInfoList.Count. Needs at least two nodes, and the
			// first node must lie left of the first edge.
			while (TNInfoList[i].X < edgeX)
			{
				CSNInfoList.Add(new CrossSectionNodeInfo(TNInfoList[i], FindU(TNInfoList[i].X, edgeX - CrossSectionTexW), FindV(TNInfoList[i].Y)));

				//If this is the last node, break
				i++;
				if (i == TNInfoList.Count)
				{
					lastNodeCrossed = true;
					break;
				}
			}

			if (lastNodeCrossed) break;


			//If the curve intersects texture right edge add the interpolated position
			Vector2 iPoint = FindIntersectionPointOfTexture(TNInfoList[i - 1], TNInfoList[i], edgeX);
			// The split point is added twice: U = 1 closes the slice on the left and U = 0 opens
			// the next one, so each slice maps exactly one texture width. With CrossSectionTexW =
			// 10 and a start at x = 3, the edges fall at 13, 23, 33 and so on.
			CSNInfoList.Add(new CrossSectionNodeInfo(iPoint.x, iPoint.y, 1f, FindV(iPoint.y)));

			//Add right side of split, left edge of the mesh
			CSNInfoList.Add(new CrossSectionNodeInfo(iPoint.x, iPoint.y, 0, FindV(iPoint.y)));

			edgeX += CrossSectionTexW;
		}

		//Generate
		if (!Application.isPlaying)
			GenerateTerrainMeshes();
	}

	public void GenerateTerrainMeshes()
	{
		if (!Application.isPlaying)
			BaseY = (LocalBaseT != null) ? LocalBaseT.position.y : TerrainMaker.Instance.BasePosT.position.y;

		//Construct meshes
		{
			Vector2 pos0, pos1, uvPos0, uvPos1;
			string materialName;

			for (int i = 0; i < CSNInfoList.Count - 1; i++)
			{
				pos0 = CSNInfoList[i].Vector;
				pos1 = CSNInfoList[i + 1].Vector;

				uvPos0 = CSNInfoList[i].UV;
				uvPos1 = CSNInfoList[i + 1].UV;

				materialName = (_IsAllStoneSegment || _IsNightTerrain) ? DarkStoneMaterialName : StoneMaterialName;

				if (ContainStoneTiles)
				{
					if (StoneLT != null && StoneRT != null)
					{
						// When both stone markers exist, stone covers only the range between them.
						// With one marker, stone runs from the left marker to the right end, or
						// from the left end to the right marker.
						if (pos0.x > StoneTile_L_LimitPos.x && pos0.x < StoneTile_R_LimitPos.x)
							materialName = DarkStoneMaterialName;
					}
					else if (StoneLT != null && pos0.x > StoneTile_L_LimitPos.x || StoneRT != null && pos0.x < StoneTile_R_LimitPos.x)
						materialName = DarkStoneMaterialName;

					//Check if the terrain is a night section too
					if (NightRT != null && pos0.x > Night_R_LimitPos.x)
						materialName = DarkStoneMaterialName;
				}

				// Split points are stored twice at the same position, so a zero-width pair would
				// give a degenerate quad; such pairs are skipped.
				if (pos0 != pos1)
				{
					if (!IsInverted)
						MeshUtility.CreateMesh(new Vector2(pos0.x, BaseY), new Vector2(uvPos0.x, 0), pos0, uvPos0, pos1, uvPos1, new Vector2(pos1.x, BaseY), new Vector2(uvPos1.x, 0), materialName, "terrain_segment", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);
					else
						MeshUtility.CreateMesh(new Vector2(pos1.x, BaseY), new Vector2(uvPos1.x, 0f), pos1, uvPos1, pos0, uvPos0, new Vector2(pos0.x, BaseY), new Vector2(uvPos0.x, 0f), materialName, "terrain_segment", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);
				}
			}
		}

		//Construct end caps
		{
			//First: we have 2 mesh to create at both ends because UV positions needs to be put in a trapezoid shape
			float shift0 = 2.5f;
			float shift1 = 4.25f;

			//Left cap
			Vector2 dir = (TNInfoList[1].Vector - TNInfoList[0].Vector).normalized;
			// Caps extend 2.5 units outward and 4.25 units inward along the end segment, giving a
			// trapezoid that overlaps the first and last slices.
			Vector2 pos = TNInfoList[0].Vector - dir * shift0;
			Vector2 pos1 = TNInfoList[0].Vector + dir * shift1;

			//Assign UV positions at left end of the level
			bool isStoneTile = _IsNightTerrain || _IsAllStoneSegment || (StoneRT != null && StoneLT == null);

			if (IsInverted)
				MeshUtility.CreateMesh(new Vector2(pos1.x, BaseY), new Vector2(1, FindV(BaseY)), pos1, new Vector2(1, FindV(pos1.y)), pos, new Vector2(0, FindV(pos.y)), new Vector2(pos.x, BaseY), new Vector2(0, FindV(BaseY)), isStoneTile ? DarkStoneCapMaterialName : StoneCapMaterialName, "terrain_segment_cap", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);
			else
				MeshUtility.CreateMesh(new Vector2(pos.x, BaseY), new Vector2(0, FindV(BaseY)), pos, new Vector2(0, FindV(pos.y)), pos1, new Vector2(1, FindV(pos1.y)), new Vector2(pos1.x, BaseY), new Vector2(1, FindV(BaseY)), isStoneTile ? DarkStoneCapMaterialName : StoneCapMaterialName, "terrain_segment_cap", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);

			//Right cap
			dir = (TNInfoList[TNInfoList.Count - 1].Vector - TNInfoList[TNInfoList.Count - 2].Vector).normalized;
			pos = TNInfoList[TNInfoList.Count - 1].Vector - dir * shift1;
			pos1 = TNInfoList[TNInfoList.Count - 1].Vector + dir * shift0;

			//Stone check
			isStoneTile = _IsNightTerrain || _IsAllStoneSegment || (StoneLT != null && StoneRT == null) || NightRT != null;

			if (IsInverted)
				MeshUtility.CreateMesh(new Vector2(pos1.x, BaseY), new Vector2(0, FindV(BaseY)), pos1, new Vector2(0, FindV(pos1.y)), pos, new Vector2(1, FindV(pos.y)), new Vector2(pos.x, BaseY), new Vector2(1, FindV(BaseY)), isStoneTile ? DarkStoneCapMaterialName : StoneCapMaterialName, "terrain_segment_cap", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);
			else
				MeshUtility.CreateMesh(new Vector2(pos.x, BaseY), new Vector2(1, FindV(BaseY)), pos, new Vector2(1, FindV(pos.y)), pos1, new Vector2(0, FindV(pos1.y)), new Vector2(pos1.x, BaseY), new Vector2(0, FindV(BaseY)), isStoneTile ? DarkStoneCapMaterialName : StoneCapMaterialName, "terrain_segment_cap", "terrain_cross_section", TerrainSegmentsRoot, HelperData.TerrainMeshZ);
		}
	}

	private float FindU(float x, float orgX)
	{
		return (x - orgX) / CrossSectionTexW;
	}

	private float FindV(float y)
	{
		return (y - BaseY) / CrossSectionTexH;
	}

	private float FindV(float y, float orgY)
	{
		return (y - orgY) / CrossSectionTexH;
	}

	private Vector2 FindIntersectionPointOfTexture(TerrainNodeInfo tNI0, TerrainNodeInfo tNI1, float texRightEdgeX)
	{
		//Use the line line intersection code with a tall vertical line from y: -1000 above to y: 1000
		Vector2 l1P = tNI0.Vector;
		Vector2 l1V = tNI1.Vector - tNI0.Vector;

		// A vertical line through the texture edge, 2000 units tall, covers any node height within
		// plus or minus 1000. Nodes outside that range still intersect, because the lines are
		// treated as infinite.
		Vector2 l2P = new Vector2(texRightEdgeX, -1000f);
		Vector2 l2V = new Vector2(texRightEdgeX, 1000f) - l2P;

		return LineLineIntersection(l1P, l1V, l2P, l2V);
	}

	//Source: http://mathworld.wolfram.com/Line-LineIntersection.html
	public Vector2 LineLineIntersection(Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		Vector3 linePoint2LinePoint1 = linePoint2 - linePoint1;

		Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
		Vector3 crossVec3and2 = Vector3.Cross(linePoint2LinePoint1, lineVec2);
		float planarFactor = Vector3.Dot(linePoint2LinePoint1, crossVec1and2);

		// Lines are coplanar and not parallel. Take into account rounding errors.
		if ((Mathf.Abs(planarFactor) < 0.0001f) && (crossVec1and2.sqrMagnitude > 0.0001f))
		{
			// s is the fraction along lineVec1, so the result falls between the two nodes when 0
			// <= s <= 1.
			float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
			return linePoint1 + (lineVec1 * s);
		}
		else Debug.LogError("Intersection error");

		return Vector3.zero;
	}
	#region Grass creation methods

	/// <summary>
	/// By comparing found grass positions and original des pos, find the nearest grass position and re-assign that one
	/// </summary>
	private void ReAdjustTerrainNodes()
	{
		for (int i = 1; i < TNInfoList.Count - 1; i++)
		{
			TerrainNodeInfo tNI = TNInfoList[i];
			Vector2 dPos = tNI.Vector;

			float minDist = 99999;
			int minFoundIndex = -1;

			for (int j = 0; j < GrassPosList.Count; j++)
			{
				Vector2 p = GrassPosList[j];

				if ((dPos - p).sqrMagnitude < minDist)
				{
					minDist = (dPos - p).sqrMagnitude;
					minFoundIndex = j;
				}
			}

			// Each inner node snaps to its nearest smoothed grass point, so the ground slices
			// follow the grass edge. The first and last nodes keep their positions. This needs
			// GrassPosList to be filled first, so it must run after GenerateGrassTop.
			tNI.Vector = GrassPosList[minFoundIndex];
		}
	}

	private void GenerateGrassTop()
	{
		Vector2 startPos = TNInfoList[0].Vector;
		float length = .5f;
		float minLength = 4f;
		int nextIndex = 1;

		Vector2 end = TNInfoList[nextIndex].Vector;
		Vector2 dir = (end - startPos).normalized;

		GrassPosList.Clear();
		GrassPosList.Add(startPos);

		while (true)
		{
			// The heading eases 20% toward the target each 0.5-unit step, which rounds corners and
			// spaces grass points evenly along the curve.
			dir = Vector2.Lerp(dir, (end - startPos).normalized, .2f);

			startPos += dir * length;

			// A target counts as reached within 2 units, because sqrMagnitude < 4 means a distance
			// under 2, or once it is passed in x. For the final node minLength drops to 0, so only
			// passing its x ends the walk.
			if ((end - startPos).sqrMagnitude < minLength || startPos.x >= end.x)
			{
				nextIndex++;
				if (nextIndex == TNInfoList.Count - 1) minLength = 0;
				if (nextIndex == TNInfoList.Count) break;

				end = TNInfoList[nextIndex].Vector;
			}

			GrassPosList.Add(startPos);
		}

		GenerateGrassMeshData();
	}

	/// <summary>
	/// Creates grass meshes in between grass positions. One of the grass meshes become the texture for
	/// the edge collider. Creates 2 meshes fro end caps.
	/// </summary>
	private void GenerateGrassMeshData()
	{
		//First remove repetitive grass positions (which are positioned close to the end of the each grass section)
		float minDistance = 2;
		int lastElementIndex = GrassPosList.Count - 1;

		Vector2 lElemPos = GrassPosList[lastElementIndex];
		// This walks back from the last point and keeps only points more than sqrt(2) units apart,
		// dropping the run of close points that gathers where the walk slows near each target.
		for (int i = lastElementIndex - 1; i >= 0; i--)
		{
			if ((GrassPosList[i] - lElemPos).sqrMagnitude > minDistance)
			{
				if (i + 1 < lastElementIndex)
					GrassPosList.RemoveRange(i + 1, lastElementIndex - (i + 1));

				lastElementIndex = i;
				lElemPos = GrassPosList[lastElementIndex];

				if (lastElementIndex <= 0) break;
			}
		}

		//Last pos did not get removed, remove manually
		if ((GrassPosList[0] - GrassPosList[1]).sqrMagnitude < minDistance * .5)
			GrassPosList.RemoveAt(1);

		//Find each perpendicular vector and assign to relevant grass positions
		CalculateMeshPerpendicularVectors();
		GenerateGrassMeshVerticesAndUV();

		//Generate grass meshes only in editing mode. Otherwise it will be done with UV correction codes
		if (!Application.isPlaying)
			GenerateGrassMeshes();
	}

	/// <summary>
	/// Create a pair of perpendicular vectors - Up and down - at each grass position
	/// </summary>
	private void CalculateMeshPerpendicularVectors()
	{
		PerpVecDataList.Clear();

		// The first entry starts at zero and only receives Next vectors. After the averaging
		// below, its Up becomes half of segment 1's normal, and the last entry's Up becomes half
		// of its own normal, because its Next vectors stay zero.
		PerpVecDataList.Add(new PerpVecData(Vector2.zero, Vector2.zero));

		for (int i = 1; i < GrassPosList.Count; i++)
		{
			Vector2 dir = GrassPosList[i] - GrassPosList[i - 1];
			Vector2 perpUp = new Vector2(-dir.y, dir.x);

			PerpVecDataList.Add(new PerpVecData(perpUp, -perpUp));

			PerpVecDataList[i - 1].SetNextPerpPos(PerpVecDataList[i].Up, PerpVecDataList[i].Down);
		}
	}

	/// <summary>
	/// Generate mesh vertices for each grass segment mesh using perpendicular vectors
	/// </summary>
	private void GenerateGrassMeshVerticesAndUV()
	{
		float width = 3f;
		int prevIndex = 0;
		int curIndex = prevIndex;
		float prevUV = 0;
		float curUV = 0f;
		bool isPrevUVNull = false;

		GrassMeshDataList.Clear();

		bool isPrevStoneSec = true;

		for (int i = 0; i < PerpVecDataList.Count; i++)
		{
			// Averaging the normal with the next segment's normal joins neighbouring quads without
			// gaps. The result is not re-normalized here, but SetPerpPos normalizes it.
			PerpVecDataList[i].SetPerpPos((PerpVecDataList[i].Up + PerpVecDataList[i].NextUp) / 2, (PerpVecDataList[i].Down + PerpVecDataList[i].NextDown) / 2);

			if (i > 0)
			{
				//Find angle between this UpVec and previous UpVec
				//If the angle is 5 degrees or more, create mesh
				// Neighbouring points whose normals differ by less than 5 degrees are merged into
				// one longer quad. A new quad is forced at the last point, at each stone-region
				// boundary, and after the UV reaches 1.
				float cosAngle = Mathf.Cos(5.0f * Mathf.Deg2Rad);

				bool isStoneSec = GrassPosList[i].x > StoneTile_L_LimitPos.x && GrassPosList[i].x < StoneTile_R_LimitPos.x;
				bool isStoneBoundary = ContainStoneTiles && (isStoneSec != isPrevStoneSec);

				if ((!isPrevUVNull && i < PerpVecDataList.Count - 1 && Vector2.Dot(PerpVecDataList[i - 1].Up, PerpVecDataList[i].Up) > cosAngle) && !isStoneBoundary)
				{

				}
				else
				{
					GrassMeshDataList.Add(new GrassMeshData(GrassPosList[prevIndex] + PerpVecDataList[prevIndex].Down * width, new Vector2(prevUV, 0),
															GrassPosList[prevIndex] + PerpVecDataList[prevIndex].Up * width, new Vector2(prevUV, 1), 
															GrassPosList[curIndex] + PerpVecDataList[curIndex].Up * width, new Vector2(curUV, 1), 
															GrassPosList[curIndex] + PerpVecDataList[curIndex].Down * width, new Vector2(curUV, 0)));

					//Find edge positions for collider
					Vector2 boost = (prevIndex == 0) ? (GrassPosList[0] - GrassPosList[1]).normalized * GrassW * .8f : Vector2.zero;
					EdgeVerticies.Add(GrassPosList[prevIndex] + PerpVecDataList[prevIndex].Up * width * GrassSurfaceHeightRatio + boost);

					if (i == PerpVecDataList.Count - 1)
					{
						int lastIndex = GrassPosList.Count - 1;
						boost = (GrassPosList[lastIndex] - GrassPosList[lastIndex - 1]).normalized * GrassW * .8f;

						//the very last position
						EdgeVerticies.Add(GrassPosList[curIndex] + PerpVecDataList[curIndex].Up * width * GrassSurfaceHeightRatio + boost);

						//Check if its y is higher than Base y
						if (EdgeVerticies[EdgeVerticies.Count - 1].y > BaseY)
							EdgeVerticies.Add(new Vector2(EdgeVerticies[EdgeVerticies.Count - 1].x, BaseY));
					}

					prevIndex = curIndex;

					if (isPrevUVNull)
					{
						prevUV = 0;
						curUV = 0;
					}
					else prevUV = curUV;
				}//else
			}
			else
			{
				// The collider starts with a point dropped to BaseY, or 3 units below when the
				// start lies under the base, so the left end has a wall.
				Vector2 pos = GrassPosList[0] + PerpVecDataList[0].Up * width * GrassSurfaceHeightRatio + (GrassPosList[0] - GrassPosList[1]).normalized * GrassW * .8f;

				if (pos.y > BaseY)
					EdgeVerticies.Add(new Vector2(pos.x, BaseY));
				else
					EdgeVerticies.Add(new Vector2(pos.x, pos.y - width));
			}//else : i > 0

			curIndex++;
			// U advances 0.1 per grass point, so a quad spans 0.1 times the number of points it
			// covers. The texture restarts at 0 after ten points, once curUV reaches 1; ten sums of
			// 0.1 are not exactly 1, so it is compared with a margin.
			curUV += .1f;

			isPrevUVNull = (curUV > .95f);

			isPrevStoneSec = GrassPosList[i].x > StoneTile_L_LimitPos.x && GrassPosList[i].x < StoneTile_R_LimitPos.x;
		}//for

		AssignEdgeCollider();
	}

	public void GenerateGrassMeshes()
	{
		//Construct meshes
		{
			string materialName;
			string tag;
			foreach (GrassMeshData d in GrassMeshDataList)
			{
				materialName = _IsNightTerrain ? GrassNightMaterialName : GrassMaterialName;
				tag = "grass_segment";

				if (ContainStoneTiles)
				{
					if (_IsAllStoneSegment)
					{
						materialName = StoneTileMaterialName;
						tag = "stone_tile";
					}
					else if (NightRT != null && d.P0.x > Night_R_LimitPos.x)
					{
						materialName = GrassNightMaterialName;
						tag = "grass_segment";
					}
					else if (StoneLT != null && StoneRT != null)
					{
						if (d.P0.x > StoneTile_L_LimitPos.x && d.P0.x < StoneTile_R_LimitPos.x)
						{
							materialName = StoneTileMaterialName;
							tag = "stone_tile";
						}
					}
					else if (StoneLT != null && d.P0.x > StoneTile_L_LimitPos.x || StoneRT != null && d.P0.x < StoneTile_R_LimitPos.x)
					{
						materialName = StoneTileMaterialName;
						tag = "stone_tile";
					}
				}

				MeshUtility.CreateMesh(d.P0, d.UV0, d.P1, d.UV1, d.P2, d.UV2, d.P3, d.UV3, materialName, tag, "grass_segment", GrassSegmentsRoot, HelperData.TerrainMeshZ - .01f);
			}
		}

		//Construct end caps
		{
			GrassMeshData d;

			float shift = 3;

			//We have 2 mesh to create at both ends because UV positions needs to be put in a trapezoid shape

			bool isStoneTile;

			//Left cap
			d = GrassMeshDataList[0];

			isStoneTile =  _IsAllStoneSegment || StoneRT != null && StoneLT == null;

			MeshUtility.CreateMesh(d.P0 - (d.P3 - d.P0).normalized * shift, new Vector2(0, 0), d.P1 - (d.P2 - d.P1).normalized * shift, new Vector2(0, 1), d.P1, new Vector2(1, 1), d.P0, new Vector2(1, 0), isStoneTile ? TileCapMaterialName : (_IsNightTerrain ? GrassCapNightMaterialName : GrassCapMaterialName), isStoneTile ? "tile_cap_mesh" : "grass_segment_cap", "grass_segment", GrassSegmentsRoot, HelperData.TerrainMeshZ - .01f);

			//Right cap
			d = GrassMeshDataList[GrassMeshDataList.Count - 1];

			isStoneTile = _IsAllStoneSegment || StoneRT == null && StoneLT != null;

			MeshUtility.CreateMesh(d.P3, new Vector2(1, 0), d.P2, new Vector2(1, 1), d.P2 + (d.P2 - d.P1).normalized * shift, new Vector2(0, 1), d.P3 + (d.P3 - d.P0).normalized * shift, new Vector2(0, 0), isStoneTile ? TileCapMaterialName : (_IsNightTerrain || NightRT != null ? GrassCapNightMaterialName : GrassCapMaterialName), isStoneTile ? "tile_cap_mesh" : "grass_segment_cap", "grass_segment", GrassSegmentsRoot, HelperData.TerrainMeshZ - .01f);
		}
	}

	//Destroy all the edge collider components and generate a new one, then assign the collider points.
	private void AssignEdgeCollider()
	{
		//Delete previous components
		EdgeCollider2D[] allEdgeCollider = gameObject.GetComponents<EdgeCollider2D>();
		// Every existing EdgeCollider2D is removed first, so regenerating never stacks colliders.
		for (int i = allEdgeCollider.Length - 1; i >= 0; i--)
			DestroyImmediate(allEdgeCollider[i]);

		//Make sure the collider Vectors are in local space
		for (int i = 0; i < EdgeVerticies.Count; i++)
			EdgeVerticies[i] = EdgeVerticies[i] - new Vector2(transform.position.x, transform.position.y);

		//New edge collider
		EdgeCollider2D edgeC = gameObject.AddComponent<EdgeCollider2D>();
		edgeC.points = EdgeVerticies.ToArray();
		edgeC.sharedMaterial = TerrainMaker.Instance.GrassMaterial;
	}
	#endregion

	#endregion

	#region Other methods

	public void SetStoneTileLimits(Vector3 lPos, Vector3 rPos)
	{
		if (lPos != Utils.InValidVector)
		{
			StoneTile_L_LimitPos = lPos;
			StoneLT = new GameObject("Stone_L").transform;
			StoneLT.position = lPos;
			StoneLT.parent = transform;
		}
		else
			StoneLT = null;

		if (rPos != Utils.InValidVector)
		{
			StoneTile_R_LimitPos = rPos;
			StoneRT = new GameObject("Stone_R").transform;
			StoneRT.position = rPos;
			StoneRT.parent = transform;
		}
		else
			StoneRT = null;

		// This is set even when both positions are invalid.
		ContainStoneTiles = true;
	}

	public void SetNightShiftMarker(Vector3 nPos)
	{
		GameObject nGo = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.CameraTarget);

		nGo.name = "Night_R";
		nGo.transform.position = nPos;
		nGo.transform.parent = transform;

		Night_R_LimitPos = nPos;
		NightRT = nGo.transform;

		//Hide after 15 seconds
		GenericObjectCleaner.Instance.AddPoolInfo(new GenericObjectCleaner.ObjectPoolInfo(nGo, ObjectPool.PoolType.CameraTarget, 15));
	}

	public void SetGhostActivator(Vector3 pos)
	{
		GameObject nGo = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.CameraTarget);

		nGo.name = "Ghost_activator";
		nGo.transform.position = pos;
		nGo.transform.parent = transform;

		//Hide after 15 seconds
		GenericObjectCleaner.Instance.AddPoolInfo(new GenericObjectCleaner.ObjectPoolInfo(nGo, ObjectPool.PoolType.CameraTarget, 15));
	}

	public void DeployStopPoint(Vector3 pos, float timeLimit, Tutorial.ID tutId)
	{
		GameObject nGo = PoolManager.Instance.FindInActiveObjectOfType(ObjectPool.PoolType.HeroStopPoint);

		nGo.name = "Hero_stop_point";
		nGo.transform.position = pos;
		nGo.transform.parent = transform;
		nGo.GetComponent <HeroStopPoint>().TimeLimit = timeLimit;
        nGo.GetComponent<HeroStopPoint>().TutorialID = tutId;

		//Hide after 100 seconds
		GenericObjectCleaner.Instance.AddPoolInfo(new GenericObjectCleaner.ObjectPoolInfo(nGo, ObjectPool.PoolType.HeroStopPoint, 100));
	}

	public void SetRespawnXPos(float respawnX)
	{
		_RespawnMarkerX = respawnX;
	}

	public void SetLocalBaseY(float baseY)
	{
		LocalBaseY = baseY;
		IsFloating = true;
	}
	#endregion

	#region Save and load methods

	public XmlElement GetXml(XmlDocument doc)
	{
		XmlElement tRootEl = doc.CreateElement("terrain_section");

		//Left limit
		Transform l = transform.Find("L");
		Transform r = transform.Find("R");
		// Positions are saved with two decimals, so reloading rounds them to 0.01.
		tRootEl.SetAttribute("l_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", l.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", l.position.y));
		tRootEl.SetAttribute("r_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", r.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", r.position.y));

		//Stone tile position
		Transform sTL = transform.Find("Stone_L");
		Transform sTR = transform.Find("Stone_R");

		if (sTL != null) tRootEl.SetAttribute("stone_l_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sTL.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sTL.position.y));
		if (sTR != null) tRootEl.SetAttribute("stone_r_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sTR.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", sTR.position.y));

		//Night limits
		Transform nR = transform.Find("Night_R");
		if (nR != null)
			tRootEl.SetAttribute("night_r_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", nR.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", nR.position.y));

		Transform gh = transform.Find("Ghost_activator");
		if (gh != null)
			tRootEl.SetAttribute("ghost_act_pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", gh.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", gh.position.y));


		//Inverted flag
		if (IsInverted) tRootEl.SetAttribute("is_inverted", "1");

		//Stone terrain flag
		if (_IsAllStoneSegment) tRootEl.SetAttribute("is_all_stone_seg", "1");

		//Night terrain flag
		if (_IsNightTerrain) tRootEl.SetAttribute("is_night_terrain", "1");

		//Respawn position
		if (transform.Find("ReSpawn_Marker") != null)
			tRootEl.SetAttribute("respawn_x", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", transform.Find("ReSpawn_Marker").position.x));

		//Hero stop position
		Transform hStPT = Utils.GetChildObjectWithTag(transform, "hero_stop_point");

		if (hStPT)
		{
			tRootEl.SetAttribute("hero_stop_point", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", hStPT.position.x) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", hStPT.position.y));
			tRootEl.SetAttribute("hero_stop_dur", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", hStPT.GetComponent<HeroStopPoint>().TimeLimit));

            TutorialLock tutLock = hStPT.GetComponent<TutorialLock>();
            if (tutLock) tRootEl.SetAttribute("tut_id", tutLock.LockId.ToString());
		}

		// The nodes are re-read from the control points first, so the count and the saved
		// positions are the raw editor ones rather than the snapped ones.
		ProcessTerrainNodes();

		//Terrain nodes
		XmlElement cPsRootEl = (XmlElement)tRootEl.AppendChild(doc.CreateElement("control_points"));
		cPsRootEl.SetAttribute("count", TNInfoList.Count.ToString());
		cPsRootEl.SetAttribute("is_floating", IsFloating ? "1" : "0");

		if (LocalBaseT != null)
			cPsRootEl.SetAttribute("local_base_y", LocalBaseT.position.y.ToString(CultureInfo.InvariantCulture));

		foreach (TerrainNodeInfo t in TNInfoList)
		{
			XmlElement cPEl = (XmlElement)cPsRootEl.AppendChild(doc.CreateElement("control_point"));
			cPEl.SetAttribute("pos", string.Format(CultureInfo.InvariantCulture, "{0:0.00}", t.X) + "," + string.Format(CultureInfo.InvariantCulture, "{0:0.00}", t.Y));
		}

		return tRootEl;
	}

	public void LoadFromXml()
	{

	}

	#endregion
	private void OnCollisionEnter2D(Collision2D collider)
	{
		GameObject col = collider.gameObject;

		switch (col.tag)
		{
			case "Plank":
			case "Weight":
			case "Crate":
				TerrainHitSoundPlayer terrainHitSound = col.GetComponent<TerrainHitSoundPlayer>();
				if (terrainHitSound != null)
				{
					terrainHitSound.PlaySound();
				}
				break;
		}
	}
}
