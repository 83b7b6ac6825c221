/*
 * Client-side geo license object on which nothing works: the constructor, Set, GetStatus, Bind and
 * ApplyOperationWithTime throw the NotSupportedErrors exception, and Get throws a NotSupportedGeo
 * exception carrying a message from StringTable.
 */
using System.Runtime.Serialization;
using App.CryptoboxService;

namespace QuareLor.DO
{
    [DataContract]
    class ClientGeoLicense: ClientDataObject, IGeoLicense
    {
        /// <summary>
        /// The base constructor still runs with the ResourceData type and size codes and false
        /// before this body throws, so no instance is ever returned.
        /// </summary>
        internal ClientGeoLicense(): base((DOType) ResourceData.GetInt(31), ResourceData.GetInt(42), false)
        {

            throw NotSupportedErrors.Create();
        }

        public void Set(GeoData geoData)
        {
            throw NotSupportedErrors.Create();
        }

        public GeoData Get(int millisecondsTimeout)
        {
            throw NotSupportedGeo.Create(StringTable.GetString(18702));
        }

        public GeoStatusData GetStatus()
        {
            throw NotSupportedErrors.Create();
        }

        public void Bind()
        {
            throw NotSupportedErrors.Create();
        }

        protected override void ApplyOperationWithTime(DOOperationType methodId, byte[] operand, byte[] password, System.Lazy<System.DateTimeOffset> timestamp)
        {
            throw NotSupportedErrors.Create();
        }
    }

}
