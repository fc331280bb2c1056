// Stand-in for the Swrve SDK's in-app messaging types (namespace Swrve.Messaging) that the game's listeners implement.
namespace Swrve.Messaging
{
	public class SwrveMessageFormat
	{
	}

	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}
}
