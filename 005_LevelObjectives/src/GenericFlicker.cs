using UnityEngine;

/// <summary>
/// Waits _flickerDelayTime, then toggles _target _flickerToggleCount times every
/// _flickerToggleTime, then repeats.
/// </summary>
public class GenericFlicker : MonoBehaviour {

	//------------------------------------------------------------//
	// Properties                                                 //
	//------------------------------------------------------------//
	public float              	_flickerDelayTime	= 0f;
	public float              	_flickerToggleTime	= 0f;
	public int                 	_flickerToggleCount	= 0;
    public GameObject           _target;

	private float               _flickerCount;
	private int                 _currentFlickerToggleCount;
	private enum flickerMode {
		F_Static,
		F_Flickering,
	};
	private flickerMode  _flickerMode;

	//------------------------------------------------------------//
	// Use this for initialization                                //
	//------------------------------------------------------------//
    void Start () {
		_flickerMode        = flickerMode.F_Static;
		_flickerCount		= 0.0f;
	}//Start

	//------------------------------------------------------------//
	// Update is called once per frame                            //
	//------------------------------------------------------------//
    void Update () {

		// A single timer serves both the delay and the toggle interval. Each mode resets it on
		// leaving.
		_flickerCount		+= Time.deltaTime;		//incrementally count how long something is flickering

		//Mimic a relay but with flickers - flips on & off every few microseconds when you get a bad value
		switch (_flickerMode) {

		case flickerMode.F_Static:
			if(_flickerCount >= _flickerDelayTime){
				_flickerMode                = flickerMode.F_Flickering;
				_currentFlickerToggleCount  = 0;
				// Seeding the timer to the toggle time makes the first toggle come on the next
				// frame where time advances.
				_flickerCount               = _flickerToggleTime;                   //initialize timer to toggle on/off
			}//if
			break;//flickerMode.F_Static
		case flickerMode.F_Flickering:
			if(_flickerCount > _flickerToggleTime){                                 //toggle on & off
				// The toggle reads activeInHierarchy, so if a parent is inactive the target is set
				// active rather than flipped.
				_target.SetActive(!_target.activeInHierarchy);
                _currentFlickerToggleCount  += 1;

				// With an odd count, the target ends up in the opposite state after each cycle.
				if(_currentFlickerToggleCount >= _flickerToggleCount){
					_flickerMode                = flickerMode.F_Static;
					_currentFlickerToggleCount  = 0;
					_flickerCount               = 0f;
				}else{
					_flickerCount               = 0f;
				}//if-else
			}
			break;//flickerMode.F_Flickering
		}//switch

	}//Update

}//GenericFlicker
