using System;
using System.IO;
using System.Linq;
using System.Text;
using App.CryptoboxService;
using Xunit;

namespace Security.Tests.QuareLor
{
    public class InflaterTests
    {
        /// <summary>
        /// Hands out at most one byte a Read, as a network or pipe stream may.
        /// </summary>
        private sealed class OneByteStream : MemoryStream
        {
            public OneByteStream(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }

        // One last stored block (flag 1, type 4), its length 5 masked with 0x9fdf, then its bytes.
        private static readonly byte[] Stored = new byte[] { 0x09, 5 ^ 0xdf, 0x9f }.Concat(Encoding.ASCII.GetBytes("hello")).ToArray();

        [Fact]
        public void StoredBlockIsReadWhole_AndACutOffOneIsRefused()
        {
            var output = new MemoryStream();
            Inflater.CopyStream(new OneByteStream(Stored), output);
            Assert.Equal("hello", Encoding.ASCII.GetString(output.ToArray()));
            Assert.Throws<EndOfStreamException>(() => Inflater.CopyStream(new MemoryStream(Stored.Take(6).ToArray()), new MemoryStream()));
        }
    }
}
