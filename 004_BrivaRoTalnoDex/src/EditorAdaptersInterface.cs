/*
 * Creates editor-only resource adapters from type names through reflection, so this code never
 * refers to those types at compile time. The two named factory methods each pass a fixed type name
 * and constructor arguments to CreateEditorAdapter. That method refuses to run outside the editor,
 * resolves the type across the loaded assemblies and instantiates it. If the type cannot be found
 * or cast, it logs an error and returns null, so callers must check the result.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace BrivaRo.TalnoDex
{
    public class EditorAdaptersInterface
    {
        public static IResourceAdapter CreateResourceEmulatorAdapter(string lTargetProjectFolder)
        {
            return CreateEditorAdapter("BrivaRo.TalnoDexEditor.ResourcesEmulatorAdapter", new object[] { lTargetProjectFolder });
        }

        public static IResourceAdapter CreateAssetDtabaseAdapter()
        {
            // The empty argument array means the named type needs a public parameterless
            // constructor.
            return CreateEditorAdapter("BrivaRo.TalnoDexEditor.AssetDatabaseAdapter", new object[] {});
        }

        public static IResourceAdapter CreateEditorAdapter(string lTypeName, object[] lConstructorArgs)
        {
            if (!Application.isEditor)
            {
                Debug.LogError("Cannot create EditorAdapters on device. Only in editor.");
                return null;
            }
            
            // Without an assembly in the name, Type.GetType only searches the calling assembly
            // and mscorlib, so the other loaded assemblies are searched as well.
            Type classType = Type.GetType(lTypeName);
            if (classType == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    classType = assembly.GetType(lTypeName);
                    if (classType != null)
                        break;
                }
            }
            if (classType == null)
            {
                Debug.LogError("Couldn't create EditorResourceAdapter of type:" + lTypeName);
                return null;
            }

            // The as cast gives null when the type exists but does not implement IResourceAdapter,
            // and the check below handles that case.
            IResourceAdapter resourceAdapter = Activator.CreateInstance(classType, lConstructorArgs) as IResourceAdapter;

            if(resourceAdapter == null)
            {
                Debug.LogError("Couldn't create EditorResourceAdapter of type:" + lTypeName);
                return null;
            }

            return resourceAdapter;
        }
    }   
}
