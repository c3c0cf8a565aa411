// Stand-in for Chronos.GlobalClock (Chronos time-control library): a clock known to the Timekeeper by its key.
namespace Chronos
{
    public class GlobalClock : Clock
    {
        public string key;
    }
}
