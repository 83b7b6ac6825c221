using System;
using QuareLor.DO;

namespace QuareLor
{
    /// <summary>
    /// Raised by the library for box and data-object errors; a data-object error carries its code.
    /// </summary>
    [Serializable]
    public class QuareLorException : Exception
    {
        public QuareLorException(string message) : base(message) { }

        /// <summary>
        /// The message is the enum name, and Error is set only by this constructor.
        /// </summary>
        public QuareLorException(DoErrors error) : base(error.ToString())
        {
            Error = error;
        }

        /// <summary>
        /// Null for exceptions made from a plain message.
        /// </summary>
        public DoErrors? Error { get; private set; }
    }

    internal static class ExceptionUtility
    {
        internal static QuareLorException BuildBellatraException(string resourceKey, string argument)
        {
            // The message joins key and argument with ": ", so key "Open" and argument "box1" give
            // "Open: box1".
            return new QuareLorException(resourceKey + ": " + argument);
        }
    }

    internal static class DisposeHelper
    {
        /// <summary>
        /// Disposes a possibly null object and swallows what its Dispose throws.
        /// </summary>
        internal static void SafeDispose(IDisposable disposable)
        {
            // The null check sits inside the try, and every exception from Dispose is dropped, so
            // this call never throws.
            try
            {
                if (disposable != null)
                    disposable.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace QuareLor.Local
{
    using System.Runtime.InteropServices;

    internal static class GeneralFfi
    {
        internal static byte[] StructToBytes(object value)
        {
            // The array has the unmanaged size of the structure, not its managed size.
            var bytes = new byte[Marshal.SizeOf(value)];
            var buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                // False because the buffer is newly allocated and holds no old structure to free.
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, bytes.Length);
            }
            finally
            {
                // The buffer is freed even when marshaling throws.
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }

        internal static void BytesToStruct(byte[] bytes, ref object value)
        {
            var size = Marshal.SizeOf(value.GetType());
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                // A longer array is cut to the structure size, so the copy never writes past the
                // buffer.
                Marshal.Copy(bytes, 0, buffer, Math.Min(size, bytes.Length));
                // The caller's object is replaced by a new boxed value of the same type, which is
                // why value is passed by ref.
                value = Marshal.PtrToStructure(buffer, value.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
