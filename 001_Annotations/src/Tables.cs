using System.Collections.Generic;
using System.IO;

namespace Annotations
{
    internal sealed partial class ConstantTable
    {
        // The table's resource is not decoded (ResourceDecoder.Decode), so each value the code reads comes from here: one
        // line each, with the caller whose logic proves it; "free" marks a value the logic leaves open.
        private static readonly Dictionary<int, int> Values = new Dictionary<int, int> {
            { 2320, 0 },  // CtrlHistory ctor: enums[i] of the 2 encodings; 0 = Text, as WatchNode.FileViewMode starts (free: 0 or 1)
            { 3236, 100 }, // CtrlHistoryFilter ctor: nudLimit.Value; free, equal to WatchNode's default limit (6076)
            { 3240, 0 },  // CtrlHistoryFilter ctor: grpDate.Visible flag; free, hidden until UpdateView shows it for a HasHistory node
            { 3336, 0 },  // NodeComparer: same reference, Compare(x, x) must be 0
            { 3340, -1 }, // NodeComparer: Compare(null, x), negated for Compare(x, null); not 0, or null would equal every node (free: -1 or 1)
            { 3344, -2 }, { 3348, -2 }, { 3356, -2 }, { 3360, -2 }, // NodeComparer kind 1: the four tests must agree; free: Object
            { 3352, -1 }, // NodeComparer kind 1 first: opposite of 3364
            { 3364, 1 },  // NodeComparer kind 1 first: opposite of 3352
            { 3368, -1 }, { 3372, -1 }, { 3380, -1 }, { 3384, -1 }, // NodeComparer kind 2 (agree); free: Method
            { 3376, -1 }, // NodeComparer kind 2 first: opposite of 3388
            { 3388, 1 },  // NodeComparer kind 2 first: opposite of 3376
            { 3392, -4 }, { 3396, -4 }, { 3404, -4 }, { 3408, -4 }, // NodeComparer kind 3 (agree); free: File
            { 3400, -1 }, // NodeComparer kind 3 first: opposite of 3412
            { 3412, 1 },  // NodeComparer kind 3 first: opposite of 3400
            { 5920, 0 },  // WatchNode.Image: Tag of the default icon (no server node); free, equal to 5960; RootForm image index
            { 5924, 1 },  // WatchNode.Image: Tag of the array icon; free, distinct; RootForm image index
            { 5928, -1 }, // WatchNode.Image: kind of the Method icon; free, one of the four negative kinds: Method
            { 5932, 2 },  // WatchNode.Image: Tag of the Method icon; free, distinct
            { 5936, -2 }, // WatchNode.Image: kind of the Object icon; free: Object
            { 5940, 3 },  // WatchNode.Image: Tag of the Object icon; free, distinct
            { 5944, -3 }, // WatchNode.Image: kind of the Source icon; free: Source
            { 5948, 4 },  // WatchNode.Image: Tag of the Source icon; free, distinct
            { 5952, -4 }, // WatchNode.Image: kind of the File icon; free: File
            { 5956, 5 },  // WatchNode.Image: Tag of the File icon; free, distinct
            { 5960, 0 },  // WatchNode.Image: Tag of the default icon for unmatched kinds; equal to 5920 (same icon)
            { 5964, 15 }, // WatchNode.Value: the type whose byte[] reads as UTF-8 text; ByteString is the only byte[] built-in type
            { 5968, 2 },  // WatchNode.Value setter: writable access level CurrentWrite (OPC UA bit 2)
            { 5972, 3 },  // WatchNode.Value setter: writable access level CurrentRead | CurrentWrite
            { 5976, 0 },  // WatchNode.ValueSave: first element index, names and addresses element 0
            { 5996, 1 },  // WatchNode.ValueSave: index step; 0 gives every child one index, more skips elements
            { 6076, 100 }, // WatchNode ctor: default HistoryLimit; free, equal to 3236
            { 6088, 1 },  // WatchNode(parent, OpcArgumentInfo): Status flag; free, an argument's default value is valid
            { 6488, 0 },  // AttributeEnumerators.GetAttributes: loop start; another start skips attributes
            { 6504, 1 },  // AttributeEnumerators.GetAttributes: loop step; 0 never ends, more skips attributes
            { 6536, 0 },  // AttributeEnumerators.GetAttributes<T>: loop start
            { 6552, 1 },  // AttributeEnumerators.GetAttributes<T>: loop step
        };

        internal static int GetInt(int offset) => Values[offset];
    }

    internal sealed partial class StringTable
    {
        /// <summary>Hidden strings stay hidden: a distinct placeholder per id.</summary>
        internal static string GetString(int offset) => "#" + offset;
    }

    internal static class ResourceDecoder
    {
        /// <summary>Decodes nothing: the stream's bytes unchanged, or none where the resource is missing.</summary>
        internal static byte[] Decode(long key, Stream stream)
        {
            if (stream == null) {
                return new byte[0];
            }
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
