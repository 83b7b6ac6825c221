/*
 * Declares fixed-layout value types that the interop marshaller copies to and from native memory,
 * along with enums, two task-state interfaces and a long run of sealed holder classes. Most
 * structs use sequential layout with Pack = 1, so fields sit back to back with no padding and the
 * marshalled size is the plain sum of the field sizes; a few use Pack = 4. Each holder class
 * carries a static Shared field of its own type. A handful of holders add static methods that make
 * one call to CryptoboxManagerBase, CryptoboxSession, BoxInfo, BoxLicenseLock or the runtime. None
 * of these types holds logic beyond those single calls.
 */
using System;
using System.Runtime.InteropServices;
namespace App.CryptoboxService
{
    /// <summary>
    /// Six 32-bit words with no padding: Marshal.SizeOf gives 24 bytes, with Word1 to Word6 at
    /// offsets 0, 4, 8, 12, 16 and 20. Declaration order is the native order, so reordering or
    /// inserting a field shifts every later offset and breaks the exchange with native code.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct SixWordRecord
    {
        internal uint Word1;
        internal uint Word2;
        internal uint Word3;
        internal uint Word4;
        internal uint Word5;
        internal uint Word6;
    }
    /// <summary>
    /// Four 32-bit words, 16 bytes, at offsets 0, 4, 8 and 12. NamedRecord.Header, InnerWrapperA
    /// and InnerWrapperB embed this struct inline, so a change here changes the size and layout of
    /// all three.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct QuadWordRecord
    {
        internal uint Word1;
        internal uint Word2;
        internal uint Word3;
        internal uint Word4;
    }
    /// <summary>
    /// Five inline arrays, then a counter and an embedded QuadWordRecord. ByValArray makes the
    /// marshaller copy exactly SizeConst elements in place, not a pointer. When reading from native
    /// memory, each array comes back with exactly 32, 16, 6, 32 and 32 elements. The struct sets no
    /// CharSet, so how many native bytes each char takes depends on the default character set as
    /// well as on these counts.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct NamedRecord
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        internal char[] NameBuffer;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal char[] LabelBuffer;
        /// <summary>
        /// Always exactly six bytes inline, between LabelBuffer and TextBufferA.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        internal byte[] CodeBytes;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        internal char[] TextBufferA;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        internal char[] TextBufferB;
        /// <summary>
        /// With Pack = 1 this follows TextBufferB directly, so it may sit at an offset that is not
        /// a multiple of four.
        /// </summary>
        internal uint Counter;
        /// <summary>
        /// Embedded by value as the last 16 bytes of the record, not as a reference.
        /// </summary>
        internal QuadWordRecord Header;
    }
    /// <summary>
    /// Pack = 1 puts Flag at offset 0 and Body at offset 1 with no alignment gap. Native code must
    /// therefore read every field of Body one byte later than in a bare NamedRecord.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WrappedRecord
    {
        internal byte Flag;
        internal NamedRecord Body;
    }
    /// <summary>
    /// SixteenBytes and SixteenBytesAlt share the value 16, so they compare equal. A switch cannot
    /// list both as case labels, and ToString on 16 returns only one of the two names. No member
    /// has the value 0, so default(SizeOption) is an unnamed value.
    /// </summary>
    internal enum SizeOption : int
    {
        EightBytes = 8,

        SixteenBytes = 16,

        SixteenBytesAlt = 16,

        TwoFiftySix = 256,

        Three = 3,
    }
    /// <summary>
    /// Byte offsets under Pack = 1: Value1 0, Value2 4, Value3 8, ShortValue 12, Byte1 to Byte4 at
    /// 14 to 17, Value4 18, Value5 22, Value6 26, Value7 30, Bytes 34 to 41, for 42 bytes in total.
    /// Every field is private and the struct declares no members. C# code elsewhere therefore
    /// cannot read or set the fields directly, and their contents come only from marshalling.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct StateRecord
    {
        private uint Value1;

        private uint Value2;

        private uint Value3;

        /// <summary>
        /// The two-byte ShortValue plus the four single bytes after it move Value4 to offset 18,
        /// which is not four-aligned.
        /// </summary>
        private ushort ShortValue;

        private byte Byte1;

        private byte Byte2;

        private byte Byte3;

        private byte Byte4;

        private uint Value4;

        private uint Value5;

        private uint Value6;

        private uint Value7;

        /// <summary>
        /// Eight inline bytes at offsets 34 to 41, closing the 42-byte record.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Bytes;
    }
    /// <summary>
    /// Byte offsets under Pack = 1: ExtWord1 to ExtWord4 at 0, 4, 8, 12; ExtShort1 at 16; Reserved
    /// 18; ExtByte1 to ExtByte3 at 19, 20, 21; ExtWord5 to ExtWord8 at 22, 26, 30, 34; ExtBytes 38
    /// to 45; ExtWord9 46; ExtByte4 50; ExtShort2 51; ExtWord10 53; ExtWord11 57. That totals 61
    /// bytes. The odd size means elements laid end to end in native memory start at 0, 61, 122 and
    /// so on.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ExtendedRecord
    {
        internal uint ExtWord1;

        internal uint ExtWord2;

        internal uint ExtWord3;

        internal uint ExtWord4;

        internal ushort ExtShort1;

        /// <summary>
        /// Private and otherwise untouched, yet it holds offset 18. Removing it would shift
        /// ExtByte1 and every later field down by one byte.
        /// </summary>
        private byte Reserved;

        internal byte ExtByte1;

        internal byte ExtByte2;

        internal byte ExtByte3;

        internal uint ExtWord5;

        internal uint ExtWord6;

        internal uint ExtWord7;

        internal uint ExtWord8;

        /// <summary>
        /// Eight inline bytes at 38 to 45. ExtWord9 follows at 46.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        internal byte[] ExtBytes;

        internal uint ExtWord9;

        /// <summary>
        /// The single byte at 50 pushes ExtShort2 to 51 and ExtWord10 to 53, both at odd offsets.
        /// </summary>
        internal byte ExtByte4;

        internal ushort ExtShort2;

        internal uint ExtWord10;

        internal uint ExtWord11;
    }
    /// <summary>
    /// Four unsigned 16-bit values, 8 bytes, at offsets 0, 2, 4 and 6. ShortWrapper embeds this
    /// unchanged.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortRecord
    {
        internal ushort ShortA;

        internal ushort ShortB;

        internal ushort ShortC;

        internal ushort ShortD;
    }
    /// <summary>
    /// Six bytes: Value at 0, Short at 4. Both fields are private and the struct has no members, so
    /// only marshalling fills them. PairWrapper inherits this.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PairRecord
    {
        private uint Value;

        private ushort Short;
    }
    /// <summary>
    /// Id at 0, ShortA at 4, ShortB at 6, BufferA at 8 to 263, BufferB at 264 to 519, for 520
    /// bytes. Both buffers are always exactly 256 bytes inline, whatever the two short fields hold.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct LargeBufferRecord
    {
        internal uint Id;

        internal ushort ShortA;

        internal ushort ShortB;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        internal byte[] BufferA;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
        internal byte[] BufferB;
    }
    /// <summary>
    /// Ten bytes: WordA at 0, WordB at 4, ShortC at 8. TripleAltRecord has the same layout but is a
    /// separate type, so one cannot be assigned to the other without copying field by field.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleRecord
    {
        internal uint WordA;

        internal uint WordB;

        internal ushort ShortC;
    }
    /// <summary>
    /// Length at offset 0, then 16 inline Data bytes at 4 to 19, for 20 bytes. The marshaller
    /// copies all 16 Data bytes whatever Length holds. Nothing in the struct ties the two together.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct BlobRecord
    {
        internal uint Length;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Data;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleAltRecord
    {
        internal uint WordA;

        internal uint WordB;

        internal ushort ShortC;
    }
    /// <summary>
    /// Marker at 0 and three private padding bytes at 1 to 3, for 4 bytes. Pack = 4 only caps
    /// alignment, and byte fields need none. The explicit padding array, not the packing, brings
    /// the size to four.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal struct PackedByteRecord
    {
        internal byte Marker;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
        private byte[] Padding;
    }
    /// <summary>
    /// Under Pack = 4 with Unicode: Code 0, Kind 2, Flags 3, Reserved 4, ValueA to ValueE at 8, 16,
    /// 24, 32, 40, and the eight strings from 48. Tail sits at 2096 and Reserved2 at 2100, for 2104
    /// bytes. Pack = 4 caps the doubles at four-byte alignment, but their offsets are already
    /// multiples of eight.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct TextRecord
    {
        internal ushort Code;

        internal byte Kind;

        internal byte Flags;

        /// <summary>
        /// This private word fills offsets 4 to 7 so that ValueA starts at 8. Removing it would
        /// move all five doubles and everything after them.
        /// </summary>
        private uint Reserved;

        internal double ValueA;

        internal double ValueB;

        internal double ValueC;

        internal double ValueD;

        internal double ValueE;

        /// <summary>
        /// With CharSet.Unicode each ByValTStr takes 128 two-byte characters, 256 bytes. Text1 to
        /// Text8 therefore start at 48, 304, 560, 816, 1072, 1328, 1584 and 1840. One of the 128
        /// slots holds the terminating null, so at most 127 characters survive marshalling, and
        /// longer strings are cut.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text1;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text2;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text3;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text4;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text5;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text6;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text7;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        private string Text8;

        /// <summary>
        /// Tail starts at 2096, right after Text8's 256 bytes. Reserved2 at 2100 closes the record
        /// at 2104 bytes.
        /// </summary>
        internal uint Tail;

        private uint Reserved2;
    }
    /// <summary>
    /// Embeds a whole TextRecord by value at 0 to 2103, then Count at 2104 and Status at 2108, for
    /// 2112 bytes. Status is signed, unlike Count.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct TextEnvelope
    {
        internal TextRecord Body;

        internal uint Count;

        internal int Status;
    }
    /// <summary>
    /// ByteA at 0, ByteB at 1, a private two-byte Padding at 2, and Word at 4, for 8 bytes. The
    /// explicit padding gives the same offsets natural four-byte alignment would give, so Word
    /// stays at 4 even if the packing changes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal struct MixedRecord
    {
        internal byte ByteA;

        internal byte ByteB;

        private ushort Padding;

        internal uint Word;
    }
    /// <summary>
    /// A single QuadWordRecord, 16 bytes. InnerWrapperB below has the same layout as a distinct
    /// type.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct InnerWrapperA
    {
        internal QuadWordRecord Inner;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct InnerWrapperB
    {
        internal QuadWordRecord Inner;
    }
    /// <summary>
    /// One unsigned word, 4 bytes, as is ValueRecordB.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ValueRecordA
    {
        internal uint Value;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ValueRecordB
    {
        internal uint Value;
    }
    /// <summary>
    /// Embeds PairRecord's 6 bytes. The inner fields are private, so only marshalling sets them.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PairWrapper
    {
        internal PairRecord Inner;
    }
    /// <summary>
    /// One private signed int, 4 bytes, with no members. C# code cannot read or set Value. The B, C
    /// and D variants repeat this shape.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateValueRecordA
    {
        private int Value;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateValueRecordB
    {
        private int Value;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateValueRecordC
    {
        private int Value;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateValueRecordD
    {
        private int Value;
    }
    /// <summary>
    /// Embeds the 42-byte StateRecord privately. StateWrapperAlt has the same layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct StateWrapper
    {
        private StateRecord State;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct IntValueRecord
    {
        internal int Value;
    }
    /// <summary>
    /// Exactly 16 inline bytes. ByteBlockB has the same layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ByteBlockA
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ByteBlockB
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    /// <summary>
    /// Two signed ints, 8 bytes: First at 0, Second at 4.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct IntPairRecord
    {
        internal int First;

        internal int Second;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortWrapper
    {
        internal ShortRecord Inner;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct StateWrapperAlt
    {
        private StateRecord State;
    }
    /// <summary>
    /// Embeds the 61-byte ExtendedRecord. ExtendedWrapperB has the same layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ExtendedWrapperA
    {
        internal ExtendedRecord Inner;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ExtendedWrapperB
    {
        internal ExtendedRecord Inner;
    }
    /// <summary>
    /// Signed Value at 0 and Short at 4, for 6 bytes. This is the same size as PairRecord, but the
    /// fields are public and Value is signed.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct IntShortRecordA
    {
        internal int Value;

        internal ushort Short;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct IntShortRecordB
    {
        internal int Value;

        internal ushort Short;
    }
    /// <summary>
    /// Eight private bytes at 0 to 7, then a private ushort at 8, for 10 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ByteShortRecord
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Bytes;

        private ushort Short;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortOnlyRecord
    {
        private ushort Short;
    }
    /// <summary>
    /// Eight private inline bytes. ByteOnlyRecordB below holds 16 bytes in a field that other code
    /// can reach.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ByteOnlyRecordA
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        private byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ByteOnlyRecordB
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ValueOnlyRecord
    {
        internal uint Value;
    }
    /// <summary>
    /// First at 0, Second at 4, Bytes at 8 to 23, for 24 bytes. TripleBlockRecordB has the same
    /// layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleBlockRecordA
    {
        internal uint First;

        internal uint Second;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleBlockRecordB
    {
        internal uint First;

        internal uint Second;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    /// <summary>
    /// BytesA at 0 to 15 and BytesB at 16 to 31, for 32 bytes. DoubleBlockRecordB has the same
    /// layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct DoubleBlockRecordA
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] BytesA;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] BytesB;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct BlockRecordA
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct DoubleBlockRecordB
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] BytesA;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] BytesB;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ValueOnlyRecordAlt
    {
        internal uint Value;
    }
    /// <summary>
    /// WordA at 0, WordB at 4, Bytes at 8 to 23, WordC at 24, for 28 bytes. Only Bytes can be
    /// reached from outside the struct.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct MixedBlockRecord
    {
        private uint WordA;

        private uint WordB;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;

        private uint WordC;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateWordRecord
    {
        private uint Word;
    }
    /// <summary>
    /// WordA at 0, Bytes at 4 to 19, WordB at 20, WordC at 24, for 28 bytes. This is the same size
    /// as MixedBlockRecord and WordBlockRecord but in a different order, so none of them can stand
    /// in for another.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct BlockWordRecord
    {
        internal uint WordA;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;

        internal uint WordB;

        internal uint WordC;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecord
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleWrapper
    {
        internal TripleRecord Inner;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordAlt
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct QuadWordRecordAlt
    {
        internal uint Word1;

        internal uint Word2;

        internal uint Word3;

        internal uint Word4;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordB
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct TripleWrapperAlt
    {
        internal TripleAltRecord Inner;
    }
    /// <summary>
    /// WordA at 0, WordB at 4, WordC at 8, Bytes at 12 to 27, for 28 bytes. WordBlockRecordAlt
    /// repeats this layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordBlockRecord
    {
        internal uint WordA;

        internal uint WordB;

        internal uint WordC;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortOnlyRecordAlt
    {
        internal ushort Short;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct DoubleWordRecord
    {
        internal uint WordA;

        internal uint WordB;
    }
    /// <summary>
    /// Short at 0 pushes WordA to 2 and WordB to 6, both unaligned. Bytes follow at 10 to 25, for
    /// 26 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortWordBlockRecord
    {
        internal ushort Short;

        internal uint WordA;

        internal uint WordB;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortOnlyRecordB
    {
        internal ushort Short;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct ShortOnlyRecordC
    {
        internal ushort Short;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordC
    {
        internal uint Word;
    }
    /// <summary>
    /// Five unsigned words, 20 bytes, at 0, 4, 8, 12 and 16.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct FiveWordRecord
    {
        internal uint Word1;

        internal uint Word2;

        internal uint Word3;

        internal uint Word4;

        internal uint Word5;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordD
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordBlockRecordAlt
    {
        internal uint WordA;

        internal uint WordB;

        internal uint WordC;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    /// <summary>
    /// Embeds a 28-byte WordBlockRecordAlt through a private field, so its words are reachable only
    /// through marshalling.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct PrivateBlockWrapper
    {
        private WordBlockRecordAlt Inner;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordE
    {
        internal uint Word;
    }
    /// <summary>
    /// Four words at 0 to 15, then Bytes at 16 to 31, for 32 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordBlockRecordB
    {
        internal uint WordA;

        internal uint WordB;

        internal uint WordC;

        internal uint WordD;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
        internal byte[] Bytes;
    }
    /// <summary>
    /// Fifty inline chars with no CharSet set, so the native byte count depends on the default
    /// character set. CharBlockRecordAlt adds two words after the same array, and CharBlockRecordB
    /// adds one.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct CharBlockRecord
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50)]
        internal char[] Chars;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordF
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct CharBlockRecordAlt
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50)]
        internal char[] Chars;

        internal uint WordA;

        internal uint WordB;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct WordOnlyRecordG
    {
        internal uint Word;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct CharBlockRecordB
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50)]
        internal char[] Chars;

        internal uint Word;
    }
    /// <summary>
    /// Exposes an exception, a numeric code and a TaskStatus from the task library. Reset and
    /// Release return nothing, so an implementer can report an outcome only through Error, Code and
    /// Status.
    /// </summary>
    internal interface ITaskState
    {
        System.Exception Error { get; }

        uint Code { get; }

        System.Threading.Tasks.TaskStatus Status { get; }

        void Reset();

        void Release();
    }
    /// <summary>
    /// Adds Complete. Any implementer must also provide every member of ITaskState.
    /// </summary>
    internal interface IExtendedTaskState : ITaskState
    {
        void Complete();
    }
    /// <summary>
    /// Idle is 0, so a zero-initialized TaskPhase, for example in a default TaskEntry, reads as
    /// Idle.
    /// </summary>
    internal enum TaskPhase : int
    {
        Idle = 0,

        Running = 1,

        Done = 2,

        Failed = 3,
    }
    /// <summary>
    /// default(TaskEntry) has Phase Idle and Payload null. The fields are public and the type is a
    /// struct, so assigning to a copy such as a local variable leaves the stored entry unchanged.
    /// </summary>
    internal struct TaskEntry
    {
        public TaskPhase Phase;

        public object Payload;
    }
    /// <summary>
    /// No member is 0. default(WorkerMode) and any unassigned field of this type therefore hold a
    /// value that is neither Ready nor Busy.
    /// </summary>
    internal enum WorkerMode : int
    {
        Ready = 1,

        Busy = 2,
    }
    [System.Flags]
    internal enum OptionFlags : int
    {
        /// <summary>
        /// AllFlags is 7, the union of FlagOne, FlagTwo and FlagFour. FlagSixteen to
        /// FlagOneTwentyEight lie outside it. For example, (FlagSixteen | FlagOne) &amp; AllFlags
        /// yields FlagOne.
        /// </summary>
        AllFlags = 7,

        None = 0,

        FlagOne = 1,

        FlagTwo = 2,

        /// <summary>
        /// FlagThree, FlagFive and FlagSix are combinations, not separate bits: 3 = 1|2, 5 = 1|4, 6
        /// = 2|4. HasFlag(FlagThree) is true only when both bit 1 and bit 2 are set, and the value
        /// 3 prints as FlagThree.
        /// </summary>
        FlagThree = 3,

        FlagFour = 4,

        FlagFive = 5,

        FlagSix = 6,

        FlagSixteen = 16,

        FlagThirtyTwo = 32,

        FlagSixtyFour = 64,

        FlagOneTwentyEight = 128,
    }
    /// <summary>
    /// Stored as a byte with named values 0 to 16. A cast from byte 17 still stores fine, but
    /// Enum.IsDefined returns false for it.
    /// </summary>
    internal enum StepCode : byte
    {
        Step0 = 0,

        Step1 = 1,

        Step2 = 2,

        Step3 = 3,

        Step4 = 4,

        Step5 = 5,

        Step6 = 6,

        Step7 = 7,

        Step8 = 8,

        Step9 = 9,

        Step10 = 10,

        Step11 = 11,

        Step12 = 12,

        Step13 = 13,

        Step14 = 14,

        Step15 = 15,

        Step16 = 16,
    }
    /// <summary>
    /// The values are powers of two, but the enum lacks the Flags attribute. Read | Write is 3,
    /// which has no name, so ToString prints "3". HasFlag still tests the bits.
    /// </summary>
    internal enum ModeFlags : int
    {
        Off = 0,

        Read = 1,

        Write = 2,

        Execute = 4,
    }
    /// <summary>
    /// Values 0 to 4, with Slot0 as the default.
    /// </summary>
    internal enum SlotKind : int
    {
        Slot0 = 0,

        Slot1 = 1,

        Slot2 = 2,

        Slot3 = 3,

        Slot4 = 4,
    }
    /// <summary>
    /// Mutable public X and Y, both 0 by default.
    /// </summary>
    internal struct IntPair
    {
        public int X;

        public int Y;
    }
    /// <summary>
    /// Holds at most one instance in the static Shared field. The field starts null, and the class
    /// has no constructor or initializer that sets it, so readers must handle null. The same shape
    /// repeats through InstanceHolder139. Some Shared fields are public and some internal, but
    /// every class is internal, which caps access either way.
    /// </summary>
    internal sealed class InstanceHolder001
    {
        public static InstanceHolder001 Shared;
    }
    internal sealed class InstanceHolder002
    {
        public static InstanceHolder002 Shared;
    }
    internal sealed class InstanceHolder003
    {
        public static InstanceHolder003 Shared;
    }
    internal sealed class InstanceHolder004
    {
        public static InstanceHolder004 Shared;
    }
    internal sealed class InstanceHolder005
    {
        public static InstanceHolder005 Shared;
    }
    internal sealed class InstanceHolder006
    {
        public static InstanceHolder006 Shared;
    }
    internal sealed class InstanceHolder007
    {
        public static InstanceHolder007 Shared;
    }
    internal sealed class InstanceHolder008
    {
        public static InstanceHolder008 Shared;
    }
    internal sealed class InstanceHolder009
    {
        internal static InstanceHolder009 Shared;
    }
    internal sealed class InstanceHolder010
    {
        internal static InstanceHolder010 Shared;
    }
    internal sealed class InstanceHolder011
    {
        internal static InstanceHolder011 Shared;
    }
    internal sealed class InstanceHolder012
    {
        internal static InstanceHolder012 Shared;
    }
    internal sealed class InstanceHolder013
    {
        internal static InstanceHolder013 Shared;
    }
    internal sealed class InstanceHolder014
    {
        internal static InstanceHolder014 Shared;
    }
    internal sealed class InstanceHolder015
    {
        internal static InstanceHolder015 Shared;
    }
    internal sealed class InstanceHolder016
    {
        internal static InstanceHolder016 Shared;
    }
    internal sealed class InstanceHolder017
    {
        internal static InstanceHolder017 Shared;
    }
    internal sealed class InstanceHolder018
    {
        internal static InstanceHolder018 Shared;
    }
    internal sealed class InstanceHolder019
    {
        internal static InstanceHolder019 Shared;
    }
    internal sealed class InstanceHolder020
    {
        internal static InstanceHolder020 Shared;
    }
    internal sealed class InstanceHolder021
    {
        public static InstanceHolder021 Shared;
        /// <summary>
        /// Returns session.Owner unchanged, with no checks, so whatever Owner yields, null
        /// included, passes straight through.
        /// </summary>
        internal static CryptoboxManagerBase GetHost(CryptoboxSession session) { return session.Owner; }
    }
    internal sealed class InstanceHolder022
    {
        internal static InstanceHolder022 Shared;
    }
    internal sealed class InstanceHolder023
    {
        public static InstanceHolder023 Shared;
    }
    internal sealed class InstanceHolder024
    {
        public static InstanceHolder024 Shared;
    }
    internal sealed class InstanceHolder025
    {
        internal static InstanceHolder025 Shared;
        /// <summary>
        /// The BoxInfo counterpart of GetHost: it returns info.Owner directly as a
        /// CryptoboxManagerBase.
        /// </summary>
        internal static CryptoboxManagerBase chf(BoxInfo info) { return info.Owner; }
    }
    internal sealed class InstanceHolder026
    {
        internal static InstanceHolder026 Shared;
    }
    internal sealed class InstanceHolder027
    {
        internal static InstanceHolder027 Shared;
    }
    internal sealed class InstanceHolder028
    {
        public static InstanceHolder028 Shared;
    }
    internal sealed class InstanceHolder029
    {
        internal static InstanceHolder029 Shared;
    }
    internal sealed class InstanceHolder030
    {
        internal static InstanceHolder030 Shared;
    }
    internal sealed class InstanceHolder031
    {
        internal static InstanceHolder031 Shared;
    }
    internal sealed class InstanceHolder032
    {
        public static InstanceHolder032 Shared;
    }
    internal sealed class InstanceHolder033
    {
        public static InstanceHolder033 Shared;
    }
    internal sealed class InstanceHolder034
    {
        public static InstanceHolder034 Shared;
    }
    internal sealed class InstanceHolder035
    {
        internal static InstanceHolder035 Shared;
    }
    internal sealed class InstanceHolder036
    {
        internal static InstanceHolder036 Shared;
    }
    internal sealed class InstanceHolder037
    {
        public static InstanceHolder037 Shared;
    }
    internal sealed class InstanceHolder038
    {
        public static InstanceHolder038 Shared;
    }
    internal sealed class InstanceHolder039
    {
        internal static InstanceHolder039 Shared;
    }
    internal sealed class InstanceHolder040
    {
        public static InstanceHolder040 Shared;
    }
    internal sealed class InstanceHolder041
    {
        internal static InstanceHolder041 Shared;
    }
    internal sealed class InstanceHolder042
    {
        internal static InstanceHolder042 Shared;
    }
    internal sealed class InstanceHolder043
    {
        public static InstanceHolder043 Shared;
    }
    internal sealed class InstanceHolder044
    {
        public static InstanceHolder044 Shared;
    }
    internal sealed class InstanceHolder045
    {
        public static InstanceHolder045 Shared;
    }
    internal sealed class InstanceHolder046
    {
        public static InstanceHolder046 Shared;
    }
    internal sealed class InstanceHolder047
    {
        public static InstanceHolder047 Shared;
    }
    internal sealed class InstanceHolder048
    {
        public static InstanceHolder048 Shared;
    }
    internal sealed class InstanceHolder049
    {
        public static InstanceHolder049 Shared;
    }
    internal sealed class InstanceHolder050
    {
        public static InstanceHolder050 Shared;
    }
    internal sealed class InstanceHolder051
    {
        public static InstanceHolder051 Shared;
    }
    internal sealed class InstanceHolder052
    {
        public static InstanceHolder052 Shared;
    }
    internal sealed class InstanceHolder053
    {
        public static InstanceHolder053 Shared;
    }
    internal sealed class InstanceHolder054
    {
        public static InstanceHolder054 Shared;
    }
    internal sealed class InstanceHolder055
    {
        public static InstanceHolder055 Shared;
    }
    internal sealed class InstanceHolder056
    {
        internal static InstanceHolder056 Shared;
    }
    internal sealed class InstanceHolder057
    {
        public static InstanceHolder057 Shared;
    }
    internal sealed class InstanceHolder058
    {
        public static InstanceHolder058 Shared;
        /// <summary>
        /// GC.SuppressFinalize throws ArgumentNullException for null. Otherwise it stops the
        /// runtime from running the object's finalizer, so the object's own cleanup must already be
        /// complete when this is called.
        /// </summary>
        internal static void cjt(object value) { GC.SuppressFinalize(value); }
    }
    internal sealed class InstanceHolder059
    {
        public static InstanceHolder059 Shared;
    }
    internal sealed class InstanceHolder060
    {
        internal static InstanceHolder060 Shared;
    }
    internal sealed class InstanceHolder061
    {
        internal static InstanceHolder061 Shared;
    }
    internal sealed class InstanceHolder062
    {
        internal static InstanceHolder062 Shared;
    }
    internal sealed class InstanceHolder063
    {
        internal static InstanceHolder063 Shared;
    }
    internal sealed class InstanceHolder064
    {
        internal static InstanceHolder064 Shared;
    }
    internal sealed class InstanceHolder065
    {
        internal static InstanceHolder065 Shared;
    }
    internal sealed class InstanceHolder066
    {
        internal static InstanceHolder066 Shared;
    }
    internal sealed class InstanceHolder067
    {
        internal static InstanceHolder067 Shared;
    }
    internal sealed class InstanceHolder068
    {
        public static InstanceHolder068 Shared;
    }
    internal sealed class InstanceHolder069
    {
        internal static InstanceHolder069 Shared;
    }
    internal sealed class InstanceHolder070
    {
        public static InstanceHolder070 Shared;
        /// <summary>
        /// ckr and StringToBytes have identical bodies. Both return the key bytes that
        /// CryptoboxSession.PasswordToKey derives from the password string, so the two names are
        /// interchangeable.
        /// </summary>
        internal static byte[] ckr(string password) { return CryptoboxSession.PasswordToKey(password); }
        internal static byte[] StringToBytes(string password) { return CryptoboxSession.PasswordToKey(password); }
    }
    internal sealed class InstanceHolder071
    {
        public static InstanceHolder071 Shared;
    }
    internal sealed class InstanceHolder072
    {
        internal static InstanceHolder072 Shared;
    }
    internal sealed class InstanceHolder073
    {
        internal static InstanceHolder073 Shared;
    }
    internal sealed class InstanceHolder074
    {
        public static InstanceHolder074 Shared;
        /// <summary>
        /// Creates and returns a new NotSupportedException with the default message but does not
        /// throw it. The caller writes throw InstanceHolder074.Create(), and the stack trace is
        /// recorded at that throw.
        /// </summary>
        internal static Exception Create() { return new NotSupportedException(); }
    }
    internal sealed class InstanceHolder075
    {
        public static InstanceHolder075 Shared;
    }
    internal sealed class InstanceHolder076
    {
        internal static InstanceHolder076 Shared;
    }
    internal sealed class InstanceHolder077
    {
        internal static InstanceHolder077 Shared;
    }
    internal sealed class InstanceHolder078
    {
        public static InstanceHolder078 Shared;
    }
    internal sealed class InstanceHolder079
    {
        internal static InstanceHolder079 Shared;
        /// <summary>
        /// Passes session, rule and the password bytes in the same order to host.SetLicenseRule.
        /// The byte[] type matches what InstanceHolder070 returns from PasswordToKey.
        /// </summary>
        internal static void SetAppLicenses(CryptoboxManagerBase host, CryptoboxSession session, QuareLor.CBIOS.AppLicensesRule rule, byte[] password) { host.SetLicenseRule(session, rule, password); }
    }
    internal sealed class InstanceHolder080
    {
        public static InstanceHolder080 Shared;
    }
    internal sealed class InstanceHolder081
    {
        internal static InstanceHolder081 Shared;
        /// <summary>
        /// Forwards to host.GetLicenseRule and returns its rule as is.
        /// </summary>
        internal static QuareLor.CBIOS.AppLicensesRule GetAppLicenses(CryptoboxManagerBase host, CryptoboxSession session) { return host.GetLicenseRule(session); }
    }
    internal sealed class InstanceHolder082
    {
        internal static InstanceHolder082 Shared;
        /// <summary>
        /// Despite the Check name, this calls host.ReadLicenseRule, a different member from the
        /// GetLicenseRule used by GetAppLicenses. Keep the two targets distinct when editing either
        /// method.
        /// </summary>
        internal static QuareLor.CBIOS.AppLicensesRule CheckAppLicenses(CryptoboxManagerBase host, CryptoboxSession session) { return host.ReadLicenseRule(session); }
    }
    internal sealed class InstanceHolder083
    {
        internal static InstanceHolder083 Shared;
        /// <summary>
        /// Returns the ILicenseLock from host.CreateLicenseLock. RuleLockLicense below goes through
        /// OpenLicenseLock instead, so the two obtain a lock by different host calls.
        /// </summary>
        internal static QuareLor.CBIOS.ILicenseLock NonRuleLockLicense(CryptoboxManagerBase host, CryptoboxSession session) { return host.CreateLicenseLock(session); }
    }
    internal sealed class InstanceHolder084
    {
        internal static InstanceHolder084 Shared;
        /// <summary>
        /// Returns the ILicenseLock from host.OpenLicenseLock for the session.
        /// </summary>
        internal static QuareLor.CBIOS.ILicenseLock RuleLockLicense(CryptoboxManagerBase host, CryptoboxSession session) { return host.OpenLicenseLock(session); }
    }
    internal sealed class InstanceHolder085
    {
        internal static InstanceHolder085 Shared;
    }
    internal sealed class InstanceHolder086
    {
        internal static InstanceHolder086 Shared;
    }
    internal sealed class InstanceHolder087
    {
        public static InstanceHolder087 Shared;
    }
    internal sealed class InstanceHolder088
    {
        internal static InstanceHolder088 Shared;
    }
    internal sealed class InstanceHolder089
    {
        public static InstanceHolder089 Shared;
    }
    internal sealed class InstanceHolder090
    {
        internal static InstanceHolder090 Shared;
    }
    internal sealed class InstanceHolder091
    {
        public static InstanceHolder091 Shared;
    }
    internal sealed class InstanceHolder092
    {
        public static InstanceHolder092 Shared;
    }
    internal sealed class InstanceHolder093
    {
        public static InstanceHolder093 Shared;
    }
    internal sealed class InstanceHolder094
    {
        internal static InstanceHolder094 Shared;
    }
    internal sealed class InstanceHolder095
    {
        public static InstanceHolder095 Shared;
    }
    internal sealed class InstanceHolder096
    {
        internal static InstanceHolder096 Shared;
    }
    internal sealed class InstanceHolder097
    {
        public static InstanceHolder097 Shared;
    }
    internal sealed class InstanceHolder098
    {
        internal static InstanceHolder098 Shared;
    }
    internal sealed class InstanceHolder099
    {
        public static InstanceHolder099 Shared;
    }
    internal sealed class InstanceHolder100
    {
        public static InstanceHolder100 Shared;
    }
    internal sealed class InstanceHolder101
    {
        internal static InstanceHolder101 Shared;
    }
    internal sealed class InstanceHolder102
    {
        public static InstanceHolder102 Shared;
    }
    internal sealed class InstanceHolder103
    {
        internal static InstanceHolder103 Shared;
    }
    internal sealed class InstanceHolder104
    {
        internal static InstanceHolder104 Shared;
    }
    internal sealed class InstanceHolder105
    {
        internal static InstanceHolder105 Shared;
    }
    internal sealed class InstanceHolder106
    {
        internal static InstanceHolder106 Shared;
    }
    internal sealed class InstanceHolder107
    {
        internal static InstanceHolder107 Shared;
    }
    internal sealed class InstanceHolder108
    {
        internal static InstanceHolder108 Shared;
    }
    internal sealed class InstanceHolder109
    {
        internal static InstanceHolder109 Shared;
    }
    internal sealed class InstanceHolder110
    {
        internal static InstanceHolder110 Shared;
    }
    internal sealed class InstanceHolder111
    {
        internal static InstanceHolder111 Shared;
    }
    internal sealed class InstanceHolder112
    {
        internal static InstanceHolder112 Shared;
    }
    internal sealed class InstanceHolder113
    {
        public static InstanceHolder113 Shared;
    }
    internal sealed class InstanceHolder114
    {
        public static InstanceHolder114 Shared;
    }
    internal sealed class InstanceHolder115
    {
        internal static InstanceHolder115 Shared;
    }
    internal sealed class InstanceHolder116
    {
        public static InstanceHolder116 Shared;
    }
    internal sealed class InstanceHolder117
    {
        internal static InstanceHolder117 Shared;
    }
    internal sealed class InstanceHolder118
    {
        public static InstanceHolder118 Shared;
    }
    internal sealed class InstanceHolder119
    {
        public static InstanceHolder119 Shared;
    }
    internal sealed class InstanceHolder120
    {
        public static InstanceHolder120 Shared;
    }
    internal sealed class InstanceHolder121
    {
        public static InstanceHolder121 Shared;
    }
    internal sealed class InstanceHolder122
    {
        public static InstanceHolder122 Shared;
    }
    internal sealed class InstanceHolder123
    {
        internal static InstanceHolder123 Shared;
    }
    internal sealed class InstanceHolder124
    {
        public static InstanceHolder124 Shared;
    }
    internal sealed class InstanceHolder125
    {
        public static InstanceHolder125 Shared;
    }
    internal sealed class InstanceHolder126
    {
        internal static InstanceHolder126 Shared;
        /// <summary>
        /// Calls host.LockBox for the session and returns nothing.
        /// </summary>
        internal static void coz(CryptoboxManagerBase host, CryptoboxSession session) { host.LockBox(session); }
    }
    internal sealed class InstanceHolder127
    {
        internal static InstanceHolder127 Shared;
        /// <summary>
        /// Calls the Dispose(bool) overload directly, passing the disposing flag unchanged. It does
        /// not call GC.SuppressFinalize; InstanceHolder058.cjt does that as a separate step.
        /// </summary>
        internal static void cpb(BoxLicenseLock licenseLock, bool disposing) { licenseLock.Dispose(disposing); }
    }
    internal sealed class InstanceHolder128
    {
        public static InstanceHolder128 Shared;
        /// <summary>
        /// Calls Unlock on the given lock and returns nothing.
        /// </summary>
        internal static void cpd(BoxLicenseLock licenseLock) { licenseLock.Unlock(); }
    }
    internal sealed class InstanceHolder129
    {
        public static InstanceHolder129 Shared;
    }
    internal sealed class InstanceHolder130
    {
        public static InstanceHolder130 Shared;
    }
    internal sealed class InstanceHolder131
    {
        public static InstanceHolder131 Shared;
    }
    internal sealed class InstanceHolder132
    {
        public static InstanceHolder132 Shared;
    }
    internal sealed class InstanceHolder133
    {
        public static InstanceHolder133 Shared;
    }
    internal sealed class InstanceHolder134
    {
        public static InstanceHolder134 Shared;
    }
    internal sealed class InstanceHolder135
    {
        public static InstanceHolder135 Shared;
    }
    internal sealed class InstanceHolder136
    {
        public static InstanceHolder136 Shared;
    }
    internal sealed class InstanceHolder137
    {
        public static InstanceHolder137 Shared;
    }
    internal sealed class InstanceHolder138
    {
        public static InstanceHolder138 Shared;
    }
    internal sealed class InstanceHolder139
    {
        public static InstanceHolder139 Shared;
    }
}
