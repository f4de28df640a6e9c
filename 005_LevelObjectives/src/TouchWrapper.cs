/*
 * Reduces the first touch or the left mouse button to per-frame down, held and up flags plus a
 * position. The down and up flags last for a single Update call.
 */
using UnityEngine;

public class TouchWrapper
{
	public bool		IsTouchDown		{get; private set;}
	public bool		IsTouchUp		{get; private set;}
	public bool		IsTouchHeld		{get; private set;}
	public Vector3	TouchPos		{get; private set;} //Pos on mouse or first finger
		
	public void Update()
	{
		if(IsTouchDown)
			IsTouchDown = false;
		if(IsTouchUp)
			IsTouchUp = false;
		
		//Mobile first
		if(Application.isMobilePlatform && !Application.isEditor)
		{
			// Any touch counts as a press whatever its phase; running in the editor uses the mouse
			// branch instead.
			if( IsTouchHeld )
			{
				if( Input.touchCount == 0 || Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					IsTouchHeld = false;
					IsTouchUp = true;
				}
			}
			else if( Input.touchCount > 0 )
			{
				IsTouchHeld = true;
				IsTouchDown = true;
			}
			
			if(Input.touchCount > 0)
				TouchPos = Input.GetTouch(0).position;
		} else {
			if( IsTouchHeld )
			{
				if(!Input.GetMouseButton(0))
				{
					IsTouchHeld = false;
					IsTouchUp = true;
				}
			} 
			else if( Input.GetMouseButton(0) )
			{
				IsTouchHeld = true;
				IsTouchDown = true;
			} 
			
			
			//Shit will break if mouse held before
			if(IsTouchHeld)
				TouchPos = Input.mousePosition;
		}
	}
	
	/// <summary>
	/// If the button or finger is still down, the next Update sets held and down again.
	/// </summary>
	public void CancelTouch()
	{
		IsTouchDown = false;
		IsTouchHeld = false;
		IsTouchUp = false;
	}	
}
