// Stands in for the system-board MCU at the other end of the driver's serial line or socket: a TCP
// server on 127.0.0.1 speaking the MCU's frame protocol as SBMdriver writes and reads it, keeping
// the MCU's status, readings, settings and storage sections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Agilent.CYVOTOR.Explorer.SystemBoardMCU;

namespace McuStandIn
{
    /// <summary>
    /// One storage section: its bytes and its geometry.
    /// </summary>
    public class McuSection
    {
        public byte[] Data;
        public int SectorSize;
        public int Sectors;

        public McuSection(int sectorSize, int sectors, byte fill)
        {
            SectorSize = sectorSize;
            Sectors = sectors;
            Data = new byte[sectorSize * sectors];
            Array.Fill(Data, fill);
        }

        /// <summary>
        /// Writes a firmware image of length bytes: Int16 CRC-16 of the image from byte 2 on,
        /// Int16 length, Int16 version (hundredths), then the code bytes.
        /// </summary>
        public void WriteImage(int length, int version)
        {
            for (int i = 6; i < length; i++)
                Data[i] = (byte)(i * 13 + version);
            PutShort(Data, 2, length);
            PutShort(Data, 4, version);
            PutShort(Data, 0, SBMdriver.Crc16(Data[2..length], length - 2, 0));
        }

        public int Version { get { return (short)(Data[4] | (Data[5] << 8)); } }

        internal static void PutShort(byte[] b, int at, int value)
        {
            b[at] = (byte)value;
            b[at + 1] = (byte)(value >> 8);
        }
    }

    /// <summary>
    /// The MCU. Its state is public so that a caller can set it up and look at it; lock Sync while
    /// touching it when the server runs.
    /// </summary>
    public class McuServer
    {
        public readonly object Sync = new object();
        public uint Status = (uint)(SBM_STATUS.EXTERNAL_DC | SBM_STATUS.BATTERY | SBM_STATUS.BATTERY_CHARGING | SBM_STATUS.AUTO_ON);
        // versions in hundredths; the firmware versions are those in the PROGRAM and BOOT headers
        public int HardwareVersion = 200;
        public int ProtocolVersion = 100;
        public DateTime BootDate = new DateTime(2014, 11, 3);
        public DateTime MainDate = new DateTime(2015, 3, 31);
        // system board 1 and 2, RF board 1 and 2, in degrees C
        public double[] Temperatures = { 31.5, 33.25, 40.75, 38.5 };
        public bool VvsEnabled;
        public bool VvsTripped;
        public int VvsMillivolts = 5000;
        public int VvsMaxMilliamps = 500;
        public int VvsLoadMilliamps = 120;
        public int Brightness = 60;
        public int ChargeCurrent = 2000;
        public int ChargeVoltage = 12600;
        // battery data: mV, mA, mA, degrees C, %, %, %, mAh, mAh, minutes, minutes, cycles
        public int BatteryMillivolts = 11800;
        public int BatteryMilliamps = 850;
        public int BatteryAvgMilliamps = 800;
        public double BatteryTemperature = 29.5;
        public int BatteryMaxError = 2;
        public int RelativeCharge = 76;
        public int AbsoluteCharge = 71;
        public int RemainCapacity = 4100;
        public int FullCapacity = 5400;
        public int RunTimeToEmpty = 290;
        public int AvgRunTimeToEmpty = 300;
        public int ChargeCycles = 41;
        public int BatterySerial = 4711;
        public string BatteryVendor = "CellWorks";
        public string BatteryChemistry = "LION";
        public string BatteryManufacturer = "CW4400";
        public DateTime BatteryDate = new DateTime(2014, 6, 21);
        public int PowerButtonOnBattery = 1;
        public int PowerButtonOnExternalDC = 1;
        public int SuspendToOffDuration = 600;
        public int SuspendToOffBatteryCapacity = 10;
        public int HardwareIdRF = 0x1a;
        public int HardwareIdSB = 0x2b;
        public readonly Dictionary<StorageTypes, McuSection> Sections = new Dictionary<StorageTypes, McuSection>();
        // set by a test: storage reads answer with no bytes, as a read that fails
        public bool FailReads;

        private readonly TcpListener m_Listener;
        private readonly List<TcpClient> m_Clients = new List<TcpClient>();
        private Thread m_AcceptThread;

