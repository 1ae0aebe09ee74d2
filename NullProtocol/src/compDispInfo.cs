/*
 * Holds per-stream identification state that ProtDispatcherEx keeps in DispInfo.StateData. It
 * tracks the run of successive CAN frames, whether any frame looked like CAN1, and the chosen
 * ProtocolType. It also raises ProtocolIdGet when told the protocol is known.
 */
using InterfaceLib;
namespace NullProtocol
{
    public class CompDispInfo
    {
        public delegate void ProtocolIdGetEventHandler(object sender, ProtocolIDGetEventArgs e);

        /// <summary>
        /// The number of consecutive frames TryReadCanFrame needs before it fixes the type; because
        /// it is readonly, that number is always three.
        /// </summary>
        private readonly int _successiveSucesssCountMin = 3;
        protected ProtocolType _protType = ProtocolType.PNone;
        public event ProtocolIdGetEventHandler ProtocolIdGet;
        public CompDispInfo()
        {
        }
        public int SuccessiveSucesssCountMin
        {
            get
            {
                return _successiveSucesssCountMin;
            }
        }
        public int SuccessiveCANFrameCount
        {
            get;
            set;
        }
        public ProtocolType ProtType
        {
            get
            {
                return _protType;
            }
            set
            {
                _protType = value;
            }
        }
        private bool _hasProtocolId;

        public bool HasProtocolId
        {
            get { return _hasProtocolId; }
            set { _hasProtocolId = value; }
        }

        private bool _isFirstFrameFetched;

        public bool IsFirstFrameFetched
        {
            get { return _isFirstFrameFetched; }
            set { _isFirstFrameFetched = value; }
        }

        private bool _isCAN1;

        public bool IsCAN1
        {
            get { return _isCAN1; }
            set { _isCAN1 = value; }
        }

        private bool _hasCAN7FAddr;

        public bool HasCAN7EAddr
        {
            get { return _hasCAN7FAddr; }
            set { _hasCAN7FAddr = value; }
        }

        public void OnProtocolIdGet(ProtocolType protType, string protTypeName, string protId)
        {
            // The null check avoids throwing when nothing is subscribed; the sender is this
            // CompDispInfo, not the dispatcher.
            if (ProtocolIdGet != null)
            {
                ProtocolIdGet(this, new ProtocolIDGetEventArgs(protType, protTypeName, protId));
            }
        }
    }
}
