/// <summary>
/// The scroll view that FFNGUIDragScrollView drives. It is a scroll view of its own type so the
/// FF drag relays find it and not a plain UIScrollView above them.
/// </summary>
public class FFNGUIScrollView : UIScrollView
{
}
