// Stand-in for UdpKit.UdpPacket (UdpKit, Photon Bolt's socket layer): the bytes of a message; protocol tokens write their
// fields into it and read them back in the same order.
using System;
using System.Text;
using UnityEngine;

namespace UdpKit
{
    public sealed class UdpPacket
    {
        private byte[] buffer;
        private int length;
        private int position;

        internal UdpPacket()
        {
            buffer = new byte[64];
        }

        internal UdpPacket(byte[] data)
        {
            buffer = data;
            length = data.Length;
        }

        internal byte[] ToArray()
        {
            byte[] data = new byte[length];
            Array.Copy(buffer, data, length);
            return data;
        }

        /// <summary>
        /// Writes a whole byte per bool, where UdpKit's packet packs a bool into a single bit.
        /// </summary>
        public void WriteBool(bool value) { Put(new[] { value ? (byte)1 : (byte)0 }); }
        public bool ReadBool() { return Take(1)[0] != 0; }

        public void WriteInt(int value) { Put(BitConverter.GetBytes(value)); }
        public int ReadInt() { return BitConverter.ToInt32(Take(4), 0); }

        public void WriteULong(ulong value) { Put(BitConverter.GetBytes(value)); }
        public ulong ReadULong() { return BitConverter.ToUInt64(Take(8), 0); }

        public void WriteFloat(float value) { Put(BitConverter.GetBytes(value)); }
        public float ReadFloat() { return BitConverter.ToSingle(Take(4), 0); }

        // A null string is written as an empty one.
        public void WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            WriteInt(bytes.Length);
            Put(bytes);
        }

        public string ReadString()
        {
            int count = ReadInt();
            return Encoding.UTF8.GetString(Take(count));
        }

        public void WriteVector3(Vector3 value)
        {
            WriteFloat(value.x);
            WriteFloat(value.y);
            WriteFloat(value.z);
        }

        public Vector3 ReadVector3()
        {
            float x = ReadFloat(), y = ReadFloat(), z = ReadFloat();
            return new Vector3(x, y, z);
        }

        internal void WriteBytes(byte[] bytes)
        {
            WriteInt(bytes.Length);
            Put(bytes);
        }

        internal byte[] ReadBytes()
        {
            return Take(ReadInt());
        }

        private void Put(byte[] bytes)
        {
            if (length + bytes.Length > buffer.Length) Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + bytes.Length));
            Array.Copy(bytes, 0, buffer, length, bytes.Length);
            length += bytes.Length;
        }

        private byte[] Take(int count)
        {
            if (position + count > length) throw new InvalidOperationException("Read past the end of the packet");
            byte[] bytes = new byte[count];
            Array.Copy(buffer, position, bytes, 0, count);
            position += count;
            return bytes;
        }
    }
}
