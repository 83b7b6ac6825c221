using System;

namespace App.CryptoboxService
{
    /// <summary>
    /// Day codes as the box keeps them: whole days since 2000-01-01 (UTC), well below 65535.
    /// </summary>
    internal static class DateCodeConverter
    {
        private static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        internal static int ToDays(DateTimeOffset time)
        {
            return (int)(time.UtcDateTime.Date - Epoch.UtcDateTime).TotalDays;
        }

        internal static DateTimeOffset FromDays(int days)
        {
            return Epoch.AddDays(days);
        }
    }
}

namespace QuareLor.DO
{
    internal sealed class BoxLink
    {
        internal BoxLink(App.CryptoboxService.CryptoboxSession handle)
        {
            Handle = handle;
            IsAlive = true;
        }

        internal App.CryptoboxService.CryptoboxSession Handle { get; private set; }

        internal bool IsAlive { get; set; }
    }

    internal static class ErrorFactory
    {
        internal static Exception Create()
        {
            return new ArgumentOutOfRangeException();
        }
    }

    internal static class NotSupportedErrors
    {
        internal static Exception Create()
        {
            return new NotSupportedException();
        }
    }

    internal static class NotSupportedGeo
    {
        internal static Exception Create(string message)
        {
            return new NotSupportedException(message);
        }
    }
}

namespace QuareLor.DO.Internal
{
    internal static class MemoryLayout
    {
        /// <summary>The Memory object keeps no header before its payload.</summary>
        internal static int GetHeaderSize(Memory memory)
        {
            return 0;
        }
    }
}

namespace QuareLor.DO.Internal.SecureOperations
{
    internal static class RuleErrors
    {
        /// <summary>Adding to or taking from an unlimited or zero licence count is refused.</summary>
        internal static Exception CheckForRule()
        {
            return new InvalidOperationException();
        }
    }
}
