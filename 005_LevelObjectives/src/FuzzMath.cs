/*
 * WrapAngle180 brings an angle into the range -180 to 180 in steps of 360. LerpTime moves from
 * start to target over 1/sec seconds of real time since startTime, then returns target.
 */
using UnityEngine;

public static class FuzzMath
{
    public static float WrapAngle180(float angle)
    {
        while (angle < -180) angle += 360;
        while (angle > 180) angle -= 360;
        return angle;
    }

    public static float LerpTime(float start, float target, float startTime, float sec)
    {
        // With sec = 2 and 0.25 seconds elapsed, the fraction is 0.5, so the result is halfway
        // between start and target; from 0.5 seconds on, target is returned.
        if ((Time.realtimeSinceStartup - startTime) * sec < 1.0f)
        {
            if (start > target)
                return Mathf.Lerp(target, start, 1.0f - (Time.realtimeSinceStartup - startTime) * sec);
            else

                return Mathf.Lerp(start, target, (Time.realtimeSinceStartup - startTime) * sec);
        }
        else return target;
    }
}