        /// <summary>
        /// port 0 takes a free port; Port tells which after Start.
        /// </summary>
        public McuServer(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            Sections[StorageTypes.EEPROM1] = new McuSection(64, 16, 0xFF);
            Sections[StorageTypes.EEPROM2] = new McuSection(64, 16, 0xFF);
            Sections[StorageTypes.SECURE] = new McuSection(64, 4, 0xFF);
            Sections[StorageTypes.PROGRAM] = new McuSection(128, 64, 0xFF);
            Sections[StorageTypes.BOOT] = new McuSection(128, 16, 0xFF);
            Sections[StorageTypes.INFO1] = new McuSection(64, 2, 0xFF);
            Sections[StorageTypes.INFO2] = new McuSection(64, 2, 0xFF);
            Sections[StorageTypes.IVECTOR] = new McuSection(64, 1, 0xFF);
            Sections[StorageTypes.RAM] = new McuSection(64, 8, 0x00);
            Sections[StorageTypes.PROGRAM].WriteImage(600, 125);
            Sections[StorageTypes.BOOT].WriteImage(300, 102);
        }

        public int Port { get; private set; }

        public int ClientCount { get { lock (m_Clients) return m_Clients.Count; } }

        public void Start()
        {
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            m_AcceptThread = new Thread(AcceptLoop);
            m_AcceptThread.Name = "McuStandIn";
            m_AcceptThread.IsBackground = true;
            m_AcceptThread.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                    client.Close();
            }
            m_AcceptThread.Join(5000);
        }

