// Stand-in for Bolt.NetworkArray_Integer (Photon Bolt): a fixed-length integer array property of a state; changing an element
// reports the path "name[]".
namespace Bolt
{
    public sealed class NetworkArray_Integer
    {
        private readonly NetworkObject owner;
        private readonly string path;
        private readonly int[] values;

        internal NetworkArray_Integer(NetworkObject owner, string name, int length)
        {
            this.owner = owner;
            path = name + "[]";
            values = new int[length];
        }

        public int Length { get { return values.Length; } }

        public int this[int index]
        {
            get { return values[index]; }
            set
            {
                if (values[index] == value) return;
                values[index] = value;
                owner.Changed(path);
            }
        }
    }
}
