using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using VDMapUtils;
using SimpleJSON;
using Map = VDMapUtils.Map;

#region CustomLineVertices class

public class CustomLineVertex
{
	public Vector3 position = Vector3.zero;
	public Color color = Color.white;
	public float width = 1.0f;
		
	public CustomLineVertex() { }
}

#endregion

public class Building : MonoBehaviour
{
	#region Members

	#region Public Members

	public Transform FloorPrefab;

	#endregion
			
	#region Private Members
		
	private BeaconsFactory _beaconsFactory;
	private PathWay _refPathWay;
	private Vector3 _cameraPreviousPos;
	private bool _isFloorsDataReady = false;
	private float _selectDestinationZoomCoef = 1f;

	#endregion

	#region Properties

	public int HiddenTopic_GrandesEnseignes
	{
		get;
		private set;
	}

	public MapDataJsonLight RefJsonMap
	{
		get;
		private set;
	}

	public MapDataJson RefMap
	{
		get;
		private set;
	}
				
	public Dictionary<string, Transform> Floors
	{
		get;
		private set;
	}

	public Dictionary<string, Floor> FloorScripts
	{
		get;
		private set;
	}

	public int[] ImportantCategoriesId 
	{ 
		get; 
		private set; 
	}

	public Texture2D ShopInfoButtonTexture
	{
		get;
		private set;
	}

	public VDCamera RefVDCamera
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the coordinates of all beacons received through Indoor Atlas in format that suits the SDK
	/// </summary>
	public List<Beacon> Beacons
	{
		get;
		private set;
	}

	public Block SelectedBlock
	{
		get;
		private set;
	}

	public string CurrentFloor
	{
		get;
		private set;
	}

	public string[] VisibleFloors
	{
		get;
		private set;
	}

	#endregion

	#endregion

	#region Public Methods

	public Building(ref MapDataJson map)
	{
		RefMap = map;
	}

	#region Init
	
	/// <summary>
	/// Init members.
	/// </summary>
	private void Awake()
	{
		Logger.DebugLog("Building start");

		SelectedBlock = null;
		Beacons = null;
		_beaconsFactory = new BeaconsFactory();
		StartCoroutine(LoadShopInfoButtonTexture());
	
		GameObject mapDatasObj = GameObject.Find("MapDatas");
		if (mapDatasObj != null)
		{
			transform.position = Vector3.zero;
			Floors = new Dictionary<string, Transform>();

			RefJsonMap = mapDatasObj.GetComponent<MapDatas>().MapJsonData;
			ImportantCategoriesId = ProxyUnityToEclipse.Instance.GetImportantCategoriesId();
			RendererSettings.Instance.DrawWireframes = ProxyUnityToEclipse.Instance.EnableDrawWireframe();
			_selectDestinationZoomCoef = ProxyUnityToEclipse.Instance.GetSelectionDestinationZoomCoef();
			// A "Camera3D" object with a VDCamera is required. Without it, this line throws.
			RefVDCamera = GameObject.Find("Camera3D").GetComponent<VDCamera>();

			//Just to quicker access
			_refPathWay = this.GetComponent<PathWay>();

			GetSpecialHiddenTopics();

			_isFloorsDataReady = false;
		}
		else
		{
			// Building cannot work without the MapDatas object, so startup fails here rather than
			// later.
			throw new UnityException("No reference to map wa found!");
		}
	}

	private void Update()
	{
		// Floors are built once, on the first frame after the proxy reports them ready, and the
		// flag keeps later frames from rebuilding them.
		if (!_isFloorsDataReady && ProxyUnityToEclipse.Instance.IsFloorBuilded)
		{
			BuildFloors();
			_isFloorsDataReady = true;
		}
	}
	
	#endregion

	#region Floor methods	

