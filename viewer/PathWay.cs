/*
 * Draws a route between two destinations as node objects, a line and a moving arrow, and replays
 * it. FindPath asks the map for the route, places a node per point plus a final node over the
 * selected block, gathers every line vertex at the first node, splits TIME across segments by
 * length, shows the floors on the route and zooms the camera. Update moves the arrow one segment
 * at a time, with line vertices ahead following it. After a DELAY pause it restores the line and
 * replays, endlessly or a set number of times. GetPathwayBounds measures parts of the drawn route
 * by counting remarkable points.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VDMapUtils;
using VDUtils;

public class PathWay : MonoBehaviour
{
    public GameObject PathWayNodePrefab;
    public GameObject ArrowPrefab;
    
    public Material WireframeMaterial;

    private const string NODE_NAME_PREFIX = "PathNode_";
    private const string NODE_NAME_PARENT = "PathNodeParent";
    private const float TIME = 5; // in seconds
    /// <summary>
    /// Pause in seconds at the end of a run before it replays.
    /// </summary>
    private const float DELAY = 3;

    private Building _refBuiding;
    private GameObject[] _nodes;
    private GameObject _nodeParent;
    private GameObject _arrow;
    private CustomLineRenderer _lineRenderer;
    private VDCamera _refCamera;
    /// <summary>
    /// Seconds each segment takes, one entry per pair of consecutive nodes.
    /// </summary>
    private float[] _elaspedTime;
    /// <summary>
    /// Progress from 0 to 1 along the current segment.
    /// </summary>
    private float _currentTime;
    /// <summary>
    /// Progress from 0 to 1 through the pause after a run.
    /// </summary>
    private float _delay;
    private int _currentNodeId;
    /// <summary>
    /// Negative replays forever, 0 never replays, and n replays n more times while _repeatModeIndex
    /// counts down.
    /// </summary>
    private int _repeatMode;
    private int _repeatModeIndex;
    /// <summary>
    /// The outer list is indexed by the language id that GetItinerary parses.
    /// </summary>
    private List<List<string>> _instructions;

    private PathwayPoint[] _point3D;

    private float _pathZoomCoef = 2.6f;

    /// <summary>
    /// Needs a Building and a CustomLineRenderer on the same object; hands the itinerary and map
    /// data to VDPathDescriptor.
    /// </summary>
    private void Start()
    {
        _repeatMode = -1; // Infinity

        _refBuiding = GetComponent<Building>();
        _refCamera = _refBuiding.RefVDCamera;
        _lineRenderer = GetComponent<CustomLineRenderer>();
        _pathZoomCoef = ProxyUnityToEclipse.Instance.GetSelectionPathZoomCoef();

        var itinary = ProxyUnityToEclipse.Instance.GetItineraryJson();
        VDPathDescriptor.SetItinerary(itinary, null);
        VDPathDescriptor.SetMapData(_refBuiding.RefJsonMap);
    }

    private void Update()
    {
        if (_nodes != null && _nodes.Length > 1)
        {
            // Segment animation runs while another node follows the current one; otherwise the run
            // is over.
            if (_currentNodeId + 1 < _nodes.Length)
            {
                var pos = new Vector3();

                // The rate is 1 over the segment's seconds, so _currentTime reaches 1 when that
                // time is up; a segment worth 1 s adds deltaTime each frame.
                var rate = 1.0 / _elaspedTime[_currentNodeId];

                if (_currentTime < 1)
                {
                    _currentTime += (float)(Time.deltaTime * rate);
                    pos = Vector3.Lerp(_nodes[_currentNodeId].transform.position, _nodes[_currentNodeId + 1].transform.position, _currentTime);

                    // On the segment into the extra final node the arrow is not moved, only turned
                    // toward that node.
                    if (_currentNodeId + 1 < _nodes.Length - 1)
                        _arrow.transform.position = pos;

                    _arrow.transform.LookAt(_nodes[_currentNodeId + 1].transform.position);

                    // Every line vertex ahead of the arrow collapses onto its position, so the
                    // drawn line ends at the arrow and seems to grow.
                    for (int i = _currentNodeId + 1; i < _nodes.Length; i++)
                        _lineRenderer.SetPosition(i, pos);
                }
                else
                {
                    // Pins the reached node's vertex to its own position. Reaching the final node
                    // zeroes _delay to start the pause.
                    _currentNodeId++;

                    if (_currentNodeId + 1 >= _nodes.Length)
                        _delay = 0;

                    _lineRenderer.SetPosition(_currentNodeId, _nodes[_currentNodeId].transform.position);
                    _currentTime = 0;
                }
            }
            else
            {
                // Continuer la boucle tant que _repeatMode < 0
                // ou fixer un nombre de répetitions si _repeatMode > 0
                if ((_repeatMode < 0) || (_repeatMode > 0 && _repeatModeIndex > 0))
                {
                    // With _repeatMode 2 the index goes 2, 1, 0, so the route plays three times in
                    // all; with 0 it plays once.
                    if (_delay < 1)
                    {
                        // The pause fills over DELAY seconds.
                        _delay += Time.deltaTime * (1f / DELAY);
                    }
                    else
                    {
                        // _currentTime is already 0 from the last advance; the line is drawn in
                        // full again and then collapses segment by segment as the arrow replays.
                        _currentNodeId = 0;

                        _repeatModeIndex--;

                        for (int i = 0; i < _nodes.Length; i++)
                        {
                            _lineRenderer.SetPosition(i, _nodes[i].transform.position);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the old route first, so a failed search leaves nothing drawn. It returns the map's
    /// points even when there are fewer than two and nothing is built.
    /// </summary>
    public PathwayPoint[] FindPath(int destinationStartId, int destinationEndId, int repeatMode)
    {
        int? shapeId;
        List<List<string>> instructionsTmp;
        List<List<string>> instructionsTmpReduced;
        int[] floorIds;
        int[] shapeIds;
        float distance;
        List<float> instructionsMeterDistance;
        float length = 0;
        int nbRemarkablePoints;
        int i, j;
        Bounds? bounds = null;

        _currentTime = 0;
        _currentNodeId = 0;
        Vector3 nodeOffset = Vector3.zero;
        DestroyPathway();
        _repeatMode = repeatMode;
        _repeatModeIndex = _repeatMode;

        // Get route from start point to end point
        _point3D = _refBuiding.RefJsonMap.FindPath(destinationStartId, destinationEndId, out shapeId, out instructionsTmp, out instructionsTmpReduced, out floorIds, out shapeIds, out distance, out instructionsMeterDistance, out nbRemarkablePoints, true, true);
        if (_point3D != null && _point3D.Length > 1)
        {
            i = 0;
            // One node more than the route points, for the final node.
            int nbNodes = _point3D.Length + 1;
            if (instructionsTmp != null && instructionsTmp.Count > 0)
            {
                _instructions = instructionsTmp;
                // Logs only the first instruction list, pairing entries with meter distances while
                // those last.
                foreach (string instruction in instructionsTmp[0])
                {
                    if (instructionsMeterDistance != null && instructionsMeterDistance.Count > i)
                        Logger.DebugLog(string.Format("{0} ({1:00.00})", instruction, instructionsMeterDistance[i++]));
                    else
                        Logger.DebugLog(instruction);
                }
                Logger.DebugLog(distance.ToString());
            }

            // The parent comes from the node prefab and holds both the nodes and the arrow.
            _nodeParent = (GameObject)Instantiate(PathWayNodePrefab, Vector3.zero, Quaternion.identity);
            _nodeParent.name = NODE_NAME_PARENT;
            _nodeParent.transform.parent = transform;

            _lineRenderer.SetVertexCount(nbNodes);
            _lineRenderer.SetWidth(2f, 2f);
            _nodes = new GameObject[nbNodes];

            Vector3? previousPoint = null;
            Bounds pathBounds = new Bounds();

            // Instantiate prefab and create nodes
            for (i = 0; i < nbNodes; i++)
            {
                _nodes[i] = (GameObject)Instantiate(PathWayNodePrefab);
                _nodes[i].transform.parent = _nodeParent.transform;

                if (i < _point3D.Length)
                {
                    _nodes[i].name = NODE_NAME_PREFIX + _point3D[i].NodeId;
                    // Nodes sit 6 units above their route points.
                    _nodes[i].transform.position = _point3D[i].Position + new Vector3(0f, 6f, 0f);
                    if (_point3D[i].Remarkable)
                    {
                        _nodes[i].transform.renderer.material.SetColor("_MainColor", Color.green);
                    }
                    // nodeOffset keeps the last route node's position for the final node.
                    nodeOffset = _nodes[i].transform.position;
                }
                else
                {
                    if (_refBuiding.SelectedBlock != null)
                    {
                        // The final node goes above the selected block's centre, at the last route
                        // node's height; without a selection it sits on the last route node.
                        nodeOffset = new Vector3(_refBuiding.SelectedBlock.Center.x, nodeOffset.y, _refBuiding.SelectedBlock.Center.z);
                    }

                    _nodes[i].name = "PathNode_lastnode";
                    _nodes[i].transform.position = nodeOffset;
                }
                if (previousPoint != null)
                {
                    length += Vector3.Distance((Vector3)previousPoint, _nodes[i].transform.position);
                }
                previousPoint = _nodes[i].transform.position;

                // A fresh Bounds has zero extents, so the first node starts the box and later
                // nodes widen it.
                if (pathBounds.extents == Vector3.zero)
                {
                    pathBounds = new Bounds(_nodes[i].transform.renderer.bounds.center, _nodes[i].transform.renderer.bounds.size);
                }
                else
                {
                    pathBounds.Encapsulate(_nodes[i].transform.renderer.bounds);
                }
                // All vertices start at the first node; Update extends the line from there.
                _lineRenderer.SetPosition(i, _nodes[0].transform.position);
            }

            // Calcul le temps d'animation entre chaque noeud
            _elaspedTime = new float[_nodes.Length - 1];
            for (i = 0; i < _elaspedTime.Length; i++)
            {
                // Each segment's share of TIME follows its length: a segment of 20 on a 100-long
                // route gets 1 of the 5 seconds.
                _elaspedTime[i] = (Vector3.Distance(_nodes[i].transform.position, _nodes[i + 1].transform.position) / length) * TIME;
            }

            // Instantiate arrow prefab
            if (_arrow == null)
            {
                // An arrow is only created when none exists, and it starts at the first node.
                _arrow = (GameObject)Instantiate(ArrowPrefab);
                _arrow.transform.parent = _nodeParent.transform;
                _arrow.transform.position = _nodes[0].transform.position;
            }

            var shownFloorNames = new List<string>();
            for (j = 0; j < floorIds.Length; j++)
            {
                // Floor ids beyond the Floors array are skipped.
                if (_refBuiding.RefJsonMap.Building.Floors.Length > floorIds[j])
                    shownFloorNames.Add(_refBuiding.RefJsonMap.Building.Floors[floorIds[j]].TextResource.Name);
            }

            _refBuiding.SetVisibleFloors(shownFloorNames.ToArray());

            // Zoom on Path
            bounds = pathBounds;
            // Moves the camera to the centre of all node bounds, using the zoom coefficient read
            // in Start.
            _refCamera.Move(bounds.Value.center, 2, true, true, ref bounds, null, _pathZoomCoef);

        }

        return _point3D;
    }

    /// <summary>
    /// Acts only when a parent exists: it destroys the nodes and their parent at once and empties
    /// the line; Update then stops because _nodes is null.
    /// </summary>
    public void DestroyPathway()
    {
        if (_nodeParent != null)
        {
            if (_nodes != null)
            {
                for (int i = 0; i < _nodes.Length; i++)
                {
                    DestroyImmediate(_nodes[i], false);
                }
            }
            DestroyImmediate(_nodeParent, false);

            _nodes = null;
            _nodeParent = null;
            _lineRenderer.SetVertexCount(0);
        }
    }

    private void OnRenderObject()
    {
    }

    /// <summary>
    /// Covers the nodes from the remarkable point numbered idStart up to the first remarkable point
    /// past idEnd; idStart and idEnd count remarkable points, not nodes. Null when none is covered
    /// or no route is drawn.
    /// </summary>
    public Bounds? GetPathwayBounds(int idStart, int idEnd)
    {
        Bounds? ret = null;

        // idStart is checked against the point count, so the extra final node is never covered.
        if(_point3D != null && _nodes != null && _point3D.Length > idStart)
        {
            Bounds pathBounds = new Bounds();
            int j = 0;
            for (int i = 0; i < _point3D.Length; i++)
            {
                if (_point3D[i].Remarkable)
                {
                    // With remarkable points at nodes 0, 3 and 6, idStart 0 and idEnd 1 cover
                    // nodes 0 to 5 and stop at node 6.
                    if (j > idEnd)
                        break;
                    j++;
                }
                if (j <= idStart)
                    continue;

                if (ret == null)
                {
                    pathBounds = new Bounds(_nodes[i].transform.renderer.bounds.center, _nodes[i].transform.renderer.bounds.size);
                    ret = pathBounds;
                }
                else
                {
                    pathBounds.Encapsulate(_nodes[i].transform.renderer.bounds);
                }
            }
            // Bounds is a struct, so ret holds a copy from the first node; reassigning it takes in
            // every later Encapsulate.
            if (ret != null)
                ret = pathBounds;
        }


        return ret;
    }

    /// <summary>
    /// Returns the bounds of the remarkable node numbered idStart, or null if there is none or no
    /// route is drawn.
    /// </summary>
    public Bounds? GetPathwayBounds(int idStart)
    {
        Bounds? ret = null;

        if (_point3D != null && _nodes != null && _point3D.Length > idStart)
        {
            int j = 0;
            for (int i = 0; i < _point3D.Length; i++)
            {
                // With remarkable points at nodes 0, 3 and 6, idStart 1 returns node 3's bounds;
                // an idStart past the last remarkable point gives null.
                if (_point3D[i].Remarkable)
                {
                    if (j >= idStart)
                    {
                        ret = new Bounds(_nodes[i].transform.renderer.bounds.center, _nodes[i].transform.renderer.bounds.size);
                        break;
                    }
                    j++;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Parses the language id and sends that instruction list to the proxy; an out-of-range id
    /// sends nothing, and parse or proxy exceptions are ignored.
    /// </summary>
    public void GetItinerary(string langId)
    {
        int id = 0;
        try
        {
            id = int.Parse(langId);
            if (_instructions != null && _instructions.Count > id)
            {
                ProxyUnityToEclipse.Instance.SetItinerary(_instructions[id].ToArray());
            }
        }
        catch { }
    }
}
