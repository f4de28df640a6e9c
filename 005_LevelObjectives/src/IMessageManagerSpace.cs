/// <summary>
/// A screen or panel where the message manager may show its pop-up messages.
/// </summary>
public interface IMessageManagerSpace
{
	/// <summary>
	/// The space's name, as the message data names it.
	/// </summary>
	string MessageManagerSpaceName { get; }

	/// <summary>
	/// Whether messages may be shown here right now.
	/// </summary>
	bool AllowMessageManagerMessages { get; }
}
