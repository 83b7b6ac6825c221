/*
 * Routes request, check and activation calls on a cryptobox to the manager that box reports,
 * casting the box to a session and its manager to the base manager type. Each public method hands
 * off to a private static helper that awaits the manager's read, check or write method and returns
 * its result unchanged.
 */
using System.Threading.Tasks;
using QuareLor.CBIOS;
using QuareLor.RFP;

namespace App.CryptoboxService
{
    internal class RumsManager : IRumsManager
    {
        internal RumsManager()
        {
        }


        public async Task<byte[]> ReceiveRequestAsync(ICryptobox box, string projectGuid, bool flRegenerate, string description)
        {
            return await GetOrRegenerateRequestAsync(box, projectGuid, flRegenerate, description);
        }

        /// <summary>
        /// This overload always asks for regeneration by passing true as the flag.
        /// </summary>
        public async Task<byte[]> ReceiveRequestAsync(ICryptobox box, string projectGuid, string description)
        {
            return await ReceiveRequestAsync(box, projectGuid, true, description);
        }

        private static async Task<byte[]> GetOrRegenerateRequestAsync(ICryptobox box, string projectGuid, bool flRegenerate, string description)
        {
            // Each cast throws if the box is not a session or its manager does not derive from the
            // base manager type.
            var manager = (CryptoboxManagerBase)box.GetCryptoboxManager();
            return await manager.ReadBoxAsync((CryptoboxSession)box, projectGuid, flRegenerate, description);
        }

        public async Task<bool> IsGeneratedRequestAsync(ICryptobox box, string projectGuid)
        {
            return await IsGeneratedRequestCoreAsync(box, projectGuid);
        }

        public async Task ExecuteActivationAsync(ICryptobox box, string projectGuid, byte[] data)
        {
            await ExecuteActivationCoreAsync(box, projectGuid, data);
        }

        private static async Task<bool> IsGeneratedRequestCoreAsync(ICryptobox box, string projectGuid)
        {
            var manager = (CryptoboxManagerBase)box.GetCryptoboxManager();
            return await manager.CheckBoxAsync((CryptoboxSession)box, projectGuid);
        }

        private static async Task ExecuteActivationCoreAsync(ICryptobox box, string projectGuid, byte[] data)
        {
            var manager = (CryptoboxManagerBase)box.GetCryptoboxManager();
            // The activation data is passed on as given, with no check of its length or content
            // here.
            await manager.WriteBoxAsync((CryptoboxSession)box, projectGuid, data);
        }
    }
}
