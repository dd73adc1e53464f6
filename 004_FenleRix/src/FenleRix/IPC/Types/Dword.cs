/*
 * Wraps a window-message parameter and reads its low 32 bits and its two 16-bit halves the same
 * way in 32- and 64-bit processes. For any other pointer size, each property returns 0.
 */
using System;

namespace FenleRix.IPC.Types
{
    public class Dword
    {
        private IntPtr _value = IntPtr.Zero;

        public Dword(IntPtr value)
        {
            _value = value;
        }

        public UInt32 Value
        {
            get
            {
                switch(IntPtr.Size)
                {
                    // 32 bit operating system
                    case 4:
                        // The signed 32-bit value is reinterpreted as unsigned, so negative values
                        // keep their bit pattern.
                        return (UInt32)_value.ToInt32();
                    // 64 bit operating system
                    case 8:
                        // In a 64-bit process the upper 32 bits are dropped: 0x123456789 gives
                        // 0x23456789.
                        return (UInt32)(_value.ToInt64() & 0xFFFFFFFF);
                    // unknown type, return 0
                    default:
                        return 0;
                }
            }
        }
        
        public UInt16 LoWord
        {
            get
            {
                switch (IntPtr.Size)
                {
                    // 32 bit operating system
                    case 4:
                        return (UInt16)(_value.ToInt32() & 0xFFFF);
                    // 64 bit operating system
                    case 8:
                        return (UInt16)(_value.ToInt64() & 0xFFFF);
                    // unknown type, return 0
                    default:
                        return 0;
                }
            }
        }

        public UInt16 HiWord
        {
            get
            {
                switch (IntPtr.Size)
                {
                    // 32 bit operating system
                    case 4:
                        return (UInt16)((_value.ToInt32() >> 16) & 0xFFFF);
                    // 64 bit operating system
                    case 8:
                        // Takes bits 16 to 31 on either size, so 0x123456789 gives a high word of
                        // 0x2345 and a low word of 0x6789. Bits above 31 never reach either half.
                        return (UInt16)((_value.ToInt64()>>16) & 0xFFFF);
                    // unknown type, return 0
                    default:
                        return 0;
                }
            }
        }
    }
}
