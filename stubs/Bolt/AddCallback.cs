// Stand-in for Bolt.AddCallback (Photon Bolt): handed to BoltShutdownBegin so a listener can ask to be called once shutdown is done.
using System;

namespace Bolt
{
    public delegate void AddCallback(Action callback);
}
