/*
 * Wraps Windows CE native calls from coredll.dll and CEDDK.dll for .NET callers. Core creates
 * events, sets or resets them through EventModify, and waits on one or several handles, turning
 * native int and uint results into bool or its Wait enum. Handles from CreateEvent go unchanged
 * into the other Core methods. The static Wait class stalls the calling thread for a number of
 * microseconds, and initUsec calibrates the stall counter used for that.
 */
using System;
using System.Runtime.InteropServices;

namespace Keysight.Explorer.DigitalIF
{
    public sealed class Core
    {
        [DllImport("coredll.dll", EntryPoint = "CreateEvent", SetLastError = true)]
        private static extern IntPtr CECreateEvent(IntPtr lpEventAttributes, int bManualReset, int bInitialState, string lpName);

        [DllImport("coredll.dll", EntryPoint = "EventModify", SetLastError = true)]
        private static extern int CEEventModify(IntPtr hEvent, uint function);
        /// <summary>
        /// Pulse is 1, so Reset is 2 and Set is 3; these numbers are the function codes passed to
        /// EventModify.
        /// </summary>
        private enum EventFlags { Pulse = 1, Reset, Set };

        [DllImport("coredll.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
        private extern static uint CEWaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
        /// <summary>
        /// Inside Core this nested enum hides the namespace-level Wait class, so Wait here means
        /// these return codes.
        /// </summary>
        public enum Wait : uint { Object = 0, Abandoned = 0x00000080, TimeOut = 0x00000102, Failed = 0xFFFFFFFF };

        [DllImport("coredll.dll", EntryPoint = "WaitForMultipleObjects", SetLastError = true)]
        private extern static int CEWaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool fWaitAll, uint dwMilliseconds);


        //--------------------------------------------

        public static IntPtr CreateEvent(bool bManualReset, bool bInitialState, string lpName)
        {
            // Security attributes are always null, and each bool becomes 1 or 0 for the native int
            // parameters.
            return ( CECreateEvent(IntPtr.Zero, Convert.ToInt32(bManualReset), Convert.ToInt32(bInitialState), lpName));
        }

        public static bool ResetEvent(IntPtr hEvent)
        {
            // Any nonzero native result gives true and zero gives false.
            return Convert.ToBoolean(CEEventModify(hEvent, (uint)EventFlags.Reset));
        }

        public static bool SetEvent(IntPtr hEvent)
        {
            return Convert.ToBoolean(CEEventModify(hEvent, (uint)EventFlags.Set));
        }

        public static Wait WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds)
        {
            return (Wait)CEWaitForSingleObject(hHandle, dwMilliseconds);
        }

        public static int WaitForMultipleObjects(System.IntPtr[] Handles, bool WaitForAll, int Timeout)
        {
            // The handle count comes from the array length, and a Timeout of -1 casts to
            // 0xFFFFFFFF.
            return CEWaitForMultipleObjects((uint)Handles.Length, Handles, WaitForAll, (uint)Timeout);
        }
    } 

    public static class Wait
    {
        [DllImport("CEDDK.dll")]
        public static extern void CalibrateStallCounter();

        [DllImport("CEDDK.dll")]
        public static extern void StallExecution(UInt32 usecs);

        public static double perffreq = 0;


        public static void initUsec()
        {
            CalibrateStallCounter();
        }

        public static void waitUsec(long usecs)
        {
            // The unchecked cast keeps only the low 32 bits of usecs.
            UInt32 usec = (UInt32)usecs;
            Wait.StallExecution(usec);
            return;
        }
    }
}
