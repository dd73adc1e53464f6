/*
 * Interprets a DFU message's lParam according to the state of its paired DFUEvent. Each property
 * returns its field only in the states where that field is defined, and null or 0 otherwise. The
 * parameter is kept as a Dword so its 32-bit value and 16-bit halves read the same on either
 * pointer size.
 */
using System;

namespace FenleRix.IPC.Types.DFU
{
    public class DFUParameter
    {
        public DFUParameter(DFUEvent dfuEvent, IntPtr lParam)
        {
            _dfuEvent = dfuEvent;
            _rawParameter = new Dword(lParam);
        }

        // used to instanceiate ButtonClickEvents 
        public DFUParameter(DFUEvent dfuEvent, UInt32 deviceId, ButtonClickEvent buttonClickEvent)
        {
            _dfuEvent = dfuEvent;
            // Puts the device id in the low bits and the button event byte in bits 16 to 23: id 5
            // with event 2 gives 0x00020005.
            UInt32 lParam = deviceId;
            lParam |= ((UInt32)((byte)(buttonClickEvent))) << 16;
            _rawParameter = new Dword((IntPtr)lParam);
        }

        public UInt32 RawValue
        {
            get
            {
                return _rawParameter.Value;
            }
        }
        /// <summary>
        /// Only the listed states carry a device id, taken from the low word. Every other state
        /// returns 0, so a result of 0 can also mean that no id is present.
        /// </summary>
        public UInt32 DeviceId
        {
            get
            {
                switch (_dfuEvent.DFUState)
                {
                    case DFUState.DFU_WELCOME_PAGE_STEP0:
                    case DFUState.DFU_PREREQ_IS_DEVICE_PAIRED_STEP1_WAITING:
                    case DFUState.DFU_PREREQ_IS_DEVICE_ACTIVE_STEP2_WAITING:
                    case DFUState.DFU_ENTER_DFU_MODE_STEP4_WAITING:
                        // wParam has device ID
                    case DFUState.DFU_ABORT_INTERNAL_ERROR:
                    case DFUState.DFU_ABORT_LOW_BATTERY_ERROR:
                    case DFUState.DFU_ABORT_FW_VERSION_UPTO_DATE:
                    case DFUState.DFU_SUCCESS:
                        return _rawParameter.LoWord;
                    default:
                        // wParam has button event
                        // lParam has device ID
                        return 0;
                }
            }
        }
        public DFUStatus? DFUStatus
        {
            get
            {
                switch(_dfuEvent.DFUState)
                {
                    case DFUState.DFU_PACKET_STEP5_RESPONSE_WAITING:
                        // The status is the top byte and the packet number is the low 24 bits of
                        // the same value: 0x12000040 gives status 0x12 and packet 64.
                        return (DFUStatus)(0xFF & ((_rawParameter.Value & 0xFF000000) >> 24));
                    default:
                        return null;
                }
            }
        }
        public Int32? MaximumPacketNumber
        {
            get
            {
                switch (_dfuEvent.DFUState)
                {
                    case DFUState.DFU_SEND_FIRST_DFU_PACKET_STEP5:
                        // When the first packet is sent, the low 24 bits hold the packet count and
                        // the upper byte is ignored.
                        return (Int32)(_rawParameter.Value & 0xFFFFFF);
                    default:
                        return null;
                }
            }
        }

        public Int32? PacketNumber
        {
            get
            {
                switch (_dfuEvent.DFUState)
                {
                    case DFUState.DFU_PACKET_STEP5_RESPONSE_WAITING:
                        return (Int32)(_rawParameter.Value & 0xFFFFFF);
                    default:
                        return null;
                }
            }
        }

        private DFUEvent _dfuEvent;
        private Dword _rawParameter;
    }

}
