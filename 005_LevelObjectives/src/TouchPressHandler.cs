/*
 * Tracks one press at a time, the first touch on mobile or the left mouse button elsewhere,
 * through an Update that must run once per frame. It records the start position and time, keeps
 * the held time growing, measures how far the pointer has moved, and raises OnTouchReleased in the
 * frame the press ends. A press that begins over the UI is ignored.
 */
using UnityEngine;

public class TouchPressHandler
{
	public delegate void TouchReleased(TouchPressHandler sender, float timeHeld, float distMoved);
	
	public 		bool 			IsPressed			{ get; private set; }
	public 		float			TouchMovedDistance	{ get; private set; }
	public 		Vector3			StartPosition		{ get; private set; }
	public 		float			StartTime			{ get; private set; }
	public 		float			ReleasedTime		{ get; private set; }
	public		float			HeldTime			{ get { return ReleasedTime - StartTime; }}
	private		int 			m_updateFrame;
				
	public event TouchReleased	OnTouchReleased; 
	
	public void Update()
	{
        // Logs an error when called twice in one frame, because a second call would process the
        // same input again.
        if (m_updateFrame == Time.frameCount)
        {
            Debug.LogError(jf.axu(375682849));
        }

        m_updateFrame = Time.frameCount;

		bool wasPressed = IsPressed;

		// Refreshed every frame while held, so HeldTime grows during the press: pressed at 10.0 s
		// and read at 10.4 s gives 0.4.
		if(IsPressed)
			ReleasedTime = Time.realtimeSinceStartup;
		
		//Mobile first
		if(Application.isMobilePlatform)
		{
			//If already touched & released, false
			if( IsPressed )
			{
				if( Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
					Released();
			}
		
			//If not pressed and we get a Started touch on the screen - touches mouse down on pc
			else if( Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && SingletonMonoBehaviour<UI>.Instance.MouseOverUI == false )
				Pressed();
			
			// The distance is in screen pixels from the start point, and it reads zero when there
			// are no touches.
			if(Input.touchCount > 0)	
				TouchMovedDistance		= Vector2.Distance(Input.GetTouch(0).position, StartPosition);
			else
				TouchMovedDistance		= 0;
			
		} else {
			//If we're pressed but we let go
			if( IsPressed )
			{
				if(!Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					Released();
			} 
			//If we've press the mouse over the stage - touch the screen pc
			else if( Input.GetMouseButtonDown(0) && SingletonMonoBehaviour<UI>.Instance.MouseOverUI == false )
				Pressed();
			
			TouchMovedDistance	 = Vector2.Distance(Input.mousePosition, StartPosition);
		}
		
		//Invoke
		if(wasPressed && IsPressed==false)
			OnTouchReleased(this, Time.realtimeSinceStartup-StartTime, TouchMovedDistance);
    }


    public void CancelHold()
    {
        if (IsPressed)
        {
            // Because this release happens outside Update, the next Update sees wasPressed false
            // and no OnTouchReleased fires. Zeroing both times also makes HeldTime zero.
            Released();

            float n = 0f;
            StartTime = n;

            ReleasedTime = n;
        }
    }
	
	private void Pressed()
	{
		if(Application.isMobilePlatform)
			StartPosition	 = Input.GetTouch(0).position;
		else
			StartPosition 	 = Input.mousePosition;
		
		IsPressed = true;
		StartTime = Time.realtimeSinceStartup;
		ReleasedTime = StartTime;
	}
	
	private void Released()
	{
        ReleasedTime = Time.realtimeSinceStartup;

        IsPressed = false;
	}
}
