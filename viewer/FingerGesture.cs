/*
 * Polls Unity touch input each frame on Android, iPhone and WP8 and turns it into virtual
 * callbacks that the gesture subclasses override. Update does nothing while the settings UI is
 * shown. With no touches it calls OnNoTouches once per frame; otherwise it walks the touches in
 * index order and stores each index in CurrTouch before dispatching. The static flags are shared
 * by every subclass, and each instance's Start resets them.
 */
using UnityEngine;

public class FingerGesture : MonoBehaviour
{
	public enum GestureState
	{
		Active = 0,
		Idle   = 1,
		Off    = 2
	}
	
	public static int CurrTouch   {get;set;}
    public static bool IsDragging { get; set; }
    public static bool IsZooming { get; set; }
    public static bool IsTwisting { get; set; }
	public static bool IsTouchDevice { get; set; }
	
	[HideInInspector]
	public int Touch2Watch { get; set; }
	
	public VDCamera RefVDCamera { get; private set; }
	public Building RefBuilding { get; private set; }
	
	public virtual void Start()
	{
		CurrTouch = 0;
		Touch2Watch = 64;
		
		FingerGesture.IsDragging = false;
		FingerGesture.IsZooming = false;
        FingerGesture.IsTwisting = false;
		
        this.RefBuilding = this.GetComponent<Building>();
        if (this.RefBuilding == null)
        {
            throw new UnassignedReferenceException("Reference to Building is null");
        }
		
        this.RefVDCamera = this.RefBuilding.RefVDCamera;
		
		IsTouchDevice = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ||Application.platform == RuntimePlatform.WP8Player ;
	
	}
	
	public virtual void Update()
	{	
		if ( RendererSettings.Instance.IsUiSettingIsDisplay )
			return;
			
		if( !IsTouchDevice )
			return;
		
		// no touches detected.
		if( Input.touches.Length <= 0 )
		{
			OnNoTouches();
		}
		else
		{
			// Go through every touch, and fire off events for each finger.
			for ( int i = 0; i < Input.touchCount; i ++) 
			{
				CurrTouch = i;
				
				// Only touches inside the attached GUITexture reach OnTouchBegan, OnTouchEnded and
				// OnTouchMoved, and without a GUITexture those callbacks never fire. The Anywhere
				// callbacks below fire for every touch.
				if (guiTexture != null) 
				{
					if (guiTexture.HitTest (Input.GetTouch(i).position)) 
					{
						if (Input.GetTouch(i).phase == TouchPhase.Began) {
							OnTouchBegan();
							Touch2Watch = FingerGesture.CurrTouch;
						}
						if (Input.GetTouch(i).phase == TouchPhase.Ended) {
							OnTouchEnded();
						}
						if (Input.GetTouch(i).phase == TouchPhase.Moved) {
							OnTouchMoved();
						}
					}
				}
				
				// Canceled touches match no case, so they are not dispatched.
				switch( Input.GetTouch(i).phase )
				{
					case TouchPhase.Began:
						OnTouchBeganAnywhere();
						break;
					case TouchPhase.Ended:
						OnTouchEndedAnywhere();
						break;
					case TouchPhase.Moved:
						OnTouchMovedAnywhere();
						break;
					case TouchPhase.Stationary:
						OnTouchStayedAnywhere();
						break;
				}
			}
		}
	}
	
	public virtual void OnNoTouches()
	{
		
	}
	
	public virtual void OnTouchBegan()
	{
		
	}
	
	public virtual void OnTouchEnded()
	{
		
	}
	
	public virtual void OnTouchMoved()
	{
		
	}
	
	public virtual void OnTouchBeganAnywhere()
	{
		
	}
	
	public virtual void OnTouchEndedAnywhere()
	{
		
	}
	
	public virtual void OnTouchMovedAnywhere()
	{
		
	}
	
	public virtual void OnTouchStayedAnywhere()
	{
		
	}
}
