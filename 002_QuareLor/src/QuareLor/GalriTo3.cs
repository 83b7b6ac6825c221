/*
 * Declares two interfaces, each given a fixed interop identifier by its Guid attribute.
 * ILocalCBManager extends ICryptoboxManager and IDisposable with a running check and a Start call.
 * IBellatra is a disposable factory whose members create managers, a network scanner, key objects,
 * partitions, data objects and other service objects. Its OpenBox takes a Uri, optionally with an
 * int appID.
 */
namespace QuareLor
{
    using QuareLor.CBIOS;
    using QuareLor.DO;
    using QuareLor.Network;
    using QuareLor.RFP;
    using System;
    using System.Runtime.InteropServices;

    [Guid("1196B6C2-9059-4DA1-8D25-CFC38716340F")]
    public interface ILocalCBManager : ICryptoboxManager, IDisposable
    {
        bool IsServiceRunning();
        void Start();
    }
}
namespace QuareLor
{
    using QuareLor.CBIOS;
    using QuareLor.DO;
    using QuareLor.Network;
    using QuareLor.RFP;
    using System;
    using System.Runtime.InteropServices;

    [Guid("C561C3EB-8E72-402D-977F-3B4089E8BF44")]
    public interface IBellatra : IDisposable
    {
        INetworkCBManager CreateNetworkCBManager();
        ILocalCBManager CreateLocalCBManager();
        IBellatraNetworkScaner CreateNetworkScaner();
        ICbuScRsaKey CreateCbuScRsaKey();
        IBellatraRsaKey CreateBellatraRsaKey();
        IRijndaelCryptKey CreateRijndaelCryptKey();
        ICryptobox OpenBox(Uri uriBox);
        ICryptobox OpenBox(Uri uriBox, int appID);
        IPartition CreatePartition();
        IDataObject CreateDataObject(DOType type);
        ICDOSignature CreateCDOSignature();
        IRumsManager CreateRumsManager();
    }
}
