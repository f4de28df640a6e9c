using UnityEngine;

/// <summary>
/// Moves along _axis from its start position, between lower and upper distance as shaped by the
/// curve, looping every _movementTime.
/// </summary>
public class GenericMover : MonoBehaviour {

	public Vector3                   _axis;
    public float                     _lowerDistance;
	public float                     _upperDistance;

    public float                     _movementTime	    = 0f;
    public AnimationCurve            _movementCurve;

	private float                    _distance	= 0f;
	private float                    _currentTime;
    private float                    _distanceDelta;

	private Vector3                  _originalPosition;
    private Vector3                  _currentPosition;

	//------------------------------------------------------------//
	// Use this for initialization                                //
	//------------------------------------------------------------//
    void Start () {
		_currentTime			= 0f;
        _originalPosition       = this.transform.localPosition;
        _currentPosition        = _originalPosition;

        _distanceDelta = _upperDistance - _lowerDistance;
	}//Start

	//------------------------------------------------------------//
	// Update is called once per frame                            //
	//------------------------------------------------------------//
    void Update () {
        _currentTime	+= Time.deltaTime;
		// Subtracting rather than zeroing keeps the overshoot. A _movementTime of 0 makes the
		// division below undefined.
		if(_currentTime >= _movementTime){
			_currentTime -= _movementTime;
		}//if

		//get where we are on the curve (multiplier between 0 and 1 for how much more we need to move)
		float curvePosition  = _movementCurve.Evaluate(_currentTime / _movementTime);

		//we are somewhere between (and including) the lower and upper distances, plus the multiplier from the animation curve
		_distance            = _lowerDistance + (_distanceDelta * curvePosition);

		//alter the position
		_currentPosition         = _originalPosition + _distance * _axis;
		this.transform.localPosition = _currentPosition;
	}//Update

}//GenericMover
