/*
 * Routes player input to the building viewer. Each frame it sends touch input to single-tap
 * picking, or mouse input to zoom, drag and picking, and then handles the M key and the double-tap
 * counter. The gesture components on the building are published as static properties so the
 * gestures can check each other's State. TouchStateController is a down/up state that both this
 * class and DragGesture change. Picking raycasts into the layer mask built in Start and either
 * opens shop info or selects a destination, while OnClicEventReceiver handles named commands for
 * floors, zoom and rotation.
 */
using System;
using UnityEngine;

public class ViewerInputHandler : MonoBehaviour
{
	/// <summary>
	/// On touch devices DragGesture turns OnTouchUp back into None on the next frame with no
	/// touches. On desktop it stays OnTouchUp until the next mouse press.
	/// </summary>
	public enum TouchState
	{
		OnTouchUp = 0,
		OnTouchDown = 1,
		None = -1,
	}
	
	#region Private Properties
    
	private const  float _DOUBLE_TAP_TIME       = 0.25f;
    /// <summary>
    /// Window in seconds in which three double taps must land to toggle the options panel.
    /// </summary>
    private const  float _THREE_DOUBLE_TAP_TIME = 3.0f;
	
	private int _MOUSE_PICKING_LAYER;
	
	private VDCamera _refVDCamera;
    private Building _building;
    private PathWay _pathway;
    
    private UiOptionsPanel _optionPanel;
	
	// Control finger double tap
	private float _doubleTapTime;
    private float _threeDoubleTapTime;
    private int _tapCount;
    private int _threeDoubleTap;
	#endregion
	
	#region Public Properties -> Data
	
	public static TwistGesture TwistGestureController { get; private set; }
	
	public static ZoomGesture ZoomGestureController { get; private set; }
	
	public static DragGesture DragGestureController { get; private set; }
	
	public static ViewerInputHandler.TouchState TouchStateController { get; set; }
	#endregion

	#region Public Methods -> Behaviors
	
	private void Start ()
	{
		bool isLogoClickable = ProxyUnityToEclipse.Instance.EnableClickOnLogo();
		
        this._building = this.GetComponent<Building>();
        if (this._building == null)
        {
            throw new UnassignedReferenceException("Reference to Building is null");
        }
		
        this._refVDCamera = this._building.RefVDCamera;

        this._pathway = this.GetComponent<PathWay>();
        if (this._pathway == null)
        {
            throw new UnassignedReferenceException("Reference to PathWay is null");
        }

        this._optionPanel = this._building.GetComponent<UiOptionsPanel>();
		
		TwistGestureController = this._building.GetComponent<TwistGesture>();
		
		ZoomGestureController  = this._building.GetComponent<ZoomGesture>();
		
		DragGestureController  = this._building.GetComponent<DragGesture>();
		
		this._doubleTapTime = 0f;
        this._tapCount      = 0;
        this._threeDoubleTap   = 0;
        this._threeDoubleTapTime = 0;
		
		TouchStateController = ViewerInputHandler.TouchState.None;
		
		// NameToLayer returns -1 for an unknown name. The &31 keeps the shift count in 0..31,
		// which is the same count C# uses for an int shift anyway.
		this._MOUSE_PICKING_LAYER = 1 << LayerMask.NameToLayer("Viewer_Block");

		if(isLogoClickable)
			this._MOUSE_PICKING_LAYER += 1 << (LayerMask.NameToLayer("Viewer_Billboards")&31);
		
		this._MOUSE_PICKING_LAYER += 1 << (LayerMask.NameToLayer("Viewer_Floors")&31);//ligne transferee depuis Pathway
	}

	/// <summary>
	/// _tapCount is incremented only on mouse release, so this counts mouse clicks. Two clicks
	/// within 0.25 s make a double tap, and three double taps within 3 s of the first one toggle
	/// the options panel.
	/// </summary>
	private void DoubleTapHandler()
    {
        // Detect a double tap on the screen : to show the options panel
        if (this._tapCount > 0)
        {
            if (this._tapCount == 2)
            {
				Logger.DebugLog("Double tap detected!");
                
                this._threeDoubleTap += 1;
                if (this._threeDoubleTap >= 3)
                {
					this._optionPanel.TooglePanel();
                    this._threeDoubleTap = 0;
                }
            }
            
            // The counter resets after a double tap or when the 0.25 s window runs out, so a third
            // click starts a new pair.
            if (this._doubleTapTime >= _DOUBLE_TAP_TIME || this._tapCount >= 2)
            {
                this._doubleTapTime = 0;
                this._tapCount      = 0;
            }
            
            this._doubleTapTime += Time.deltaTime;
        }
        else
            this._doubleTapTime = 0f;
		
        // Control delta time between 2 three double taps
        if (this._threeDoubleTap > 0)
        {
            if (this._threeDoubleTapTime > _THREE_DOUBLE_TAP_TIME)
            {
                this._threeDoubleTap     = 0;
                this._threeDoubleTapTime = 0;
            }
            
            this._threeDoubleTapTime += Time.deltaTime;
        }
	}
	
