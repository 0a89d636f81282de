// Stand-in for the CPUID SDK's wrapper. The real wrapper drives the native, Windows-only
// cpuidsdk.dll, which reads the hardware and is not served by any registry. This stand-in keeps
// only the members that Program calls: Init looks for the library file as the real call would,
// and there is no hardware data to read or refresh.
using System;
using System.IO;

namespace CPUInfos
{
    public class CPUIDSDK
    {
        public void CreateInstance()
        {
        }

        public bool Init(string dllPath, string dllName, uint flags, ref int errorCode, ref int extendedErrorCode)
        {
            string library = dllPath + dllName;
            if (!File.Exists(library))
                throw new DllNotFoundException("Unable to load DLL '" + library + "'");
            errorCode = 0;
            extendedErrorCode = 0;
            return true;
        }

        public void GetDllVersion(ref int version)
        {
            version = 0;
        }

        public void RefreshInformation()
        {
        }
    }
}
