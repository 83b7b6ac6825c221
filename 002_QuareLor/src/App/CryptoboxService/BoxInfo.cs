using System;
using QuareLor.CBIOS;

namespace App.CryptoboxService
{
    /// <summary>
    /// One record of the IBoxInfo values, as a manager resolves them for a box.
    /// </summary>
    internal class BoxData
    {
        internal BoxType BoxType;
        internal int BoxName;
        internal string Name;
        internal byte[] Label;
        internal byte[] SerialNumber;
        internal BoxVersion FirmwareVersion;
        internal BoxModelInfo ModelInfo;
        internal BoxRAMSize MemorySize;
        internal int DeveloperID;
        internal int CbiosVersion;
        internal bool IsMPI;
        internal bool IsLocked;
    }

    /// <summary>
    /// A box as its manager sees it: the owner and the owner's handle for the box. Every value is
    /// asked of the owner when read, so it follows the box (IsLocked, a removed box).
    /// </summary>
    internal class BoxInfo : IBoxInfo
    {
        internal BoxInfo(CryptoboxManagerBase owner, object handle)
        {
            Owner = owner;
            Handle = handle;
        }

        protected BoxInfo(BoxInfo source) : this(source.Owner, source.Handle)
        {
        }

        internal CryptoboxManagerBase Owner { get; private set; }

        internal object Handle { get; private set; }

        private BoxData Data
        {
            get { return Owner.ResolveInfo(this, 0); }
        }

        public BoxType BoxType { get { return Data.BoxType; } }

        public int BoxName { get { return Data.BoxName; } }

        /// <summary>
        /// ReadData index 0 is the label, 1 the serial number.
        /// </summary>
        public byte[] Label { get { return Owner.ReadData(this, 0); } }

        public byte[] SerialNumber { get { return Owner.ReadData(this, 1); } }

        public BoxVersion FirmwareVersion { get { return Data.FirmwareVersion; } }

        public BoxModelInfo ModelInfo { get { return Data.ModelInfo; } }

        public BoxRAMSize MemorySize { get { return Data.MemorySize; } }

        public int DeveloperID { get { return Data.DeveloperID; } }

        public int CbiosVersion { get { return Data.CbiosVersion; } }

        /// <summary>
        /// A handle has no login of its own; the session overrides this.
        /// </summary>
        public virtual BoxLoginInfo LoginInfo { get { return 0; } }

        public bool IsMPI { get { return Data.IsMPI; } }

        public bool IsLocked { get { return Data.IsLocked; } }

        public Uri GetURI()
        {
            var builder = new UriBuilder();
            Owner.BuildUri(this, builder);
            return builder.Uri;
        }

        public ICryptoboxManager GetCryptoboxManager()
        {
            return Owner;
        }
    }

    /// <summary>
    /// A scanned box that can be opened; one physical box may have several handles.
    /// </summary>
    internal class BoxHandle : BoxInfo, IBoxHandle
    {
        internal BoxHandle(CryptoboxManagerBase owner, object handle) : base(owner, handle)
        {
        }

        public ICryptobox Open(int appID)
        {
            return Owner.OpenCryptoboxWithSession(BoxName, appID, Handle);
        }

        public ICryptobox Open()
        {
            return Open(0);
        }
    }

    /// <summary>
    /// An application's view of a box: its ID and the RAM region sizes.
    /// </summary>
    internal class AppInfo : IAppInfo
    {
        internal AppInfo(int appID, BoxRAMSize size)
        {
            AppID = appID;
            Ram1 = size.Ram1;
            Ram2 = size.Ram2;
            Ram3 = size.Ram3;
        }

        public int AppID { get; private set; }

        public int Ram1 { get; private set; }

        public int Ram2 { get; private set; }

        public int Ram3 { get; private set; }

        public int GetSize(RAMType ram)
        {
            return ram == RAMType.RAM1 ? Ram1 : ram == RAMType.RAM2 ? Ram2 : Ram3;
        }
    }
}
