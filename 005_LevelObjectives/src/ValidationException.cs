/*
 * Exception for validation failures that carries the Unity object at fault and can chain another
 * validation exception as its cause. FormatToStringBuilder writes the message, then the prefab
 * path when a source object is present. It then recurses into the inner validation exception after
 * a separator line, so a chain prints outermost first.
 */
using System;
using UnityEngine;
using System.Text;

public class ValidationException : Exception
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private UnityEngine.Object m_sourceObject;

    public ValidationException(string message, UnityEngine.Object sourceObject, ValidationException innerException = null)
        : base(message, innerException)
    {
        SetObject(sourceObject);
    }

    public UnityEngine.Object sourceObject { get => m_sourceObject; }
    void SetObject(UnityEngine.Object value) => m_sourceObject = value;


    /// <summary>
    /// The constructor accepts only a ValidationException as the inner exception, so this cast
    /// yields null only when there is none.
    /// </summary>
    public ValidationException innerValidationException { get => InnerException as ValidationException; }

    public string FormatToString()
    {
        var builder = new System.Text.StringBuilder();
        FormatToStringBuilder(builder);
        return builder.ToString();
    }
    public void FormatToStringBuilder(StringBuilder builder)
    {
        builder.Append("\nValidation Error; ");
        builder.Append(Message);
        builder.AppendLine();

        // Unity's object truth test treats destroyed objects as missing, so no prefab path is
        // written for them.
        if (sourceObject)
        {
            builder.Append("Prefab at path: ");
            builder.Append(TrackSystemHelper.TryGetPrefabPath(sourceObject));
            builder.AppendLine();
        }

        if (innerValidationException != null)
        {
            builder.AppendLine("---------------------");
            innerValidationException.FormatToStringBuilder(builder);
            builder.AppendLine();
        }
    }
}
