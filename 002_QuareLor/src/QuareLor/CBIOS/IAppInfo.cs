/*
 * Exposes an application's ID and three RAM sizes, plus a size lookup by RAMType.
 */
using System;
using System.Runtime.InteropServices;

namespace QuareLor.CBIOS
{
    [Guid("B49F4D41-83AF-46FC-8B6A-9AF788EA92B2")]
    public interface IAppInfo
    {
        int AppID { get; }

        int Ram1 { get; }

        int Ram2 { get; }

        int Ram3 { get; }

        int GetSize(RAMType ram);
    }
}
