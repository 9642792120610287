// Stand-in for the host's sequence runner lookup (VisionCommon): the sequences the host registered, by key.
using System.Collections.Generic;
using VisionSequence.Pattern;

namespace VisionCommon
{
    public class SequenceEntry
    {
        private readonly Dictionary<string, ISequence> _sequences = new Dictionary<string, ISequence>();

        /// <summary>An unknown key reads as null.</summary>
        public ISequence this[string key]
        {
            get
            {
                lock (_sequences)
                {
                    return _sequences.TryGetValue(key, out var seq) ? seq : null;
                }
            }
            set
            {
                lock (_sequences)
                {
                    _sequences[key] = value;
                }
            }
        }
    }
}
