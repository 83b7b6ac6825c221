/*
 * Groups IDataObject items under an application: objects are added and enumerated, tied to a box
 * by Connect, and loaded or saved through streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuareLor.CBIOS;

namespace QuareLor.DO
{
    public interface IPartition : IAppInfo, IEnumerable<IDataObject>, IDisposable
    {
        bool IsConnected { get; }

        void Add(IDataObject dataobject);

        void Connect(ICryptobox box);

        bool Disconnect();

        void Load(Stream inputStream);

        void Save(Stream outputStream);
    }
}
