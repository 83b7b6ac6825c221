/*
 * Declares a box manager: ScanBoxes returns handles, the OpenByIndex and OpenByName overloads
 * return an ICryptobox with or without an application ID, and CryptoboxEvent reports box events.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// Base class for active session with Cryptobox resources.
    /// </summary>
    [Guid("D27EE167-36E1-49F2-A68C-F7AC4B9A0746")]
    public interface ICryptoboxManager : IDisposable
    {
        bool IsRunning { get; }

        IBoxHandle[] ScanBoxes();

        ICryptobox OpenByIndex(int boxIndex);

        ICryptobox OpenByIndex(int boxIndex, int appID);

        ICryptobox OpenByName(int boxName);

        ICryptobox OpenByName(int boxName, int appID);

        event EventHandler<CryptoboxEventInfo> CryptoboxEvent;
    }
}
