/*
 * Finds every concrete type in the loaded assemblies that implements ITextWrapStyle, creates one
 * instance of each with its parameterless constructor, and registers it under its name when the
 * static constructor runs. HasWrapTextStyle, GetTextWrapStyleNames and GetTextWrapStyle then read
 * that registry. GetTextWrapStyle falls back to the style named Default, which the nested
 * DefaultTextWrapStyle supplies by passing every call to NGUIText.WrapTextDefault.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class NGUIWrapStyleExtension
{
    public class DefaultTextWrapStyle : ITextWrapStyle
    {
        public string name
        {
            get { return "Default"; }
        }

        public bool WrapText(string text, out string finalText, int width, bool encoding, bool keepCharCount, bool linesReturnRaw = false)
        {
            return NGUIText.WrapTextDefault(text, out finalText, width, encoding, keepCharCount, linesReturnRaw);
        }
    }

    /// <summary>
    /// Name-to-instance registry, filled only by RebuildWrapStyles, so it holds one shared instance
    /// per discovered style.
    /// </summary>
    private static Dictionary<string, ITextWrapStyle> s_wrapStyles = new Dictionary<string, ITextWrapStyle>();
    private static string[] s_wrapStyleList;

    static NGUIWrapStyleExtension()
    {
        RebuildWrapStyles();
    }

    private static void RebuildWrapStyles()
    {
        s_wrapStyles.Clear();
        s_wrapStyleList = null;

        var interfaceType = typeof(ITextWrapStyle);

        var textWrapStyles = new List<Type>();
        // An assembly whose types can't all load is logged and skipped, so one broken library
        // doesn't stop the others from registering.
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            try
            {
                Type[] types = a.GetTypes();

                foreach (Type t in types)
                {
                    if (!t.IsInterface && interfaceType.IsAssignableFrom(t))
                    {
                        textWrapStyles.Add(t);
                    }
                }
            }
            catch (ReflectionTypeLoadException e)
            {
                Debug.LogError("Could not load assembly: " + a.FullName + ". Has a missing library? Exception message: " + e.Message);
            }
        }

        s_wrapStyleList = new string[ textWrapStyles.Count ];

        for (int i = 0; i < textWrapStyles.Count; i++)
        {
            var wrapStyle = (ITextWrapStyle)Activator.CreateInstance( textWrapStyles[i] );

            // The first type to claim a name keeps it; a later type with the same name is logged
            // and not registered.
            if (s_wrapStyles.ContainsKey( wrapStyle.name ))
            {
                Debug.LogError("Skipping duplicate " + wrapStyle.name);
                continue;
            }

            s_wrapStyles.Add(wrapStyle.name, wrapStyle);
            s_wrapStyleList[i] = wrapStyle.name;
        }

    }

    public static bool HasWrapTextStyle(string name)
    {
        return s_wrapStyles.ContainsKey( name );
    }

    public static string[] GetTextWrapStyleNames()
    {
        // Hands back a copy so callers can't change the cached array.
        string[] names = new string[ s_wrapStyleList.Length ];
        Array.Copy( s_wrapStyleList, names, s_wrapStyleList.Length );
        return names;
    }

    public static ITextWrapStyle GetTextWrapStyle(string name = "Default")
    {
        if (name == null || name.Length == 0)
        {
            name = "Default";
        }

        ITextWrapStyle wrapStyle;
        if (!s_wrapStyles.TryGetValue(name, out wrapStyle))
        {
            Debug.LogError("No style named " + name);
            wrapStyle = s_wrapStyles["Default"];
        }

        return wrapStyle;
    }
}
