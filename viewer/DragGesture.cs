/*
 * Turns one-finger movement into camera-rail panning by keeping the last two rail-space samples in
 * Pos and moving the rail by their difference. Dragging starts only once two samples are more than
 * 5 units apart. A release calls Drag(true), which stretches the last step into a fling;
 * OnNoTouches does this on touch devices and ViewerInputHandler does it on mouse-up, and that
 * handler also fills Pos for the mouse. The dragging flag is the static FingerGesture.IsDragging,
 * shared with the other gestures, and IsItDragging copies it for this instance.
 */
using UnityEngine;

public class DragGesture : FingerGesture
{
	// The distance the plane must be moved by before dragging begins
	private const float _DRAG_DISTANCE_MIN = 5f;
	/// <summary>
	/// Fling length when the scale from _DRAG_DISTANCE_COEF is 1; the scale is capped at
	/// _DRAG_DISTANCE_CLAMP_MAX, so a fling reaches at most 80 * 1.5 = 120 units.
	/// </summary>
	private const float _DRAG_DISTANCE_MAX = 80f;
	private const float _DRAG_DISTANCE_COEF = 30f;
	private const float _DRAG_DISTANCE_CLAMP_MAX = 1.5f;
	
	private VDCamera _refVDCamera;

	/// <summary>
	/// Number of valid samples in Pos, capped at 2. Drag does nothing below 2, and each release or
	/// blocked move resets it to 0.
	/// </summary>
	public int NumberDraggingPositions { get; set; }

	public Vector3[] Pos { get; private set; }
	
	public bool IsItDragging { get; private set; }
	public Vector3 PreviousTouchPos { get; private set; }
	public Vector3  PreviousCamPos  { get; private set; }
	
	public Vector3  PreviousAxe  { get; set; } // stock previous position (intersection between the raycast and the axe)
	
	public override void Start()
	{
		base.Start();
		
		Pos = new Vector3[2];
		NumberDraggingPositions = 0;
		
        this._refVDCamera = this.GetComponent<Building>().RefVDCamera;
        PreviousAxe = this.RefBuilding.Floors[this.RefBuilding.CurrentFloor].position;
	}
	
	public override void OnNoTouches(){
		
		// The release takes two frames: the first frame with no touches after a touch-down flings
		// and ends the drag, and the next frame sets the state back to None.
		if ( ViewerInputHandler.TouchStateController == ViewerInputHandler.TouchState.OnTouchDown){
			
			this.Drag(true);
			
			IsDragging = false;
			
			IsItDragging = IsDragging;
			
			ViewerInputHandler.TouchStateController = ViewerInputHandler.TouchState.OnTouchUp;
			NumberDraggingPositions = 0;
		}
		else if ( ViewerInputHandler.TouchStateController == ViewerInputHandler.TouchState.OnTouchUp ){
			ViewerInputHandler.TouchStateController = ViewerInputHandler.TouchState.None;
		}
	}
	
	public override void OnTouchMovedAnywhere()
	{	
		Vector2 touch = Input.GetTouch(0).position;
		
		//Block dragging mouvement when a second finger is detected
		
		if ( Input.touchCount >= 2 
			 || ViewerInputHandler.TwistGestureController.State != GestureState.Off 
			 || ViewerInputHandler.ZoomGestureController.State != GestureState.Off
			 || RendererSettings.Instance.IsUiSettingIsDisplay)
		{
		  IsDragging = false;
		
		   IsItDragging = IsDragging;
			
			NumberDraggingPositions = 0;
			
		   return;
		}
		
		if ( Input.touchCount == 1 )
		{
			ViewerInputHandler.TouchStateController = ViewerInputHandler.TouchState.OnTouchDown;
		}
		
		PreviousTouchPos = touch;
		Pos[0] = Pos[1];
		// TransformDirection only rotates the screen position, with screen y used as z, into the
		// rail's orientation, so only differences between samples carry meaning.
		Pos[1] = _refVDCamera.SelectedCameraRail.TransformDirection( touch.x, 0, touch.y );
		NumberDraggingPositions++;
		NumberDraggingPositions = NumberDraggingPositions >= 2 ? 2 : NumberDraggingPositions;
		this.Drag();
	}
	
	public void Drag(bool addIniertia = false)
	{
		float dragCoefalpha = 0;
		
		if ( NumberDraggingPositions < 2 || Pos[0] == Pos[1] )
			return;
		
        if ( IsDragging == false )
		{
			float distDragging = Vector3.Distance( Pos[1], Pos[0] );
			
			// On the frame that crosses the threshold, Drag only sets the flag, so the camera does
			// not move for that step.
			if ( distDragging <= _DRAG_DISTANCE_MIN ) return;
			
			IsDragging = true;
		}
		else if (ViewerInputHandler.TwistGestureController.State == GestureState.Off && ViewerInputHandler.ZoomGestureController.State == GestureState.Off && !RendererSettings.Instance.IsUiSettingIsDisplay )
		{
			if ( addIniertia )
			{
				// A last step of 15 units gives 15 / 30 = 0.5, which pushes Pos[1] 40 units from
				// Pos[0]. A 60-unit step gives 2, clamped to 1.5, which is 120 units.
				dragCoefalpha = Mathf.Clamp( Vector3.Distance( Pos[0], Pos[1] ) / _DRAG_DISTANCE_COEF, 0, _DRAG_DISTANCE_CLAMP_MAX );

				Vector3 direction = ( Pos[1] - Pos[0] ).normalized;
				
				Pos[1] = Pos[0] + direction * _DRAG_DISTANCE_MAX * dragCoefalpha;
                this.NumberDraggingPositions = 2;
			}
			
			Vector3 destination = _refVDCamera.SelectedCameraRail.position - ( Pos[1] - Pos[0] );
			
			if (addIniertia){
				this._refVDCamera.Move( destination, 0.7f );
			}else{
				this._refVDCamera.Move( destination, 0.25f );
			}
			
			PreviousCamPos = destination;
			
			// ray / plane intersection

            Vector3 dirEnd = PreviousCamPos + this._refVDCamera.transform.forward * 10 - PreviousCamPos;
            var ray = new Ray(PreviousCamPos, dirEnd);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
                PreviousAxe = hit.point;
			}
		}
		
		IsItDragging = IsDragging;
	}
	
	public void SetDragging(bool isDragging)
	{
		IsDragging = isDragging;
		
		IsItDragging = IsDragging;
	}
}
