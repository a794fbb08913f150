// Stand-in for Unity's Ping (UnityEngine): the player has no network, so no reply ever comes (isDone stays false, time stays -1).
namespace UnityEngine
{
	public sealed class Ping
	{
		// No packet is sent: there is no network to send it on.
		public Ping(string address)
		{
		}

		public bool isDone
		{
			get { return false; }
		}

		public int time
		{
			get { return -1; }
		}
	}
}
