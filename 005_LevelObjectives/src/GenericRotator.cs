using UnityEngine;

/// <summary>
/// Rotates about _axis between min and max angle, as shaped by the curve, looping every
/// _rotationTime.
/// </summary>
public class GenericRotator : MonoBehaviour {

	//------------------------------------------------------------//
	// Properties                                                 //
	//------------------------------------------------------------//
    public Vector3                   _axis;
    public float                     _minAngle;
	public float                     _maxAngle;
	public float                     _rotationTime	    = 0.0f;
    public AnimationCurve            _rotationCurve;

	private float                    _angle          = 0.0f;
	private float                    _currentTime;
    private float                    _angleDelta;

	private Vector3                  _originalAngle;
    private Vector3                  _currentAngle;

	//------------------------------------------------------------//
	// Use this for initialization                                //
	//------------------------------------------------------------//
    void Start () {
		_currentTime			= 0.0f;
        _originalAngle          = this.transform.localRotation.eulerAngles;
        _currentAngle           = _originalAngle;

        _angleDelta = _maxAngle - _minAngle;
	}//Start

	//------------------------------------------------------------//
	// Update is called once per frame                            //
	//------------------------------------------------------------//
    void Update () {
        _currentTime	+= Time.deltaTime;
		// Subtracting keeps the overshoot. A _rotationTime of 0 makes the division below
		// undefined.
		if(_currentTime >= _rotationTime){
			_currentTime -= _rotationTime;
		}//if

		//get where we are on the curve (multiplier between 0 and 1 for how much more we need to rotate)
		float curvePosition  = _rotationCurve.Evaluate(_currentTime / _rotationTime);

		//we are somewhere between (and including) the min and max angles, plus the multiplier from the animation curve
		_angle                  = _minAngle + (_angleDelta * curvePosition);

		//rotate the angle
		_currentAngle           = _originalAngle + _angle * _axis;
		this.transform.localRotation = Quaternion.Euler(_currentAngle);

	}//Update

}//GenericRotator
