namespace FullInspector {
    /// <summary>
    /// A specialized ScriptableObject which uses FullSerializerSerializer by default.
    /// </summary>
    /// <remarks>
    /// Deriving from BaseScriptableObject is a style choice that I prefer - there is no
    /// specific requirement that you do so. Deriving from BaseScriptableObject will allow
    /// you to edit your class fields using the Unity 5 editor, as well as maintaining
    /// prefabs/serialization. There are lots of options in regards to how things are
    /// visually displayed - please see the Full Inspector Reference manual for more
    /// information.
    ///
    /// BaseScriptableObject provides no additional functionality while editing - all editor
    /// functionality is through visual locking and domain reload migration.
    ///
    /// Note that because BaseScriptableObject inherits from ScriptableObject, you still have
    /// full access to MonoBehaviour and ScriptableObject event functions, such as OnEnable,
    /// OnDestroy, OnMouseOver, and so forth.
    /// </remarks>
    public abstract class BaseScriptableObject : FullInspector.BaseScriptableObject<FullSerializerSerializer> {
    }
}
