// Stand-in for UdpKit.Map<K, V> (UdpKit, Photon Bolt's socket layer): a read-only map, as Bolt hands out its session list.
using System.Collections;
using System.Collections.Generic;

namespace UdpKit
{
    public sealed class Map<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        private readonly Dictionary<K, V> items;

        internal Map()
        {
            items = new Dictionary<K, V>();
        }

        internal Map(IEnumerable<KeyValuePair<K, V>> pairs)
        {
            items = new Dictionary<K, V>();
            foreach (KeyValuePair<K, V> pair in pairs) items[pair.Key] = pair.Value;
        }

        public int Count { get { return items.Count; } }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
