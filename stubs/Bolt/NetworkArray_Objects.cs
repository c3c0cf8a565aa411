// Stand-in for Bolt.NetworkArray_Objects<T> (Photon Bolt): a fixed-length array of objects of a state; a field of an element
// reports the path "name[].field".
namespace Bolt
{
    public sealed class NetworkArray_Objects<T> where T : NetworkObject, new()
    {
        private readonly T[] items;

        internal NetworkArray_Objects(NetworkObject owner, string name, int length)
        {
            items = new T[length];
            for (int i = 0; i < length; i++)
            {
                T item = new T();
                item.root = owner.root;
                item.prefix = owner.prefix + name + "[].";
                items[i] = item;
            }
        }

        public int Length { get { return items.Length; } }

        public T this[int index] { get { return items[index]; } }
    }
}
