// Stands in for the radio module's I/O server, the TCP server that PortNetwork talks to (default
// port 5612). It serves one simulated receiver FPGA (the DriverWrapper stand-in) on 127.0.0.1 and
// the port given as argument, over the protocol PortNetwork writes and reads:
//  - command socket of 32-bit words, big-endian when the server's port is even and little-endian
//    when it is odd; a target word is device<<28 | base<<24 | byte address, bit 0 set for a read;
//    write: [target][count][count words], no reply; read: [target|1][count], reply count words;
//  - device 0: the receiver registers; device 7: read 0x140 gives [port, id] of a data socket,
//    read 0x100 the port of an event socket, a write to 0x100 sets the interrupt mask, and a write
//    to 0x144 [id, target, n] runs a transfer on the data socket (device 0: capture memory,
//    device 8: simulated input words, device 9: the power reading);
//  - event socket: 8-byte messages [device, event bits] whenever an enabled event is latched.
// The board's power monitor behind device 9 is not here either: its stand-in reading is the mean
// and the peak of I*I+Q*Q over the samples of the last capture.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Keysight.Explorer.DigitalIF;
using DifPort = Keysight.Explorer.DigitalIF.Port;

namespace Stubs {
    public class IoServer : IDisposable {
        public const int DefaultPort = 5612;
        private const uint CaptureMemoryBytes = 16777216;

        private class Session {
            public int Id;
            public Socket Command, Data, Event;
            public Thread EventThread;
            public int Reported;
        }

        private readonly TcpListener m_Listener;
        private readonly DriverWrapper m_Fpga;
        private readonly IntPtr m_CaptureMemory;
        /// Serialises access to the one simulated FPGA and to the event sockets.
        private readonly object m_Lock = new object();
        private readonly ConcurrentDictionary<int, Session> m_Sessions = new ConcurrentDictionary<int, Session>();
        private int m_NextId;
        private int m_ClientSockets;
        private volatile bool m_Stopping;

        public int Port { get; private set; }

        /// Words on the command and event sockets are big-endian when the port number is even.
        public bool BigEndian { get { return (Port & 1) == 0; } }

        /// Sockets (command, data, event) that clients have connected and not yet closed.
        public int ClientSockets { get { return Volatile.Read(ref m_ClientSockets); } }

        public static int Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            using (IoServer server = new IoServer(port)) {
                Console.WriteLine("I/O server stand-in on 127.0.0.1:{0} ({1}-endian), Ctrl-C ends it",
                    server.Port, server.BigEndian ? "big" : "little");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }

        public IoServer(int port) {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;

            // A device name of its own, so its named events ("IOS<port>_EVENT<bit>") are not those
            // of a PortLocal in the same process.
            m_Fpga = new DriverWrapper();
            if (!m_Fpga.Open("IOS" + Port + ":") || !m_Fpga.AllocateCaptureMemory(CaptureMemoryBytes, out m_CaptureMemory)) {
                m_Listener.Stop();
                throw new InvalidOperationException("The simulated FPGA did not open.");
            }
            m_Fpga.EnableAdcPath(true);
            new Thread(AcceptLoop) { IsBackground = true, Name = "IoServerAccept" }.Start();
        }

        public void Dispose() {
            m_Stopping = true;
            m_Listener.Stop();
            foreach (Session s in m_Sessions.Values) {
                s.Command.Close();
                if (s.Data != null) s.Data.Close();
                if (s.Event != null) s.Event.Close();
            }
            lock (m_Lock) {
                m_Fpga.Dispose();
            }
        }

        private void AcceptLoop() {
            try {
                while (true) {
                    Socket socket = m_Listener.AcceptSocket();
                    socket.NoDelay = true;
                    Interlocked.Increment(ref m_ClientSockets);
                    Session s = new Session { Id = Interlocked.Increment(ref m_NextId), Command = socket };
                    m_Sessions[s.Id] = s;
                    new Thread(() => Serve(s)) { IsBackground = true, Name = "IoServerSession" + s.Id }.Start();
                }
            } catch (Exception) when (m_Stopping) {
            }
        }

        // COMMAND SOCKET

