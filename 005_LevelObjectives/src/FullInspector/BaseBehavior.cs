namespace FullInspector {
    /// <summary>
    /// A specialized MonoBehaviour which uses FullSerializerSerializer by default.
    /// </summary>
    /// <remarks>
    /// Deriving from BaseBehavior is a style choice that I prefer - there is no specific
    /// requirement that you do so. Deriving from BaseBehavior will allow you to edit your
    /// class fields using the Unity 5 editor, as well as maintaining
    /// prefabs/serialization. There are lots of options in regards to how things are
    /// visually displayed - please see the Full Inspector Reference manual for more
    /// information.
    ///
    /// BaseBehavior provides no additional functionality while editing - all editor
    /// functionality is through visual locking and domain reload migration.
    ///
    /// Note that because BaseBehavior inherits from MonoBehavior, you still have full
    /// access to event functions, such as OnDestroy, OnMouseOver, and so forth.
    /// </remarks>
    public abstract class BaseBehavior : FullInspector.BaseBehavior<FullSerializerSerializer> {
    }
}
