/*
 * A disposable lock object whose Unlock method returns a bool.
 */
using System;

namespace QuareLor.CBIOS
{
    public interface ILicenseLock : IDisposable
    {
        bool Unlock();
    }

}