	/// <summary>
	/// Go to the floor with the given id.
	/// </summary>
	/// <param name="id"> The floor id. </param>
	public void GoToFloor(string id)
	{
		// An unknown id, or a call before BuildFloors, makes the dictionary lookups throw, and the
		// catch turns that into a no-op.
		try
		{
			Vector3 floorPos = Floors[id].transform.position;
			Bounds? targetBounds = FloorScripts[id].Bounds;
			RefVDCamera.Move(floorPos, RefVDCamera.OrthographicSizeConst, true, false, ref targetBounds);
			SetCurrentFloor(id);
			SetVisibleFloors(new[] { id });

			if (ViewerInputHandler.DragGestureController != null)
			{
				ViewerInputHandler.DragGestureController.PreviousAxe = floorPos;
			}
		}
		catch
		{
			// the floor could has not being loaded yet
		}
	}

	/// <summary>
	/// Set the current floor.
	/// </summary>
	/// <param name="id"> The current floor id.</param>
	public void SetCurrentFloor(string id)
	{
		Logger.DebugLog(string.Format("Select floor '{0}'", id));
		CurrentFloor = id;

		foreach (var floor in Floors)
		{
			// The match relies on the floor object being named "Floor_" + id. If none matches, no
			// floor is flagged current, but OnChangeFloor is still raised.
			if (floor.Value.name == "Floor_" + id)
			{
				FloorScripts[id].IsCurrentFloor = true;
				RefVDCamera.ShowFloorById(id);
			}
			else
			{
				FloorScripts[floor.Key].IsCurrentFloor = false;
			}
		}

		ProxyUnityToEclipse.Instance.OnChangeFloor(id);
	}

	/// <summary>
	/// Set the visible floors.
	/// </summary>
	/// <param name="ids"> The visible floors ids.</param>
	public void SetVisibleFloors(string[] ids)
	{
		var visibleFloors = new List<string>();
		// Set all floors to disable
		foreach (var floor in Floors)
		{
			// Every floor is disabled first, so any floor missing from ids ends up hidden. An
			// unknown id throws partway and leaves VisibleFloors unchanged.
			FloorScripts[floor.Key].SetEnable(false, false);
		}

		// Set only the given floors to enable
		foreach (var floorId in ids)
		{
			FloorScripts[floorId].SetEnable(true, true);
			visibleFloors.Add(floorId);

			// If texture is not loaded yet, load it.
			if (FloorScripts[floorId].IsTextureLoaded == Floor.TextureState.Null)
			{
				StartCoroutine(FloorScripts[floorId].LoadTexure());
			}
			// Configurate it visibily according to the numbers of visible floors
			if (ids.Length > 1)
			{
				FloorScripts[floorId].SetVisibility(Floor._VISIBILITY_TRANSPARENT);
			}
			else
			{
				FloorScripts[floorId].SetVisibility(Floor._VISIBILITY_OPAQUE);
			}
		}

		VisibleFloors = visibleFloors.ToArray();
	}

	/// <summary>
	/// Toogle between all visible floors view
	/// </summary>
	public void ToogleGlobalView(bool active)
	{
		Vector3 camTargetPos = Vector3.zero;
		Bounds? bounds = null;
		Bounds globalbounds = new Bounds();			

		RefVDCamera.IsGlobalView = active;

		// Active global view
		if (active == true)
		{
			// Get the global bounds
			foreach (string visibleFloorId in VisibleFloors)
			{
				var currentBounds = FloorScripts[visibleFloorId].Bounds;
				// The first floor seeds the box, because encapsulating into a default Bounds would
				// also take in the origin. With no visible floors the camera targets a zero box at
				// the origin.
				if (bounds == null)
				{
					globalbounds = new Bounds(currentBounds.center, currentBounds.size);
					bounds = globalbounds;
				}
				else
				{
					globalbounds.Encapsulate(currentBounds);
				}
			}
			bounds = globalbounds;
			camTargetPos = globalbounds.center;				
		}
		else
		{
			camTargetPos = _cameraPreviousPos;
		}

		RefVDCamera.Move(camTargetPos, RefVDCamera.OrthographicSizeConst, true, false, ref bounds);
		// Update the previous pos coordinate
		_cameraPreviousPos = RefVDCamera.SelectedCamera.transform.position;
	}

