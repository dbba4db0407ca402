// Stand-in for the engine's UnityEngine.Ping: sends one real ICMP echo request in the background.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Pings an address once, as the engine does, without blocking the frame loop. Poll
    /// <see cref="isDone"/>; then <see cref="time"/> is the round trip in milliseconds, or -1 when
    /// the address did not answer within two seconds.
    /// </summary>
    public sealed class Ping
    {
        private const int timeoutMs = 2000;
        internal static int inFlight;
        private volatile bool done;
        private volatile int roundTrip = -1;

        /// <summary>Starts pinging the address (an IP address or host name).</summary>
        public Ping(string _address)
        {
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(() => send(_address));
        }

        public bool isDone => done;

        public int time => roundTrip;

        private async Task send(string _address)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = await ping.SendPingAsync(_address, timeoutMs);
                    if (reply.Status == IPStatus.Success)
                    {
                        roundTrip = (int)reply.RoundtripTime;
                    }
                }
            }
            catch (System.Exception)
            {
                // An unknown host or a missing network counts as no answer.
            }
            finally
            {
                done = true;
                System.Threading.Interlocked.Decrement(ref inFlight);
            }
        }
    }
}
