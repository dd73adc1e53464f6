/*
 * Holds a DFU event as a 16-bit value whose low byte is the state and whose high byte is the event
 * type. One constructor unpacks it from the low word of a wParam, and the other packs it from the
 * two enums, so RawValue has the same layout either way. For example, 0x0203 gives state 3 and
 * event type 2.
 */
using System;

namespace FenleRix.IPC.Types.DFU
{
    public class DFUEvent
    {
        public DFUEvent(IntPtr wParam)
        {
            _rawDFUEvent = new Dword(wParam).LoWord;
            _dfuState = (DFUState)(byte)(_rawDFUEvent & 0xFF);
            _dfuEventType = (DFUEventType)(byte)((_rawDFUEvent>>8) & 0xFF);
        }
        public DFUEvent(DFUState dfuState, DFUEventType dfuEventType)
        {
            _dfuState = dfuState;
            _dfuEventType = dfuEventType;
            _rawDFUEvent = (byte)_dfuState;
            _rawDFUEvent |= (UInt16)((byte)_dfuEventType<<8);
        }

        public DFUState DFUState
        {
            get
            {
                return _dfuState;
            }
        }

        public DFUEventType DFUEventType
        {
            get
            {
                return _dfuEventType;
            }
        }

        public UInt16 RawValue
        {
            get
            {
                return _rawDFUEvent;
            }
        }

        private UInt16 _rawDFUEvent;

        private DFUState _dfuState;

        private DFUEventType _dfuEventType;
    }


}
