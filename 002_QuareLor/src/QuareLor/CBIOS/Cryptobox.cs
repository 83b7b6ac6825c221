using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using App.CryptoboxService;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// Represent a physical Bellatra Cryptobox and provide base code for working.
    /// </summary>
    [Guid("C69ABBAF-63D8-42A5-99F5-22FACD0ADE73")]
    public interface ICryptobox : IBoxInfo, IDisposable
    {
        /// <summary>
        /// Initial check of Cryptobox and check it for presence
        /// </summary>
        void CheckBox();

        #region Access to ram

        /// <summary>
        /// Read data from the memory RAM by <b>Cryptobox</b>. 
        /// </summary>
        /// <param name="ram">Memory region for reading  (Ram1 – main memory, Ram2, Ram3 – extended memory)</param>
        /// <param name="offset">Start offset from which perform reading</param>
        /// <param name="size">Number of bytes for reading</param>
        /// <returns>Return array of readed data</returns>
        byte[] ReadRAM(RAMType ram, int offset, int size);

        /// <summary>
        /// Read data from the memory RAM by <b>Cryptobox</b> with password record protection
        /// </summary>
        /// <param name="ram">Memory region for reading  (Ram1 – main memory, Ram2, Ram3 – extended memory)</param>
        /// <param name="offset">Start offset from which perform reading</param>
        /// <param name="size">Number of bytes for reading</param>
        /// <param name="password">Password for the reading</param>
        /// <returns>Return array of readed data</returns>
        [DefaultOverload]
        byte[] ReadRAM(RAMType ram, int offset, int size, [ReadOnlyArray] byte[] password);
        
        /// <summary>
        /// String overload of the byte[] password read; same region, offset and size rules.
        /// </summary>
        byte[] ReadRAM(RAMType ram, int offset, int size, string password);

        /// <summary>
        /// Write data to the memory RAM by <b>Cryptobox</b>. 
        /// </summary>
        /// <param name="ram">Memory region for writing (Ram1 – main memory, Ram2, Ram3 – extended memory)</param>
        /// <param name="data">Array of bytes for writing</param>
        /// <param name="offset">Start address from which perform writing</param>
        [DefaultOverload]
        void WriteRAM(RAMType ram, [ReadOnlyArray] byte[] data, int offset);

        /// <summary>
        /// Write data to the memory RAM by <b>Cryptobox</b> with password record protection
        /// </summary>
        /// <param name="ram">Memory region for writing  (Ram1 – main memory, Ram2, Ram3 – extended memory)</param>
        /// <param name="data">Array of bytes for writing</param>
        /// <param name="offset">Start offset from which perform writing</param>
        /// <param name="password">Password for the writing</param>
        [DefaultOverload]
        void WriteRAM(RAMType ram, [ReadOnlyArray] byte[] data, int offset, [ReadOnlyArray] byte[] password);
        
        /// <summary>
        /// String overload of the byte[] password write.
        /// </summary>
        void WriteRAM(RAMType ram, [ReadOnlyArray] byte[] data, int offset, string password);


        /// <summary>
        /// Login to Cryptobox by entering a binary type password.
        /// Login required if Cryptobox contain licenses.
        /// </summary>
        /// <param name="type">Type of login. Admin or user.</param>
        /// <param name="password">binary type password.</param>
        [DefaultOverload]
        void Login(CryptoboxLoginType type, [ReadOnlyArray] byte[] password);

        /// <summary>
        /// String overload of the binary Login.
        /// </summary>
        void Login(CryptoboxLoginType type, string password);

        /// <summary>
        /// Logout from the box after verify Cryptobox is id is exist.
        /// </summary>
        bool Logout();

        /// <summary>
        /// Change password on binary type password for the selected login.
        /// </summary>
        /// <param name="type">Type of login. Admin or user</param>
        /// <param name="oldPassword">Old password binary type</param>
        /// <param name="newPassword">New password binary type</param>
        [DefaultOverload]
        void SetPassword(CryptoboxLoginType type, [ReadOnlyArray] byte[] oldPassword, [ReadOnlyArray] byte[] newPassword);

        /// <summary>
        /// String overload; old and new passwords are given in the same form.
        /// </summary>
        void SetPassword(CryptoboxLoginType type, string oldPassword, string newPassword);

        /// <summary>
        /// Setup license rule. 
        /// </summary>
        /// <param name="ruleAppLic">This is a named type of license restrictions: 
        ///	RULE_APPLIC_DEFAULT    - default rule new application may create new license,
        ///	RULE_APPLIC_IP1LICENSE - restricts number of licenses by 1 for any given IP address,
        ///	RULE_APPLIC_MACADDR_TS1LICENSE - restricts number of licenses to1 for given network card
        ///         and for 30 minutes of application inactivity for other machine,
        ///	RULE_APPLIC_IPADDR_TS1LICENSE  - restricts number of licenses to 1 for any given IP address
        ///         and for 30 minutes of application inactivity from other machines
        /// </param>
        /// <param name="password">binary type password.</param>
        [DefaultOverload]
        void SetAppLicenses(AppLicensesRule ruleAppLic, [ReadOnlyArray] byte[] password);

        /// <summary>
        /// String overload of the binary SetAppLicenses.
        /// </summary>
        void SetAppLicenses(AppLicensesRule ruleAppLic, string password);

        /// <summary>
        /// Return type of rule and maximum number of licenses.
        /// </summary>
        AppLicensesRule GetAppLicenses();

        /// <summary>
        /// Returns the same AppLicensesRule type as GetAppLicenses.
        /// </summary>
        AppLicensesRule CheckAppLicenses();

        /// <summary>
        /// Allow create license lock without license rule-checking
        /// </summary>
        ILicenseLock NonRuleLockLicense();

        /// <summary>
        /// Allow create license lock with license rule-checking
        /// </summary>
        ILicenseLock RuleLockLicense();

        #endregion

        #region Random Number Generation

        /// <summary>
        /// Отдает на верхний уровень несколько случайных байт
        /// длиной от 128 до 65535 seed-байт
        /// </summary>
        byte[] Rand(uint length);

        #endregion

        #region Crypting with Rijndael

        /// <summary>
        /// Set a session typeof a key, that is to be generated after resetting.
        /// </summary>
        /// <param name="key">Key-parameters</param>
        void SetSessionKey(IRijndaelCryptKey key);

        /// <summary>
        /// Save key on a permament area of a memory. The area can be protected with a password.
        /// </summary>
        /// <param name="key">Key parameters</param>
        /// <param name="password">Password of binary data</param>
        [DefaultOverload]
        void SetPrivateKey(IRijndaelCryptKey key, [ReadOnlyArray] byte[] password);

        /// <summary>
        /// String overload of the binary SetPrivateKey.
        /// </summary>
        void SetPrivateKey(IRijndaelCryptKey key, string password);

        /// <summary>
        /// Encrypt data with session Private Key generated during the Reset
        /// </summary>
        /// <param name="data">Data to be encrypted</param>
        /// <returns>Encripting data</returns>
        byte[] CryptSession([ReadOnlyArray] byte[] data);

        /// <summary>
        /// Encript data with a Private Key stored in a permanent area
        /// </summary>
        /// <param name="data">Data to be encripted</param>
        /// <returns>Encripted with a private key data</returns>
        byte[] CryptPrivate([ReadOnlyArray] byte[] data);

        /// <summary>
        /// Encrypt data with a Fixed Key 
        /// </summary>
        /// <param name="data">Data to be encrypted</param>
        /// <returns>Encrypting data</returns>
        byte[] CryptFixed([ReadOnlyArray] byte[] data);
        #endregion

        #region Crypting with RSA

        /// <summary>
        /// Encrypt data with local RSA key-pair
        /// </summary>
        /// <param name="type">Encripting method</param>
        /// <param name="data">Data for encripting</param>
        /// <returns>Encrypted data</returns>
        byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data);

        /// <summary>
        /// Encrypt data with local RSA key-pair
        /// </summary>
        /// <param name="type">Encripting method</param>
        /// <param name="data">Data for encripting</param>
        /// <param name="password">Password for access to private key</param>
        /// <returns>Encrypted data</returns>
        [DefaultOverload]
        byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, [ReadOnlyArray] byte[] password);

        /// <summary>
        /// String overload; the password grants access to the private key.
        /// </summary>
        byte[] RSAEncryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, string password);

        /// <summary>
        /// Decrypt data with local RSA key-pair
        /// </summary>
        /// <param name="type">Decrypting method</param>
        /// <param name="data">Data for decrypting</param>
        /// <returns>Decrypted data</returns>
        byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data);

        /// <summary>
        /// Decrypt data with local RSA key-pair
        /// </summary>
        /// <param name="type">Decrypting method</param>
        /// <param name="data">Data for decrypting</param>
        /// <returns>Decrypted data</returns>
        [DefaultOverload]
        byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, [ReadOnlyArray] byte[] password);

        /// <summary>
        /// String overload of the password-protected RSA decryption.
        /// </summary>
        byte[] RSADecryptInternal(RSAKeyType type, [ReadOnlyArray] byte[] data, string password);

        #endregion

        /// <summary>
        /// Close an active session with Cryptobox. 
        /// Remove all licenses, logout
        /// </summary>
        bool Close();
    }

    /// <summary>
    /// Admin is 0 and User is 1, the reverse of BoxLoginInfo, where UserLogin is 1 and AdminLogin
    /// is 2. Do not cast between the two.
    /// </summary>
    public enum CryptoboxLoginType
    {
        Admin = 0,
        User = 1
    }

    /// <summary>
    /// Chooses the box's built-in RSA pair: the distributor's public key or the client's private
    /// key.
    /// </summary>
    public enum RSAKeyType
    {
        InternalDistrPubl = 1,
        InternalClientPriv = 2
    }

    /// <summary>
    /// Starts at 1; RAM1 is the main memory, RAM2 and RAM3 are extended memory.
    /// </summary>
    public enum RAMType
    {
        RAM1 = 1,
        RAM2 = 2,
        RAM3 = 3
    }

    /// <summary>
    /// The numbers follow the RULE_APPLIC_ order listed for SetAppLicenses: default, one per IP,
    /// one per network card, one per IP with a 30-minute timeout.
    /// </summary>
    public enum LicenseRule
    {
        Default = 0,
        IP1license = 1,
        MacAddrTS1license = 2,
        IPAddrTS1license = 3
    }

    /// <summary>
    /// Pairs the rule with the maximum license count; both are read and written together.
    /// </summary>
    public struct AppLicensesRule
    {
        public int LicensesCount;
        public LicenseRule Rule;
    }
}
