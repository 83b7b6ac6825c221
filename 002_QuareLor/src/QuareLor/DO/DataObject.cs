/*
 * Holds the placement and identity of one data object in a box: its RAM bank, byte offset, type,
 * the number returned by GetSize, and its session link once attached. Layout properties can change
 * only before Attach; after that, RequireNoBoxHandle rejects every setter, including a second
 * Attach. Type, offset, RAM bank and current value are serialized through DataContract, while the
 * box link, child objects and maximum are not. SetSizeByType picks a size for the type and passes
 * it to ValidateWrite, which subclasses override to register the object with the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    internal abstract class DataObject : IDataObject
    {
        [DataMember]
        private int _offset;

        [DataMember]
        private CBIOS.RAMType _ram;

        /// <summary>
        /// Set once by Attach and never cleared; Detach only marks it as no longer alive.
        /// </summary>
        private BoxLink _boxHandle;

        internal readonly bool isServerObject;

        [DataMember]
        private int _currentValue;

        private int _maxValue;

        private DataPartition _childObjects;

        protected DataObject(DOType type, int dataObject, bool isServerDataObject = false)
        {
            Type = type;
            // New objects start in RAM1 until Ram is set, which has to happen before Attach.
            _ram = CBIOS.RAMType.RAM1;

            // GetSize returns this number, and server objects pass it on every box call.
            CurrentValue = dataObject;
            isServerObject = isServerDataObject;
        }

        /// <summary>
        /// The type of this <see cref="DataObject"/>.
        /// </summary>
        [DataMember]
        public DOType Type { get; private set; }

        public int Offset
        {
            get
            {
                return _offset;
            }

            set
            {
                RequireNoBoxHandle();
                // Zero is allowed; only negative offsets are rejected.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(StringLookup.GetString(19077));
                _offset = value;
            }
        }

        public CBIOS.RAMType Ram
        {
            get
            {
                return _ram;
            }

            set
            {
                RequireNoBoxHandle();
                _ram = value;
            }
        }

        protected BoxLink BoxHandle
        {
            get
            {
                return _boxHandle;
            }

            set
            {
                RequireNoBoxHandle();
                _boxHandle = value;
            }
        }

        private bool IsAlive
        {
            get
            {
                // An object that was never attached counts as not alive.
                return BoxHandle != null ? BoxHandle.IsAlive : false;
            }
        }

        internal void Attach(CryptoboxSession session)
        {
            // A second Attach throws through the BoxHandle setter, because a handle is already
            // present.
            BoxHandle = new BoxLink(session);
        }

        internal void Detach()
        {
            // The handle is kept rather than cleared, so a detached object can be neither
            // reattached nor moved.
            if (BoxHandle != null)
                BoxHandle.IsAlive = false;
        }

        protected void RequireNoBoxHandle()
        {
            if (BoxHandle != null)
                throw new InvalidOperationException(StringLookup.GetString(19086));
        }

        protected int CurrentValue
        {
            get
            {
                return _currentValue;
            }

            private set
            {
                _currentValue = value;
            }
        }

        protected int MaxValue
        {
            get
            {
                return _maxValue;
            }

            private set
            {
                _maxValue = value;
            }
        }

        /// <summary>
        /// Virtual so subclasses can report a different size; the base returns the constructor's
        /// number unchanged.
        /// </summary>
        internal virtual int GetSize()
        {
            return CurrentValue;
        }

        protected DataPartition ChildObjects
        {
            get
            {
                return _childObjects;
            }

            private set
            {
                _childObjects = value;
            }
        }

        internal void SetChildObjects(DataPartition childObjects)
        {
            ChildObjects = childObjects;
            // MaxValue is one more than the number of children: three children give 4.
            MaxValue = childObjects.Count() + 1;
        }

        internal virtual void SetSizeByType()
        {
            int size;
            // Types that share a case share a size, such as ClientBinding and ServerBinding; any
            // type not listed throws with its name appended to the message.
            switch (Type)
            {
                case DOType.ExpirationDateAndTime:
                    size = ResourceData.GetInt(4);
                    break;

                case DOType.ExpirationDateRelative:
                case DOType.NumberOfDays:
                    size = ResourceData.GetInt(2);
                    break;

                case DOType.TimeAllowed:
                    size = ResourceData.GetInt(7);
                    break;

                case DOType.Counter:
                    size = ResourceData.GetInt(13);
                    break;

                case DOType.Memory:
                    size = ResourceData.GetInt(14);
                    break;

                case DOType.PasswordHash:
                    size = ResourceData.GetInt(15);
                    break;

                case DOType.NetLicense:
                    size = ResourceData.GetInt(16);
                    break;

                case DOType.ClientBinding:
                case DOType.ServerBinding:
                    size = ResourceData.GetInt(17);
                    break;

                case DOType.ClientGeoLicense:
                case DOType.ServerGeoLicense:
                    size = ResourceData.GetInt(18);
                    break;

                case DOType.CryptoExpirationDateTime:
                    size = ResourceData.GetInt(19);
                    break;

                case DOType.CryptoExpirationDateRelative:
                case DOType.CryptoNumberOfDays:
                    size = ResourceData.GetInt(20);
                    break;

                case DOType.CryptoTimeAllowed:
                    size = ResourceData.GetInt(21);
                    break;

                case DOType.CryptoCounter:
                    size = ResourceData.GetInt(22);
                    break;

                case DOType.CryptoPasswordHash:
                    size = ResourceData.GetInt(23);
                    break;

                case DOType.CryptoClientBinding:
                case DOType.CryptoServerBinding:
                    size = ResourceData.GetInt(24);
                    break;

                case DOType.CryptoClientGeoLicense:
                case DOType.CryptoServerGeoLicense:
                    size = ResourceData.GetInt(25);
                    break;

                default:
                    throw new InvalidOperationException(string.Concat(StringLookup.GetString(19111), Type.ToString()));
            }

            // The chosen size is passed in the parameter named internalType.
            ValidateWrite(size);
        }

        protected virtual void ValidateWrite(int internalType)
        {
            // The base check only requires an attached box; ServerDataObject also writes the
            // object's layout to the box.
            RequireBoxHandle();
        }

        internal virtual bool CheckRemoteStatus()
        {
            // Objects with no remote side always report success.
            return true;
        }

        protected void RequireBoxHandle()
        {
            if (BoxHandle == null)
                throw new InvalidOperationException(StringLookup.GetString(19158));
        }
    }
}
