// Plain stand-in of the Matrox Imaging Library: MIL_ID, the identifier of a MIL object (0 is M_NULL).
using System;

namespace Matrox.MatroxImagingLibrary
{
    /// <summary>
    /// Wraps a long; a long converts implicitly, the int cast truncates, and equality compares only
    /// the wrapped value.
    /// </summary>
    public struct MIL_ID : IEquatable<MIL_ID>
    {
        public static readonly MIL_ID M_NULL = new MIL_ID(0);

        internal readonly long Value;

        public MIL_ID(long value)
        {
            Value = value;
        }

        public static implicit operator MIL_ID(long value) => new MIL_ID(value);
        public static implicit operator MIL_INT(MIL_ID id) => new MIL_INT(id.Value);
        public static explicit operator MIL_ID(MIL_INT value) => new MIL_ID(value);
        public static explicit operator long(MIL_ID id) => id.Value;
        public static explicit operator int(MIL_ID id) => (int)id.Value;

        public static bool operator ==(MIL_ID a, MIL_ID b) => a.Value == b.Value;
        public static bool operator !=(MIL_ID a, MIL_ID b) => a.Value != b.Value;

        public bool Equals(MIL_ID other) => Value == other.Value;
        public override bool Equals(object obj) => obj is MIL_ID other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
