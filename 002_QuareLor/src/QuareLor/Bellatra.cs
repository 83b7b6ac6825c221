using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

using App.CryptoboxService;
using QuareLor;
using QuareLor.CBIOS;
using QuareLor.Network;
using QuareLor.RFP;
using QuareLor.DO;

namespace QuareLor
{
    /// <summary>
	/// This class is the entry point into GalriTo for applications. It implements the
	/// <see cref="IBellatra"/> interface and contains factory methods for other objects that modify
	/// the behaviour of BellaTra, such as cryptographic keys and digital certificates on SmartOS boxes.
	/// </summary>
    public sealed class Bellatra : IBellatra, IDisposable
    {
        /// <summary>
        /// Weak references let callers drop created objects without this instance keeping them
        /// alive until Dispose.
        /// </summary>
        private List<WeakReference<IDisposable>> _disposables = new List<WeakReference<IDisposable>>();

	    #region public members

		/// <summary>
		/// Creates a network callback manager object which encapsulates the callback behaviour
		/// for network connections to SmartOS boxes, such as for timeouts or handling retries.
		/// </summary>
		/// <returns>A BellaTra network callback manager.</returns>
        public INetworkCBManager CreateNetworkCBManager()
        {
            var cbm = new RuntimeHost();
            attach(cbm);
            return cbm;
        }

		/// <summary>
		/// Creates a local callback manager object which encapsulates the callback behaviour
		/// for local connections to SmartOS boxes, such as for timeouts or handling retries.
		/// </summary>
		/// <returns>A BellaTra local callback manager.</returns>
        public ILocalCBManager CreateLocalCBManager()
        {
            var cbm = new CryptoboxServiceController();
            attach(cbm);
            return cbm;
        }

		/// <summary>
		/// Creates a network scanner object which can discover SmartOS boxes on a network.
		/// </summary>
		/// <returns>A BellaTra network scanner.</returns>
        public IBellatraNetworkScaner CreateNetworkScaner()
        {
            var ns = new ServerScanner();
            attach(ns);
            return ns;
        }
        
		/// <summary>
		/// Creates a public-private key pair for CBU certificates.
		/// </summary>
		/// <returns>A new CBU RSA key.</returns>
        public ICbuScRsaKey CreateCbuScRsaKey()
        {
            // Key, signature and manager objects created by these factories are not attached, so
            // Dispose of this instance does not reach them.
            return CbuScRsaKey.Create();
        }

		/// <summary>
		/// Creates a public-private key pair for customer certificates.
		/// </summary>
		/// <returns>A new customer RSA key.</returns>
        public IBellatraRsaKey CreateBellatraRsaKey()
        {
            return BellatraRsaKey.Create();
        }

		/// <summary>
		/// Creates a shared Rijndael CBC key for encrypting/decrypting data objects.
		/// </summary>
		/// <returns>A new Rijndael key.</returns>
        public IRijndaelCryptKey CreateRijndaelCryptKey()
        {
            return new RijndaelKeyPair { Key = BufferBase.GenerateRandomBytes(16), IV = BufferBase.GenerateRandomBytes(16) };
        }

		/// <summary>
		/// Opens an authenticated connection to a SmartOS box.
		/// </summary>
		/// <param name="uriBox">The URL of the network box to open: smartos://host_address[:port]/[<i>box_name</i>]</param>
		/// <param name="appID">The default application ID to use for cryptographic operations and partition access.</param>
		/// <returns>An open SmartOS cryptographic box</returns>
        public ICryptobox OpenBox(Uri uriBox, Int32 appID)
        {
            // The callback manager is created through the factory so it is attached and disposed
            // with this instance even if the caller never disposes the box.
            INetworkCBManager cbm = this.CreateNetworkCBManager();
            try
            {
                cbm.Connect(uriBox.Host, uriBox.Port);

                var boxName = uriBox.AbsolutePath;
                boxName = boxName.Substring(boxName.IndexOf('/') + 1);

                // The box name is right-padded with spaces to at least eight characters, so "box1"
                // is passed as "box1    "; longer names pass unchanged.
                var box = Cryptobox.Open(cbm, boxName.PadRight(8), appID);
                // Only the box is attached here; the callback manager was attached when it was
                // created above.
                attach(box);

                return box;
            }
            catch(Exception)
            {
                // On any failure the callback manager is disposed here and the exception rethrown
                // unchanged; it stays in the disposal list but that entry is then skipped or
                // disposed again through SafeDispose.
                DisposeHelper.SafeDispose(cbm);
                throw;
            }
        }

