using System;

namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// This class provides a capture memory stream interface that gets capture memory data through
    /// an Iif port interface.
    /// </summary>
    internal class CaptureMemoryStreamLocal : CaptureMemoryStream
    {
        /// <summary>
        /// Kept as the concrete PortLocal type, which supplies GetCaptureMemoryPointer as well as
        /// register access and event waits.
        /// </summary>
        private PortLocal m_Port;
        /// <summary>
        /// Running total of samples already credited through the ready threshold; it is added to
        /// the hardware count to give all samples ready so far.
        /// </summary>
        private long m_PreviousTotalSamplesReadyCount;

        public CaptureMemoryStreamLocal(PortLocal port): base(port)
        {
            m_Port = port;
        }

        #region Read implementation

        #region Read method
        /// <summary>
        /// Blocks until at least one new sample is ready or ReadTimeout passes. Returns 0 once
        /// Position reaches the full capture size.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count <= 0)
                return 0;
            int samplesPerFft = m_Port.ReadRegister(RxAddr.BlockSize);
            int ffts = m_Port.ReadRegister(RxAddr.BlocksPerCapture);
            Int32 expectedCaptureMemorySize = samplesPerFft * ffts;
            // Each sample is 8 bytes, so 1024 samples per FFT and 4 FFTs give 4096 samples and
            // 32768 bytes.
            Int32 expectedCaptureMemorySizeBytes = expectedCaptureMemorySize * 8;
            if (Position >= expectedCaptureMemorySizeBytes)
                return 0;

            // check and see if we've already gotten all the samples ready
            int currentSamplesReadyCount = m_Port.ReadRegister(RxAddr.SamplesReadyCount);
            Int64 currentTotalSamplesReadyCounts = currentSamplesReadyCount + m_PreviousTotalSamplesReadyCount;
            Int64 currentTotalSamplesReadyBytes = currentTotalSamplesReadyCounts * 8;

            m_Port.ReadRegister(RxAddr.Trigger);

            // The reader has caught up with the hardware, so wait for more samples rather than
            // return a short read of zero.
            if (Position >= currentTotalSamplesReadyBytes)
            {
                int threshold = 1;
                m_Port.ClearEvents((int)ReceiverEvents.SamplesReady); // clear so we can wait for the event to tell us there is more data
                m_Port.WriteRegister(RxAddr.SamplesReadyThreshold, threshold); // set the threshold to one sameple
                // The threshold is added before the wait because the hardware count is read as
                // relative to this total.
                m_PreviousTotalSamplesReadyCount += threshold; // add to this first, since we have to be at least this threshold for count to come up
                // The returned event is not checked; a timeout throws TimeoutException.
                ReceiverEvents evt = (ReceiverEvents)m_Port.WaitForEvent((int)ReceiverEvents.SamplesReady, ReadTimeout, null); // wait for a sample ready event

                // get the samples ready count and recalculate
                currentSamplesReadyCount = m_Port.ReadRegister(RxAddr.SamplesReadyCount);
                currentTotalSamplesReadyCounts = currentSamplesReadyCount + m_PreviousTotalSamplesReadyCount;
                currentTotalSamplesReadyBytes = currentTotalSamplesReadyCounts * 8;

            }

            // figure out how may bytes we have ready from the current read position
            Int32 bytesReadyInMemory = (Int32)(currentTotalSamplesReadyBytes - Position);

            // Clamped at zero so that a ready total behind Position copies nothing instead of
            // passing a negative length.
            int readCount = Math.Min(bytesReadyInMemory, count);
            readCount = Math.Max(readCount, 0);

            // Determine where to read from
            IntPtr memoryBlock = m_Port.GetCaptureMemoryPointer();
            // Uses ToInt64, so any 64-bit capture memory address works.
            IntPtr readPointer = (IntPtr)(memoryBlock.ToInt64() + Position);

            // Get the data from the capture memory into the buffer
            System.Runtime.InteropServices.Marshal.Copy(readPointer, buffer, offset, readCount);

            // Advance the position
            Position += readCount;

            return readCount;
        }
        #endregion
        #endregion
    }
}
