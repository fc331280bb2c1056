namespace TelraTia
{
	/// <summary>
	/// Receiver of the messages that GameMessaging sends to the handlers registered for them.
	/// </summary>
	public interface IMessageHandler
	{
		void HandleMessage(int msg, object param);
	}
}