		/// <summary>
		/// Opens an authenticated connection to a SmartOS box
		/// </summary>
		/// <param name="uriBox"><see cref="Uri"/> object specifying connection endpoint.</param>
		/// <returns>An open SmartOS cryptographic box</returns>
        public ICryptobox OpenBox(Uri uriBox)
        {
            // An application ID of zero is used as the default when none is given.
            return OpenBox(uriBox, 0);
        }

		/// <summary>
		/// Generates a new partition number and returns an object which encapsulates it.
		/// </summary>
		/// <returns>A newly initialized SmartOS partition.</returns>
        public IPartition CreatePartition()
        {
            var p = new DataPartition();
            attach(p);
            return p;
        }

        /// <summary>
        /// Creates a data object of the specified DO type.
        /// </summary>
        /// <param name="type">The type of data object to create.</param>
        /// <exception cref="QuareLor.QuareLorException">
        /// If the <paramref name="type"/> passed in does not specify any known data object type.
        /// </exception>
        public IDataObject CreateDataObject(DOType type)
        {
            // Each enum value maps to its own concrete class; new DOType values need a case here
            // or they reach the default branch.
            switch (type)
            {
                case DOType.ExpirationDateAndTime:
                    return new ExpirationDateAndTimeDO();

                case DOType.CryptoExpirationDateTime:
                    return new CryptoExpirationDateTimeDO();
                
                case DOType.ExpirationDateRelative:
                    return new ExpirationDateRelative();

                case DOType.CryptoExpirationDateRelative:
                    return new CryptoExpirationDateRelativeDO();

                case DOType.NumberOfDays:
                    return new NumberOfDays();

                case DOType.CryptoNumberOfDays:
                    return new CryptoNumberOfDaysDO();

                case DOType.TimeAllowed:
                    return new TimeAllowedDO();

                case DOType.CryptoTimeAllowed:
                    return new CryptoTimeAllowedDO();

                case DOType.Counter:
                    return new CounterDO();

                case DOType.CryptoCounter:
                    return new CryptoCounterDO();

                case DOType.Memory:
                    return new Memory();

                case DOType.PasswordHash:
                    return new PasswordHashDO();

                case DOType.CryptoPasswordHash:
                    return new CryptoPasswordHashDO();

                case DOType.NetLicense:
                    return new NetLicense();

                case DOType.ClientBinding:
                    return new ClientBinding();

                case DOType.ServerBinding:
                    return new ServerBinding();

                case DOType.CryptoClientBinding:
                    return new CryptoClientBindingDO();

                case DOType.CryptoServerBinding:
                    return new CryptoServerBindingDO();

                case DOType.ClientGeoLicense:
                    return new ClientGeoLicense();

                case DOType.ServerGeoLicense:
                    return new ServerGeoLicense();

                case DOType.CryptoClientGeoLicense:
                    return new CryptoClientGeoLicenseDO();

                case DOType.CryptoServerGeoLicense:
                    return new CryptoServerGeoLicenseDO();
                
                default:
                    // Any DOType value without a case, including values cast from unlisted
                    // integers, raises an exception instead of returning null.
                    throw ExceptionUtility.BuildBellatraException("Exception_Message_UnknownDataObjectType", type.ToString());

            }
        }

		/// <summary>
		/// Creates a certificate meta-data signature.
		/// </summary>
		/// <returns>A certificate meta-data signature</returns>
        public ICDOSignature CreateCDOSignature()
        {
            return new CryptoSignatureCreator();
        }

		/// <summary>
		/// Creates a SmartOS box application manager.
		/// </summary>
		/// <returns>A <see cref="QuareLor.RFP.IRumsManager"/> object that can be used to
		/// read, install, or remove SmartOS applications from a box.</returns>
        public IRumsManager CreateRumsManager()
        {
            return new RumsManager();
        }

	    #endregion public members

        /// <summary>
        /// Disposes of the Bellatra object and any other BellaTra created objects.
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once; after the first call the list is null and this
            // returns at once.
            if (_disposables == null)
                return;

            // The list is reversed in place so objects are disposed newest first, for example a
            // box before its callback manager, which was attached earlier.
            _disposables.Reverse();

            // Targets already collected are skipped, so only objects still alive are disposed.
            foreach (var X in _disposables)
            {
                IDisposable s;
                if (X.TryGetTarget(out s))
                {
                    DisposeHelper.SafeDispose(s);
                }
            }

            _disposables.Clear();
            // Nulling the list makes a second Dispose call return at the check above; any later
            // attach would throw NullReferenceException.
            _disposables = null;
        }

        /// <summary>
        /// Adds a weak reference to the object to the list of objects
        /// that are disposed of together with this instance.
        /// </summary>
        /// <param name="s">Object to attach.</param>
        void attach(IDisposable s)
        {
            _disposables.Add(new WeakReference<IDisposable>(s));
        }
    }
}
