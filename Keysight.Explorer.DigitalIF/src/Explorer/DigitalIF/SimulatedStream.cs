using System;

namespace Keysight.Explorer.DigitalIF {
    class SimulatedStream : System.IO.Stream {
        Port m_Port;
        SimulatedStreamType m_StreamType;
        int m_BytesPerSample;
        byte[] m_WriteBuffer;
        int m_WriteBufferCount;
        int m_Position;
        bool m_TriggerPending;

        public SimulatedStream(Port port, SimulatedStreamType streamType, int bytesPerSample) {
            m_Port = port;
            m_StreamType = streamType;
            m_BytesPerSample = bytesPerSample;
            // Writes are staged here and sent to the port in one call; 65536 bytes is 16384 int
            // samples, and larger writes bypass the buffer.
            m_WriteBuffer = new byte[65536];
            m_WriteBufferCount = 0;
            m_Position = 0;
            m_TriggerPending = false;
        }

        public override bool CanRead {
            // Read is not supported
            get { return false; }
        }

        public override bool CanSeek {
            // Seek is supported, under these conditions:
            // 1. Only SeekOrigin.Begin and SeekOrigin.Current are supported
            // 2. Position must be a multiple of 4 bytes (i.e. one 32-bit sample or IQ pair)
            get { return true; }
        }

        public override bool CanWrite {
            // Write is supported
            get { return true; }
        }

        public override void Flush() {
            // Write any buffered bytes to the device
            if (m_WriteBufferCount > 0) {
                // Runs before a seek to 0 sets its trigger (see Position), since the pending
                // trigger is applied to the next RawWrite, not to data already buffered.
                RawWrite(m_WriteBuffer, 0, m_WriteBufferCount);
                m_WriteBufferCount = 0; // Buffer is now empty
            }
        }

        public override long Length {
            // Length is not supported
            get {
                throw new NotImplementedException();
            }
        }

        public override long Position {
            // Setting the stream position to 0 triggers the hardware

            get {
                return m_Position;
            }

            set {
                // Stream in bytes must fit in stream size
                // Stream must be on 4 byte boundary
                if (value < 0 || value > int.MaxValue || value % 4 != 0) {
                    throw new ArgumentOutOfRangeException();
                }
                // Set position to the value
                m_Position = (int)value;

                // A pending trigger marks the first sample of the next device write; only position
                // 0 sets it, so seeking elsewhere never clears one already pending. Data buffered
                // before the seek is written first, without it.
                if (value == 0) {
                    Flush();
                    // Set position to 0 triggers hardware
                    m_TriggerPending = true;
                }
            }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // Read is not implemented
            throw new NotImplementedException();
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            // Setting the stream position to 0 triggers the hardware
            // SeekOrigin.End is not supported by this implementation

            switch (origin) {
                case System.IO.SeekOrigin.Begin:
                    Position = offset;
                    break;

                case System.IO.SeekOrigin.Current:
                    // Position + offset is checked by the setter, so a negative result or one not
                    // on a 4-byte boundary throws and leaves the position unchanged.
                    Position = Position + offset;
                    break;

                case System.IO.SeekOrigin.End:
                    throw new NotImplementedException();

                default:
                    throw new ArgumentException();
            }

            // Return the stream position
            return Position;
        }

        public override void SetLength(long value) {
            // Length is not supported
            throw new NotImplementedException();
        }

        public override void Write(byte[] buffer, int offset, int count) {
            // Write is buffered
            // Only 4-byte writes are supported because this is only used for 4-byte streams (IQ, ADC, RTSA)

            // Currently count must be a multiple of 4 bytes (one sample or IQ pair)
            if (count % 4 != 0) {
                // A partial sample would leave bytes that Buffer.BlockCopy could not place in
                // whole ints.
                throw new ArgumentOutOfRangeException();
            }

            if (count > m_WriteBuffer.Length) {
                // Write is too large to be buffered, write it directly

                Flush(); // Flush existing buffered data to maintain correct ordering
                // Any pending trigger goes with the first RawWrite, which here is the buffered
                // data flushed just before, not this block.
                RawWrite(buffer, offset, count);
                Position = Position + count;
            } else {
                // Write fits in buffer

                // Flush if not enough space in buffer
                if (count > m_WriteBuffer.Length - m_WriteBufferCount) {
                    // Flushing first keeps byte order and leaves room, since count is no larger
                    // than the whole buffer.
                    Flush();
                }

                // Copy new data into buffer
                Array.Copy(buffer, offset, m_WriteBuffer, m_WriteBufferCount, count);
                m_WriteBufferCount += count;

                // Increment stream position
                Position = Position + count;
            }
        }

        private void RawWrite(byte[] buffer, int offset, int count) {
            // Write given buffer directly

            // Must be a multiple of the sample size
            if (count % m_BytesPerSample != 0) {
                // With 4-byte samples this always holds after Write's check; a larger sample size
                // rejects a flush whose byte count is not a whole number of samples.
                throw new ArgumentOutOfRangeException();
            }

            // Convert bytes to int32 samples
            int[] samples = new int[count / 4];
            // Copies raw bytes into ints in machine byte order; count is a multiple of 4, so count
            // / 4 ints hold it exactly.
            Buffer.BlockCopy(buffer, offset, samples, 0, count);

            // Write samples to device
            m_Port.WriteStream(m_StreamType, m_TriggerPending, samples, 0, samples.Length);
            // The trigger is consumed by exactly one device write, so later writes continue the
            // same stream without retriggering.
            m_TriggerPending = false;
        }
    }
}
