/*
 * Turns two-finger pinch and spread into camera zoom, except while the settings UI is shown or a
 * twist is active. FingerGesture dispatches once per touch, so Zoom runs with CurrTouch 0 to
 * refresh the first finger and then with CurrTouch 1 to refresh the second finger and compare the
 * two distances. State falls back to Off when no touches remain.
 */
using UnityEngine;

public class ZoomGesture : FingerGesture
{
	float zoomSpeed = -3.0f;
	
	Vector2 currTouch1 = Vector2.zero, lastTouch1 = Vector2.zero;
	Vector2 currTouch2 = Vector2.zero, lastTouch2 = Vector2.zero;
	
	float currDist, lastDist;
	float zoomFactor;

    public GestureState State { get; private set; }

    public override void Start()
    {
        base.Start(); // Grab the required components from FingerGesture

		// If no touch screen, we turn off inputs automatically
		if( !(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player ) )
		{
        this.State = GestureState.Off;
		}

    }

    public override void OnNoTouches()
    {
        FingerGesture.IsZooming = false;
        this.State = GestureState.Off;
    }

    public override void OnTouchEnded()
    {
        if (Input.touchCount <= 1)
        {
            FingerGesture.IsZooming = false;
            this.State = GestureState.Off;
        }
    }

    public override void OnTouchMovedAnywhere()
    {
        if (Input.touchCount >= 2)
        {
            this.Zoom();
        }
    }

    public override void OnTouchStayedAnywhere()
    {
        if (Input.touchCount >= 2)
        {
            this.Zoom();
        }
    }

	private void Zoom ()
    {
		if( RendererSettings.Instance.IsUiSettingIsDisplay)
			return;
			
		if ( ViewerInputHandler.TwistGestureController.State == GestureState.Active )
			return;
		
		// Each call updates only the finger named by CurrTouch, and the other finger keeps the
		// positions stored by its own call.
		switch( CurrTouch )
		{
			case 0:
				currTouch1 = Input.GetTouch(0).position;
				lastTouch1 = currTouch1 - Input.GetTouch(0).deltaPosition;
				break;
			case 1:
				currTouch2 = Input.GetTouch(1).position;
				lastTouch2 = currTouch2 - Input.GetTouch(1).deltaPosition;
				break;
		}
		
		if( CurrTouch >= 1 )
		{
			currDist = Vector2.Distance( currTouch1, currTouch2 );
			lastDist  = Vector2.Distance( lastTouch1, lastTouch2 );
		}
		else
		{
			// On the first finger's call both distances are 0, so the factor is 0 and State is
			// Idle until the second finger's call.
			currDist = 0;
			lastDist = 0;
		}
		
		
		
		zoomFactor = Mathf.Clamp( (lastDist - currDist), -30, 30 );
		
        // The dead zone is uneven: a spread must exceed 2 pixels and a pinch 6. Spreading from 100
        // to 110 gives -10, which is passed as 30 because zoomSpeed is -3, the same sign as
        // ZoomIn. Pinching from 100 to 96 gives 4, which is ignored.
        var acceptableValues = (zoomFactor < -2 || zoomFactor > 6);

        if (acceptableValues)
		{
	        this.State = GestureState.Active;
	        FingerGesture.IsZooming = true;
	        FingerGesture.IsDragging = false;
            this.RefVDCamera.Zoom(zoomFactor * zoomSpeed,0.2f);
		}
		else
		{
	        this.State = GestureState.Idle;
		}
	}
}
