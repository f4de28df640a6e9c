/*
 * A plain pair of integer time and value; IntegerAnimCurve orders and matches keys by time alone.
 */
using System;

[Serializable]
public class IntegerKeyframe
{
    public int time;
    public int value;

    public IntegerKeyframe()
    {
    }

    public IntegerKeyframe(int time, int value)
    {
        this.time = time;
        this.value = value;
    }
}
