/*
 * Enums naming where a license code is stored; Custom shares 1 with Machine, so they compare
 * equal.
 */
namespace Lorvirix.Platform
{
    internal enum LicenseCodeStorage
    {
        None,
        File,
        Registry,
        Assembly,
        IsolatedStorage
    }

    internal enum LicenseCodeStorageMechanism : int
    {
        Default,
        Machine,
        Software,
        Custom = Machine,
    }
}
