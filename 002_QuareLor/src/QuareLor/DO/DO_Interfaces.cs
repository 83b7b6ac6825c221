/*
 * Declares the capability interfaces for box data objects and the object types built from them.
 * Each object reports its DOType plus the RAM area and offset where it is stored. Operations come
 * in two families: the plain ones take at most a password, while those in interfaces named ICDO or
 * ICrypto also take a signature byte array in every Set, Inc and Unlimited overload; their Clear,
 * Dec and Verify take none. Most operations are declared three times, with no password, a byte[]
 * password and a string password, and the byte[] form is marked as the default overload.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using QuareLor.CBIOS;
using System.Security.Cryptography;
using App.CryptoboxService;

namespace QuareLor.DO
{
    /// <summary>
    /// CryptoBox_DO data objects interface
    /// </summary>
    public interface IDataObject
    {
		/// <summary>
		/// Data object type
		/// </summary>
		DOType Type { get; }

		/// <summary>
		/// Memory area where object storing
		/// </summary>
		CBIOS.RAMType Ram { get; set; }
		/// <summary>
		/// Offset from which object storing in memory
		/// </summary>
		Int32 Offset { get; set; }
	};

    /*------------------------ ExpirationDateAndTime ------------------------*/

    public interface IDOClearable
    {
        /// <summary>
        /// Clear has no signed form, so plain and Crypto objects alike clear with at most a
        /// password.
        /// </summary>
        void Clear();

        /// <summary>
        /// DefaultOverload picks which of the two one-argument Clear overloads Windows Runtime
        /// callers that cannot tell byte[] from string will see; as everywhere in this file, it is
        /// the byte[] password form.
        /// </summary>
        [DefaultOverload]
        void Clear([ReadOnlyArray] byte[] password);

        void Clear(string password);
    }

    public interface IDOUnlimitable
    {
        void Unlimited();

        [DefaultOverload]
        void Unlimited([ReadOnlyArray] byte[] password);

        void Unlimited(string password);
    }

    /// <summary>
    /// Besides its own TimeSpan-based Inc and Dec, it inherits the argument-free Inc and Dec, so
    /// Inc() and Inc(TimeSpan) are separate operations.
    /// </summary>
    public interface IExpirationDateAndTime : IDOBase, IDOPartialBase, IDataObject, IDOClearable, IDOUnlimitable, IDOIncrementable, IDODecrementable, IDOVerifiable
    {
        /// <summary>
        /// This property has a setter, while ICryptoExpirationDateTime.ExpirationTime is get-only,
        /// so there the time can be changed only through the signed Set or the other methods.
        /// </summary>
        DateTimeOffset ExpirationTime { get; set; }

        TimeSpan TimeLeft { get; }

        [DefaultOverload]
        void Set(DateTimeOffset expirationTime, [ReadOnlyArray] byte[] password);

        void Set(DateTimeOffset expirationTime, string password);

        [DefaultOverload]
        DateTimeOffset Get([ReadOnlyArray] byte[] password);

        DateTimeOffset Get(string password);

        void Inc(TimeSpan time);

        [DefaultOverload]
        void Inc(TimeSpan time, [ReadOnlyArray] byte[] password);

        void Inc(TimeSpan time, string password);

        void Dec(TimeSpan time);

        [DefaultOverload]
        void Dec(TimeSpan time, [ReadOnlyArray] byte[] password);

        void Dec(TimeSpan time, string password);
    }

    /*------------------------ CryptoExpirationDateTime ------------------------*/

    public interface ICDOUnlimitable
    {
        /// <summary>
        /// The signature always precedes the password in the signed overloads of this file.
        /// </summary>
        void Unlimited([ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Unlimited([ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Unlimited([ReadOnlyArray] byte[] signature, string password);
    }

    /// <summary>
    /// Signed counterpart of IDOIncrementable: the same three overloads, each with a signature in
    /// front.
    /// </summary>
    public interface ICDOIncrementable
    {
        void Inc([ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Inc([ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Inc([ReadOnlyArray] byte[] signature, string password);
    }

    public interface IDOIncrementable
    {
        void Inc();

        [DefaultOverload]
        void Inc([ReadOnlyArray] byte[] password);

        void Inc(string password);
    }

    public interface IDODecrementable
    {
        void Dec();

        [DefaultOverload]
        void Dec([ReadOnlyArray] byte[] password);

        void Dec(string password);
    }

    /// <summary>
    /// Verify takes no signature in either family; ICryptoExpirationDateTime, ICryptoBinding and
    /// ICryptoGeoLicense all reuse this plain interface.
    /// </summary>
    public interface IDOVerifiable
    {
        void Verify();

        [DefaultOverload]
        void Verify([ReadOnlyArray] byte[] password);

        void Verify(string password);
    }

    /// <summary>
    /// The parameterless methods here are only Clear(), Dec() and Verify(); Inc and Unlimited
    /// always need a signature.
    /// </summary>
    public interface ICryptoExpirationDateTime : ICDOBase, IDataObject, IDOClearable, ICDOUnlimitable, ICDOIncrementable, IDODecrementable, IDOVerifiable
    {
        DateTimeOffset ExpirationTime { get; }

        TimeSpan TimeLeft { get; }

        void Set(DateTimeOffset expirationTime, [ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Set(DateTimeOffset expirationTime, [ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Set(DateTimeOffset expirationTime, [ReadOnlyArray] byte[] signature, string password);

        [DefaultOverload]
        DateTimeOffset Get([ReadOnlyArray] byte[] password);

        DateTimeOffset Get(string password);

        void Inc(TimeSpan time, [ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Inc(TimeSpan time, [ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Inc(TimeSpan time, [ReadOnlyArray] byte[] signature, string password);

        /// <summary>
        /// Decreasing by a TimeSpan needs no signature, while increasing by one does.
        /// </summary>
        void Dec(TimeSpan time);

        [DefaultOverload]
        void Dec(TimeSpan time, [ReadOnlyArray] byte[] password);

        void Dec(TimeSpan time, string password);
    }

    /*------------------------ CryptoNumberOfDays ------------------------*/

    public interface ICDOIntBase : IDataObject, IDOClearable, ICDOUnlimitable
    {
        /// <summary>
        /// Value has no setter in this interface, so callers change it through Set, Inc, Dec,
        /// Unlimited or Clear.
        /// </summary>
        Int32 Value { get; }

        void Set(Int32 value, [ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Set(Int32 value, [ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Set(Int32 value, [ReadOnlyArray] byte[] signature, string password);

        [DefaultOverload]
        Int32 Get([ReadOnlyArray] byte[] password);

        Int32 Get(string password);

        void Inc(Int32 value, [ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Inc(Int32 value, [ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Inc(Int32 value, [ReadOnlyArray] byte[] signature, string password);

        /// <summary>
        /// Lowering the value needs no signature; raising it with Inc does.
        /// </summary>
        void Dec(Int32 value);

        [DefaultOverload]
        void Dec(Int32 value, [ReadOnlyArray] byte[] password);

        void Dec(Int32 value, string password);
    }

    /// <summary>
    /// Adds Verify with an Int32 but does not include IDOVerifiable, so it has no argument-free
    /// Verify.
    /// </summary>
    public interface ICryptoTimeAllowed : ICDOIntBase, IDataObject, IDOClearable, ICDOUnlimitable
    {
        void Verify(Int32 value);

        [DefaultOverload]
        void Verify(Int32 value, [ReadOnlyArray] byte[] password);

        void Verify(Int32 value, string password);
    }

    /// <summary>
    /// Plain counterpart of ICDOIntBase: Value has a setter, and Set, Inc and Dec take at most a
    /// password.
    /// </summary>
    public interface IDOIntPartialBase : IDOPartialBase, IDataObject, IDOClearable, IDOUnlimitable
    {
        Int32 Value { get; set; }

        [DefaultOverload]
        void Set(Int32 value, [ReadOnlyArray] byte[] password);

        void Set(Int32 value, string password);

        [DefaultOverload]
        Int32 Get([ReadOnlyArray] byte[] password);

        Int32 Get(string password);

        void Inc(Int32 value);

        [DefaultOverload]
        void Inc(Int32 value, [ReadOnlyArray] byte[] password);

        void Inc(Int32 value, string password);

        void Dec(Int32 value);

        [DefaultOverload]
        void Dec(Int32 value, [ReadOnlyArray] byte[] password);

        void Dec(Int32 value, string password);
    }

    /// <summary>
    /// Inherits both Inc(Int32) and the argument-free Inc, and likewise for Dec, and adds a Set
    /// keyed by AppLicensesRule whose password is named adminPassword.
    /// </summary>
    public interface INetLicense : IDOIntPartialBase, IDOPartialBase, IDataObject, IDOClearable, IDOUnlimitable, IDOIncrementable, IDODecrementable
    {
        [DefaultOverload]
        void Set(AppLicensesRule ruleAppLic, [ReadOnlyArray] byte[] adminPassword);

        void Set(AppLicensesRule ruleAppLic, string adminPassword);

        /// <summary>
        /// The parameterless Get returns the rule together with LicensesCount, alongside the
        /// inherited Int32 Get(password) overloads.
        /// </summary>
        AppLicensesRule Get();
    }

    public interface ITimeAllowed : IDOIntPartialBase, IDOPartialBase, IDataObject, IDOClearable, IDOUnlimitable
    {
        void Verify(Int32 value);

        [DefaultOverload]
        void Verify(Int32 value, [ReadOnlyArray] byte[] password);

        void Verify(Int32 value, string password);
    }

    /*------------------------ CryptoCounter ------------------------*/

    public interface ICDOSettable
    {
        void Set([ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Set([ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Set([ReadOnlyArray] byte[] signature, string password);
    }

    public interface IDOSettable
    {
        void Set();

        [DefaultOverload]
        void Set([ReadOnlyArray] byte[] password);

        void Set(string password);
    }

    /*------------------------ CryptoPasswordHash ------------------------*/

    public interface ICryptoPasswordHash : IDataObject
    {
        /// <summary>
        /// The value is a string; Set needs a signature but Verify does not, and there is no Clear
        /// or Unlimited.
        /// </summary>
        void Set(string value, [ReadOnlyArray] byte[] signature);

        [DefaultOverload]
        void Set(string value, [ReadOnlyArray] byte[] signature, [ReadOnlyArray] byte[] password);

        void Set(string value, [ReadOnlyArray] byte[] signature, string password);

        void Verify(string value);

        [DefaultOverload]
        void Verify(string value, [ReadOnlyArray] byte[] password);

        void Verify(string value, string password);
    }

    public interface IPasswordHash : IDataObject
    {
        void Set(string value);

        [DefaultOverload]
        void Set(string value, [ReadOnlyArray] byte[] password);

        void Set(string value, string password);

        void Verify(string value);
        
        [DefaultOverload]
        void Verify(string value, [ReadOnlyArray] byte[] password);

        void Verify(string value, string password);
    }

    /*------------------------ Memory ------------------------*/

    public interface IMemory : IDataObject
    {
        Int32 Size { get; set; }

        void Set([ReadOnlyArray] byte[] data);

        void Set([ReadOnlyArray] byte[] data, Int32 offset);

        [DefaultOverload]
        void Set([ReadOnlyArray] byte[] data, Int32 offset, [ReadOnlyArray] byte[] password);

        void Set([ReadOnlyArray] byte[] data, Int32 offset, string password);

        byte[] Get();

        /// <summary>
        /// Get takes size before offset, while ICryptobox.ReadRAM takes offset before size; both
        /// are Int32, so swapped arguments still compile.
        /// </summary>
        byte[] Get(Int32 size, Int32 offset);

        [DefaultOverload]
        byte[] Get(Int32 size, Int32 offset, [ReadOnlyArray] byte[] password);

        byte[] Get(Int32 size, Int32 offset, string password);
    }

    /// <summary>
    /// Values go from Unbound 0 through Bound 1 to Activated 2; default(BindingStatus) is Unbound.
    /// </summary>
    public enum BindingStatus
    {
        Unbound = 0,
        Bound = 1,
        Activated = 2
    }
    /*------------------------ Binding ------------------------*/

    public interface IBinding : IDataObject, IDOSettable, IDOClearable, IDOVerifiable
    {
        BindingStatus GetStatus();

        void Bind();

        byte[] GenerateActivation();

        void Activate([ReadOnlyArray] byte[] activation);
    }

    /// <summary>
    /// Declares the same GetStatus, Bind, GenerateActivation and Activate members as IBinding; the
    /// two differ only in whether Set takes a signature.
    /// </summary>
    public interface ICryptoBinding : IDataObject, ICDOSettable, IDOClearable, IDOVerifiable
    {
        BindingStatus GetStatus();

        void Bind();

        byte[] GenerateActivation();

        void Activate([ReadOnlyArray] byte[] activation);
    }

    /// <summary>
    /// A value struct of three doubles; default(GeoData) has all three at zero.
    /// </summary>
    public struct GeoData
    {
        public double latitude;

        public double longitude;

        public double errorRadius;
    };

    /// <summary>
    /// A default instance has status Unbound, isNeedToBind false and timestamp equal to
    /// DateTimeOffset.MinValue.
    /// </summary>
    public struct GeoStatusData
    {
        public BindingStatus status;

        public bool isNeedToBind;

        public DateTimeOffset timestamp;
    };

    /// <summary>
    /// Has two Set paths, the inherited Set(signature) and Set(GeoData, signature), and no Clear,
    /// unlike IGeoLicense.
    /// </summary>
    public interface ICryptoGeoLicense : IDataObject, ICDOSettable, IDOVerifiable
    {
        void Set(GeoData geoData, [ReadOnlyArray] byte[] signature);

        GeoStatusData GetStatus();

        GeoData Get();

        void Bind();
    };
     

    public interface IGeoLicense : IDataObject, IDOSettable, IDOClearable, IDOVerifiable
    {
        void Set(GeoData geoData);

        GeoStatusData GetStatus();

        /// <summary>
        /// Only the plain variant's Get takes a timeout in milliseconds; ICryptoGeoLicense.Get has
        /// no parameters.
        /// </summary>
        GeoData Get(int millisecondsTimeout);

        void Bind();
    }

    /// <summary>
    /// Each Create takes the box's integer name and an RSA key and returns bytes; the overloads
    /// with an object value accept the key as RSAParameters or IBellatraRsaKey.
    /// </summary>
    public interface ICDOSignature
    {
        byte[] Create(Int32 boxName, IBellatraRsaKey rsaKeyPair);

        /// <summary>
        /// ReturnValueName names the returned array Value for Windows Runtime callers, and
        /// DefaultOverload picks the RSAParameters form of the two three-argument overloads.
        /// </summary>
        [DefaultOverload]
        [return: ReturnValueName("Value")]
        byte[] Create(object value, Int32 boxName, RSAParameters rsaKeyPair);

        [return: ReturnValueName("Value")]
        byte[] Create(object value, Int32 boxName, IBellatraRsaKey rsaKeyPair);
    }
}
