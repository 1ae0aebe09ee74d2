/*
 * Identifies the CAN protocol variant on a byte stream, then stops. While the shared DispInfo's
 * ProtocolID is still "NullProtocol", IsProcessing accepts data and ThreadPoolCallbackInternal
 * calls TryReadFrame. TryReadFrameInternal hands the inner buffer to TryReadCanFrame, which counts
 * successive CAN frames in the CompDispInfo held in StateData. After enough frames in a row, it
 * records PCan1 or PCan2 and sets ProtocolID to "*". The callback then raises ExProtocolIdGet and
 * clears IsContinuing. ResetDispInfo puts the shared DispInfo back into the unidentified state.
 */
using System.Threading;

using InterfaceLib;

using PCan = InterfaceLib.CANFrameHelper;

namespace NullProtocol
{
    /// <summary>
    /// PCan is 0, so PCan1, PCan2 and P7e7e are 1, 2 and 3; PNone is pinned at 9 and is the
    /// starting ProtType of a CompDispInfo.
    /// </summary>
    public enum ProtocolType
    {
        PCan = 0,
        PCan1,
        PCan2,
        P7e7e,
        PNone = 9
    }

    public class ProtDispatcherEx : ProtocolBase
    {
        private string _nullProtocolId;
        protected string ProtTypeConvertToString(ProtocolType protType)
        {
            string ret = string.Empty;
            // All three CAN values map to "CAN" and P7e7e maps to "P7E"; any other value, such as
            // PNone, returns string.Empty.
            switch (protType)
            {
                case ProtocolType.PCan:
                case ProtocolType.PCan1:
                case ProtocolType.PCan2:
                    ret = "CAN";
                    break;
                case ProtocolType.P7e7e:
                    ret = "P7E";
                    break;
            }
            return ret;
        }
        protected override void Dispatch(byte[] framedData)
        {
            // With no NextReceiver set, the framed data is dropped.
            if (NextReceiver != null)
            {
                NextReceiver.Recv(framedData);
            }
        }
        public ProtDispatcherEx()
        {
            _nullProtocolId = "NullProtocol";
            // The CompDispInfo created here is the shared state that the event accessors and
            // ResetDispInfo cast StateData back to.
            _dispInfo.StateData = new CompDispInfo();
            _dispInfo.ProtocolID = "NullProtocol";
            _dispInfo.FrameFunctionInternal = PCan.ReadCANFrame;
            _dispInfo.ThreadFunc = new ParameterizedThreadStart(ThreadPoolCallbackInternal);
        }

        protected void RaiseProtocolIdGetEvent(
            DispInfo dispInfo,
            string protId)
        {

            // The as cast means a StateData of another type raises nothing instead of throwing.
            var compDispInfo = dispInfo.StateData as CompDispInfo;
            if (compDispInfo != null)
            {
                string protTypeName = ProtTypeConvertToString(compDispInfo.ProtType);
                compDispInfo.OnProtocolIdGet(compDispInfo.ProtType, protTypeName, protId);
            }
        }