	/// <summary>
	/// Toogle to the top view
	/// </summary>
	public void ToogleTopView(bool active)
	{
		RefVDCamera.ToogleTopView(active);
	}

	/// <summary>
	/// Get the floors ids associated to a block id
	/// </summary>
	/// <param name="blockId"> The block id</param>
	/// <returns> List of floor ids</returns>
	public string[] GetFloorIdFromBlockId(int blockId)
	{
		var result = new List<string>();

		if (RefJsonMap.Building.Destinations.ContainsKey(blockId))
		{
			Map.DestinationLightJson dest = RefJsonMap.Building.Destinations[blockId];
			{
				try
				{
					// The names come back with the "Floor_" prefix, unlike the raw ids used as
					// keys in Floors. A failure while reading shapes keeps whatever was added so
					// far.
					foreach (Map.ShapeId shapeId in dest.ShapeIndexes.ActualShapeList)
						result.Add("Floor_" + shapeId.FloorId);
				}
				catch { }
			}
		}

		return result.ToArray();
	}

	#endregion

	#region Destinations methods

	/// <summary>
	/// Build all the floors from JSON data.
	/// This all floors are instantiated, but only the first one is enabled
	/// </summary>
	public void BuildFloors()
	{
		Floors = new Dictionary<string, Transform>();
		FloorScripts = new Dictionary<string, Floor>();

		Transform newFloor;
		string first = string.Empty;
		string id = string.Empty;
		int i = 0;
		
		// Floors are instantiated in JSON order, and the first one becomes the current floor.
		// Duplicate floor names make Floors.Add throw.
		DateTime startTime = DateTime.Now;
		foreach (Map.FloorFullJson floor in RefJsonMap.Floors)
		{
			id = floor.TextResource.Name;

			if (i == 0)
			{
				first = id;
			}

			//Instantiate
			newFloor = (Transform)Instantiate(FloorPrefab, Vector3.zero, Quaternion.identity);
			newFloor.parent = transform;

			Floors.Add(id, newFloor);

			FloorScripts[id] = newFloor.GetComponent<Floor>();
			FloorScripts[id].Init(floor, this);

			i++;
		}

		Logger.LogTime("BuildFloors",startTime);

		// With no floors in the data, first stays empty and GoToFloor swallows the failed lookup,
		// so nothing is shown.
		GoToFloor(first);			
	}

	public void BuildFloorById(int id)
	{
		foreach (Map.FloorFullJson floor in RefJsonMap.Floors)
		{
			if (floor.TextResource.Name == id.ToString())
			{
				break;
			}
		}
	}

	/// <summary>
	/// Get the blocks associated with a shape.
	/// </summary>
	/// <param name="shapeId"> The shape id.</param>
	/// <returns> The list of blocks.</returns>
	public List<GameObject> GetBlocksByShapeId(int shapeId)
	{
		var blocks = new List<GameObject>();
		foreach (var floor in FloorScripts.Values)
		{
			var toAdd = floor.GetBlocksByShapeId(shapeId);
			if (toAdd.Count > 0)
			{
				blocks.AddRange(toAdd);
			}
		}
		return blocks;
	}

