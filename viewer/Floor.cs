/*
 * Builds a floor's shape blocks from its JSON data and shows the floor-plan texture on Top. Init
 * must run before Start, because Start sizes the block arrays from FloorDetails and starts
 * BuildBlocks. BuildBlocks creates one block per frame, puts selectable shapes into a dynamic
 * container and the rest into a static one, then merges each container's meshes. LoadTexure
 * decodes the image and marks it Loaded, and Update applies it to Top only while the floor is
 * visible. SetEnable records the wanted visibility; Update then switches the GameObject after a
 * short delay in Active, which SetEnable cancels by clearing _floorActiveProcessing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using VDMapUtils.Map;
using VDConstants;

public class Floor : MonoBehaviour
{
    public const float _VISIBILITY_OPAQUE = 1f;
    public const float _VISIBILITY_TRANSPARENT = 0.5f;

    /// <summary>
    /// Byte limit used when the proxy gives no value; 4194304 is 4 × 1024 × 1024.
    /// </summary>
    public const long _TEXTURE_SIZE_MAX_DEFAULT = 4194304L;
    /// <summary>
    /// Byte cap compared with the raw texture length in LoadTexure; Init replaces it with the
    /// proxy's value times 1024 × 1024.
    /// </summary>
    public long _TEXTURE_SIZE_MAX = _TEXTURE_SIZE_MAX_DEFAULT;
    public string Id;
    /// <summary>
    /// Maps a shape id to that shape's slot in Blocks and BlocksScript; BuildBlocks fills it
    /// through AddShapeIndex.
    /// </summary>
    public Dictionary<int, int> ShapesIndex { get; private set; }
    public GameObject[] Blocks { get; private set; }
    public Block[] BlocksScript { get; private set; }
    public GameObject BlockPrefab;

    public Transform Top;
    public Transform BlocksContainer;
    public Color Color;
    /// <summary>
    /// Holds only the vertices of selectable shapes, and stays an empty array until BuildBlocks has
    /// merged the meshes.
    /// </summary>
    public Vector3[] BlocksVertices { get; private set; }
    public bool IsVisible { get; private set; }
    public bool IsCurrentFloor;
    /// <summary>
    /// Null means no texture is ready, Loaded means decoded and waiting for Update to put it on
    /// Top, and Used means already applied.
    /// </summary>
    public TextureState IsTextureLoaded { get; private set; }
    public Vector3 FloorPositionRectified { get; private set; }
    public Bounds ViewBounds { get; private set; }

    private Building _refBuilding;
    private List<Block> _selectedBlocks;
    private Texture2D _texture;
    /// <summary>
    /// True while Active is counting down; SetEnable clears it to cancel a pending SetActive.
    /// </summary>
    private bool _floorActiveProcessing;
    private float _width;
    private float _height;

    private MeshMerger _staticBlocksMeshMerger;
    private MeshMerger _dynamicBlocksMeshMerger;

    /// <summary>
    /// Last seen RendererSettings values, kept so Update can tell when a setting has changed.
    /// </summary>
    private bool _drawFloor, _drawFloorTexture;
    private bool _rendererOptionsUpdated;

    public enum TextureState 
    { 
        Null,
        Loaded,
        Used
    };

    public Bounds Bounds
    {
        get
        {
            // World-space bounds of the Top renderer, unlike ViewBounds, which Init derives from
            // the floor corners.
            return Top.renderer.bounds;
        }
    }

    public bool BlocksBuilded { get; private set; }

    public FloorFullJson FloorDetails { get; private set; }

    /// <summary>
    /// Sets identity, state and placement from the JSON; it must come before Start, which reads
    /// FloorDetails.
    /// </summary>
    public void Init(FloorFullJson floor, Building refBuilding)
    {
        Id = floor.TextResource.Name;
        FloorDetails = floor;
        IsVisible = false;
        BlocksBuilded = false;
        _floorActiveProcessing = false;
        IsTextureLoaded = TextureState.Null;
        // Width is the span between the corners, so with LowerPoint.x = 10 and UpperPoint.x = 30
        // it is 20.
        _width = Math.Abs(FloorDetails.UpperPoint.x - FloorDetails.LowerPoint.x);
        _height = Math.Abs(FloorDetails.UpperPoint.y - FloorDetails.LowerPoint.y);
        this.name = string.Format("Floor_{0}", Id);

        _refBuilding = refBuilding;
        ShapesIndex = new Dictionary<int, int>();
        _selectedBlocks = new List<Block>();
        // Corners of the rectangle spanned by LowerPoint and UpperPoint, taken in turn around its
        // edge, starting at lower x and upper y.
        var v = new Vector2[4]
        {
            new Vector2(FloorDetails.LowerPoint.x, FloorDetails.UpperPoint.y),
            new Vector2(FloorDetails.UpperPoint.x, FloorDetails.UpperPoint.y),
            new Vector2(FloorDetails.UpperPoint.x, FloorDetails.LowerPoint.y),
            new Vector2(FloorDetails.LowerPoint.x, FloorDetails.LowerPoint.y)
        };

        DateTime time = DateTime.Now;
        // * The shape center must be recalculated (otherwise the center is to high)
        Vector3 floorPosition = ShapeCreator.GetShapeCenter(v, FloorDetails.Position.y, Constants.FloorHeight);
        Logger.LogTime("Floor::ShapeCreator.GetShapeCenter", time);
        FloorPositionRectified = floorPosition;
        this.transform.localPosition = floorPosition;
        // Both horizontal axes take the negated size, so width 20 and height 40 give a scale of
        // (-20, FloorHeight, -40), with the height on z.
        this.transform.localScale = new Vector3(_width * -1, Constants.FloorHeight, _height * -1);

        // ViewBounds is a cube around the floor centre whose side is 1.5 times the larger of width
        // and height; width 20 and height 40 give a side of 60.
        float boundsTemp = _height > _width ? _height : _width;
        var viewBounds3d = new Vector3(boundsTemp, boundsTemp, boundsTemp);
        ViewBounds = new Bounds(floorPosition, viewBounds3d * 1.5f);

        // Get max texture size
        try
        {
            // The proxy value is multiplied by 1024 twice to get bytes; any exception from the
            // proxy leaves the default in place.
            _TEXTURE_SIZE_MAX = ProxyUnityToEclipse.Instance.GetFloorTextureSizeMax() * 1024L * 1024L;
        }
        catch
        {
            _TEXTURE_SIZE_MAX = _TEXTURE_SIZE_MAX_DEFAULT;
        }
    }

    /// <summary>
    /// Caches the renderer settings, allocates one block slot per shape and runs BuildBlocks as a
    /// coroutine, so block creation spreads over frames.
    /// </summary>
    private void Start()
    {
        _drawFloor = RendererSettings.Instance.DrawFloor;
        _drawFloorTexture = RendererSettings.Instance.DrawFloorTexture;
        _rendererOptionsUpdated = false;

        var start = DateTime.Now;
        Blocks = new GameObject[FloorDetails.Shapes.Values.Count];
        BlocksScript = new Block[FloorDetails.Shapes.Values.Count];
        Logger.LogTime("Floor::Start::InstanciateBlocksArray", start);

        StartCoroutine(BuildBlocks());
    }

    private void Update()
    {
        // A decoded texture is applied only while the floor is visible; switching to Used stops it
        // being reassigned every frame.
        if (IsTextureLoaded == TextureState.Loaded && IsVisible)
        {
            if(Top != null)
            {
                DateTime time = DateTime.Now;
                Top.renderer.material.mainTexture = _texture;
                Logger.LogTime("ApplyTexture", time);
            }
            IsTextureLoaded = TextureState.Used;
        }

        // Update renderer settings
        if (_drawFloor != RendererSettings.Instance.DrawFloor || _drawFloorTexture != RendererSettings.Instance.DrawFloorTexture)
        {
            // The flag lets the block below handle one changed setting per frame.
            _rendererOptionsUpdated = true;
        }
        if (_rendererOptionsUpdated)
        {
            // Draw floor changed
            if (_drawFloor != RendererSettings.Instance.DrawFloor)
            {
                // Only direct children are visited; renderers deeper in the hierarchy keep their
                // state.
                foreach (Transform transf in gameObject.transform)
                {
                    MeshRenderer meshRenderer = transf.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        meshRenderer.enabled = RendererSettings.Instance.DrawFloor;
                    }
                }
                _drawFloor = RendererSettings.Instance.DrawFloor;
            }
            // Draw texture changed
            else if (_drawFloorTexture != RendererSettings.Instance.DrawFloorTexture)
            {
                // A texture flag change is only recorded here. If both settings change in the same
                // frame, the DrawFloor branch runs first, and the texture flag is caught on the
                // next frame because the outer check still sees a difference.
                _drawFloorTexture = RendererSettings.Instance.DrawFloorTexture;
            }

            _rendererOptionsUpdated = false;
        }

        // Once blocks exist, a mismatch between IsVisible and the object's active state starts one
        // delayed switch; _floorActiveProcessing stops a second one from starting meanwhile.
        if (BlocksBuilded && IsVisible != gameObject.activeSelf && !_floorActiveProcessing)
        {
            StartCoroutine(Active(IsVisible));
        }
    }

    /// <summary>
    /// With rate 2 the timer reaches 1 after about half a second, for example 30 frames at 60 fps.
    /// If SetEnable clears _floorActiveProcessing during the wait, the loop ends and the active
    /// state is left unchanged.
    /// </summary>
    private IEnumerator Active(bool active)
    {
        float rate = 2;
        float timer = 0;
        _floorActiveProcessing = true;
        while (timer < 1f && _floorActiveProcessing)
        {
            timer += Time.deltaTime * rate;
            yield return null;
        }

        if (_floorActiveProcessing)
        {
            gameObject.SetActive(active);
            _floorActiveProcessing = false;
        }
    }

    /**
     * Add an entry to the shapeIndex array
     */
    private void AddShapeIndex(int key, int index)
    {
        // A repeated shape id keeps its first index, so the later block stays in Blocks but cannot
        // be found by id.
        if (!ShapesIndex.ContainsKey(key))
        {
            ShapesIndex.Add(key, index);
        }
        else
        {
            Debug.LogWarning("Shape index dictionnary already contains key!");
        }
    }

    /// <summary>
    /// Yields after each shape, so a floor with 200 shapes needs 200 frames before the two merges
    /// run and BlocksBuilded turns true.
    /// </summary>
    private IEnumerator BuildBlocks()
    {
        var staticBlocks = new Dictionary<int, GameObject>();
        var dynamicBlocks = new Dictionary<int, GameObject>();
        var dynamicBlocksVertices = new List<Vector3>();

        BlocksVertices = new Vector3[0];

        var i = 0;

        // Both containers are made at the origin and are only parented to the floor after their
        // meshes are merged.
        Transform staticBlocksContainer = (Transform)Transform.Instantiate(BlocksContainer, Vector3.zero, Quaternion.identity);
        staticBlocksContainer.name = string.Format("{0}_StaticBlocks", name);
        Transform dynamicBlocksContainer = (Transform)Transform.Instantiate(BlocksContainer, Vector3.zero, Quaternion.identity);
        dynamicBlocksContainer.name = string.Format("{0}_DynamicBlocks", name);


        var time = DateTime.Now;
        foreach (Shape shape in FloorDetails.Shapes.Values)
        {
            Blocks[i] = (GameObject)Transform.Instantiate(BlockPrefab, Vector3.zero, Quaternion.identity);
            var blockScript = Blocks[i].GetComponentInChildren<Block>();
            BlocksScript[i] = blockScript;

            blockScript.Init(shape, Id, _refBuilding, transform.position);

            if (shape.Selectable)
            {
                Blocks[i].transform.parent = dynamicBlocksContainer;
                // Dictionary.Add throws on a repeated ShapeId, so ids must be unique within each
                // group.
                dynamicBlocks.Add(blockScript.ShapeId, blockScript.gameObject);

                foreach (var item in blockScript.Vertices)
                    dynamicBlocksVertices.Add(item);
            }
            else
            {
                Blocks[i].transform.parent = staticBlocksContainer;
                staticBlocks.Add(blockScript.ShapeId, blockScript.gameObject);
            }

            // ShapesIndex is keyed by shape.Id, while the merge dictionaries use
            // blockScript.ShapeId.
            AddShapeIndex(shape.Id, i);
            i++;

            yield return null;
        }

        Logger.LogTime("BuildBlocks::CreateIndependantBlocks", time);

        time = DateTime.Now;
        _staticBlocksMeshMerger = staticBlocksContainer.GetComponent<MeshMerger>();
        _staticBlocksMeshMerger.CombineBlockMeshes(staticBlocks);
        staticBlocksContainer.parent = transform;

        _dynamicBlocksMeshMerger = dynamicBlocksContainer.GetComponent<MeshMerger>();
        _dynamicBlocksMeshMerger.CombineBlockMeshes(dynamicBlocks);
        dynamicBlocksContainer.parent = transform;

        // Published only after merging, and BlocksBuilded is set last, so Update switches
        // visibility only on a finished floor.
        BlocksVertices = dynamicBlocksVertices.ToArray();

        Logger.LogTime("BuildBlocks::CreateBigBlock", time);

        BlocksBuilded = true;
    }

    /// <summary>
    /// All the work comes before the single yield, so decoding and compressing happen in the
    /// coroutine's first step.
    /// </summary>
    public IEnumerator LoadTexure()
    {
        var textureRaw = ProxyUnityToEclipse.Instance.GetFloorTexture(FloorDetails.TextResource.Name);
        var time = DateTime.Now;
        // The 4×4 size is a placeholder; LoadImage resizes the texture to fit the image.
        _texture = new Texture2D(4, 4);

        // The limit applies to the encoded file size, not the decoded pixels; a 5,000,000-byte
        // file fails against the 4194304 default.
        if (textureRaw.Length <= _TEXTURE_SIZE_MAX)
        {
            _texture.LoadImage(textureRaw);
            Logger.LogTime("LoadImage", time);

            time = DateTime.Now;
            // Compress(true) asks Unity for high-quality compression.
            _texture.Compress(true);
            Logger.LogTime("CompressTexure", time);
            IsTextureLoaded = TextureState.Loaded;
        }
        else
        {
            Debug.LogError(string.Format("Texture of floor '{0}' is too big (filesize: {1} MAX_SIZE: {2})", this.name, textureRaw.Length, _TEXTURE_SIZE_MAX));
            // Dropping the texture means a later SetEnable on a non-current floor also reports
            // Null.
            _texture = null;
            IsTextureLoaded = TextureState.Null;
        }

        yield return null;
    }

    /// <summary>
    /// Cancels any pending Active switch and records the visibility. A non-current floor goes back
    /// to Loaded if it kept its texture, so Update reapplies it when the floor is visible again;
    /// otherwise it goes back to Null.
    /// </summary>
    public void SetEnable(bool active, bool disableObject = true)
    {
        _floorActiveProcessing = false;
        IsVisible = active;
        if (!IsCurrentFloor)
        {
            // If texture is null we consider it as not loaded and we will have to reload it
            if (_texture == null)
            {
                IsTextureLoaded = TextureState.Null;
            }
            else
            {
                IsTextureLoaded = TextureState.Loaded;
            }
            // Top's shared material loses its texture here; Update restores _texture through Top's
            // material once the floor is visible and the state is Loaded.
            Top.renderer.sharedMaterial.mainTexture = null;
        }

        // A floor still building its blocks stays active, since deactivating it would stop
        // BuildBlocks; Update hides it once the blocks are built.
        if (disableObject && (IsVisible || BlocksBuilded))
        {
            gameObject.SetActive(IsVisible);
        }
    }

    /// <summary>
    /// Sets the shader's _Alpha property on Top; any exception, such as a missing renderer, is
    /// ignored.
    /// </summary>
    public void SetVisibility(float intensity)
    {
        try
        {
            Top.renderer.material.SetFloat("_Alpha", intensity);
        }
        catch { }
    }

    /// <summary>
    /// Scans every block in order and returns the first whose Block centre equals the position
    /// under Unity's approximate Vector3 equality, or null if none does.
    /// </summary>
    public GameObject GetShapeByPosition(Vector3 position)
    {
        GameObject ret = null;
        foreach (GameObject block in Blocks)
        {
            var script = block.GetComponentInChildren<Block>();
            if (script.Center == position)
            {
                ret = block;
                break;
            }
        }

        return ret;
    }


    /// <summary>
    /// Returns at most one block, and only when the id is in both Shapes and ShapesIndex. The block
    /// is also appended to _selectedBlocks, so repeated calls add it again until
    /// ResetSelectedBlocks clears the list.
    /// </summary>
    public List<GameObject> GetBlocksByShapeId(int shapeId)
    {
        List<GameObject> l = new List<GameObject>();
        if (Blocks != null && ShapesIndex != null)
        {
            if (FloorDetails.Shapes.ContainsKey(shapeId))
            {
                if (ShapesIndex.ContainsKey(shapeId))
                {
                    var block = Blocks[ShapesIndex[shapeId]];
                    l.Add(block);
                    _selectedBlocks.Add(block.GetComponentInChildren<Block>());
                }
            }
        }

        return l;
    }

    /// <summary>
    /// Each selected block shows its own renderer in red and animates. Its vertex range in the
    /// merged dynamic mesh is recoloured to red with zero alpha.
    /// </summary>
    public void AnimateBlocks()
    {
        foreach (Block block in _selectedBlocks)
        {
            if (block != null)
            {
                // Activate renderer
                block.renderer.enabled = true;
                block.SetColor(Color.red);
                block.StartAnimation();

                if (_dynamicBlocksMeshMerger != null && _dynamicBlocksMeshMerger.VerticesIndex.ContainsKey(block.ShapeId))
                {
                    int[] verticesIndex = _dynamicBlocksMeshMerger.VerticesIndex[block.ShapeId];
                    ChangeVertexColor(new Color(1, 0, 0, 0), verticesIndex[0], verticesIndex[1]);
                }
            }
        }
    }

    /// <summary>
    /// Undoes AnimateBlocks, restoring each block's ShapeColor in the merged mesh, then empties the
    /// list so the next selection starts fresh.
    /// </summary>
    public void ResetSelectedBlocks()
    {
        foreach (Block block in _selectedBlocks)
        {
            block.SetDefaultColor();
            block.StopAnimation();

            // Deactivate renderer
            block.renderer.enabled = false;

            if (_dynamicBlocksMeshMerger != null && _dynamicBlocksMeshMerger.VerticesIndex.ContainsKey(block.ShapeId))
            {
                int[] verticesIndex = _dynamicBlocksMeshMerger.VerticesIndex[block.ShapeId];
                ChangeVertexColor(block.ShapeColor, verticesIndex[0], verticesIndex[1]);
            }
        }
        _selectedBlocks.Clear();
    }

    /// <summary>
    /// Copies the current colours into an array sized to the vertex count, so a mesh without
    /// colours starts at (0,0,0,0). Only indices from start up to end, capped at the vertex count,
    /// change; for example, start 120 and end 144 recolour 24 vertices. The array is assigned back
    /// because Mesh.colors returns a copy.
    /// </summary>
    private void ChangeVertexColor(Color color, int start, int end)
    {
        Mesh mesh = _dynamicBlocksMeshMerger.GetComponent<MeshFilter>().mesh;

        Vector3[] vertices = mesh.vertices;
        Color[] colors = new Color[vertices.Length];
        mesh.colors.CopyTo(colors, 0);
        for (int i = start; i < end && i < vertices.Length; i++)
        {
            colors[i] = color;
        }
        mesh.colors = colors;
    }

}
