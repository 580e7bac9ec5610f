using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Keysight.Explorer.DigitalIF {
    public class PortLocal : Port, IPort, System.IDisposable {
        #region Private Members
        // Device capabilities
        private const uint UPLINK_LANES_RTSA = 7;
        private const uint DOWNLINK_LANES_RTSA = 1;

        // Capture memory index registers
        private const uint CAPTURE_READ_INDEX_REGISTER = 0x30;
        private const uint CAPTURE_WRITE_INDEX_REGISTER = 0x2C;

        //Driver interface object
        private DriverWrapper m_Driver;

        //Thread to run event threading
        private System.Threading.Thread m_eventThread;

        //Dispose flag
        private bool disposed = false;
        private OpenNETCF.Threading.EventWaitHandle m_WaitDoneEvent;

        // Register access logger
        private RegisterAccessLogger m_logger;

        // Capture memory buffer
        private IntPtr m_CaptureMemoryStartAddress;
        private UInt32 m_CaptureMemorySizeInBytes;

        // Interrupt event handles
        private IntPtr[] m_waitEvents = new IntPtr[32];
        #endregion

        #region Properties
        //Returns a stream object that can be used to read capture memory
        public System.IO.Stream CaptureMemoryStream { get; private set; }
        #endregion

        #region Constructor
        public PortLocal() : this("DIF1_EVENT") { }

        public PortLocal(string eventNamePrefix) {
            // Create helper objects
            m_logger = new RegisterAccessLogger(false);
            m_Driver = new DriverWrapper();

            // Prepare interrupt support with the driver
            for (int i = 0; i < m_waitEvents.Length; i++ ) {
                string eventName = string.Format("{0}{1}", eventNamePrefix, i);
                // Auto-reset events are named prefix plus bit number, e.g. "DIF1_EVENT0" to
                // "DIF1_EVENT31"; index i matches interrupt bit i in ClearEvents and EventMain.
                m_waitEvents[i] = Core.CreateEvent(false, false, eventName);
                Core.ResetEvent(m_waitEvents[i]);
            }

            // Prepare synchronous waiting
            m_WaitDoneEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);

            //Spawn Event monitoring thread
            m_eventThread = new System.Threading.Thread(EventMain);
            m_eventThread.Priority = System.Threading.ThreadPriority.AboveNormal;
            m_eventThread.Name = "EventMonitor";
            // The thread starts before Connect, so it already waits on the events while the driver
            // is still closed.
            m_eventThread.Start();
        }

        public static void StartupInit() {
            // Prepare interrupt support with the driver
            DriverWrapper drv = new DriverWrapper();
            if( drv.Open(DIF_DRIVER_NAME) ) {
                // reset lane configuration - prevents the FPGA from ever hanging the 
                // AXI clock if DIF3 driver was loaded in a bad state.
                drv.EnableLanes(0, 0);
                drv.Close();
            }
        }

        #endregion

        #region Capture Memory
        // Current read pointer - virtual address
        public IntPtr GetCaptureMemoryPointer() {
            // Get the read pointer
            int readIndex = ReadRegister(CAPTURE_READ_INDEX_REGISTER);

            // Get the write pointer
            int writeIndex = ReadRegister(CAPTURE_WRITE_INDEX_REGISTER);

            // Adjust read pointer to be 'captured'
            if (writeIndex < 0) {
                // A negative write index counts 8-byte units to step back, e.g. write index -4
                // moves read index back 32 bytes; if that goes below 0 it wraps by the capture
                // size.
                readIndex -= -writeIndex*8;
                if (readIndex < 0) {
                    readIndex += (int) m_CaptureMemorySizeInBytes;
                }
            }

            // Uses ToInt64, so the address arithmetic is 64-bit.
            return (IntPtr)(m_CaptureMemoryStartAddress.ToInt64() + readIndex);
        }
        #endregion

        #region Dispose
        public void Dispose() {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Check to see if Dispose has already been called.
            if (!this.disposed) {
                // If disposing equals true, dispose all managed resources.
                if (disposing) {
                    // Dispose managed resources.

                    //Dispose CaptureMemoryStream
                    if (this.CaptureMemoryStream != null) {
                        this.CaptureMemoryStream.Dispose();
                    }

                    //Stop event thread
                    m_closing = true;
                    // Setting event 0 wakes the monitor's WaitForMultipleObjects so it sees
                    // m_closing and ends.
                    Core.SetEvent(m_waitEvents[0]);
                    m_eventThread.Join();

                    // Close driver
                    m_Driver.Dispose();

                    m_WaitDoneEvent.Close();
                }

                // Note disposing has been done.
                disposed = true;

            }
        }
        #endregion

        #region Register Read/Write
        public override int ReadRegister(uint address) {
            int value = m_Driver.ReadRegister(address);
            m_logger.LogRegisterRead(address, value);
            return value;
        }
        public void Read(uint address, int length, int[] data) {
            Read(address, length, data, 0);
        }
        public void Read(uint address, int length, int[] data, int offset) {
            if (length <= 0) { return; }
            int[] words = new int[length];
            m_Driver.Read(address, (uint)length, words);
            Array.Copy(words, 0, data, offset, length);
        }
        public void Read(uint address, uint length, byte[] data) {
            if (length <= 0) { return; }
            m_Driver.Read(address, length, data);
        }
        public override void WriteRegister(uint address, int data) {
            m_Driver.WriteRegister(address, data);
            m_logger.LogRegisterWrite(address, data);
        }
        public void Write(uint address, int length, int[] data) {
            Write(address, length, data, 0);
        }
        public void Write(uint address, int length, int[] data, int offset) {
            m_Driver.Write(address, (uint)length, data, offset);
        }
        public void Write(uint address, uint length, byte[] data) {
            m_Driver.Write(address, length, data);
        }
        #endregion

        #region Management
        public void Connect(string driverName, uint captureMemorySize_bytes) {
            bool bSuccess;

            // Open the driver
            bSuccess = m_Driver.Open(driverName);
            if (!bSuccess) {
                throw new Exception("PortLocal failed attempting Open of DriverWrapper");
            }

            // Disable all interrupts
            SetInterruptMask(0x0000);

            // Setup capture memory size
            bSuccess = ResizeCaptureMemory(captureMemorySize_bytes);
            if (!bSuccess) {
                m_Driver.Close();
                throw new Exception("PortLocal failed attempting ResizeCaptureMemory");
            }

            // Create the CaptureMemoryStream
            CaptureMemoryStream = new CaptureMemoryStreamLocal(this);

            // Turn on Ram path from ADC
            m_Driver.EnableAdcPath(true);

            // Prepare MAINSAIL bus
            m_Driver.InitMainsailBus();

            // Enable lanes
            m_Driver.EnableLanes(DOWNLINK_LANES_RTSA, UPLINK_LANES_RTSA);
        }

        public void Connect(string driverName) {
            // Defaults
            uint captureMemorySize_bytesDefault = 16777216;

            // Connect using defaults
            Connect(driverName, captureMemorySize_bytesDefault);
        }

        public void Connect() {
            Connect(DIF_DRIVER_NAME);
        }

        public void Disconnect() {
            // Turn off ADC Ram path
            m_Driver.EnableAdcPath(false);

            // Disable all lanes
            m_Driver.EnableLanes(0, 0);

            m_Driver.Close();
        }
        #endregion

        #region Events
        protected override void SetInterruptMask(int intMask) {
            WriteRegister(RxAddr.InterruptMask, intMask);
        }
        #endregion

        #region Wait
        public void Wait(int microseconds) {
            // Limit to one second
            microseconds = Math.Min(microseconds, 1000000);

            if (microseconds > 10000) {
                // More than 10 ms, sleep with millisecond resolution
                int ms = (microseconds + 999) / 1000;
                System.Threading.Thread.Sleep(ms);
            } else if (microseconds > 0) {
                // Perform high-resolution busy wait
                var sw = System.Diagnostics.Stopwatch.StartNew();
                // Converts microseconds to Stopwatch ticks; with a 1 MHz frequency 500 µs is 500
                // ticks. The multiply runs in long, since Frequency is long.
                long ticks = microseconds * Stopwatch.Frequency / 1000000;

                do {
                    // busy wait
                } while (sw.ElapsedTicks < ticks);
            }
        }
        #endregion

        #region Event processing

        //Clear given events
        public void ClearEvents(int eventMask) {
            // Clears the hardware status bits first, then resets the matching local events so a
            // stale signal does not satisfy a later wait.
            m_Driver.WriteRegister(RxAddr.EventClear, eventMask);

            // Clear our local byte flags
            for (int i=0; i<m_waitEvents.Length; i++) {
                if ((eventMask & (1<<i))!=0) {
                    Core.ResetEvent(m_waitEvents[i]);
                }
            }
        }

        // Wait for event
        // See documentation in IPort

        public int WaitForEvent(int eventMask, int msTimeout, System.Threading.WaitHandle abortEvent) {
            // Create an event delegate that will copy eventFlags and set our WaitHandle
            int outMask = 0;

            PortEventDelegate portEventDelegate = new PortEventDelegate(
                delegate (object sender, PortEventArgs eventFlags) {
                    try {
                        // Runs on the event monitor thread; outMask is read only after the wait
                        // returns.
                        outMask = eventFlags.EventFlags;
                        m_WaitDoneEvent.Set();
                    }
                    catch (System.ObjectDisposedException) {
                        // Ignore if m_WaitDoneEvent is disposed
                        }
                    }
                );

            // Subscribe our event delegate to the requested events
            EventSubscribe(portEventDelegate, eventMask, false, null);

            // Create an array of wait handles
            System.Threading.WaitHandle[] waitHandles = new System.Threading.WaitHandle[abortEvent == null ? 1 : 2];
            waitHandles[0] = m_WaitDoneEvent;
            if (abortEvent != null) {
                waitHandles[1] = abortEvent;
            }

            // Index 0 is the completion event, 1 the abort handle when one is given; a timeout
            // returns 0x102, which throws TimeoutException below.
            int waitIndex = OpenNETCF.Threading.EventWaitHandle.WaitAny(waitHandles, msTimeout, false);
            bool success = (waitIndex>=0) && (waitIndex<waitHandles.Length || waitIndex == 0x102);

            // Unsubscribing happens before any throw so the delegate never outlives this call.
            EventUnsubscribe(portEventDelegate, null);

            if (!success) {
                // Get error
                int error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new Exception(string.Format("Error on WaitForMultipleObjects: {0:X}", error));
            }

            // Cleanup return value
            const int trigin = 1;
            if (waitIndex == 0) { // m_WaitDoneEvent signaled
                // When only TRIGIN is awaited, the result is forced to just that bit, masking
                // other flags harvested with it.
                if (eventMask == trigin) { // TRIGIN can occur at any time and is not known to be active when
                    // an event is expected
                    if (outMask != trigin) {
                        outMask = trigin;
                    }
                }
            } else if (waitIndex == 1) { // abortEvent signaled
                // Return 0 to indicate nothing happened
                if (outMask != 0) {
                    // An abort returns 0 even if an event arrived in the same window.
                    outMask = 0;
                }
            } else if (waitIndex == 0x102L) { // WAIT_TIMEOUT
                throw new System.TimeoutException();
            }

            return outMask;
        }

        
        #endregion

        #region Raw capture memory
        public void GetRawCaptureMemoryInfo(out IntPtr captureMemoryStartAddress, out UInt32 sizeInBytes) {
            captureMemoryStartAddress = m_CaptureMemoryStartAddress;
            sizeInBytes = m_CaptureMemorySizeInBytes;
        }
        #endregion

        //Resize capture memory
        public bool ResizeCaptureMemory(UInt32 captureMemorySize_bytes) {
            bool bRet;

            // Allocate capture memory
            bRet = m_Driver.AllocateCaptureMemory(captureMemorySize_bytes, out m_CaptureMemoryStartAddress);
            if (bRet) {
                m_CaptureMemorySizeInBytes = captureMemorySize_bytes;
            }
            else {
                m_CaptureMemorySizeInBytes = 0;
            }

            return bRet;
        }
        #region Private Functions

        //Constant for Driver name
        private static string DIF_DRIVER_NAME = "DIF1:";

        //Event thread
        private void EventMain() {
            const bool waitAll = false; // only wait for first signal

            int eventFlags, signaledIndex;
            while (!m_closing) {
                // Wait for an event, then harvest status of all events
                do {
                    signaledIndex = Core.WaitForMultipleObjects(m_waitEvents, waitAll, System.Threading.Timeout.Infinite);
                    // signaledIndex is the index of the first signaled handle; the loop below then polls
                    // the later handles with zero timeout to gather every event pending at once.
                    eventFlags = 1 << signaledIndex;

                    if (signaledIndex < m_waitEvents.Length && !m_closing) {
                        for (int i = signaledIndex; i < m_waitEvents.Length; i++) {
                            uint waitResult = (uint)Core.WaitForSingleObject(m_waitEvents[i], 0);
                            if (waitResult == 0) {
                                eventFlags |= 1 << i;
                            }
                        }
                        // Signals all gathered bits together, one callback per wake.
                        SignalEvents(0, eventFlags);
                    }
                } while (signaledIndex == 0 && !m_closing);
            }
        }
        #endregion

        #region Stream writing

        public override void WriteStream(SimulatedStreamType streamType, bool trigger, int[] data, int offset, int count) {
            switch (streamType) {
                case SimulatedStreamType.Iq:
                    if (count % 2 != 0) {
                        throw new ArgumentOutOfRangeException("count", "I/Q stream requires an even number of samples");
                    }

                    for (int i = offset; i < offset + count; i += 2) {
                        WriteRegister(RxAddr.SimIData, data[i]);
                        WriteRegister(RxAddr.SimQData, data[i + 1]);
                        int itrigger = (trigger && i == offset) ? 1 : 0;
                        WriteRegister(RxAddr.SimDataStrobe, itrigger);
                    }

                    break;

                case SimulatedStreamType.Adc:
                    for (int i = offset; i < offset + count; i++) {
                        int value = data[i];
                        if (i == offset && trigger) {
                            // Bit 0 of each ADC word carries the trigger, so sample data loses its
                            // lowest bit: it is set on the first sample when triggering and
                            // cleared on all others.
                            value |= 0x0001;
                        } else {
                            value &= ~0x0001;
                        }
                        WriteRegister(RxAddr.SimAdcData, value);
                    }

                    break;

                case SimulatedStreamType.Rtsa:
                    if (count % 2 != 0) {
                        throw new ArgumentOutOfRangeException("count", "RTSA stream requires an even number of samples");
                    }

                    int x = offset, remain = count;
                    while (remain > 0) {
                        // RtsaSimulationFifoCount gives how many pairs the hardware can take now; if it
                        // reads 0 the outer loop polls again until all pairs are written, with no
                        // timeout.
                        for (int i = ReadRegister(RxAddr.RtsaSimulationFifoCount); remain > 0 && i > 0; remain -= 2, i--) {
                            WriteRegister(RxAddr.SimIData, data[x]);
                            WriteRegister(RxAddr.SimQData, data[x + 1]);
                            WriteRegister(RxAddr.SimDataStrobe, 0);
                            x += 2;
                        }
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException("streamType", "Invalid streamType");
            }
        }

        #endregion
    }
}