	/// <summary>
	/// Get the shape that is at the given position.
	/// </summary>
	/// <param name="position"> The position.</param>
	/// <returns> The shape gameobject.</returns>
	public GameObject GetShapeByPosition(Vector3 position)
	{
		GameObject result = null;
		foreach (var floor in FloorScripts.Values)
		{
			result = floor.GetShapeByPosition(position);
			if (result != null)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Select a destination by its id from a stringified JSON
	/// </summary>
	/// <param name="args">The id and animation flag</param>
	public void SelectDestination(string args)
	{
		int id = -1;
		bool playAnim = true;
			
		try
		{
			//The 2nd value must be a boolean indicating whether or not
			//the camera animation should be played.
			string[] values = args.Split(new char[] { ',' });

			// Expected format is "id,playAnim", for example "12,true". A missing second value
			// throws, is logged, and selects nothing.
			id = Convert.ToInt32(values[0]);
			playAnim = Convert.ToBoolean(values[1]);
			SelectDestination(id, true, playAnim);
		}
		catch (Exception e)
		{
			Logger.DebugLog(e.Message);
		}
	}

	/// <summary>
	/// Select a destination by its id
	/// </summary>
	/// <param name="id">The destination id</param>
	public void SelectDestination(int id, bool queue, bool playAnim = true)
	{
		// Negative ids are ignored. Ids absent from Destinations only clear the previous
		// selection.
		if (id < 0)
			return;

		Bounds? bounds = null;
		var currentFloors = new List<string>();
		try
		{
			// Reset all floors/blocks
			if (SelectedBlock != null)
			{
				foreach (var floor in FloorScripts.Values)
				{
					floor.ResetSelectedBlocks();
				}

				SelectedBlock = null;
			}

			// Select the destination
			if (RefJsonMap.Building.Destinations.ContainsKey(id))
			{
				Bounds bakBounds = new Bounds();
				Map.DestinationLightJson dest = RefJsonMap.Building.Destinations[id];

				foreach (Map.ShapeId shapeId in dest.ShapeIndexes.ActualShapeList)
				{
					bool containCurrentBlock = false;
					Floor currentFloor = FloorScripts[shapeId.FloorId.ToString()];

					if (currentFloor.ShapesIndex.ContainsKey(shapeId.Id))
					{
						if (currentFloor.IsVisible == false)
						{
							currentFloor.SetEnable(true, true);
						}

						var blocks = currentFloor.GetBlocksByShapeId(shapeId.Id);
						
						foreach(var currentBlock in blocks)						
						{
							// After the loop, SelectedBlock holds the last block found on any
							// floor.
							SelectedBlock = currentBlock.GetComponentInChildren<Block>();
							containCurrentBlock = true;
							// A zero extent marks the box as still empty, so the first block
							// replaces it and later blocks are encapsulated into it.
							if (bakBounds.extents != Vector3.zero)
							{
								bakBounds.Encapsulate(SelectedBlock.Bounds);
							}
							else
							{
								bakBounds = SelectedBlock.Bounds;
							}
						}

						if (containCurrentBlock)
						{
							currentFloors.Add(currentFloor.FloorDetails.TextResource.Name);
						}

						currentFloor.AnimateBlocks();
					}
				}

				// The camera frames the union of all selected blocks. When they sit on a single
				// floor, it frames only the last selected block.
				bounds = new Bounds(bakBounds.center, bakBounds.size);

				// Move camera to the given block center position
				if (SelectedBlock != null)
				{
					_refPathWay.DestroyPathway();
					RefVDCamera.IsGlobalView = false;

					// Move camera
					var targetPos = SelectedBlock.Center;
					ViewerInputHandler.DragGestureController.PreviousAxe = targetPos;
					if (currentFloors.Count > 0)
					{
						// Set visible flaag to selected floors
						SetCurrentFloor(currentFloors[0]);
						SetVisibleFloors(currentFloors.ToArray());

						if (currentFloors.Count == 1)
							bounds = new Bounds(SelectedBlock.Bounds.center, SelectedBlock.Bounds.size);
					}
					
					if(playAnim)
						RefVDCamera.Move(targetPos, 2d, true, queue, ref bounds, null, _selectDestinationZoomCoef);
					ProxyUnityToEclipse.Instance.SelectDestination(id);
				}
			}
		}
		catch (Exception e)
		{
			Logger.DebugLog(e.StackTrace);
		}
	}
	#endregion

	#region Indoor Atlas Beacons
	public void SetNewBunchOfBeacons(string rawData)
	{
		Debug.Log("SetNewBunchOfBeacons::Start");
		Beacons = _beaconsFactory.Build(rawData);
		Debug.Log("SetNewBunchOfBeacons::End");
	}
	#endregion

	#region Pathway

	/// <summary>
	/// Center the camera with the given pathway
	/// </summary>
	public void FocusOnPathWay(string idStart)
	{
		// A non-numeric string throws FormatException here.
		FocusOnPathWay(int.Parse(idStart));
	}

	/// <summary>
	/// Center the camera with the given pathway
	/// </summary>
	public void FocusOnPathWay(int idStart,int idEnd=-1)
	{
		Bounds? bounds = null;
		Vector3? targetPos = null;
		// An idEnd of -1 means no end id was given, so the pathway bounds come from the start id
		// alone.
		if (idEnd > -1)
		{
			bounds = _refPathWay.GetPathwayBounds(idStart,idEnd);
		}
		else
		{
			bounds = _refPathWay.GetPathwayBounds(idStart);
		}

		if (bounds != null)
		{
			targetPos = ((Bounds)bounds).center;
			// The explicit target position is the bounds center, so the Vector3.zero position is
			// passed alongside it.
			RefVDCamera.Move(Vector3.zero, 1.5, true, false, ref bounds, targetPos);
		}
	}
				
	/// <summary>
	/// Find path from a Json value
	/// </summary>
	/// <param name="args">The json</param>
	public void FindPathFromJson(string args)
	{			
		int idDestinationStart = -1;
		int idDestinationEnd = -1;
		int repeatMode = -1;
		try
		{
			var parsedJSON = JSON.Parse(args);
			idDestinationStart = parsedJSON["idDestinationStart"].AsInt;
			idDestinationEnd = parsedJSON["idDestinationEnd"].AsInt;
			repeatMode = parsedJSON["repeatMode"].AsInt;

			_refPathWay.FindPath(idDestinationStart, idDestinationEnd, repeatMode);
		}
		catch (Exception e)
		{
			Logger.DebugLog(e.StackTrace);
			// example: idDestinationStart: 3 | idDestinationEnd: 10 | repeatMode: 0
			string param = string.Format("idDestinationStart: {0} | idDestinationEnd: {1} | repeatMode: {2}", idDestinationStart, idDestinationEnd, repeatMode);
			Logger.DebugLog(param);
		}
	}

	/// <summary>
	/// Find the path with given destination ids
	/// </summary>
	/// <param name="idDestinationStart"> The start id.</param>
	/// <param name="idDestinationEnd"> The end id.</param>
	/// <param name="repeatMode"> The repeat mode.</param>
	public void FindPath(int idDestinationStart, int idDestinationEnd, int repeatMode)
	{
		try
		{
			_refPathWay.FindPath(idDestinationStart, idDestinationEnd, repeatMode);
		}
		catch (Exception e)
		{
			Logger.DebugLog(e.StackTrace);
			// example: idDestinationStart: 3 | idDestinationEnd: 10 | repeatMode: 0
			string param = string.Format("idDestinationStart: {0} | idDestinationEnd: {1} | repeatMode: {2}", idDestinationStart, idDestinationEnd, repeatMode);
			Logger.DebugLog(param);
		}
	}

	#endregion
	
	private void GetSpecialHiddenTopics()
	{
		int i = 0;
		// The stored value is the topic's position in enumeration order, not its dictionary key.
		// It stays 0 when no topic matches, and the last match wins.
		foreach (Map.HiddenTopic topic in RefJsonMap.HiddenTopics.Values)
		{
			
			if (topic.TextResource.Name == "_grandesEnseignes")
			{
				// Index of the "_grandesEnseignes" topic within HiddenTopics.Values.
				HiddenTopic_GrandesEnseignes = i;
			}

			i++;
		}
	}

	/// <summary>
	/// Loads the shop info button texture.
	/// </summary>
	private IEnumerator LoadShopInfoButtonTexture()
	{
		ShopInfoButtonTexture = null;
		byte[] textureRaw = ProxyUnityToEclipse.Instance.GetShopInfoButtonTextureRaw();
		// The 4x4 size is only a placeholder, because LoadImage resizes the texture to the decoded
		// image.
		ShopInfoButtonTexture = new Texture2D(4, 4);
		ShopInfoButtonTexture.LoadImage(textureRaw);
		// Loading is synchronous, so the coroutine finishes after a single yield.
		yield return null;	
	}
	#endregion
}
