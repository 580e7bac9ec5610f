using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Keysight.Explorer.DigitalIF {
    /// <summary>
    /// Thrown when a long-running wait operation is aborted as a result of
    /// receiving a signal from an external AbortFlag.
    /// </summary>
    /// A Wait or WaitForEvent method performs a long-running wait operaton that
    /// may be aborted asynchronously by setting an AbortFlag instance that is
    /// passed as a parameter to the long-running wait operation.  When such
    /// an abort occurs, an AbortException is thrown.
    public class AbortException : System.ApplicationException {
        public AbortException()
            : base("Operation aborted by user") {
        }
    }




    ///<summary>
    /// Port class implements all the raw IO to a Digital IF instrument.
    /// </summary>
    /// In general, to setup a new port interface, there should only be needed to:
    ///     create new derived class for specific interface type
    ///     override Read, Write, Wait, ReadRegister and WriteRegister and
    ///         register allocation to/form the new port interface 
    public class PortNetwork : Port, IPort {
        /// String identifying host (IP address).
        private string m_Hostname;
        private const int MaxLength = 524288;
        private const int MaxBufferSize = 1048576;

        private System.Net.IPAddress m_IpAddress;
        /// Socket used to communicate with IQD for register read/write
        private Socket m_CommandSocket;
        private NetworkStream m_CommandStream;

        private byte[] m_ReadBuffer;

        /// Write buffer
        private byte[] m_WriteBufferByte;
        private int[] m_WriteBufferInt;
        private int m_BufferingCount;
        private int m_BufferIndex;

        /// Socket used to receive IOD event register updates
        private Socket m_EventSocket;
        private Thread m_EventThread;

        /// True when communicating with program that is always big-endian.
        private bool m_SwapBytes;

        /// Socket used to transfer capture memory data stream
        private Socket m_DataSocket;
        private NetworkStream m_DataStream;
        private int m_DataConnectionId;
        private byte[] m_FifoReadBuf;

        /// Memory for one calls worth of the output from <see cref="GetCaptureMemoryPointer"/>.
        /// The memory must be released with <see cref="Marshal.FreeHGlobal(IntPtr)">Marshal.FreeHGlobal</see>,
        /// and the pointer is stored in <see cref="m_CaptureMemory"/>.
        private IntPtr m_CaptureMemory;
        /// Allocation size in bytes of <see cref="m_CaptureMemory"/>.
        /// Is zero of there is no allocation.
        private int m_CaptureMemoryAllocationSize;


        /// System.IO.Stream for PortNetwork.CaptureMemory.
        /// It is the read and write accessor for the radio module capture memory.
        public System.IO.Stream CaptureMemoryStream { get; private set; }


        /// A simulated data capture streaming output object.
        public System.IO.Stream SimulatedDataStream { get; private set; }


        /// <summary>
        /// Default constructor for PortNetwork.
        /// </summary>
        /// Constructs a Port instance with the defaults 
        /// setting for the IP address and basic IOD 
        /// configuration.  If necessary, these should be 
        /// modified by used of the properties.
        public PortNetwork() {

            m_Hostname = null;
            m_ReadBuffer = new byte[2 * 1048576];
            m_WriteBufferInt = new int[MaxLength];
            m_WriteBufferByte = new byte[2 * 1048576];
            m_BufferIndex = 0;
            m_BufferingCount = 0;

            this.CaptureMemoryStream = new CaptureMemoryStreamNetwork(this);

            m_CaptureMemory = IntPtr.Zero;
            m_CaptureMemoryAllocationSize = 0;
        }


        ~PortNetwork() {

            if (m_CaptureMemory != IntPtr.Zero) {
                Marshal.FreeHGlobal(m_CaptureMemory);
                m_CaptureMemory = IntPtr.Zero;
            }
        }



        // INTERNAL

        /// Add a 32-bit int to write buffer. If the buffer becomes full
        /// (see MaxLength, the buffer is written to the IOD.
        private void AddToBuffer(int data) {
            m_WriteBufferInt[m_BufferIndex] =
                m_SwapBytes ? IPAddress.HostToNetworkOrder(data) : data;

            if (++m_BufferIndex == MaxLength) {
                FlushBuffer();
            }
        }

        /// Flush the write buffer to the IOD.
        private void FlushBuffer() {

            Buffer.BlockCopy(m_WriteBufferInt, 0, m_WriteBufferByte, 0, m_BufferIndex*4);
            m_CommandStream.Write(m_WriteBufferByte, 0, m_BufferIndex*4);

	        m_BufferIndex = 0;
        }


        /// <summary>
        /// Read a number of bytes from a stream.
        /// If the entire requested amount is not available then
        /// this method blocks until the full amount is received.
        /// </summary>
        /// <param name="stream">Get data from here</param>
        /// <param name="buffer">Save data in this buffer</param>
        /// <param name="offset">Start writing into buffer at this 0-based offset</param>
        /// <param name="length">Number of bytes requested</param>
        private void ReadStream(NetworkStream stream, byte[] buffer, int offset, int length)
        {
            do
            {
                int rxSize = stream.Read(buffer, offset, length);
                if (rxSize == 0)
                {
                    throw new System.ApplicationException("Api.Port.ReadStream: Connection was closed by remote side.");
                }
                offset += rxSize;
                length -= rxSize;
            } while (length > 0);
        }


        // READ

        /// Read a single 32-bit integer from IOD
        public override int ReadRegister(uint target) {
            
            m_Mutex.WaitOne();


			int rcvd, result;
			try {
                AddToBuffer((int)target|1);
				AddToBuffer(1);
				FlushBuffer();


				// blocking receive loop
				int n = 0;
				do {
					rcvd = m_CommandStream.Read(m_ReadBuffer, n, 4-n);
					if (rcvd == 0) {
						throw new System.ApplicationException("Api.Port.ReadRegister: Connection was closed by remote side.");
					}
					n += rcvd;
				} while (n < 4);

                // Decoded before the lock is released, since the read buffer is shared.
                result = BitConverter.ToInt32(m_ReadBuffer, 0);
                if (m_SwapBytes) {
                    result = IPAddress.HostToNetworkOrder(result);
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }

            return result;
        }

        // Read block of 32-bit integers from IOD.
        public void Read(uint target, int length, int[] data) {
            Read(target, length, data, 0);
        }


        // Read block of 32-bit integers from IOD and save
        // them in an array starting at a specified offset
        // into the array
        public void Read(uint target, int length, int[] data, int offset) {

            // no-op
            if (length <= 0) {
                return;
            }

            m_Mutex.WaitOne();

            try {
                AddToBuffer((int)target|1);
                AddToBuffer(length);
                FlushBuffer();


                int rcvd;
                int n = 0;
                do {
                    rcvd = m_CommandStream.Read(m_ReadBuffer, n, length*4 - n);
                    if (rcvd == 0) {
                        throw new System.ApplicationException("Api.Port.Read: Connection was closed by remote side.");
                    }
                    n += rcvd;
                } while (n < length*4);

                // Copied out before the lock is released, since the read buffer is shared.
                if (m_SwapBytes) {
                    for (int i = 0; i < length; i++) {
                        data[i + offset] = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(m_ReadBuffer, i * 4));
                    }
                } else {
                    Buffer.BlockCopy(m_ReadBuffer, 0, data, offset * 4, length*4);
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }
        }


        /// Read data from radio module capture memory.
        public int ReadFromCaptureMemoryStream(int position, byte[] buffer, int offset, int bytesRequested) {

            int[] transferParms = new int[3];
            transferParms[0] = m_DataConnectionId;
            transferParms[1] = (int) BuildTarget(0, 0, (uint)position);

            transferParms[2] = bytesRequested;

            this.Write(BuildTarget(7, 0, 0x0144), 3, transferParms);
            byte[] lengthBytes = new byte[4];
            ReadStream(m_DataStream, lengthBytes, 0, 4);
            Int32 lengthToRead = BitConverter.ToInt32(lengthBytes, 0);

            if (lengthToRead < 0 || lengthToRead > bytesRequested || lengthToRead > buffer.Length - offset) {
                throw new System.ApplicationException("Api.Port.ReadFromCaptureMemoryStream: Invalid transfer length received.");
            }

            ReadStream(m_DataStream, buffer, offset, lengthToRead);

            return lengthToRead;
        }


        /// <summary>
        /// Copy captured radio module memory into a memory buffer and return its pointer.
        /// The returned pointer is to memory which contains a copy of the capture memory
        /// at the time of the call to this method.  This method contains dynamic memory.
        /// Caller should not free the return value with Marshall.FreeHGlobal method.
        /// Does not use the normal TCP command port, instead uses its own data port.
        /// </summary>
        /// <returns>pointer to captured memory</returns>
        public IntPtr GetCaptureMemoryPointer() {

            int blockSize                = ReadRegister(RxAddr.BlockSize);
            int blocksPerCapture         = ReadRegister(RxAddr.BlocksPerCapture);
            int inputCaptureMemoryLength = blockSize * blocksPerCapture * 8; 

            CaptureMemoryAllocateAtLeast(inputCaptureMemoryLength);

            // copy capture memory by reading it in moderate sized blocks
            int bufferSize = 64 * 1024;
            byte[] buffer = new byte[bufferSize];
            int copiedBytes = 0;

            this.CaptureMemoryStream.Position = 0;

            while (copiedBytes < inputCaptureMemoryLength) {
                int bytesRead = this.CaptureMemoryStream.Read(buffer, 0, Math.Min(buffer.Length, inputCaptureMemoryLength - copiedBytes));
                IntPtr dest = new IntPtr(m_CaptureMemory.ToInt64() + copiedBytes);
                Marshal.Copy(buffer, 0, dest, bytesRead);
                copiedBytes += bytesRead;
            }

            return m_CaptureMemory;
        }


        /// <summary>
        /// When the allocation size needs to be increased, reallocate.
        /// Otherwise, use the existing allocation.
        /// Reallocate memory buffer if necessary to satisfy a request for at
        /// least the specified number of bytes.
        /// Store the pointer in <see cref="m_CaptureMemory"/> and the size of
        /// the allocation in <see cref="m_CaptureMemoryAllocationSize"/>.
        /// Update <see cref="m_CaptureMemoryAllocationSize"/> to be the total
        /// number of bytes allocated each time new memory is allocated.
        /// </summary>
        /// <param name="bytes">The minimum number of bytes to be allocated.</param>
        private void CaptureMemoryAllocateAtLeast(int bytes) {

            if (m_CaptureMemoryAllocationSize<bytes) {
                if (m_CaptureMemory != IntPtr.Zero) {
                    Marshal.FreeHGlobal(m_CaptureMemory);
                }
                m_CaptureMemory = Marshal.AllocHGlobal(bytes);
                m_CaptureMemoryAllocationSize = bytes;
            }
        }



        /// <summary>
        /// Measure power results from the Zynq evaluation board.
        /// </summary>
        public double[] ZynqEvalBoardMeasurePower() {

            int[] transferParms = new int[3];
            transferParms[0] = m_DataConnectionId;
            transferParms[1] = (int) BuildTarget(ZYNQ_EVAL_POWER_MEASUREMENT_DEVICE_ID, 0, 0);
            transferParms[2] = 0;//Don't use size field in this instance
            this.Write(BuildTarget(7, 0, 0x0144), 3, transferParms);

            BinaryReader readStream = new BinaryReader(m_DataStream);

            Int32 count = readStream.ReadInt32();

            double[] measurements = new double[count];
            for (int i=0; i<measurements.Length; i++) {
                measurements[i] = readStream.ReadDouble();
            }

            return measurements;
        }


        // Write a single 32-bit integer from IOD
        public override void WriteRegister(uint target, int data) {

            m_Mutex.WaitOne();
            try {
                AddToBuffer((int)target);
                AddToBuffer(1);
                AddToBuffer(data);

                if (m_BufferingCount == 0) {
                    FlushBuffer();
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }
        }


        // Write a block of 32-bit integers from IOD
        public void Write(uint target, int length, int[] data) {

            m_Mutex.WaitOne();
            try {
                AddToBuffer((int)target);
                AddToBuffer(length);
                for (int i = 0; i < length; i++) {
                    AddToBuffer(data[i]);
                }

                if (m_BufferingCount == 0) {
                    FlushBuffer();
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }
        }

        public void Write(uint target, int length, int[] data, int offset) {

            m_Mutex.WaitOne();
            try {
                AddToBuffer((int)target);
                AddToBuffer(length);
                for (int i = offset; i < (length + offset); i++) {
                    AddToBuffer(data[i]);
                }

                if (m_BufferingCount == 0) {
                    FlushBuffer();
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }
        }

        public override void WriteStream(SimulatedStreamType streamType, bool trigger, int[] data, int offset, int count) {
            uint simRxTriggerAddr = trigger ? Port.SIM_DATA_TRIGGER_ADDR :Port.SIM_DATA_NO_TRIGGER_ADDR;
            uint simRxTarget      = BuildTarget(SIM_DATA_DEVICE_ID, (uint)streamType, simRxTriggerAddr);

            int[] transferParms = new int[3];
            transferParms[0] = m_DataConnectionId;
            transferParms[1] = (int) simRxTarget;
            transferParms[2] = count;

            // send command
            this.Write(BuildTarget(7, 0, 0x0144), 3, transferParms);

            // send raw data stream
            byte[] dataBytes = new byte[count*4];
            Buffer.BlockCopy(data, offset*4, dataBytes, 0, count*4);
            m_DataStream.Write(dataBytes, 0, dataBytes.Length);

            // Does not wait for the sim frame to be processed in the IQD processor
        }







        // CONNECTION MANAGEMENT

        public string Hostname {
            get {
                return m_Hostname;
            }
            set {
                m_Hostname = value;
            }
        }



		/// Connect to a DigitalIF radio module.
		/// <param name="hostname"> RMI hostname of the radio module.</param>
        public void Connect(String hostname) {
			int portIndex = hostname.IndexOf(':');
            int tcpIpPort = 5612;

			if (portIndex > 0) {
                String portString = hostname.Substring(portIndex + 1);
                tcpIpPort = int.Parse(portString);
                hostname = hostname.Substring(0, portIndex);
            }

            Connect(hostname, tcpIpPort);
        }

        /// <summary>
        /// Establish communications with a DigitalIF instrument.
        /// Connects a new communications socket for command transfers,
        /// and a secondary data socket as indicated by the instrument.
        /// </summary>
        /// <param name="hostname">ipv4 dotted notation string specifying host (radio module)</param>
        public void Connect(string hostname, int tcpPort) {
		    m_Mutex.WaitOne();
		    try {
                Disconnect();

                if ((hostname == null) || (hostname.Length == 0)) {
                    return;
                }

                // open a command socket
                try
                {

                    m_IpAddress = IPAddress.Parse(hostname);
                    m_CommandSocket = new Socket(
                        m_IpAddress.AddressFamily,
                        SocketType.Stream, ProtocolType.Tcp);
                    IPEndPoint iodEp = new IPEndPoint(m_IpAddress, tcpPort);
                    m_CommandSocket.Connect(iodEp);
                    m_CommandSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, 1);

                } catch (Exception x) {
                    throw new ApplicationException("Failed to connect to instrument.", x);
                }

                m_Hostname = hostname;
                m_CommandStream = new NetworkStream(m_CommandSocket);
                m_SwapBytes = ((tcpPort & 1) == 0);

                // open a secondary "data" socket, as indicated by FPGA

                // open capture memory read stream over data socket
                int[] dataPortParms = new int[2];
                Read(BuildTarget(7, 0, 0x140), dataPortParms.Length, dataPortParms);
                m_DataConnectionId = dataPortParms[1];

                m_FifoReadBuf = new byte[MaxBufferSize];




                m_IpAddress = IPAddress.Parse(hostname);
                m_DataSocket = new Socket(
                    m_IpAddress.AddressFamily,
                    SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint dataEp = new IPEndPoint(m_IpAddress, dataPortParms[0]);
                m_DataSocket.Connect(dataEp);
                m_DataSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, 1);

                m_DataStream = new NetworkStream(m_DataSocket);
            } finally {
                m_Mutex.ReleaseMutex();
            }
        }

        public void Disconnect() {

            m_Mutex.WaitOne();
            try {

                // flag preventing new exceptions from being thrown
                // for event monitor thread
                m_closing = true;
                m_Hostname = "";

                if (m_DataStream != null) {
                    m_DataStream.Close();
                    m_DataStream = null;
                }
                if (m_DataSocket != null) {
                    m_DataSocket.Close();
                    m_DataSocket = null;
                }

                if (m_EventSocket != null) {
                    m_EventSocket.Close();
                    m_EventSocket = null;
                }

                if (m_CommandStream != null) {
                    m_CommandStream.Close();
                    m_CommandStream = null;
                }

                if (m_CommandSocket != null) {
                    m_CommandSocket.Close();
                    m_CommandSocket = null;
                }

            } finally {
                m_Mutex.ReleaseMutex();
            }
        }





        public void Wait(int microSeconds) {
        }


        private static void CheckAbort(WaitHandle abortEvent) {
            if ((abortEvent != null) && abortEvent.WaitOne(0, false)) {
                throw new AbortException();
            }
        }


        private static void CheckTimeout(Stopwatch clock, int msTimeout) {
            if ((clock != null) && (clock.ElapsedMilliseconds >= msTimeout)) {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Clear radio module event register bits.
        /// </summary>
        /// <param name="eventMask">bits to clear</param>
        public void ClearEvents(int eventMask)
        {
            m_Mutex.WaitOne();
            try {
                WriteRegister(RxAddr.EventClear, eventMask);
            } finally {
                m_Mutex.ReleaseMutex();
            }
        }

		/// <summary>
		/// Wait for a register bit event to trigger until timeout or for user abort.
		/// </summary>
        /// <param name="eventMask"> bits of interest</param>
		/// <param name="msTimeout">timeout in milliseconds</param>
		/// <param name="abortEvent">EventWaitHandle to enable abort</param>
        public int WaitForEvent(int eventMask, int msTimeout, WaitHandle abortEvent)
        {
            Stopwatch clock =  (msTimeout < 0) ? null : Stopwatch.StartNew();


			CheckAbort(abortEvent);
			int result;
			while (true) {
                m_Mutex.WaitOne();
                try {
                    result = ReadRegister(RxAddr.Event) & eventMask;
                    if (result != 0) {
                        WriteRegister(RxAddr.EventClear, result);
                        break;
                    }
                } finally {
                    // to avoid deadlock, release the iod lock between register polls
                    m_Mutex.ReleaseMutex();
                }


				// Perform periodic check of whether user has signaled an 
				// abort request
				// If abort, throw an AbortException; if no abort, insert a sleep delay
				// before continuing
				CheckAbort(abortEvent);
                CheckTimeout(clock, msTimeout);
                Thread.Sleep(10);
            }

			return result;
        }


		protected override void SetInterruptMask(int intMask)
		{
			if (m_EventSocket == null) {
				// start async monitor thread
				m_EventSocket = OpenAuxConnection(0x40);
				m_EventThread = new Thread(EventMonitor);
				m_EventThread.Priority = ThreadPriority.Highest;
				m_EventThread.Name = "PortEventMonitor";
				m_EventThread.Start();
			}
			WriteRegister(BuildTarget(7,0,0x100), intMask);
		}

		private void EventMonitor() {
			byte[] msg = new byte[2*4];
			while (true) {
				// get msg
				int rcvd;
				int n = 0;
				do
				{
					try
					{
						rcvd = m_EventSocket.Receive(msg, n, 2 * 4 - n, SocketFlags.None);
						if (rcvd == 0) {
							throw new System.ApplicationException("Api.Port.EventMonitor: Connection was closed by remote side.");
						}
					}
					catch (Exception x)
					{
						if (m_closing)
						{
							return;
						}
						else
						{
							throw x;
						}
					}
					n += rcvd;
				} while (n < 2 * 4);

				// unpack msg
				uint device = BitConverter.ToUInt32(msg, 0);
				int events = BitConverter.ToInt32(msg, 4);
				if (m_SwapBytes) {
					unchecked {
                        device = (uint)IPAddress.NetworkToHostOrder((int)device);
						events = IPAddress.NetworkToHostOrder(events);
					}
				}

				// signal event
				SignalEvents(device, events);
			}
		}

		private Socket OpenAuxConnection(uint commandCode) {
            int auxPortIndex = ReadRegister(BuildTarget(7, 0, commandCode << 2));

            Socket auxSocket = new Socket(m_IpAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint ep2 = new IPEndPoint(m_IpAddress, auxPortIndex);
            auxSocket.Connect(ep2);
            auxSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, 1);
            return auxSocket;
        }
    }
}
