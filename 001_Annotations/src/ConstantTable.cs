/*
 * The static constructor runs once per process. It loads a manifest resource whose name is stored
 * base64-encoded and keeps the bytes that ResourceDecoder.Decode returns in Data.
 */
using System;
using System.Reflection;

namespace Annotations
{
    internal sealed partial class ConstantTable
    {
        internal static readonly byte[] Data;
        internal readonly int Index;

        static ConstantTable()
        {
            if (Data == null) {
                string b64 = "T3BjV2F0Y2gl";
                var raw = Convert.FromBase64String(b64);
                var resName = System.Text.Encoding.UTF8.GetString(raw, 0, raw.Length);
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
                Data = ResourceDecoder.Decode(97L, stream);
            }
        }
    }
}
