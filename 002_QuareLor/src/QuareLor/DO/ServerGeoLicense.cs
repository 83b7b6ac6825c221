/*
 * Server-side geo license that reads its data as fixed records. Get reads a TextRecord at index 1
 * and copies its three values into latitude, longitude and error radius. GetStatus reads a
 * MixedRecord at index 0 and turns Word into a Unix-seconds timestamp and its two bytes into the
 * binding status and a need-to-bind flag. Bind calls the parameterless Set, while Set(GeoData) is
 * not supported.
 */
using System.Runtime.Serialization;
using App.CryptoboxService;
using QuareLor.CBIOS;

namespace QuareLor.DO
{
    [DataContract]
    class ServerGeoLicense: ServerDataObject, IGeoLicense
    {
        internal ServerGeoLicense(): base((DOType) ResourceData.GetInt(39), ResourceData.GetInt(42)) { }

        // A Crypto twin is numbered as the other Crypto objects are, so it never shares the plain one's state.
        protected ServerGeoLicense(DOType type): base(type, 0x100 + (int) type) { }

        public void Set(GeoData geoData)
        {
            throw NotSupportedErrors.Create();
        }

        public GeoData Get(int millisecondsTimeout)
        {
            GeoData result = new GeoData();
            // Record 1 carries the position, and the null argument is passed as the password.
            var rawData = ReadStruct<TextRecord>(1, null);

            result.errorRadius = rawData.ValueC;
            result.longitude   = rawData.ValueB;
            result.latitude    = rawData.ValueA;

            return result;
        }

        public GeoStatusData GetStatus()
        {
            GeoStatusData result = new GeoStatusData();
            var rawData = ReadStruct<MixedRecord>(0, null);

            var timestamp = System.DateTimeOffset.FromUnixTimeSeconds((int) rawData.Word);

            result.status       = (BindingStatus) rawData.ByteA;
            // Any nonzero ByteB counts as needing a bind.
            result.isNeedToBind = rawData.ByteB > 0;
            result.timestamp    = timestamp;

            return result;
        }

        public void Bind()
        {
            Set();
        }

    }

}