        private void Serve(Session s) {
            NetworkStream cmd = new NetworkStream(s.Command);
            byte[] first = new byte[4];
            try {
                while (cmd.ReadAtLeast(first, 4, false) == 4) {
                    uint target = (uint)Decode(first, 0);
                    int count = ReadWords(cmd, 1)[0];
                    uint device = target >> 28;
                    uint address = target & 0x0FFFFFFE;
                    if ((target & 1) != 0) {
                        int[] reply = new int[count];
                        TcpListener aux = null;
                        if (device == 7 && (address == 0x140 || address == 0x100)) {
                            // the port of a new data socket [port, connection id] or event socket [port]
                            aux = new TcpListener(IPAddress.Loopback, 0);
                            aux.Start();
                            reply[0] = ((IPEndPoint)aux.LocalEndpoint).Port;
                            if (address == 0x140) reply[1] = s.Id;
                        } else if (device == 0) {
                            lock (m_Lock) {
                                if (count == 1) reply[0] = m_Fpga.ReadRegister(address);
                                else m_Fpga.Read(address, (uint)count, reply);
                            }
                        } else {
                            throw new InvalidDataException(string.Format("read of device {0} address 0x{1:X}", device, address));
                        }
                        cmd.Write(Bytes(reply, BigEndian));
                        if (aux != null) {
                            Socket socket = aux.AcceptSocket();
                            aux.Stop();
                            socket.NoDelay = true;
                            Interlocked.Increment(ref m_ClientSockets);
                            if (address == 0x140) {
                                s.Data = socket;
                            } else {
                                s.Event = socket;
                                s.EventThread = new Thread(() => PushEvents(s)) { IsBackground = true, Name = "IoServerEvents" + s.Id };
                                s.EventThread.Start();
                            }
                        }
                    } else {
                        int[] data = ReadWords(cmd, count);
                        if (device == 0) {
                            lock (m_Lock) {
                                if (count == 1) m_Fpga.WriteRegister(address, data[0]);
                                else m_Fpga.Write(address, (uint)count, data, 0);
                            }
                        } else if (device == 7 && address == 0x100) {
                            lock (m_Lock) m_Fpga.WriteRegister(RxAddr.InterruptMask, data[0]);
                        } else if (device == 7 && address == 0x144) {
                            Transfer(data[0], (uint)data[1], data[2]);
                        } else {
                            throw new InvalidDataException(string.Format("write of device {0} address 0x{1:X}", device, address));
                        }
                    }
                    CheckEvents(s);
                }
                Interlocked.Decrement(ref m_ClientSockets);
                End(s);
            } catch (Exception x) {
                if (!m_Stopping) {
                    Console.Error.WriteLine("I/O server stand-in: session {0} ended: {1}", s.Id, x.Message);
                }
                End(s);
            }
        }

        /// After the command socket closes, wait (a while) for the client to close the other two.
        private void End(Session s) {
            if (s.EventThread != null) s.EventThread.Join(10000);
            if (s.Data != null) {
                try {
                    s.Data.ReceiveTimeout = 10000;
                    byte[] buf = new byte[4096];
                    while (s.Data.Receive(buf) > 0) {
                    }
                    Interlocked.Decrement(ref m_ClientSockets);
                } catch (Exception) {
                }
                s.Data.Close();
            }
            s.Command.Close();
            m_Sessions.TryRemove(s.Id, out s);
        }

        // DATA SOCKET

        private void Transfer(int connectionId, uint target, int n) {
            Session owner;
            if (!m_Sessions.TryGetValue(connectionId, out owner) || owner.Data == null) {
                throw new InvalidDataException("transfer on unknown connection " + connectionId);
            }
            NetworkStream data = new NetworkStream(owner.Data);
            uint device = target >> 28;
            if (device == 0) {
                byte[] bytes;
                lock (m_Lock) bytes = ReadCapture((int)(target & 0xFFFFFF), n);
                byte[] length = new byte[4];
                BinaryPrimitives.WriteInt32LittleEndian(length, bytes.Length);
                data.Write(length);
                data.Write(bytes);
            } else if (device == DifPort.SIM_DATA_DEVICE_ID) {
                byte[] raw = new byte[n * 4];
                data.ReadExactly(raw);
                int[] words = new int[n];
                for (int i = 0; i < n; i++) words[i] = BinaryPrimitives.ReadInt32LittleEndian(raw.AsSpan(i * 4));
                lock (m_Lock) Feed((target >> 24) & 0xF, (target & 0xFFFFFF) == DifPort.SIM_DATA_TRIGGER_ADDR, words);
            } else if (device == DifPort.ZYNQ_EVAL_POWER_MEASUREMENT_DEVICE_ID) {
                double[] power;
                lock (m_Lock) power = MeasurePower();
                BinaryWriter writer = new BinaryWriter(data);
                writer.Write(power.Length);
                foreach (double value in power) writer.Write(value);
                writer.Flush();
            } else {
                throw new InvalidDataException(string.Format("transfer for device {0}", device));
            }
        }

