// Stand-in for the C runtime's start and stop calls, which a mixed-mode Windows DLL makes to start
// and stop its C runtime. These machines have no such runtime: this only keeps whether it was
// started, so that CLicenseManager.minitialize and mterminate can run.
using System;

namespace flex_licensing
{
    internal static partial class NativeMethods
    {
        private static bool crtStarted = false;

        public static int __crt_dll_initialize()
        {
            crtStarted = true;
            return 1;
        }

        public static int __crt_dll_terminate()
        {
            if (!crtStarted)
            {
                throw new InvalidOperationException("The C runtime was not started.");
            }
            crtStarted = false;
            return 1;
        }
    }
}
