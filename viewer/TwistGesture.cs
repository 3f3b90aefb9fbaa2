using UnityEngine;

/// <summary>
/// Rotates the camera rail around the vertical axis when two fingers turn.
/// </summary>
public class TwistGesture : FingerGesture
{
    private int _numberTwistPositions;

    private Quaternion _desiredRotation;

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

    public override void OnTouchEnded()
    {
        if (Input.touchCount <= 1)
        {
            FingerGesture.IsTwisting = false;
            this.State = GestureState.Off;
        }
    }

    public override void OnNoTouches()
    {
        FingerGesture.IsTwisting = false;
        this.State = GestureState.Off;
    }

    public override void OnTouchMovedAnywhere()
    {
        // We can only twist if 2 fingers are on the screen.
        if (Input.touchCount >= 2)
        {
			
			MouvementTypeDetector.Calculate();
			
			// Turns of 0.26 or less in a frame only set Idle, so a pinch does not also rotate the
			// camera.
			if( Mathf.Abs (MouvementTypeDetector.turnAngleDelta) > 0.26f)
			{
			
            this.State = GestureState.Active;
            FingerGesture.IsTwisting = true;

            this.TwistingHandler();
			}
			else
			{
				this.State = GestureState.Idle;
            	FingerGesture.IsTwisting = false;
			}
        }
    }

    private void TwistingHandler ()
    {
        // Zoom has priority: no rotation happens while the zoom gesture is Active.
        if (this.State == GestureState.Active  && ViewerInputHandler.ZoomGestureController.State != GestureState.Active && !RendererSettings.Instance.IsUiSettingIsDisplay)
        {
			// Calcalating the difference between both fingers - to see how much we should twist!
			float difference = MouvementTypeDetector.turnAngleDelta * 25;

            this.RefVDCamera.RotateRailAround(difference, Vector3.up);
        }
    }
}
