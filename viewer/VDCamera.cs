/*
 * Drives a Unity camera mounted on a parent rail transform. Moves go into two parallel queues, and
 * each frame Update lerps the rail toward the head move; the head is popped when it completes or
 * when the camera loses sight of the floors. Move takes its target either directly or by framing a
 * bounds box, and Zoom turns a forward distance into a Move after height checks against the
 * visible floors. Coroutines animate rail and camera rotations. While _waitingEndAnimation is set,
 * the short Move overload, Zoom and ChangeSelectedCamera return without acting; Start frames the
 * current floor and OnPostRender draws its block wireframes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VDConstants;
public class VDCamera : MonoBehaviour
{
    //Private consts
    private const float CAMERA_DISTANCE_MIN = 70.0f;
    /// <summary>
    /// When true, Update keeps advancing the head move even if no floor is hit by the view ray; it
    /// is cleared whenever a move ends.
    /// </summary>
    private bool _noWallIsEnable = false;
    /// <summary>
    /// Set by animated moves, by the back-off move and by rotations, and cleared when a move ends
    /// or the queue is empty.
    /// </summary>
    private bool _waitingEndAnimation = false;
    /// <summary>
    /// When true, Update also lerps the rail's Euler angles with the same progress value as its
    /// position.
    /// </summary>
    private bool _resetCameraRotation = false;
    private bool _cameraRotating = false;
    private bool _railRotating = false;
    /// <summary>
    /// True from Start until the first frame with an empty queue; while it is set,
    /// CameraTargetedFloor reports true and no wireframes are drawn.
    /// </summary>
    private bool _firstLaunch = false;
    private bool _isTopView = false;
    /// <summary>
    /// Duration in seconds of the head move; Update divides the frame time by it to get progress.
    /// </summary>
    private double _cameraReachTargetTimer = 0.0f;

    /// <summary>
    /// Start point of the head move; it is reset to the rail's position whenever the head is
    /// popped.
    /// </summary>
    private Vector3 _cameraInitialPosition;
    private Vector3 _railInitialEulerAngle;
    private Vector3 _railFinalEulerAngle;
    private Vector3 _cameraTarget;
    private Vector3? _cameraLookAt = null;

    /// <summary>
    /// Parallel queues: entry 0 of each holds the active move's progress (0 to 1) and its end
    /// position, and entries are added and removed in pairs.
    /// </summary>
    private List<float> _cameraMoveStep = new List<float>();
    private List<Vector3> _cameraEndPositions = new List<Vector3>();

    private Vector3 _predefineCameraDefaultEuler = new Vector3(Constants.CameraDefaultAngle, 0, 0);
    private Vector3 _predefineCameraTopViewEuler = new Vector3(Constants.CameraTopViewAngle, 0, 0);
    /// <summary>
    /// End orientation for animated moves; Start fills it from the host and later stores the
    /// turn-adjusted value.
    /// </summary>
    private Vector3 _predifineCameraRailFinalEuler = Vector3.zero;

    private Building _buildingScript;
    /// <summary>
    /// Sphere on the building object that bounded moves resize to enclose the framed box.
    /// </summary>
    private SphereCollider _sphereCollider;

    //Public members
    public Camera SelectedCamera;
    public Transform SelectedCameraRail;
    public Material WireframeMaterial;
    /// <summary>
    /// Static, so it is shared by all instances; Start sets it from the screen and SetMatrix sets
    /// it from arguments.
    /// </summary>
    public static Vector2 Resolution;
    /// <summary>
    /// Duration in seconds of the move that frames a floor or the global view.
    /// </summary>
    public float OrthographicSizeConst = 2.0f;

    //Public properties
    public bool CameraNeedToReachTarget { get; private set; }

    /// <summary>
    /// A move with a look-at point starts CameraLookAt only while this is true.
    /// </summary>
    public bool IsGlobalView { get; set; }

    // Use this for initialization
    void Start()
    {
        Color color;
        Bounds? selectedTargetBounds = null;
        // Makes CameraTargetedFloor report true, so the first framing move is never cut short by
        // the floor check.
        _firstLaunch = true;

        if (SelectedCamera == null)
            SelectedCamera = GetComponent<Camera>();
        // The rail is the camera's parent, and every move and rail rotation acts on the rail, not
        // on the camera.
        SelectedCameraRail = SelectedCamera.transform.parent;
        Logger.DebugLog("start GetInitialCameraOrientation");
        RendererSettings.Instance.IsTesterMode = ProxyUnityToEclipse.Instance.EnableTesterMode();
        // The host's initial orientation becomes the end angle that the first animated move turns
        // the rail toward.
        _predifineCameraRailFinalEuler = ProxyUnityToEclipse.Instance.GetInitialCameraOrientation();
        if(ProxyUnityToEclipse.Instance.GetWireframesColor(out color))
        {
            WireframeMaterial.color = color;
        }
        Logger.DebugLog("GetInitialCameraOrientation done!");
        _railInitialEulerAngle = SelectedCameraRail.eulerAngles;
       
        _railFinalEulerAngle = _predifineCameraRailFinalEuler;
        _cameraReachTargetTimer = 0.0f;
        
        _buildingScript = GameObject.Find("BuildingObject").GetComponent<Building>();
        
        // Picks the floor whose key equals CurrentFloor; if none matches, the target stays
        // Vector3.zero and the bounds stay null.
        foreach (KeyValuePair<string, Transform> pair in _buildingScript.Floors)
        {
            if (pair.Key == _buildingScript.CurrentFloor)
            {
                _cameraTarget = _buildingScript.FloorScripts[pair.Key].FloorPositionRectified;
                selectedTargetBounds = _buildingScript.FloorScripts[pair.Key].Bounds;
            }
        }
        SelectedCamera.transform.eulerAngles = _predefineCameraDefaultEuler;
        _sphereCollider = GameObject.Find("BuildingObject").GetComponent<SphereCollider>();
        // An animated 0.85 s move framing the floor bounds, which blocks other input until Update
        // finishes it.
        Move(_cameraTarget, 0.85f, true, false, ref selectedTargetBounds);

        // Move may have shifted the end yaw by 360 degrees to take the shorter way round, and the
        // shifted value is kept.
        _predifineCameraRailFinalEuler = _railFinalEulerAngle;
        StartCoroutine(RotateRail(_railFinalEulerAngle, false, 0.1f));

        Resolution = new Vector2(Screen.width, Screen.height);

        if(ProxyUnityToEclipse.Instance.GetUnityBackgroundColor(out color))
        {
            SelectedCamera.backgroundColor = color;
        }
    }

    // Algo that check if the floor selected is well displayed (no walls between the floor and the camera)
    bool CameraTargetedFloor()
    {
        bool targetedFloor = false;
        string[] visibleFloors = _buildingScript.VisibleFloors;

        if (_firstLaunch)
        {
            targetedFloor = true;
        }
        else
        {
            Ray ray = new Ray();
            RaycastHit hit = new RaycastHit();

            // Only colliders on the Viewer_Floors layer count as hits; with no visible floors no
            // ray is cast and the result is false.
            int layerMask = 1 << LayerMask.NameToLayer("Viewer_Floors");

            foreach (string floor in visibleFloors)
            {
                ray.origin = SelectedCamera.transform.position;
                // This difference reduces to forward * 10, so the ray points along the camera's
                // view direction.
                ray.direction = (ray.origin + SelectedCamera.transform.forward * 10.0f) - ray.origin;
                
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                {
                    targetedFloor = true;
                    break;
                }
            }
        }

        return targetedFloor;
    }

    bool CameraIsTooHigh()
    {
        bool tooHigh = false;
        // Starting at float.MinValue means that with no visible floors any rail height counts as
        // too high.
        float maximumHeight = float.MinValue;
        float testedMaximumHeight = 0.0f;
        string[] visibleFloors = _buildingScript.VisibleFloors;
        
        foreach (string floor in visibleFloors)
        {
            testedMaximumHeight = _buildingScript.FloorScripts[floor].ViewBounds.max.y;
            
            if(testedMaximumHeight  > maximumHeight)
            {
                maximumHeight = testedMaximumHeight;
            }
        }

        if(SelectedCameraRail.position.y >= maximumHeight)
        {
            tooHigh = true;
        }
        
        return tooHigh;
    }
    bool CameraIsTooLow(ref float? distance)
    {
        bool tooLow = false;
        // Starting at float.MaxValue means that with no visible floors the rail always counts as
        // too low.
        float minimumHeight = float.MaxValue;
        float testedMinimumHeight = 0.0f;
        Vector3 currentPosition = Vector3.zero;

        string[] visibleFloors = _buildingScript.VisibleFloors;
        
        foreach (string floor in visibleFloors)
        {
            testedMinimumHeight = _buildingScript.Floors[floor].localPosition.y;
            
            if(testedMinimumHeight < minimumHeight)
            {
                minimumHeight = testedMinimumHeight;
            }
        }
        
        // Shortens a given distance to the sampled fraction where the path first dips below the
        // lowest floor plus 55. For example, if the point at 0.3 is the first one under the limit,
        // the loop exits at f = 0.4, and a distance of 100 becomes about 40.
        if (distance != null)
        {
            float f = 0.0f;
            currentPosition = SelectedCamera.transform.position;
            Vector3 nextPosition = currentPosition + SelectedCamera.transform.forward * distance.Value;
            while (f < 1.0f && currentPosition.y >= minimumHeight + 55.0f)
            {
                currentPosition = Vector3.Lerp(SelectedCameraRail.position, nextPosition, f);
                f += 0.1f;
            }
            
            distance = distance.Value * f;
        }   
        
        // The flag depends only on the rail's current height, not on the shortened distance.
        if(SelectedCameraRail.position.y <= minimumHeight + 55.0f)
        {
            tooLow = true;    
        }
        
        return tooLow;
    }
    void RemoveLastAnimation()
    {
        // Pops the head of both queues and restarts the next move from where the rail now stands,
        // so the rail does not jump back to the old start.
        if (_cameraEndPositions.Count > 0)
        {
            _cameraEndPositions.RemoveAt(0);
            _cameraMoveStep.RemoveAt(0);
            _cameraInitialPosition = SelectedCameraRail.position;
        }
    }

    void RemoveAllAnimation()
    {
        _cameraEndPositions.Clear();
        _cameraMoveStep.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        if (_cameraEndPositions.Count > 0)
        {
            bool cameraIsTargetedFloor = CameraTargetedFloor();
            // Progress grows by frame time over duration. For example, a 0.3 s move at 60 fps adds
            // about 0.056 per frame and ends after about 18 frames.
            double timeFactor = 1 / _cameraReachTargetTimer;

            if (_cameraMoveStep[0] < 1)
            {
                // The head advances only while a floor is in view or the check is disabled;
                // otherwise it falls through and is ended early.
                if (cameraIsTargetedFloor || _noWallIsEnable)
                {
                    _cameraMoveStep[0] += (float)(Time.smoothDeltaTime * timeFactor);
                    SelectedCameraRail.position = Vector3.Lerp(_cameraInitialPosition, _cameraEndPositions[0], _cameraMoveStep[0]);
                    if (_resetCameraRotation)
                        SelectedCameraRail.eulerAngles = Vector3.Lerp(_railInitialEulerAngle, _railFinalEulerAngle, _cameraMoveStep[0]);
                    return;
                }
            }
            // Reached when progress has hit 1 or the floor was lost, so the move flags are cleared
            // and the head is popped.
            _waitingEndAnimation = false;
            CameraNeedToReachTarget = false;
            _noWallIsEnable = false;

            // The end point is kept before popping, because popping moves _cameraInitialPosition
            // to the rail's current position.
            Vector3 endPosition = _cameraEndPositions[0];
            RemoveLastAnimation();

            // If the floor was lost, the rail backs off 10 units toward where it came from and
            // replaces all queued moves. The floor check stays disabled so this back-off cannot
            // itself be cut short.
            if (!cameraIsTargetedFloor)
            {
                Bounds? nullBounds = null;

                Vector3 moveDirection = (_cameraInitialPosition - endPosition).normalized;
                Ray r = new Ray(SelectedCameraRail.position, moveDirection);
                Vector3 target = r.GetPoint(10.0f);

                Move(target, 0.3f, false, false, ref nullBounds);
                _waitingEndAnimation = true;
                _noWallIsEnable = true;
            }
        }
        else
        {
            // The first frame with nothing queued after launch schedules the map-ready notice, and
            // only once.
            if (_firstLaunch)
            {
                StartCoroutine(SendMapIsReady(2.0f));
                _firstLaunch = false;
            }
            _waitingEndAnimation = false;
        }
    }

    IEnumerator SendMapIsReady(float time)
    {
        // The timer grows by deltaTime / time, so the notice goes out after about time seconds.
        float rate = 1 / time;
        float timer = 0.0f;
        while (timer < 1.0f)
        {
            timer += rate * Time.deltaTime;
            yield return null;
        }
        ProxyUnityToEclipse.Instance.SendMapIsReady();
    }


    public void Move(string arg)
    {
        // Expects "x,y,z"; if parsing throws, finalPosition stays Vector3.zero and the move to it
        // still happens.
        Vector3 finalPosition = Vector3.zero;
        try
        {
            string[] split = arg.Split(',');
           
            Logger.DebugLog(arg);
            finalPosition = new Vector3(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]));
        }
        catch(System.Exception e)
        {
            Logger.DebugLog(e.Message);
        }
        Move(finalPosition, 0.3f, false);
    }
     
    // We need to move the camera to the finalPosition given in parameter
    public void Move(Vector3 target, double time, bool queue = false)
    {
        Bounds? nullBounds = null;

        // Returns while _waitingEndAnimation is set; the full overload below has no such check.
        if (_waitingEndAnimation)
        {
            return;
        }
        Move(target, time, false, queue, ref nullBounds);

    }
    public void Move(Vector3 target, double time, bool isAnimation, bool queue, ref Bounds? bounds, Vector3? lookAt = null, float distanceCoef = 1.0f)
    {
        // If the rail already sits at the target, nothing is queued and no flags change.
        if (target == SelectedCameraRail.position)
        {
            return;
        }
        // Without queue, pending moves are dropped and this move becomes the head, starting from
        // the rail's current position.
        if (!queue)
            RemoveAllAnimation();

        _cameraMoveStep.Add(0.0f);
        _cameraLookAt = lookAt;

        if (bounds != null)
        {

            // The framing radius is the bounds' half-diagonal plus 5, raised to at least 70. For
            // example, extents (30, 10, 40) give about 51 + 5 = 56, which is raised to 70.
            float radius = Vector3.Distance(bounds.Value.center, bounds.Value.max) + 5;
            radius = Mathf.Max(radius, CAMERA_DISTANCE_MIN);

            if ( _sphereCollider != null)
            {
                _sphereCollider.center = bounds.Value.center;
                _sphereCollider.radius = radius;
            }

            // For animated moves, the rail is turned to its end angle just long enough to read the
            // camera's forward from that orientation, then turned back.
            _railInitialEulerAngle = SelectedCameraRail.eulerAngles;

            if (isAnimation)
                SelectedCameraRail.eulerAngles = _railFinalEulerAngle;

            // The target sits radius * distanceCoef units behind the bounds centre along that
            // forward direction.
            target = bounds.Value.center + SelectedCamera.transform.forward * -1 * (radius * distanceCoef);

            if (isAnimation)
                SelectedCameraRail.eulerAngles = _railInitialEulerAngle;
        }

        _cameraEndPositions.Add(target);
        // A queued move leaves the running move's start point and duration as they are.
        if (_cameraEndPositions.Count == 1)
        {
            _cameraInitialPosition = SelectedCameraRail.position;
            _cameraReachTargetTimer = time;
        }
        _resetCameraRotation = false;
        CameraNeedToReachTarget = true;
        // The look-at rotation starts only in global view and only when a look-at point was
        // passed.
        if (_cameraLookAt != null && IsGlobalView)
            StartCoroutine(CameraLookAt(_cameraLookAt.Value, 1.5f));

        // Animated moves also rotate the rail during the move and disable the floor check. They
        // also block the short Move, Zoom and camera changes until Update ends the move.
        if (isAnimation)
        {
			_railInitialEulerAngle = SelectedCameraRail.eulerAngles;
			_resetCameraRotation = true;
			_noWallIsEnable = true;
			_waitingEndAnimation = true;
			_railFinalEulerAngle = _predifineCameraRailFinalEuler;

			float angleDiff = Mathf.Abs(SelectedCameraRail.eulerAngles.y - _railFinalEulerAngle.y);
			// True when the difference is under 180 degrees. Otherwise the end yaw is moved one turn
			// toward the current yaw so the linear lerp takes the shorter way around.
			bool rotationDirection = 360.0f - angleDiff > 180.0f ? true : false;
			// toujours rotationner dans le sens de la diff la plus faible
			if (!rotationDirection)
			{
				// For example, with rail yaw 350 and end yaw 10, the difference is 340, so the end
				// becomes 370 and the lerp turns 20 degrees instead of 340.
				_railFinalEulerAngle = new Vector3(_railFinalEulerAngle.x, _railFinalEulerAngle.y + (SelectedCameraRail.eulerAngles.y > _railFinalEulerAngle.y ? 360.0f : -360.0f), _railFinalEulerAngle.z);
			}
        }
    }

    // Method called when user click on "Top View" button.
    // If it's enable, we rotate the camera Rail back to its zero orientation
    // and we rotate the Camera at 90° on the X axis.
    public void ToogleTopView(bool topView)
    {
        _isTopView = topView;

        // The rail reset is the same in both branches; only the camera's end pitch differs,
        // top-view or default, over 1.5 s.
        if(_isTopView)
        {
            StartCoroutine(RotateRail(Vector3.zero,false,0.3f));
            StartCoroutine(RotateCamera(_predefineCameraTopViewEuler,false, 1.5f));
        }
        else
        {
            StartCoroutine(RotateRail(Vector3.zero,false, 0.3f));
            StartCoroutine(RotateCamera(_predefineCameraDefaultEuler, false, 1.5f));
        }
    }

    public void Zoom(float distance, double time)
    {
        Zoom(distance, time, false);
    }
    public void Zoom(float distance, double time, bool bypassLimits)
    {
        // CameraIsTooLow may shorten a forward zoom; a negative distance is restored unchanged
        // right after.
        float? realDistance = distance;
        if (!bypassLimits)
        {
            bool tooLow = CameraIsTooLow(ref realDistance);

            if (distance < 0)
                realDistance = distance;

            bool tooHigh = CameraIsTooHigh();

            // Zooming in (positive) is refused when too low, and zooming out (negative) when too
            // high; bypassLimits skips every check.
            if (_waitingEndAnimation || (tooLow && distance > 0) || (tooHigh && distance < 0))
                return;
        }
        Ray ray = new Ray(SelectedCamera.transform.position, SelectedCamera.transform.TransformDirection(Vector3.forward));
        // The target lies realDistance units ahead of the camera, and it still passes through the
        // short Move's wait check.
        Vector3 target = ray.GetPoint(realDistance.Value);
        Move(target, time, false);
    }

    // Method that rotate the camera to look at the target point
    public IEnumerator CameraLookAt(Vector3 target, float time = 1.5f)
    {
        float rate = 1 / time;
        float timer = 0.0f;

        Quaternion rotationStart = SelectedCamera.transform.localRotation;
        // The end rotation turns the direction of the camera's local position onto the direction
        // of target; the timer reaches 1 after about time seconds.
        Quaternion rotationEnd = Quaternion.FromToRotation(SelectedCamera.transform.localPosition, target);

        while (timer < 1.0f)
        {
            timer += rate * Time.deltaTime;
            SelectedCamera.transform.localRotation = Quaternion.Lerp(rotationStart, rotationEnd, timer);
            yield return null;
        }
    }
    public IEnumerator RotateRail(Vector3 degrees, bool add, float time = 0.3f)
    {
        if (_railRotating)
            yield return null;
        float rate = 1 / time;
        float timer = 0.0f;
        Vector3 rotationStart = SelectedCameraRail.eulerAngles;
        Vector3 rotationEnd = degrees;
        // With add set, degrees is an offset from the current angles; otherwise it is the absolute
        // end.
        if (add)
            rotationEnd = rotationStart + degrees;
        _waitingEndAnimation = true;
        _railRotating = true;
        while (timer < 1.0f)
        {
            timer += rate * Time.deltaTime;
            // This is a linear lerp of each Euler component, so it follows their numeric
            // difference rather than the shortest turn.
            SelectedCameraRail.eulerAngles = Vector3.Lerp(rotationStart, rotationEnd, timer);
            yield return null;
        }
        _railRotating = false;

    }
    public void RotateRailAround(float degrees, Vector3 axe)
    {
        // Rotates the rail around the drag controller's pivot about axe, at degrees per second
        // scaled by frame time.
        SelectedCameraRail.RotateAround(ViewerInputHandler.DragGestureController.PreviousAxe, axe, Time.deltaTime * degrees);
    }
    public IEnumerator RotateCamera(Vector3 degrees, bool add, float time = 1.5f)
    {
        if (_cameraRotating)
            yield return null;
        float rate = 1 / time;
        float timer = 0.0f;
        Vector3 rotationStart = SelectedCamera.transform.eulerAngles;
        Vector3 rotationEnd = degrees;
        if (add)
            rotationEnd = rotationStart + degrees;
        _waitingEndAnimation = true;
        _cameraRotating = true;
        while (timer < 1.0f)
        {
            timer += rate * Time.deltaTime;
            SelectedCamera.transform.eulerAngles = Vector3.Lerp(rotationStart, rotationEnd, timer);
            yield return null;
        }
        // Clears the shared wait flag when done, which unblocks Move, Zoom and camera changes.
        _waitingEndAnimation = false;
        _cameraRotating = false;

    }
    public void ChangeSelectedCamera(string name)
    {
        if (_waitingEndAnimation)
            return;

        GameObject go = GameObject.Find(name);

        // Only objects with a Camera component are accepted, and the rail becomes that camera's
        // parent.
        if (go != null && go.GetComponent<Camera>() != null)
        {
            SelectedCamera = go.GetComponent<Camera>();
            SelectedCameraRail = SelectedCamera.transform.parent;
        }
    }
    public void ChangeSelectedCamera(Camera newCamera)
    {
        if (_waitingEndAnimation)
            return;
        if (newCamera != null)
        {
            SelectedCamera = newCamera;
            SelectedCameraRail = SelectedCamera.transform.parent;
        }
    }
    public void SetMatrix(string args)
    {
        // Expects "x,y,z" but only x and y are used; on a parse failure size stays Vector3.one.
        Vector3 size = Vector3.one;
        try
        {
            string[] split = args.Split(',');

            Logger.DebugLog(args);
            size = new Vector3(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]));
        }
        catch (System.Exception e)
        {
            Logger.DebugLog(e.Message);
        }
        SetMatrix( size);

    }
    public void SetMatrix(Vector3 resolution)
    {
        Resolution = new Vector2(resolution.x, resolution.y);
        // Applies windowed mode with a preferred refresh rate of 40, truncating the size to whole
        // pixels.
        Screen.SetResolution((int)Resolution.x, (int)Resolution.y, false, 40);
    }
    public void SetBackgroundColor(string args)
    {
        // Expects "r,g,b,a"; on any parse error the current background colour is kept.
        Color bgColor = SelectedCamera.backgroundColor;
        try
        {
            string[] split = args.Split(',');
            float r = System.Convert.ToSingle(split[0]);
            float g = System.Convert.ToSingle(split[1]);
            float b = System.Convert.ToSingle(split[2]);
            float a = System.Convert.ToSingle(split[3]);
            
            bgColor = new Color(r, g, b, a);
        }
        catch
        {
        }
        SetBackgroundColor(bgColor);

    }
    public void SetBackgroundColor(Color color)
    {
        SelectedCamera.backgroundColor = color;
    }

    public void Show3DElements(bool show)
    {
        if(show)
        {
            // Combines the floors, block and default layers; the & 31 keeps each shift count in an
            // int's 0 to 31 bit range.
            SelectedCamera.cullingMask = 1 << LayerMask.NameToLayer("Viewer_Floors");
			SelectedCamera.cullingMask += 1 << (LayerMask.NameToLayer("Viewer_Block") & 31);
			SelectedCamera.cullingMask += 1 << (LayerMask.NameToLayer("Default") & 31);
        }
        else
        {
            SelectedCamera.cullingMask = 1 << LayerMask.NameToLayer("Nothing");
        }
    }
    
    public void ShowFloorById(int id){}
    
    public void ShowFloorById(string id){}

    public void Activate(bool enable)
    {
        // Toggles the selected camera's game object, not this component's own object.
        SelectedCamera.gameObject.SetActive(enable);
    }

    public void OnPostRender()
    {
        string floor = _buildingScript.CurrentFloor;
        // Draws only while wireframes are enabled, the launch framing is over and the current
        // floor has blocks.
        if (RendererSettings.Instance.DrawWireframes 
            && !_firstLaunch 
            && _buildingScript.FloorScripts != null 
            && _buildingScript.FloorScripts.ContainsKey(floor) 
            && _buildingScript.FloorScripts[floor].Blocks != null 
            && _buildingScript.FloorScripts[floor].Blocks.Length > 0)
        {
            Vector3[] blockVertices = _buildingScript.FloorScripts[floor].BlocksVertices;
            // All vertices are drawn with the first block's local-to-world matrix, and GL.LINES
            // joins them in consecutive pairs.
            Matrix4x4 trs = _buildingScript.FloorScripts[floor].Blocks[0].transform.localToWorldMatrix;
            
            if (blockVertices != null)
            {
                // SetPass binds the material for immediate drawing, and the push/pop pair keeps
                // the matrix change local to this draw.
                WireframeMaterial.SetPass(0);
                GL.PushMatrix();
                GL.MultMatrix(trs);
                GL.Begin(GL.LINES);
                foreach (Vector3 v in blockVertices)
                {
                    GL.Vertex(v);
                }
                GL.End();
                GL.PopMatrix();
            }
        }
    }
}
