/*
 * Decodes a 16-bit device descriptor. Bit 15 is the connection flag, bits 8 to 11 the connection
 * type, bits 12 to 14 the pairing method and the low byte the device type. For example, 0x8201
 * reads as connected, connection type 2, device type 1.
 */
using System;

namespace FenleRix.IPC.Types
{
    public class DeviceInfo
    {
        public DeviceInfo(UInt16 raw)
        {
            _rawValue = raw;
        }
        public bool ConnectionStatus
        {
            get
            {
                return (_rawValue & 0x8000) > 0 ? true : false;
            }
        }
        public ConnectionType ConnectionType
        {
            get 
            {
                byte c = (byte)((_rawValue & 0xF00) >> 8);
                return (ConnectionType)(c);
            }
        }
        public PairingMethodType PairingMethodType
        {
            get 
            {
                // The pairing bits are read only for Unifying connections. Any other connection
                // type reports Unifying as its pairing method.
                if (ConnectionType == ConnectionType.Unifying)
                {
                    byte p = (byte)((_rawValue & 0x7000) >> 12);
                    return (PairingMethodType)(p);
                }
                else
                {
                    return PairingMethodType.Unifying;
                }
            }

        }

        public DeviceType DeviceType
        {
            get 
            {
                return (DeviceType)(byte)(_rawValue & 0xFF);
            }
        }
        private UInt16 _rawValue;

    }
}