        /// <summary>
        /// Sends one text line to every connected driver, as it is.
        /// </summary>
        public void SendLine(string line)
        {
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                    WriteLine(client, line);
            }
        }

        /// <summary>
        /// Sends a report to every connected driver unasked, as the MCU does when its state
        /// changes.
        /// </summary>
        public void Send(SBM_MESSAGE msg)
        {
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                {
                    lock (Sync)
                        Report(client, msg);
                }
            }
        }

        /// <summary>
        /// The MCU's frame: '&lt;', then hex pairs of the data length, the message number, the data
        /// and a check byte equal to the inverted XOR of the other bytes.
        /// </summary>
        public static string Frame(SBM_MESSAGE msg, byte[] data)
        {
            byte[] frame = new byte[data.Length + 3];
            frame[0] = (byte)data.Length;
            frame[1] = (byte)msg;
            data.CopyTo(frame, 2);
            byte check = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                check ^= frame[i];
            frame[frame.Length - 1] = (byte)~check;
            return "<" + Convert.ToHexString(frame);
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_Listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (m_Clients)
                        m_Clients.Add(client);
                    Thread serve = new Thread(() => Serve(client));
                    serve.IsBackground = true;
                    serve.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                    Receive(client, line);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            finally
            {
                lock (m_Clients)
                    m_Clients.Remove(client);
                client.Close();
            }
        }

        private static void WriteLine(TcpClient client, string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            lock (client)
            {
                try
                {
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// A line from the driver: "###&gt;" and hex pairs of the length byte N, the message
        /// number, the data (none for a query, N bytes for a command) and the check byte. Lines
        /// that are not such a frame are dropped.
        /// </summary>
        private void Receive(TcpClient client, string line)
        {
            int pos = line.LastIndexOf('>');
            if (pos < 0)
                return;
            byte[] frame;
            try
            {
                frame = Convert.FromHexString(line.Substring(pos + 1).Trim());
            }
            catch (FormatException)
            {
                return;
            }
            if (frame.Length < 3)
                return;
            byte check = 0;
            foreach (byte b in frame)
                check ^= b;
            int count = frame.Length - 3;
            if (check != 0xFF || (count != 0 && count != frame[0]))
                return;
            byte[] data = frame[2..(2 + count)];
            lock (Sync)
                Dispatch(client, (SBM_MESSAGE)frame[1], data);
        }

        private static int Short(byte[] data, int at)
        {
            return (short)(data[at] | (data[at + 1] << 8));
        }

        private void Dispatch(TcpClient client, SBM_MESSAGE msg, byte[] d)
        {
            switch (msg)
            {
                case SBM_MESSAGE.ACTIONS:
                    if (d.Length > 0)
                        Act(client, (SBM_ACTIONS)d[0], d);
                    return;
                case SBM_MESSAGE.VVS:
                    if (d.Length > 0)
                        VvsMillivolts = Short(d, 0);
                    break;
                case SBM_MESSAGE.BRIGHTNESS:
                    if (d.Length > 0)
                        Brightness = Short(d, 0);
                    break;
                case SBM_MESSAGE.CHARGERDATA:
                    if (d.Length > 0)
                    {
                        ChargeCurrent = Short(d, 0);
                        ChargeVoltage = Short(d, 2);
                    }
                    break;
                case SBM_MESSAGE.POWERCONFIG:
                    if (d.Length > 0)
                    {
                        PowerButtonOnBattery = PowerButtonOnExternalDC = Short(d, 0);
                        SuspendToOffDuration = Short(d, 2);
                        SuspendToOffBatteryCapacity = Short(d, 4);
                    }
                    break;
                case SBM_MESSAGE.STORAGEINFO:
                    if (d.Length > 0)
                        StorageInfo(client, (StorageTypes)d[0], Short(d, 2), Short(d, 4));
                    return;
                case SBM_MESSAGE.STORAGEDATA_READ:
                    if (d.Length > 0)
                        StorageRead(client, (StorageTypes)d[0], d[1], Short(d, 2));
                    return;
                case SBM_MESSAGE.STORAGEDATA_WRITE:
                    if (d.Length > 0)
                        StorageWrite(client, (StorageTypes)d[0], d[1], Short(d, 2), d);
                    return;
            }
            Report(client, msg);
        }

        /// <summary>
        /// Echoes the action and does it; an action on the status word is followed by a status
        /// frame, and DO_AND_SEND_ALL sends the status and every report.
        /// </summary>
        private void Act(TcpClient client, SBM_ACTIONS action, byte[] d)
        {
            WriteLine(client, Frame(SBM_MESSAGE.ACTIONS, d[0..4]));
            switch (action)
            {
                case SBM_ACTIONS.DO_AND_SEND_ALL:
                    foreach (SBM_MESSAGE m in new[] { SBM_MESSAGE.STATUS, SBM_MESSAGE.MCUVERSION, SBM_MESSAGE.TEMPERATURES,
                        SBM_MESSAGE.VVS, SBM_MESSAGE.BRIGHTNESS, SBM_MESSAGE.CHARGERDATA, SBM_MESSAGE.BATTERYDATA,
                        SBM_MESSAGE.BATTERYINFO, SBM_MESSAGE.POWERCONFIG, SBM_MESSAGE.HWID })
                        Report(client, m);
                    return;
                case SBM_ACTIONS.OPERATE_IN_BOOT_MODE:
                    Status |= (uint)SBM_STATUS.OPERATING_IN_BOOT_MODE;
                    break;
                case SBM_ACTIONS.OPERATE_IN_PROGRAM_MODE:
                    Status &= ~(uint)SBM_STATUS.OPERATING_IN_BOOT_MODE;
                    break;
                case SBM_ACTIONS.SOMSHUTDOWN:
                    Status |= (uint)SBM_STATUS.SHUTDOWN_ACTIVATED;
                    break;
                case SBM_ACTIONS.SOMSLEEP:
                    Status |= (uint)SBM_STATUS.SUSPEND_ACTIVATED;
                    break;
                case SBM_ACTIONS.VVS_ENABLE:
                    // the duration is 0xFFFF for on and 0 for off
                    VvsEnabled = Short(d, 4) != 0;
                    if (VvsEnabled)
                        Status |= (uint)SBM_STATUS.VVS_ENABLED;
                    else
                        Status &= ~(uint)SBM_STATUS.VVS_ENABLED;
                    break;
                default:
                    return;
            }
            Report(client, SBM_MESSAGE.STATUS);
        }

        private void Report(TcpClient client, SBM_MESSAGE msg)
        {
            List<byte> d = new List<byte>();
            void Add(params int[] shorts)
            {
                foreach (int s in shorts)
                {
                    d.Add((byte)s);
                    d.Add((byte)(s >> 8));
                }
            }
            void Text(string s)
            {
                byte[] field = new byte[16];
                Encoding.ASCII.GetBytes(s).CopyTo(field, 0);
                d.AddRange(field);
            }
            switch (msg)
            {
                case SBM_MESSAGE.STATUS:
                    Add((int)(Status & 0xFFFF), (int)(Status >> 16));
                    break;
                case SBM_MESSAGE.MCUVERSION:
                    Add(Sections[StorageTypes.BOOT].Version, Sections[StorageTypes.PROGRAM].Version,
                        HardwareVersion, ProtocolVersion, PackDate(BootDate), PackDate(MainDate));
                    break;
                case SBM_MESSAGE.TEMPERATURES:
                    foreach (double t in Temperatures)
                        Add((int)Math.Round(t * 256));
                    break;
                case SBM_MESSAGE.VVS:
                    d.Add((byte)(VvsEnabled ? 1 : 0));
                    d.Add((byte)(VvsTripped ? 1 : 0));
                    Add(VvsMillivolts, VvsEnabled ? VvsMillivolts : 0, VvsMaxMilliamps, VvsEnabled ? VvsLoadMilliamps : 0);
                    break;
                case SBM_MESSAGE.BRIGHTNESS:
                    Add(Brightness);
                    break;
                case SBM_MESSAGE.CHARGERDATA:
                    Add(ChargeCurrent, ChargeVoltage);
                    break;
                case SBM_MESSAGE.BATTERYDATA:
                    d.Add(1);
                    d.Add(0);
                    Add(BatteryMillivolts, BatteryMilliamps, BatteryAvgMilliamps, (int)Math.Round(BatteryTemperature * 256),
                        BatteryMaxError, RelativeCharge, AbsoluteCharge, RemainCapacity, FullCapacity,
                        RunTimeToEmpty, AvgRunTimeToEmpty, ChargeCycles);
                    break;
                case SBM_MESSAGE.BATTERYINFO:
                    d.Add(1);
                    d.Add(0);
                    Add(BatterySerial);
                    Text(BatteryVendor);
                    Text(BatteryChemistry);
                    Text(BatteryManufacturer);
                    Add(BatteryDate.Day, BatteryDate.Month, BatteryDate.Year);
                    break;
                case SBM_MESSAGE.POWERCONFIG:
                    Add(PowerButtonOnBattery, PowerButtonOnExternalDC, SuspendToOffDuration, SuspendToOffBatteryCapacity);
                    break;
                case SBM_MESSAGE.HWID:
                    Add(HardwareIdRF, HardwareIdSB, 0, 0);
                    break;
                default:
                    return;
            }
            WriteLine(client, Frame(msg, d.ToArray()));
        }

        // (year - 2000) * 1000 + (month - 1) * 31 + day
        private static int PackDate(DateTime date)
        {
            return (date.Year - 2000) * 1000 + (date.Month - 1) * 31 + date.Day;
        }

        /// <summary>
        /// Answers id, property, length, offset, CRC-16 of those bytes, sector size, sectors.
        /// </summary>
        private void StorageInfo(TcpClient client, StorageTypes store, int length, int offset)
        {
            McuSection s;
            if (!Sections.TryGetValue(store, out s))
                return;
            int from = Math.Clamp(offset, 0, s.Data.Length);
            int count = Math.Clamp(length, 0, s.Data.Length - from);
            byte[] d = new byte[12];
            d[0] = (byte)store;
            McuSection.PutShort(d, 2, length);
            McuSection.PutShort(d, 4, offset);
            McuSection.PutShort(d, 6, SBMdriver.Crc16(s.Data[from..(from + count)], count, 0));
            McuSection.PutShort(d, 8, s.SectorSize);
            McuSection.PutShort(d, 10, s.Sectors);
            WriteLine(client, Frame(SBM_MESSAGE.STORAGEINFO, d));
        }

        /// <summary>
        /// Answers id, count, offset and 16 bytes holding the count bytes read.
        /// </summary>
        private void StorageRead(TcpClient client, StorageTypes store, int count, int offset)
        {
            McuSection s;
            if (!Sections.TryGetValue(store, out s))
                return;
            int from = Math.Clamp(offset, 0, s.Data.Length);
            count = FailReads ? 0 : Math.Clamp(count, 0, Math.Min(16, s.Data.Length - from));
            byte[] d = new byte[20];
            d[0] = (byte)store;
            d[1] = (byte)count;
            McuSection.PutShort(d, 2, offset);
            Array.Copy(s.Data, from, d, 4, count);
            WriteLine(client, Frame(SBM_MESSAGE.STORAGEDATA_READ, d));
        }

        /// <summary>
        /// Stores count of the 16 data bytes at offset and answers id, count, offset and the
        /// CRC-16 of the bytes written.
        /// </summary>
        private void StorageWrite(TcpClient client, StorageTypes store, int count, int offset, byte[] data)
        {
            McuSection s;
            if (!Sections.TryGetValue(store, out s))
                return;
            int from = Math.Clamp(offset, 0, s.Data.Length);
            count = Math.Clamp(count, 0, Math.Min(16, s.Data.Length - from));
            Array.Copy(data, 4, s.Data, from, count);
            byte[] d = new byte[6];
            d[0] = (byte)store;
            d[1] = (byte)count;
            McuSection.PutShort(d, 2, offset);
            McuSection.PutShort(d, 4, SBMdriver.Crc16(data[4..(4 + count)], count, 0));
            WriteLine(client, Frame(SBM_MESSAGE.STORAGEDATA_WRITE, d));
        }
    }
}
