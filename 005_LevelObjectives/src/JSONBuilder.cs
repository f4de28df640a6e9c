/*
 * Writes JSON text into one StringBuilder through nested Begin/End calls that the caller must
 * balance. objectValueCount is a stack with one counter per open object. Each value checks the top
 * counter to decide on a leading comma, then increments it. arrayValueCount is a parallel stack
 * used by BeginArrayElement and EndArrayElement, and a whole array counts as one value of its
 * enclosing object.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JSONBuilder
{
    private StringBuilder buffer;

    private List<int> objectValueCount = new List<int>(16);
    private List<int> arrayValueCount = new List<int>(16);

    public JSONBuilder(int inCapacity = 8192)
    {
        buffer = new StringBuilder(inCapacity);
    }

    public void Clear()
    {
        objectValueCount.Clear();
        // Setting Length to 0 empties the text but keeps the allocated capacity for reuse.
        buffer.Length = 0;
    }

    public override string ToString()
    {
        return buffer.ToString();
    }

    public void BeginNamedObject(string name)
    {
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":");
        buffer.Append('{');

        objectValueCount.Add(0);
    }

    public void BeginObject()
    {
        buffer.Append('{');
        objectValueCount.Add(0);
    }

    public void EndObject()
    {
        buffer.Append('}');
        objectValueCount.RemoveAt(objectValueCount.Count - 1);
    }

    public void BeginValue()
    {
        // Needs an open object, since it reads the top counter; for {"a":1,"b":2} the counter is 0
        // before a, so no comma, and 1 before b, so one is written.
        if (objectValueCount[objectValueCount.Count - 1] > 0)
            buffer.Append(',');
    }

    public void EndValue()
    {
        objectValueCount[objectValueCount.Count - 1]++;
    }

    public void AppendValue(string name, string value)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":\"");
        buffer.Append(value);
        buffer.Append('"');
        EndValue();
    }

    public void AppendValue(string name, bool b)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":");
        buffer.Append(b ? "true" : "false");
        EndValue();
    }

    public void AppendValue(string name, int i)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":");
        buffer.Append(System.Convert.ToString(i));
        EndValue();
    }

    public void AppendValue(string name, float f)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":");
        // InvariantCulture keeps '.' as the decimal separator; a whole number such as 3 prints as
        // "3" and gets ".0" added, while 1.5 or exponent forms stay as they are.
        string s = System.Convert.ToString(f, System.Globalization.CultureInfo.InvariantCulture);
        buffer.Append(s);
        if (s.IndexOf('.') == -1 && s.IndexOf('e') == -1 && s.IndexOf('E') == -1)
        {
            buffer.Append(".0");
        }
        EndValue();
    }

    public void AppendValue(string name, Vector3 v)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":[");
        buffer.Append(System.Convert.ToString(v.x, System.Globalization.CultureInfo.InvariantCulture));
        buffer.Append(',');
        buffer.Append(System.Convert.ToString(v.y, System.Globalization.CultureInfo.InvariantCulture));
        buffer.Append(',');
        buffer.Append(System.Convert.ToString(v.z, System.Globalization.CultureInfo.InvariantCulture));
        buffer.Append(']');
        EndValue();
    }

    public void BeginArray(string name)
    {
        BeginValue();
        buffer.Append('"');
        buffer.Append(name);
        buffer.Append("\":[");

        arrayValueCount.Add(0);
    }

    public void EndArray()
    {
        buffer.Append(']');
        // Counts the finished array as one value of the enclosing object, so the next member gets
        // a comma.
        EndValue();
        arrayValueCount.RemoveAt(arrayValueCount.Count - 1);
    }

    public void BeginArrayElement()
    {
        if (arrayValueCount[arrayValueCount.Count - 1] > 0)
            buffer.Append(',');
    }

    public void EndArrayElement()
    {
        arrayValueCount[arrayValueCount.Count - 1]++;
    }
}
