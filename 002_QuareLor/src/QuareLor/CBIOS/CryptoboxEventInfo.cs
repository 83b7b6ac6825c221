/*
 * Event arguments that carry a cryptobox event type and a numeric id. Both values have public
 * setters, so they can be filled in after construction, and neither is validated.
 */
using System;
using App.CryptoboxService;

namespace QuareLor.CBIOS
{
    public sealed class CryptoboxEventInfo : EventArgs
    {
        private CryptoboxEventType _type;
        private int _id;

        public CryptoboxEventType EventType
        {
            get { return _type; }
            set { _type = value; }
        }
        public int EventId
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
