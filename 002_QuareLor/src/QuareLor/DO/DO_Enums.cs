using System;

namespace QuareLor.DO
{
	/// <summary>
	/// The values are explicit and not contiguous: 1 to 6, then SignUnlimited at 17. Keep each
	/// number as it is.
	/// </summary>
	internal enum DOOperationType
	{
		Set = 1,
		Inc = 2,
		Dec = 3,
		Clear = 4,
		Unlimited = 5,
		Verify = 6,
		/// <summary>
		/// 17 is 0x11, which is Unlimited (1) with the 0x10 bit set.
		/// </summary>
		SignUnlimited = 17
	};

    /// <summary>
    /// DOType. The separate types are responsible for the various cases when using the programm's protection against the theft.
    /// CryptoExpirationDateTime - provides you the limitation of software using by allowable years, months, days, hours, minutes, seconds. The Cryptobox will be closed up by this date and after, if the date of access is earlier. To Give access to the solfware next time, the application must call the unlock procedure and this operation must be signed by the sign of company-developer. The license is checked with assistance of the system time (independent of the time in the computer)
    /// ExpirationDateAndTime - system time in the box is checked time in PC-time and then further use only system time in cryptobox 
    /// CryptoExpirationDateRelative - the license is checked with assistance of the time in the computer.The type of use is same as for the CryptoExpirationDateTime
    /// ExpirationDateRelative - the license is checked with assistance of the time in the computer. The type of use is same as for the ExpirationDateAndTime
    /// CryptoNumberOfDays - provides you the limitation of software using by number of days. The operation must be signed by the sign of company-developer
    /// NumberOfDays - provides you the limitation of software using by number of days. Each day the license in decreased.
    /// CryptoTimeAllowed - provides you the limitation of software using by number of minutes. The operation must be signed by the sign of company-developer
    /// TimeAllowed - provides you the limitation by using by number of minutes. Once minutes are over - the program is disabled. The each use decreased the license except the special case when you use PrepareClosing and CloseXXXX methods.
    /// CryptoCounter - the same as NumberOfMinutes/NumberOfDays, but each increment/decrement operation requires signing by the authorized sign
    /// Counter - limits the usage of software by the specified number of times or days, or minutes. 
    ///         if it was specified the number of minutes, the counter is decremented during the uinterval between Verify/Increment operations.
    ///         If it was specified limitation by number iof usage - the counter is decremented during the VerifyXXXX operation
    /// Memory - provides you an access to the permanent memory of the box. Remember, CryptoBox contain pemanent, that means unerasable memry of 4096kb - Ram1 and some megabykes RAM2: sizes for the RAM3 are demensioned individually. 
    /// You may store the non-critical information, such as databases,cache information in RAM3, doesn;t matter by once you will  lose the cryptobox or its firmware. 
    /// You shall store the critical information in the Ram1 and RAM2 that may be recovered if you once lost the box(that is called back-up). Please remember, the size of Ram1 and Ram2 (if it exist) are unchangable
    /// CryptoPasswordHash - enables you to store 16 bytes of encrypted data and verify this operation with the authorized sign.
    /// PasswordHash - the same as previous, but without required of the signing.
    /// NetLicense - the network license for the box, network licenses are specialized for the some vendor, for it is not exist now, use it is impossible
    /// CryptoClientBinding - binds the box to the client. The box may be bound to the only one client(PC). Then you application is run, it fetches the name of PC and provides to the box. If this name fits the name in the box then box is opened. Otherwise, it doesn't succeed. To replace the box on another PC - the call of unlock operation and it must be signed with authorized sign.
    /// CryptoServerBinding - binds the box to the network machine - server. To replace the box, it must be unlocked with the admin password and withoutm the authorized sign
    /// ClientBinding - binds the box to the client PC. To replace the box into another PC only admin has right.
    /// ServerBinding. Binds the box to the server machine. To replace the box into another PC only admin has right.
    /// CryptoClientGeoLicence -  binds the box to the client by geographic position. To replace the box to antother PC, the application must be unlocked with the authorized sign.
    /// CryptoServerGeoLicense - binds the box to the server by geographic position. To replace the box to the other server, the application must be unlocked with the authorized sign.
    /// ClientGeoLicense - binds the box to the client by geographic position. To replace the box, app must be unlocked with the admin access rights
    /// ServerGeoLicense - bids the box to the server by geographic position.Unlock procedure must be executed with the njumber of admin.
    /// </summary>
    public enum DOType
    {
        /// <summary>
        /// From 0 to 9 each plain type is one above its Crypto type (for example, Counter 9 follows
        /// CryptoCounter 8). Memory breaks this pairing from 10 on.
        /// </summary>
        CryptoExpirationDateTime = 0,
        ExpirationDateAndTime = 1,
        CryptoExpirationDateRelative = 2,
        ExpirationDateRelative = 3,
        CryptoNumberOfDays = 4,
        NumberOfDays = 5,
        CryptoTimeAllowed = 6,
        TimeAllowed = 7,
        CryptoCounter = 8,
        Counter = 9,
        /// <summary>
        /// Memory is 10, so from here on the Crypto types are odd and the plain types are even.
        /// </summary>
        Memory = 10,
        CryptoPasswordHash = 11,
        PasswordHash = 12,
        /// <summary>
        /// NetLicense has no Crypto counterpart.
        /// </summary>
        NetLicense = 13,
        CryptoClientBinding = 14,
        CryptoServerBinding = 15,
        ClientBinding = 16,
        ServerBinding = 17,
        /// <summary>
        /// The geo types repeat the binding order: client and server Crypto types first, then the
        /// plain ones.
        /// </summary>
        CryptoClientGeoLicense = 18,
        CryptoServerGeoLicense = 19,
        ClientGeoLicense = 20,
        ServerGeoLicense = 21
    };

    /// <summary>
    /// Errors arising when an application cannot be started due to verfication cryptoBcox DO-objects
    /// </summary>
    public enum DoErrors
    {
        /// <summary>
        /// DataCorrupted, one of the records in DO object is broken
        /// </summary>
        CorruptedData = 0x44,

		/// <summary>
		/// There is an user's error. User set the time one more time on the box.
		/// </summary>
		ModifiedData = 0x45,

        /// <summary>
        /// Data is expired. For the counter - the given counter is ended, for the expiration date - the given data is actual
        /// </summary>
        Expired = 0x46,

        /// <summary>
        /// The special checking - when use ApplicationLicense (ApplicationLicense application controls number of usages of an application). This license register is at the minimum of 32 registers in DataObject memory area.
        /// Shortage of the register happens by making some VerifyXXX operations. 
        /// </summary>
        NoUsageCounter = 0x4A,

        /// <summary>
        /// The authorized (signed) operation cannot be done because of wrong signature or if you use PasswordHash when the password that has been set is is not valid
        /// </summary>
        HashError = 0x4C,
        InvalidPrepareArgument = 0x47,
        InvalidPrepareArgument2 = 0x48
    };
}
