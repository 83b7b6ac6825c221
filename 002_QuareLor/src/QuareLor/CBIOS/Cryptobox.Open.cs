using App.CryptoboxService;
using QuareLor.Network;

namespace QuareLor.CBIOS
{
    /// <summary>
    /// Opens a box of a connected network manager by its 8-character name.
    /// </summary>
    internal static class Cryptobox
    {
        /// <summary>
        /// A blank name opens the first box the manager finds.
        /// </summary>
        internal static ICryptobox Open(INetworkCBManager cbm, string name8, int appID)
        {
            var manager = (CryptoboxManagerBase)cbm;
            foreach (var box in cbm.ScanBoxes())
            {
                if (string.IsNullOrWhiteSpace(name8) || manager.ReadName((BoxInfo)box) == name8)
                    return box.Open(appID);
            }
            throw new QuareLorException("no box named '" + name8.Trim() + "'");
        }
    }
}
