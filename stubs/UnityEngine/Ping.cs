// Stand-in for UnityEngine.Ping (Unity engine): an ICMP ping. Only loopback answers here (done at once, 0 ms); other addresses never answer.
using System.Net;

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address) { ip = address; }

        public string ip { get; }

        public bool isDone { get { return IPAddress.TryParse(ip, out IPAddress a) && IPAddress.IsLoopback(a) || ip == "localhost"; } }

        // Round-trip milliseconds, -1 while not done.
        public int time { get { return isDone ? 0 : -1; } }
    }
}
