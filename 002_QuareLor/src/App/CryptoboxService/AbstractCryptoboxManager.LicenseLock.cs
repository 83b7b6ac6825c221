/*
 * Wraps an open CryptoboxSession as a license lock that can be released once. Unlock passes the
 * held session to external helpers and then drops it, and both Dispose methods forward to further
 * helpers.
 */
#region Using Directives

using System;
using QuareLor.CBIOS;
using QuareLor;


#endregion

namespace App.CryptoboxService
{
    internal class BoxLicenseLock : ILicenseLock, System.IDisposable
    {
        internal BoxLicenseLock(CryptoboxSession lockedBox)
        {
            this.LockedBox = lockedBox;
        }

        /// <summary>
        /// With no session held, including after an earlier successful unlock, this returns the
        /// ResourceData.GetInt(1) comparison. Otherwise LockedBox is cleared only if both helper
        /// calls complete, and any exception makes the result the GetInt(0) comparison instead.
        /// </summary>
        public bool Unlock()
        {
            CryptoboxSession lockedBox = this.LockedBox;
            if (lockedBox == null)
            {
                return ResourceData.GetInt(1) != 0;
            }
            bool result = ResourceData.GetInt(1) != 0;
            try
            {
                InstanceHolder126.coz(InstanceHolder025.chf(this.LockedBox), this.LockedBox);
                this.LockedBox = null;
            }
            catch
            {
                result = ResourceData.GetInt(0) != 0;
            }
            return result;
        }

        public void Dispose()
        {
            InstanceHolder127.cpb(this, ResourceData.GetInt(1) != 0);
            InstanceHolder058.cjt(this);
        }

        protected internal virtual void Dispose(bool disposing)
        {
            InstanceHolder128.cpd(this);
        }

        private CryptoboxSession lockedBox;

        internal CryptoboxSession LockedBox
        {
            get
            {
                return lockedBox;
            }
            private set
            {
                lockedBox = value;
            }
        }
    }
}