	private void TouchHandler()
    {
		// IsItDragging still holds the drag state here. DragGesture clears it only on a frame with
		// no touches or when dragging is blocked, so lifting a finger after a drag does not also
		// pick.
		if ( Input.touchCount == 1 
			 && Input.GetTouch(0).phase == TouchPhase.Ended 
			 && !DragGestureController.IsItDragging 
				 && ZoomGestureController.State == FingerGesture.GestureState.Off
				 && TwistGestureController.State == FingerGesture.GestureState.Off
			)
		{
			Vector2 currTouch = Input.GetTouch(0).position;
			this.MousePickingHandler(currTouch);
        }
        
    }
    
    private void MouseHandler()
    {
		float scrollAxis       = 0;
		Vector3 mousePosition = Input.mousePosition;
		
		// Handle mouse zooming
		scrollAxis = Input.GetAxis( "Mouse ScrollWheel" );
		
		// A scroll axis of 0.1 becomes 10 and is passed unchanged, while 0.5 becomes 50 and is
		// clamped to 25. A frame with scrolling skips the button checks below.
		if( scrollAxis != 0 )
		{
			scrollAxis *= 100;
			scrollAxis = Mathf.Clamp( scrollAxis, -25, 25 );
			
			this._refVDCamera.Zoom( scrollAxis, 0.3f );
		}
		else if ( Input.GetMouseButtonDown(0) )
		{
			DragGestureController.NumberDraggingPositions = 0;
			TouchStateController = ViewerInputHandler.TouchState.OnTouchDown;
		}
		else if ( Input.GetMouseButtonUp(0) )
		{
			this._tapCount++;
			
			// Picking runs before SetDragging(false), so releasing a drag selects nothing.
			if( !DragGestureController.IsItDragging )
				this.MousePickingHandler(mousePosition);
			
			if ( ZoomGestureController.State == FingerGesture.GestureState.Off
				 && TwistGestureController.State == FingerGesture.GestureState.Off )
			{
				// Drag(true) turns the last mouse step into a fling, and it moves the camera only
				// if dragging was already under way.
				DragGestureController.Drag(true);
			}
			
			DragGestureController.SetDragging(false);
			
			TouchStateController = ViewerInputHandler.TouchState.OnTouchUp;
			DragGestureController.NumberDraggingPositions = 0;
		}
		
		// Handle mouse dragging
		if ( TouchStateController == ViewerInputHandler.TouchState.OnTouchDown )
		{
			DragGestureController.Pos[0] = DragGestureController.Pos[1];
			DragGestureController.Pos[1] = this._refVDCamera.SelectedCameraRail.TransformDirection( mousePosition.x, 0, mousePosition.y );
			
			// We want to reserve Position[0] as the previous position, which there
			//  is none, first time an input is found.
			DragGestureController.Pos[1] = this._refVDCamera.SelectedCameraRail.TransformDirection( mousePosition.x, 0, mousePosition.y );
			DragGestureController.NumberDraggingPositions++;
			DragGestureController.NumberDraggingPositions = DragGestureController.NumberDraggingPositions >= 2 ? 2 : DragGestureController.NumberDraggingPositions;
			
			DragGestureController.Drag(false);
		}
    }
	
    private void KeyboardHandler()
    {
        if (Input.GetKeyUp(KeyCode.M) && this._optionPanel != null)
        {
            this._optionPanel.TooglePanel();
        }
    }
    
