using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.CBIOS;

namespace QuareLor.DO
{
    /// <summary>
    /// A set of data objects under one partition number (the application ID). Connecting it to an
    /// opened box gives each object the box; Save and Load keep the objects' layout in a stream.
    /// </summary>
    internal sealed class DataPartition : IPartition
    {
        private readonly List<IDataObject> objects = new List<IDataObject>();
        private IAppInfo appInfo;

        internal DataPartition()
        {
            // The mask clears the sign bit, so the random ID is always zero or positive.
            AppID = BitConverter.ToInt32(BufferBase.GenerateRandomBytes(4), 0) & int.MaxValue;
        }

        public int AppID { get; private set; }

        public int Ram1 { get { return GetSize(RAMType.RAM1); } }

        public int Ram2 { get { return GetSize(RAMType.RAM2); } }

        public int Ram3 { get { return GetSize(RAMType.RAM3); } }

        public int GetSize(RAMType ram)
        {
            // Before Connect sets appInfo every size reads 0, including Ram1, Ram2 and Ram3.
            return appInfo == null ? 0 : appInfo.GetSize(ram);
        }

        public bool IsConnected { get; private set; }

        public void Add(IDataObject dataobject)
        {
            objects.Add(dataobject);
        }

        public void Connect(ICryptobox box)
        {
            // The cast means only a CryptoboxSession can be connected; any other ICryptobox throws
            // InvalidCastException.
            var session = (CryptoboxSession) box;
            appInfo = session.Owner.QueryRecord(session, AppID, session.BoxIndex);
            // Every object added must be a DataObject, or this loop (and Save) throws
            // InvalidCastException.
            foreach (DataObject dataObject in objects)
            {
                dataObject.Attach(session);
                // Each object is given the whole partition, so it can see the other objects under
                // the same application ID.
                dataObject.SetChildObjects(this);
                dataObject.SetSizeByType();
            }
            IsConnected = true;
        }

        public bool Disconnect()
        {
            foreach (DataObject dataObject in objects)
                dataObject.Detach();
            IsConnected = false;
            return true;
        }

        public void Load(Stream inputStream)
        {
            // Loaded objects are appended to those already held, not put in their place.
            objects.AddRange((List<DataObject>) CreateSerializer().ReadObject(inputStream));
        }

        public void Save(Stream outputStream)
        {
            CreateSerializer().WriteObject(outputStream, objects.Cast<DataObject>().ToList());
        }

        private static DataContractSerializer CreateSerializer()
        {
            // Every concrete DataObject subclass in the assembly is a known type, so subclasses
            // round-trip without KnownType attributes.
            var knownTypes = typeof(DataObject).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(DataObject).IsAssignableFrom(t));
            return new DataContractSerializer(typeof(List<DataObject>), knownTypes);
        }

        public IEnumerator<IDataObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