        public event CompDispInfo.ProtocolIdGetEventHandler ExProtocolIdGet
        {
            // Subscriptions are forwarded to the CompDispInfo in _dispInfo.StateData, so handlers
            // fire from CompDispInfo.OnProtocolIdGet.
            add
            {
                ((CompDispInfo)_dispInfo.StateData).ProtocolIdGet += value;
            }
            remove
            {
                ((CompDispInfo)_dispInfo.StateData).ProtocolIdGet -= value;
            }
        }
        /// <summary>
        /// Only ProtocolID, IsContinuing, HasProtocolId, the inner buffer and the queue are reset;
        /// SuccessiveCANFrameCount, IsCAN1 and ProtType keep their values.
        /// </summary>
        public void ResetDispInfo()
        {
            _dispInfo.ProtocolID = "NullProtocol";
            _dispInfo.IsContinuing = true;
            ((CompDispInfo)_dispInfo.StateData).HasProtocolId = false;
            _dispInfo.InnerBuffer.Length = 0;
            byte[] item;
            // The loop drains the queue, discarding each pending item.
            while (_dispInfo.RecvQueue.TryDequeue(out item))
            {
            }
        }
        protected override bool IsProcessing(byte[] data)
        {
            // This returns false once identification has replaced "NullProtocol" with "*", so
            // later data is no longer taken here.
            if (((data != null)) &&
                (_dispInfo.ProtocolID == "NullProtocol"))
            {
                return true;
            }
            return false;
        }
        protected override void ThreadPoolCallbackInternal(object stateInfo)
        {
            DispInfo dispInfo = stateInfo as DispInfo;
            // If the protocol is already known on entry, nothing is read and IsContinuing is
            // cleared.
            if (dispInfo.ProtocolID == _nullProtocolId)
            {
                TryReadFrame(dispInfo);
                dispInfo.IsContinuing = true;
                // A ProtocolID changed by the read marks the moment of identification; the event
                // fires once here with the new ID, and continuing stops.
                if (dispInfo.ProtocolID != _nullProtocolId)
                {
                    RaiseProtocolIdGetEvent(dispInfo,
                        dispInfo.ProtocolID);

                    dispInfo.IsContinuing = false;
                    return;
                }
            }
            else
            {
                dispInfo.IsContinuing = false;
                return;
            }
        }
        private void TryReadCanFrame(CompDispInfo compDispInfo, ByteBuffer bytebuf, DispInfo.FrameFunction frameFunc)
        {
            byte[] framedData = null;
            // The reader gets PCan.CanFrameMinLength as its minimum length; a result of 0 is
            // treated as a frame read into framedData, and 1 as a break in the run.
            var result = frameFunc(bytebuf, PCan.CanFrameMinLength, out framedData);
            switch (result)
            {
                case 0:
                    // Once HasProtocolId is set, ProtType is PCan1 or PCan2 and never PCan, so
                    // later frames skip this block.
                    if ((!compDispInfo.HasProtocolId) || (compDispInfo.ProtType == ProtocolType.PCan))
                    {
                        if (!compDispInfo.IsFirstFrameFetched)
                        {
                            compDispInfo.IsFirstFrameFetched = true;
                        }
                        if (compDispInfo.IsFirstFrameFetched)
                        {
                            compDispInfo.SuccessiveCANFrameCount++;
                        }
                        // IsCAN1 stays set for the rest of the run once any frame matches the flag
                        // byte or has 127 or 0 at Can2AddrPos.
                        if ((framedData[PCan.CanFuncCodePos] == PCan.Can1FlagByte) ||
                            (framedData[PCan.Can2AddrPos] == 127) ||
                            (framedData[PCan.Can2AddrPos] == 0))
                        {
                            compDispInfo.IsCAN1 = true;
                        }
                        // With a minimum of 3, three result-0 frames in a row give counts 1, 2 and
                        // 3, and identification happens on the third.
                        if (compDispInfo.SuccessiveCANFrameCount >= compDispInfo.SuccessiveSucesssCountMin)
                        {
                            compDispInfo.HasProtocolId = true;
                            if (compDispInfo.IsCAN1)
                            {
                                compDispInfo.ProtType = ProtocolType.PCan1;
                            }
                            else
                            {
                                compDispInfo.ProtType = ProtocolType.PCan2;
                            }
                            // This writes the dispatcher's own _dispInfo, not the compDispInfo
                            // parameter's owner.
                            _dispInfo.ProtocolID = "*";
                        }
                    }
                    break;
                // Any result of 1 restarts counting, so 0, 0, 1, 0 leaves the count at 1.
                case 1:
                    compDispInfo.IsFirstFrameFetched = false;
                    compDispInfo.SuccessiveCANFrameCount = 0;
                    compDispInfo.IsCAN1 = false;
                    break;
                default:
                    break;
            }
        }
        protected void TryRead7EFrame(CompDispInfo compDispInfo, ByteBuffer bytebuf)
        {
            return;
        }

        protected override void TryReadFrameInternal(DispInfo dispInfo)
        {
            CompDispInfo compDispInfo = dispInfo.StateData as CompDispInfo;
            if (compDispInfo == null)
            {
                return;
            }
            TryReadCanFrame(compDispInfo, new ByteBuffer(dispInfo.InnerBuffer),
                PCan.ReadCANFrame);
            return;
        }
    }
}
