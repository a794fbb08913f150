// Stand-in for Unity's Ping (UnityEngine): sends one ICMP echo through .NET's Ping when it is made and waits for the answer
// (a second at most), so the reply is there on the next frame whatever the speed of the loop.
namespace UnityEngine
{
	public sealed class Ping
	{
		private const int TIMEOUT_MILLISECONDS = 1000;

		private readonly int m_time = -1;

		public Ping(string address)
		{
			try
			{
				using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
				{
					System.Net.NetworkInformation.PingReply reply = ping.Send(address, TIMEOUT_MILLISECONDS);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
					{
						m_time = (int)reply.RoundtripTime;
					}
				}
			}
			catch (System.Net.NetworkInformation.PingException)
			{
			}
			catch (System.Net.Sockets.SocketException)
			{
			}
		}

		public bool isDone
		{
			get { return m_time >= 0; }
		}

		public int time
		{
			get { return m_time; }
		}
	}
}
