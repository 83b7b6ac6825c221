using System.Threading.Tasks;
using QuareLor;
using QuareLor.CBIOS;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace QuareLor.RFP
{
    /// <summary>
    /// Interface for operation with remote firmware programming
    /// All methods are asynchronous.
    /// </summary>
    public interface IRumsManager
    {
        /// <summary>
        /// Check for the request generated
        /// </summary>
        Task<bool> IsGeneratedRequestAsync(ICryptobox box, string projectGuid);


        /// <summary>
        /// Receives the file of the request
        /// </summary>
        Task<byte[]> ReceiveRequestAsync(ICryptobox box, string projectGuid, string description);


        /// <summary>
        /// Receives the file of the request
        /// </summary>
        Task<byte[]> ReceiveRequestAsync(ICryptobox box, string projectGuid, bool flRegenerate, string description);

        
        /// <summary>
        /// Fill in cryptobox file of the activation
        /// Execution activation command if execution permitted
        /// </summary>
        Task ExecuteActivationAsync(ICryptobox box, string projectGuid, [ReadOnlyArray] byte[] data);

    }
}
