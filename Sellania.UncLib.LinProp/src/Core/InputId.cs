using System;

namespace Sellania.UncLib.Core.Unc
{
    /// <summary>
    /// The identity of one independent input: a byte string, written as hexadecimal digits.
    /// The default (empty) id stands for an unknown input.
    /// </summary>
    [Serializable]
    public struct InputId : IEquatable<InputId>
    {
        readonly byte[] _bytes;

        /// <summary>
        /// Parses the text given by <see cref="ToString"/>.
        /// </summary>
        public InputId(string id)
        {
            _bytes = Convert.FromHexString(id);
        }

        /// <summary>
        /// Takes the first length bytes, as the fixed-size ids of old binary formats are stored.
        /// </summary>
        public InputId(byte[] bytes, int length)
        {
            _bytes = new byte[Math.Min(length, bytes.Length)];
            Array.Copy(bytes, _bytes, _bytes.Length);
        }

        public InputId(byte[] bytes)
            : this(bytes, bytes.Length)
        {
        }

        /// <summary>
        /// A new id, different from every other.
        /// </summary>
        public static InputId NewInputId()
        {
            return new InputId(Guid.NewGuid().ToByteArray());
        }

        public int Length { get { return (_bytes == null) ? 0 : _bytes.Length; } }

        public byte[] ToByteArray()
        {
            return (_bytes == null) ? new byte[0] : (byte[])_bytes.Clone();
        }

        public bool Equals(InputId other)
        {
            return ((ReadOnlySpan<byte>)ToBytes()).SequenceEqual(other.ToBytes());
        }

        public override bool Equals(object obj) { return obj is InputId && Equals((InputId)obj); }

        public override int GetHashCode()
        {
            HashCode h = new HashCode();
            h.AddBytes(ToBytes());
            return h.ToHashCode();
        }

        public override string ToString() { return Convert.ToHexString(ToBytes()); }

        byte[] ToBytes() { return _bytes ?? new byte[0]; }
    }
}
