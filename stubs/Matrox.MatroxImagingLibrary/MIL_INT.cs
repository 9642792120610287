// Plain stand-in of the Matrox Imaging Library: MIL_INT, the library's integer (a 64-bit value).
using System;

namespace Matrox.MatroxImagingLibrary
{
    /// <summary>
    /// Wraps a long, convertible implicitly to and from long and to double; casting to int
    /// truncates.
    /// </summary>
    public struct MIL_INT : IEquatable<MIL_INT>
    {
        internal readonly long Value;

        public MIL_INT(long value)
        {
            Value = value;
        }

        public static implicit operator MIL_INT(long value) => new MIL_INT(value);
        public static implicit operator long(MIL_INT value) => value.Value;
        public static implicit operator double(MIL_INT value) => value.Value;
        public static explicit operator int(MIL_INT value) => (int)value.Value;

        public static bool operator ==(MIL_INT a, MIL_INT b) => a.Value == b.Value;
        public static bool operator !=(MIL_INT a, MIL_INT b) => a.Value != b.Value;

        public bool Equals(MIL_INT other) => Value == other.Value;
        public override bool Equals(object obj) => obj is MIL_INT other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
