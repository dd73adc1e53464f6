/*
 * Builds a firmware version from message parameters or explicit parts and renders it as
 * zero-padded lowercase hex in version.revision.build order. The first constructor takes the
 * revision from wParam's high word, and the version and build from lParam's high and low words.
 * For example, version 1, revision 2 and build 0x1A render as 001.002.0001a.
 */
using System;

namespace FenleRix.IPC.Types
{
    public class FirmwareVersion
    {
        public FirmwareVersion(IntPtr wParam, IntPtr lParam)
        {
            Dword version = new Dword(wParam);
            _fwRevision = version.HiWord;
            version = new Dword(lParam);
            _fwVersion = version.HiWord;
            _fwBuild = version.LoWord;
        }
        public FirmwareVersion(UInt16 fwRevision, IntPtr lParam)
        {
            _fwRevision = fwRevision;
            Dword version = new Dword(lParam);
            _fwVersion = version.HiWord;
            _fwBuild = version.LoWord;
        }
        public FirmwareVersion(UInt16 fwVersion, UInt16 fwRevision, UInt16 fwBuild)
        {
            _fwRevision = fwRevision;
            _fwBuild = fwBuild;
            _fwVersion = fwVersion;
        }

    
        public string Value
        {
            get
            {
                return String.Format("{0:x3}.{1:x3}.{2:x5}", _fwVersion, _fwRevision, _fwBuild);
            }
        }
        private UInt16 _fwVersion;
        private UInt16 _fwRevision;
        private UInt16 _fwBuild;
    }
}