        /// Feed the simulated FPGA's input registers with stream words, as the FPGA takes them.
        private void Feed(uint stream, bool trigger, int[] words) {
            if (stream == (uint)SimulatedStreamType.Adc) {
                // the trigger rides in bit 0 of the first ADC word
                for (int i = 0; i < words.Length; i++) {
                    m_Fpga.WriteRegister(RxAddr.SimAdcData, (trigger && i == 0) ? words[i] | 1 : words[i] & ~1);
                }
                return;
            }
            if (stream != (uint)SimulatedStreamType.Iq && stream != (uint)SimulatedStreamType.Rtsa) {
                throw new InvalidDataException("simulated stream " + stream);
            }
            for (int i = 0; i + 1 < words.Length; i += 2) {
                while (stream == (uint)SimulatedStreamType.Rtsa && m_Fpga.ReadRegister(RxAddr.RtsaSimulationFifoCount) <= 0) {
                    Thread.Yield();
                }
                m_Fpga.WriteRegister(RxAddr.SimIData, words[i]);
                m_Fpga.WriteRegister(RxAddr.SimQData, words[i + 1]);
                m_Fpga.WriteRegister(RxAddr.SimDataStrobe, (trigger && i == 0 && stream == (uint)SimulatedStreamType.Iq) ? 1 : 0);
            }
        }

        /// Bytes of the last capture from a byte position: at most requested, none past its end.
        /// The capture begins at the read index (0x30), stepped back by a negative write index
        /// (0x2C) in 8-byte units, as PortLocal reads them.
        private byte[] ReadCapture(int position, int requested) {
            long start = m_Fpga.ReadRegister(0x30);
            int writeIndex = m_Fpga.ReadRegister(0x2C);
            if (writeIndex < 0) {
                start += writeIndex * 8L;
                if (start < 0) start += CaptureMemoryBytes;
            }
            long total = Math.Min((long)m_Fpga.ReadRegister(RxAddr.BlockSize) * m_Fpga.ReadRegister(RxAddr.BlocksPerCapture) * 8,
                CaptureMemoryBytes - start);
            byte[] bytes = new byte[Math.Max(0, Math.Min(requested, total - position))];
            Marshal.Copy(new IntPtr(m_CaptureMemory.ToInt64() + start + position), bytes, 0, bytes.Length);
            return bytes;
        }

        /// Mean and peak of I*I+Q*Q over the samples (I and Q as 32-bit words) of the last capture.
        private double[] MeasurePower() {
            byte[] capture = ReadCapture(0, int.MaxValue);
            double sum = 0, peak = 0;
            for (int i = 0; i + 8 <= capture.Length; i += 8) {
                double re = BinaryPrimitives.ReadInt32LittleEndian(capture.AsSpan(i));
                double im = BinaryPrimitives.ReadInt32LittleEndian(capture.AsSpan(i + 4));
                sum += re * re + im * im;
                peak = Math.Max(peak, re * re + im * im);
            }
            return new double[] { capture.Length < 8 ? 0 : sum / (capture.Length / 8), peak };
        }

        // EVENT SOCKET

        /// Pushes [device 0, bits] for each enabled event latched since the last push.
        private void CheckEvents(Session s) {
            lock (m_Lock) {
                if (s.Event == null) return;
                int pending = m_Fpga.ReadRegister(RxAddr.Event) & m_Fpga.ReadRegister(RxAddr.InterruptMask);
                int fresh = pending & ~s.Reported;
                s.Reported = pending;
                if (fresh != 0) {
                    try {
                        s.Event.Send(Bytes(new int[] { 0, fresh }, BigEndian));
                    } catch (SocketException) {
                    }
                }
            }
        }

        /// Watches for events latched between commands and for the client closing the socket.
        private void PushEvents(Session s) {
            try {
                while (!(s.Event.Poll(5000, SelectMode.SelectRead) && s.Event.Available == 0)) {
                    CheckEvents(s);
                }
                Interlocked.Decrement(ref m_ClientSockets);
            } catch (Exception) when (m_Stopping) {
            } catch (SocketException) {
            }
            lock (m_Lock) {
                s.Event.Close();
                s.Event = null;
            }
        }

        // WORDS

        private int Decode(byte[] raw, int index) {
            return BigEndian ? BinaryPrimitives.ReadInt32BigEndian(raw.AsSpan(index)) : BinaryPrimitives.ReadInt32LittleEndian(raw.AsSpan(index));
        }

        private int[] ReadWords(Stream stream, int count) {
            byte[] raw = new byte[count * 4];
            stream.ReadExactly(raw);
            int[] words = new int[count];
            for (int i = 0; i < count; i++) {
                words[i] = Decode(raw, i * 4);
            }
            return words;
        }

        private static byte[] Bytes(int[] words, bool bigEndian) {
            byte[] raw = new byte[words.Length * 4];
            for (int i = 0; i < words.Length; i++) {
                if (bigEndian) BinaryPrimitives.WriteInt32BigEndian(raw.AsSpan(i * 4), words[i]);
                else BinaryPrimitives.WriteInt32LittleEndian(raw.AsSpan(i * 4), words[i]);
            }
            return raw;
        }
    }
}
