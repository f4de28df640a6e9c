namespace MessageScreens
{
	/// <summary>
	/// A screen that the message manager can show as a message.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Called when a message for this screen is created.
		/// </summary>
		void MessageSetup(MessageManager.MessageData data);

		/// <summary>
		/// Whether the screen has what it needs to be shown now.
		/// </summary>
		bool ReadyToDisplayMessage();

		/// <summary>
		/// Called just before the manager shows the screen.
		/// </summary>
		void OnMessageManagerWillShow();

		/// <summary>
		/// Prepares the screen to show as a test message, handing back the data to show it with.
		/// </summary>
		void OnTestMessage(out object data);
	}
}