     /// <summary>
    /// A method to handle mouse picking.
    /// </summary>
    private void MousePickingHandler( Vector3 position )
    {
        if ( Logger.OnGuiClick // the player clicked on the Debug GUI button
			|| RendererSettings.Instance.IsUiSettingIsDisplay // the player clicked to show/hide Poi UI's buttons
	            || DragGestureController.IsItDragging //the player is finger dragging the building
				|| ViewerInputHandler.TwistGestureController.State != FingerGesture.GestureState.Off //the player is twisting the building
				|| ViewerInputHandler.ZoomGestureController.State != FingerGesture.GestureState.Off //the player is zooming the building
		)
        {
            return;
        }
		
		string colliderName = string.Empty;
		string idText = "-1";
		
		try{
			RaycastHit hit;
	        Ray ray      = Camera.main.ScreenPointToRay(position);

	        if (Physics.Raycast(ray, out hit, Mathf.Infinity, this._MOUSE_PICKING_LAYER))
			{
				colliderName = hit.collider.transform.name;
				
				Logger.DebugLog("Click on : " + colliderName);
				
				// The id is the part of the collider name before the first underscore, so
				// "12_Shop" gives "12". Names starting with "-1" are ignored.
				if (! colliderName.StartsWith("-1") )
				{
					idText = colliderName.Split('_')[0];
					
					if (colliderName.Contains("Billboard") || colliderName.Contains("ShopInfoSign") )
			        {
			            Logger.DebugLog(string.Format( "Click on billboard go to shopinfo with id: '{0}'", idText));
			
						// Int32.Parse throws on a non-numeric prefix, and the outer catch swallows
						// the exception, so such a billboard click does nothing.
						ProxyUnityToEclipse.Instance.GoToShopInfo( Int32.Parse(idText) ); //call BB to open the poi UI
			        }
					else
					{
						int destinationId = -1;
						// If the prefix does not parse, the current pathway is kept and
						// SelectDestination receives -1.
						try{destinationId = Int32.Parse(idText); this._pathway.DestroyPathway();}catch{}
						
			            this._building.SelectDestination( destinationId, false, true );
					}
				}
			}
		}catch{}
    }
    #endregion
    
    #region Unity Methods
    /// <summary>
    /// Update & Late Update are reserved Unity functions that are never called by a programmer
    /// Update is called every frame(print commands)
    /// Late Update is called immediately after the main update and should be used for any logic that needs to be verified after the fact
    ///OnGui is called after LateUpdate
    /// </summary>
    ///

	private void Update()
	{
        // Mobile platforms take only the touch path. Elsewhere a frame with any touches uses the
        // touch path instead of the mouse.
        if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player )
		{
			// WP8Player check device only: need Input.simulateMouseWithTouches set to true in project settings on PC for testing.
			this.TouchHandler();
		}
		else if (Input.touchCount > 0)
        {
            this.TouchHandler();
        }
        else 
        {
            this.MouseHandler();
        }
        
        this.KeyboardHandler();
        
        this.DoubleTapHandler();
	}
    #endregion
	
    public void OnClicEventReceiver( string cmd )
    {
        if (RendererSettings.Instance.IsUiSettingIsDisplay)
        {
            return;
        }

        // Unknown command strings match no case and do nothing.
        switch (cmd)
        {
            case "Up":
            case "Down":
                string intermediaryFloor = this._building.CurrentFloor;
                var enumFloor = this._building.FloorScripts.GetEnumerator();

                if (cmd == "Up")
                {
                    // If CurrentFloor is not a key, this loop uses up the enumerator and Up
                    // changes nothing.
                    while (enumFloor.MoveNext())
                    {
                        if (intermediaryFloor == enumFloor.Current.Key)
                        {
                            break;
                        }
                    }

                    // Moves one key past the current floor in FloorScripts order; on the top floor
                    // there is none, so nothing changes.
                    if (enumFloor.MoveNext())
                    {
                        intermediaryFloor = enumFloor.Current.Key;
                    }
                }
                else if (cmd == "Down")
                {
                    // Down keeps the key seen just before the current floor. On the first floor it
                    // stays the current floor, and if the current floor is not found it ends as
                    // the last key.
                    string remindFloor = intermediaryFloor;

                    while (enumFloor.MoveNext())
                    {
                        if (intermediaryFloor == enumFloor.Current.Key)
                        {
                            break;
                        }

                        remindFloor = enumFloor.Current.Key;
                    }

                    intermediaryFloor = remindFloor;
                }
                

                // GoToFloor runs only when the floor changed, so Up on the top floor and Down on
                // the first one do nothing.
                if (intermediaryFloor != this._building.CurrentFloor)
                {
                    this._building.GoToFloor(intermediaryFloor);
                }
             
                break;
            case "ZoomIn":
            case "ZoomOut":
                // Steps of +0.5 and -0.5 are passed with 0 as the second argument, unlike the 0.3
                // used for the scroll wheel.
                float zoomDelta = 0.5f;
                if (cmd == "ZoomOut")
                {
                    zoomDelta = -0.5f;
                }
                this._refVDCamera.Zoom(zoomDelta, 0f);
                break;
            case "RotateIn":
            case "RotateOut":
                // Clearing the shared drag flag makes DragGesture pass its 5-unit threshold again
                // before it moves the camera.
                FingerGesture.IsDragging = false;

                Vector3 rotateDegrees;
                if (cmd == "RotateIn")
                {
                    rotateDegrees = new Vector3(0f, -20f, 0f);
                }
                else
                {
                    rotateDegrees = new Vector3(0f, 20f, 0f);
                }
                this._refVDCamera.RotateRailAround(rotateDegrees.y, Vector3.up);
                break;
        }
    }
}
