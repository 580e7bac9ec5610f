/*
 * Drives a serial or TCP link to the system board MCU: the factory opens a link and probes it with
 * a status query, the constructor wraps the stream in a reader and writer and prepares a
 * background receiver thread, and Start runs that thread. Outgoing commands are packed as a length
 * byte, a message number and a little-endian payload, then written by Encode as an ASCII hex line
 * with an inverted XOR checksum, and SendMessage serializes all writes under one lock. The
 * receiver reads lines, Decode turns the hex after the last '<' back into bytes and checks length
 * and checksum, and Parse raises the event for that message number when a handler is attached. The
 * status word in m_CurrentStatus is shared: the receiver rewrites it on each status and VVS reply,
 * while ActionAndAcknowledge clears or sets a bit and polls until the receiver changes it. Callers
 * subscribe to events before Start, may then call GetCurrentState, and Shutdown closes the link
 * and waits for the receiver.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Agilent.IxbeTro.Utility;
using SerialPort = System.IO.Ports.SerialPort;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
    /// <summary>
    /// Holds at most one link; a driver built without a stream has no receiver thread and drops
    /// every send, and that is what the factory returns when no MCU answers.
    /// </summary>
    public class SBMdriver
    {
        /// <summary>
        /// Status changed.  We have an initial copy at PowerUp.  Later, this is sent updated only when the value changes
        /// </summary>
        public event SBMResponseDelegate SBMStatusResponse;
        /// <summary>
        /// Version 
        /// </summary>
        public event SBMResponseDelegate SBMVersionResponse;
        /// <summary>
        /// One time
        /// </summary>
        public event SBMResponseDelegate SBMTemperatureResponse;
        /// <summary>
        /// Query only
        /// </summary>
        public event SBMResponseDelegate SBMVVSResponse;
        /// <summary>
        /// If the VVS status changes.
        /// </summary>
        public event SBMResponseDelegate SBMVVSStatusResponse;
        /// <summary>
        /// Battery details.
        /// </summary>
        public event SBMResponseDelegate SBMBatteryDetailsResponse;
        /// <summary>
        /// Battery changes, or queried.
        /// </summary>
        public event SBMResponseDelegate SBMBatteryInfoResponse;
        /// <summary>
        /// Once every startup, or on command
        /// </summary>
        public event SBMResponseDelegate SBMChargerDataResponse;
        /// <summary>
        /// Once at startup, or on command
        /// </summary>
        public event SBMResponseDelegate SBMStorageInfoResponse;
        /// <summary>
        /// On Command only
        /// </summary>
        public event SBMResponseDelegate SBMStorageDataResponse;
        /// <summary>
        /// On Command
        /// </summary>
        public event SBMResponseDelegate SBMStorageWriteResponse;
        /// <summary>
        /// At startup, or on command (enhanced version of VVS)
        /// </summary>
        public event SBMResponseDelegate SBMBrightnessResponse;
        /// <summary>
        /// On query, and whenever the power button duration in the status changes
        /// </summary>
        public event SBMResponseDelegate SBMPowerConfigResponse;
        /// <summary>
        /// errors
        /// </summary>
        public event SBMResponseDelegate SBMProtocolErrorResponse;
        /// <summary>
        /// Once the first status is received.
        /// Changes to the status word.
        /// Status is received in decimal formate (rather than the hex formate of the status word)
        /// </summary>
        public event SBMResponseDelegate SBMPowerStatusResponse;
        /// <summary>
        /// Power Button was pressed without automatic shutdown.
        /// Someone is pressing the power button, but they may or may not hold it all the way to
        /// shutdown the unit.   Telling them the PB is being used is not utilized ( a popup that tries
        /// to tell them to hold it is probably annoying more than helpful.  It does not go away on its own.)
        /// </summary>
        public event SBMResponseDelegate SBMPowerButtonResponse;
        /// <summary>
        /// Take us out of suspend.  On powerup, you will not of course have heard, but this way
        /// you can tell an interface to exit the suspend mode.
        /// </summary>
        public event SBMResponseDelegate SBMResumeFromPauseResponse;
        /// <summary>
        /// Both RF and SB are read from the system board MCU in one message.
        /// </summary>
        public event SBMResponseDelegate SBMHardwareIDResponse;

        /// <summary>
        /// Opaque value kept for callers; nothing in this class reads it.
        /// </summary>
        public object SBMSessionID { get { return m_SessionId; } set { m_SessionId = value; } }
        /// <summary>
        /// Last status word as adjusted by Parse, including the VVS trip latch and any bit
        /// ActionAndAcknowledge set or cleared while waiting.
        /// </summary>
        public int Status { get { return m_CurrentStatus; } }
        /// <summary>
        /// Set from the boot-mode bit of each status message the receiver parses.
        /// </summary>
        public bool InBootMode { get; private set; }
        /// <summary>
        /// When true, each parsed incoming line is echoed through SBMProtocolErrorResponse as
        /// MESSAGE_IN with the running count of parsed messages.
        /// </summary>
        public bool TraceIn { get; set; }
        /// <summary>
        /// When true, each line written is echoed through SBMProtocolErrorResponse as MESSAGE_OUT
        /// with the send count.
        /// </summary>
        public bool TraceOut { get; set; }
        /// <summary>
        /// These counters are changed only by this class; ClearAllMsgCounters resets all of them
        /// except RxMsgBadCheckSums.
        /// </summary>
        public int RxSOMMissing { get; private set; }
        public int RxSOMNotFirst { get; private set; }
        public int RxReadExceptions { get; private set; }
        public int RxParseErrors { get; private set; }
        /// <summary>
        /// Counts every frame Parse did not accept, whether it returned an error code or threw; a
        /// throw also adds to RxParseErrors.
        /// </summary>
        public int RxParseExceptions { get; private set; }
        public int RxMsgParsed { get; private set; }
        public int RxMsgBadCheckSums { get; private set; }
        public int TxExceptions { get; private set; }
        public int TxMsgs { get; private set; }
        /// <summary>
        /// Time of the last successfully parsed frame; keeps its default value until one arrives.
        /// </summary>
        public DateTime RxLastMsg { get; private set; }
        /// <summary>
        /// 0 until the receiver runs, 1 while it reads, -1 if it started without a reader or
        /// stopped after Shutdown cleared the reader; other exits leave it at 1.
        /// </summary>
        public int RxState { get; private set; }
        public bool SuspendActive { get; set; }
        public bool ShutdownActivate { get; set; }
        /// <summary>
        /// Handlers run on the receiver thread, so a slow handler delays reading of later lines,
        /// and a handler that throws is counted as a parse error.
        /// </summary>
        public delegate void SBMResponseDelegate(SBMResponse response);


        /// <summary>
        /// Tries the configured COM port, then a second description, and always returns a driver,
        /// so callers test IsConnected rather than null.
        /// </summary>
        public static SBMdriver SBMFactory()
        {
            // System Board Monitor defaults to COM_PORT or PREBOOT_PORT
            SBMdriver driver = SBMFactory("COM", FileSystem.SBMPort);
            if (driver == null)
            {
                // If System Board Monitor is connected above preboot bridge due to assembly error,
                // it will be FTDI D2XX driver
                driver = SBMFactory("FTDI", "IxbeTro Hardware D");
            }
            if (driver == null)
            {
                driver = new SBMdriver(null,null);
            }
            return driver;
        }

        /// <summary>
        /// Returns a connected driver whose receiver is not yet started, or null when the link
        /// can't be opened, the probe fails or iotype matches no case; "NULL" gives an unconnected
        /// driver. The type test ignores case, so "com" works too.
        /// </summary>
        public static SBMdriver SBMFactory(string iotype, string desc)
        {
                SBMdriver driver = null;
            switch (iotype.ToUpper())
            {
                case "COM":
                    {
                        // 38400 baud, no parity, 8 data bits, one stop bit; the same port object
                        // is reused across the retries.
                        SerialPort port = new SerialPort(desc,38400, Parity.None, 8, StopBits.One);
                        try
                        {
                            // Up to three open, probe and close rounds; each failed probe closes
                            // the port so the next Open starts fresh.
                            for (int retry = 0; retry < 3; retry++)
                            {
                                port.Open();
                                // Handshake, buffers and timeouts are set after Open; the
                                // one-second read timeout bounds each probe read.
                                port.Handshake = Handshake.XOnXOff;
                                port.DiscardNull = true;
                                port.WriteTimeout = 2000;
                                port.DiscardInBuffer();
                                port.DiscardOutBuffer();
                                port.ReadTimeout = 1000;
                                if (CheckForSBM(port.BaseStream) == true)
                                {
                                    // Drops any rest of the probe reply, then leaves a ten-second
                                    // read timeout for the receiver, which treats a timed-out read
                                    // as a quiet line and reads again.
                                    port.DiscardInBuffer();
                                    port.DiscardOutBuffer();
                                    port.ReadTimeout = 10000;
                                    driver = new SBMdriver(port, port.BaseStream);
                                    return driver;
                                }
                                port.Close();
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure while opening or probing, such as a missing port, ends
                            // here and the method returns null.
                            port.Close();
                        }
                    } break;

                case "SOCKET":
                    {
                        int port = 13000;
                        String host = "localhost";
                        // desc is "host:port"; a lone part leaves both host and port at their
                        // defaults, and three or more parts keep the host but not the port.
                        // Example: "box:14000" gives box and 14000, while "box" gives localhost
                        // and 13000.
                        String[] portstuff = desc.Split(':');
                        if (portstuff.Length > 1)
                            host = portstuff[0];
                        if (portstuff.Length == 2)
                            port = int.Parse(portstuff[1]);

                        try
                        {
                            // Connect or probe failures that raise SocketException are caught
                            // below, and the method returns null.
                            TcpClient socket = new TcpClient(host, port);
                            if (CheckForSBM(socket.GetStream()) == true)
                            {
                                driver = new SBMdriver(socket, socket.GetStream());
                                return driver;
                            }
                            socket.Close();
                        }
                        catch (SocketException)
                        {
                        }
                    } break;

                case "NULL":
                    {
                        driver = new SBMdriver(null, null);
                    } break;

            }
            return driver;
        }

        /// <summary>
        /// Probe that decides whether an MCU answers on the stream: sends a status query and
        /// returns true when a reply line holding a '&lt;' frame comes back within about a second.
        /// It reads no further than that line, so the receiver takes the stream from there.
        /// </summary>
        private static bool CheckForSBM(Stream stream)
        {
            // FormatQuery is an instance method, so a throwaway driver without a stream builds the
            // query; having no stream, it creates no thread.
            byte[] query = Encoding.ASCII.GetBytes(new SBMdriver(null, null).FormatQuery(SBM_MESSAGE.STATUS) + Environment.NewLine);
            // The caller's timeout is saved so the finally block can restore it for the receiver.
            int readTimeout = stream.CanTimeout ? stream.ReadTimeout : 0;
            try
            {
                if (stream.CanTimeout)
                {
                    stream.ReadTimeout = 1000;
                }
                stream.Write(query, 0, query.Length);
                stream.Flush();
                // The deadline is checked only between bytes; a silent link ends instead through
                // the one-second read timeout, whose exception lands in the catch.
                DateTime end = DateTime.Now.AddSeconds(1);
                StringBuilder line = new StringBuilder();
                while (DateTime.Now < end)
                {
                    int c = stream.ReadByte();
                    // End of stream means the peer closed, so the probe fails at once.
                    if (c < 0)
                    {
                        return false;
                    }
                    // Lines are split on '\n' only; a '\r' stays in the line but does not affect
                    // the '<' search.
                    if (c != '\n')
                    {
                        line.Append((char)c);
                    }
                    else if (line.ToString().IndexOf('<') >= 0)
                    {
                        return true;
                    }
                    else
                    {
                        // A line without '<', such as echo or startup text, is dropped and the
                        // next line is tried.
                        line.Length = 0;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                // a read that times out, or any other I/O error, ends the probe
                return false;
            }
            finally
            {
                if (stream.CanTimeout)
                {
                    stream.ReadTimeout = readTimeout;
                }
            }
        }

        /// <summary>
        /// RxMsgBadCheckSums, RxLastMsg and RxState are left as they are.
        /// </summary>
        public void ClearAllMsgCounters()
        {
            RxMsgParsed = 0;
            TxMsgs = 0;
            RxSOMMissing = 0;
            RxSOMNotFirst = 0;
            RxReadExceptions = 0;
            TxExceptions = 0;
            RxParseErrors = 0;
            RxParseExceptions = 0;
        }

        /// <summary>
        /// Does nothing for a driver that never had a port. Clearing the reader first is the
        /// receiver's stop signal; closing the port then makes its blocked read fail, and
        /// StopReceiver waits for it.
        /// </summary>
        public void Shutdown()
        {
            if (m_Port == null)
            {
                return;
            }
            // With no reader left, the receiver returns after the read error that closing the
            // link gives it.
            m_StreamReader = null;
            if (m_Port is SerialPort)
            {
                SerialPort port = (SerialPort)m_Port;
                port.Close();
                port = null;
                StopReceiver();
                return;
            }
            if (m_Port is TcpClient)
            {
                TcpClient port = (TcpClient)m_Port;
                port.Close();
                StopReceiver();
            }
        }

        /// <summary>
        /// Waits up to 15 seconds for the receiver to end, but never from the receiver thread
        /// itself, where Join could only run out its timeout.
        /// </summary>
        private void StopReceiver()
        {
            if (m_ListenerThread != null && m_ListenerThread.IsAlive && Thread.CurrentThread != m_ListenerThread)
            {
                m_ListenerThread.Join(15000);
            }
        }

        /// <summary>
        /// Private: links come from SBMFactory. The thread is created but not started, so events
        /// can be subscribed before Start.
        /// </summary>
        private SBMdriver(object port, Stream stream)
        {
            m_Port = port;
            TraceIn = false;
            TraceOut = false;
            RxState = 0;
            ClearAllMsgCounters();
            m_SendLock = new object();
            
            if (stream != null)
            {
                m_StreamReader = new StreamReader(stream);
                m_StreamWriter = new StreamWriter(stream);
                // AutoFlush pushes each write to the stream; SendMessage also flushes explicitly.
                m_StreamWriter.AutoFlush = true;

                m_ListenerThread = new Thread(sbmReceiver);
                m_ListenerThread.Name = "SystemBoardMonitor";
                // As a background thread it does not keep the process alive if Shutdown is never
                // called.
                m_ListenerThread.IsBackground = true;
            }
            else
            {
                m_StreamReader = null;
                m_StreamWriter = null;
            }
        }

        /// <summary>
        /// True for any driver built with a port object; the unconnected driver has none.
        /// </summary>
        public bool IsConnected()
        {
            return (m_Port != null);
        }

        /// <summary>
        /// Call at most once, since starting the same thread twice throws. The 200 ms pause gives
        /// the receiver time to begin reading before the caller sends.
        /// </summary>
        public void Start()
        {
            m_TimeOfLastTxMsg = DateTime.Now.Ticks;
            if (m_ListenerThread != null)
            {
                m_ListenerThread.Start();
                Thread.Sleep(200);
            }
        }

        public void GetCurrentState()
        {
            // Requests DO_AND_SEND_ALL with duration -1, sent as FFFF; the replies arrive later as
            // events from the receiver.
            SendAction(SBM_ACTIONS.DO_AND_SEND_ALL, true);
        }

        /// <summary>
        /// Cleared once battery info has been parsed, or when a status shows no battery; while set,
        /// each battery-data reply triggers a battery-info query.
        /// </summary>
        private bool m_QueryBatteryInfo = true;

        /// <summary>
        /// Body of the receiver thread: one frame per line, with read, decode and parse failures
        /// counted and reported through SBMProtocolErrorResponse instead of ending the loop.
        /// </summary>
        private void sbmReceiver()
        {
            String retString;
            // Reused for every frame, so bytes past the current frame still hold older data.
            byte[] inData = new byte[256];
            if (m_StreamReader == null)
            {
                RxState = -1;
                return;
            }

            RxState = 1;
            try
            {
                while (true)
                {
                    try
                    {
                        // Blocks until a whole line arrives or the read times out; ReadLine strips
                        // the line ending and returns null at end of stream.
                        retString = m_StreamReader.ReadLine();
                    }
                    catch (ThreadAbortException)
                    {
                        retString = null;
                        return;
                    }
                    catch (TimeoutException)
                    {
                        // A timeout is normal when the MCU is quiet; the loop sleeps and reads
                        // again.
                        retString = null;
                    }
                    catch (Exception)
                    {
                        RxReadExceptions++;
                        // Shutdown clears the reader before closing the link, so a read error seen
                        // afterwards ends the thread; otherwise the error is only counted.
                        if (m_StreamReader == null)
                        {
                            RxState = -1;
                            return;
                        }
                        retString = null;
                    }
                    // A null line from end of stream, a timeout or a read error falls through to
                    // the 50 ms sleep at the bottom of the loop.
                    if (retString != null)
                    {
                        // Decode returns the byte count without the checksum, or 0 for any
                        // rejected line, having already reported why.
                        int byteCount = Decode(retString, inData);
                        // Valid ASCII hex after '<', succesfully decoded, and valid checksum
                        if (byteCount == 0)
                            continue;

                        SBM_MSGERROR ret;
                        try
                        {
                            // Parse calls the event handlers, so an exception from a handler is
                            // also caught here and counted as a parse error.
                            ret = Parse(inData, byteCount);
                        }
                        catch (Exception)
                        {
                            RxParseErrors++;
                            ret= SBM_MSGERROR.PARSE_ERROR;
                        }
                        // Any code but SUCCESS, so this covers both rejected frames and
                        // exceptions caught above.
                        if (ret != SBM_MSGERROR.SUCCESS)
                        {
                            RxParseExceptions++;
                            ResponseError(ret, RxParseExceptions, retString);
                            continue;
                        }
                        RxMsgParsed++;
                        if (TraceIn)
                        {
                            ResponseError(SBM_MSGERROR.MESSAGE_IN, RxMsgParsed,retString);
                        }
                        RxLastMsg = DateTime.Now;
                        continue;
                    }

//-----------------------and come here when nothing read that last time
                    Thread.Sleep(50);

                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Every report, trace echoes included, goes through this one event; with no handler it is
        /// dropped.
        /// </summary>
        private void ResponseError(SBM_MSGERROR err, int count, string lastMsg)
        {
            if (SBMProtocolErrorResponse != null)
            {
                SBMProtocolErrors msg = new SBMProtocolErrors();
                msg.m_Counts = count;
                msg.m_Error = err.ToString();
                msg.m_Data = lastMsg;
                SBMProtocolErrorResponse(msg);
            }
        }

        /// <summary>
        /// Builds "###&gt;" followed by two uppercase hex digits per byte and one trailing checksum
        /// byte, the inverse of the XOR of all bytes. Example: bytes 00 02 XOR to 02, inverted FD,
        /// giving "###&gt;0002FD".
        /// </summary>
        private string Encode(byte[] outData, int count)
        {
            string numberSet = "0123456789ABCDEF";
            StringBuilder frame = new StringBuilder("###>");

            byte tobeInverted = 0;
            for (int i = 0; i < count; i++)
            {
                frame.Append(numberSet[((outData[i] >> 4) & 0x0F)]);
                frame.Append(numberSet[(outData[i] & 0x0F)]);
                tobeInverted = (byte)(outData[i] ^ (tobeInverted));
            }

            tobeInverted = (byte)(~tobeInverted);
            frame.Append(numberSet[((tobeInverted >> 4) & 0x0F)]);
            frame.Append(numberSet[((tobeInverted) & 0x0F)]);
            return frame.ToString();
        }

        /// <summary>
        /// Payload is the action byte, a zero reserved byte, then delay and duration as 16-bit
        /// little-endian words: delay 1000 is E8 03 and duration -1 is FF FF. Six payload bytes are
        /// written, so the ACTIONS entry in McuMsgOutDataSize must be at least 6.
        /// </summary>
        public string FormatAction(SBM_ACTIONS a, int delay, int duration)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)SBM_MESSAGE.ACTIONS]];
            outData[0] = McuMsgOutDataSize[(int)SBM_MESSAGE.ACTIONS];
            outData[1] = (byte)SBM_MESSAGE.ACTIONS;
            outData[2] = (byte)a;
            outData[3] = 0x00;    //Reserved
            outData[4] = (byte)(delay & 0x0FF);
            outData[5] = (byte)((delay >> 8) & 0x0FF);
            outData[6] = (byte)(duration & 0x0FF);
            outData[7] = (byte)((duration >> 8) & 0x0FF);

            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// Writes the frame plus a newline under m_SendLock, since the receiver thread also sends
        /// queries while callers send commands. It returns true even when the write fails or no
        /// writer exists; a failure shows only as TxExceptions and a WRITE_EXCEPTION report.
        /// </summary>
        public bool SendMessage(string msg)
        {
            if (m_StreamWriter != null)
            {
                lock (m_SendLock)
                {
                    try
                    {
                        m_StreamWriter.WriteLine(msg);
                        m_StreamWriter.Flush();
                        TxMsgs++;
                        if (TraceOut)
                        {
                            ResponseError(SBM_MSGERROR.MESSAGE_OUT, TxMsgs, msg);
                        }
                    }
                    catch (Exception)
                    {
                        TxExceptions++;
                        ResponseError(SBM_MSGERROR.WRITE_EXCEPTION, TxExceptions, msg);
                    }
                }
            }
            return true;
        }

        public bool SendAction(SBM_ACTIONS a, bool onoff)
        {
            if (onoff == true)
            {
                // On sends duration -1, which goes out as FFFF; off sends duration 0. Delay is 0
                // in both cases.
                return SendMessage(FormatAction(a, 0, -1));
            }
            return SendMessage(FormatAction(a, 0, 0));
        }

        public bool SendAction(SBM_ACTIONS a, int delay, int duration)
        {
            return SendMessage(FormatAction(a, delay, duration));
        }

        /// <summary>
        /// Volts become millivolts truncated to a short: 5.0 gives 5000 and 3.3335 gives 3333;
        /// values above 32.767 V don't fit in a short.
        /// </summary>
        public bool SendVVSCommand(double voltage)
        {
            short setV = (short)(voltage*1000);
            return SendMessage(FormatShortCommand(SBM_MESSAGE.VVS, setV));
        }

        /// <summary>
        /// Current and voltage are truncated to whole numbers with no scaling and sent current
        /// first, each as a little-endian word.
        /// </summary>
        public bool SendBatteryChargerCommand( double chargeCurrent, double chargeVoltage)
        {
            return SendMessage(FormatShort2Command(SBM_MESSAGE.CHARGERDATA,
                (short)chargeCurrent, (short)chargeVoltage));
        }

        /// <summary>
        /// The single payload byte is 1, as in SendBatteryData.
        /// </summary>
        public bool SendBatteryInfo()
        {
            return SendMessage(FormatByteCommand(SBM_MESSAGE.BATTERYINFO, 1));
        }

        public bool SendBatteryData()
        {
            return SendMessage(FormatByteCommand(SBM_MESSAGE.BATTERYDATA, 1));
        }

        /// <summary>
        /// Sends the three values in the given order as 16-bit little-endian words, the same
        /// message and layout as SendPowerOnAndSuspend.
        /// </summary>
        public bool SendPowerOnSuspend(int powerondelay, int suspend, int batterycapacity)
        {
            return SendMessage(FormatShort3Command(SBM_MESSAGE.POWERCONFIG, (short)powerondelay, (short)suspend, (short)batterycapacity));
        }


        public bool SendReadStorageInfo(StorageTypes store, short offset, short len)
        {
            // Wire order is store, length, then offset, although offset is the second parameter
            // here; the store byte fills a whole 16-bit slot.
            return SendMessage(FormatShort3Command(SBM_MESSAGE.STORAGEINFO, (byte)store, len, offset));
        }

        public bool SendReadStorageData(StorageTypes store, int offset, int count)
        {
            // The first word packs the store in its low byte and the count in its high byte: store
            // 2 with count 16 gives 0x1002, sent as 02 10, then the offset word. Counts above 255
            // lose their high bits.
            return SendMessage(FormatShort2Command(SBM_MESSAGE.STORAGEDATA_READ, (short)(((byte)store) | ((count<<8)&0xFF00)), (short)offset));
        }

        /// <summary>
        /// count must not exceed 16 or data.Length; see FormatWriteDataStorage.
        /// </summary>
        public bool SendWriteStorageData(StorageTypes store, short offset, short count, byte[] data)
        {
            return SendMessage(FormatWriteDataStorage(store, offset, count, data));
        }

        public bool SendBackLightCommand(double percent)
        {
            // The percentage is truncated, so 75.9 sends 75.
            return SendMessage(FormatShortCommand(SBM_MESSAGE.BRIGHTNESS, (short)percent));
        }

        public bool SendPowerOnAndSuspend(short powerButtonOnDelay, int suspendModeToOffDuration, int suspendModeToOffLowBattery)
        {
            return SendMessage(FormatShort3Command(SBM_MESSAGE.POWERCONFIG, powerButtonOnDelay, (short)suspendModeToOffDuration, (short)suspendModeToOffLowBattery));
        }

        public bool SendQuery(SBM_MESSAGE m)

        {
            return SendMessage(FormatQuery(m));
        }

        /// <summary>
        /// Sends only the length byte and the message number; the length byte is still copied from
        /// the outgoing size table although no payload follows.
        /// </summary>
        public string FormatQuery(SBM_MESSAGE m)
        {
            byte[] outData = new byte[2];
            outData[0] = McuMsgOutDataSize[(int)m];
            outData[1] = (byte)m;
            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// The Format helpers share one layout: length byte from McuMsgOutDataSize, message number,
        /// then the values. An array sized from a table entry smaller than the bytes written is too
        /// short, and the write throws.
        /// </summary>
        private string FormatByteCommand(SBM_MESSAGE m, byte data)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)m]];
            outData[0] = McuMsgOutDataSize[(int)m];
            outData[1] = (byte)m;
            outData[2] = data;
            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// Needs an outgoing size of at least 2; the short goes low byte first, so 5000 is 88 13.
        /// </summary>
        private string FormatShortCommand(SBM_MESSAGE m, short data)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)m]];
            outData[0] = McuMsgOutDataSize[(int)m];
            outData[1] = (byte)m;
            outData[2] = (byte)(data & 0xFF);
            outData[3] = (byte)((data >> 8) & 0xFF);
            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// Needs an outgoing size of at least 4; each short is little-endian.
        /// </summary>
        private string FormatShort2Command(SBM_MESSAGE m, short data1, short data2)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)m]];
            outData[0] = McuMsgOutDataSize[(int)m];
            outData[1] = (byte)m;
            outData[2] = (byte)(data1 & 0xFF);
            outData[3] = (byte)((data1 >> 8) & 0xFF);
            outData[4] = (byte)(data2 & 0xFF);
            outData[5] = (byte)((data2 >> 8) & 0xFF);
            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// Needs an outgoing size of at least 6; a larger entry leaves trailing zero bytes in the
        /// payload.
        /// </summary>
        private string FormatShort3Command(SBM_MESSAGE m, short data1, short data2, short data3)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)m]];
            outData[0] = McuMsgOutDataSize[(int)m];
            outData[1] = (byte)m;
            outData[2] = (byte)(data1 & 0xFF);
            outData[3] = (byte)((data1 >> 8) & 0xFF);
            outData[4] = (byte)(data2 & 0xFF);
            outData[5] = (byte)((data2 >> 8) & 0xFF);
            outData[6] = (byte)(data3 & 0xFF);
            outData[7] = (byte)((data3 >> 8) & 0xFF);
            return Encode(outData, outData.Length);
        }

        /// <summary>
        /// Payload is store, count, offset low and high, then 16 data bytes with the unused tail
        /// zeroed; 6 + 16 bytes are written, so this message's entry must be at least 20. A count
        /// above 16 or above data.Length throws IndexOutOfRangeException.
        /// </summary>
        private string FormatWriteDataStorage(StorageTypes st, int offset, short count, byte[] data)
        {
            byte[] outData = new byte[2 + McuMsgOutDataSize[(int)SBM_MESSAGE.STORAGEDATA_WRITE]];
            outData[0] = McuMsgOutDataSize[(int)SBM_MESSAGE.STORAGEDATA_WRITE];
            outData[1] = (byte)SBM_MESSAGE.STORAGEDATA_WRITE;
            outData[2] = (byte)st;
            outData[3] = (byte)(count & 0xFF);
            outData[4] = (byte)(offset & 0xFF);
            outData[5] = (byte)((offset >> 8) & 0xFF);
            int i;
            for (i = 0; i < count; i++)
            {
                outData[6 + i] = data[i];
            }
            for (; i < 16; i++)
            {
                outData[6 + i] = 0;
            }
            return Encode(outData, outData.Length);
        }


        /// <summary>
        /// inData holds length byte, message number and payload; count is not read here. The length
        /// byte must equal the incoming size table entry, and Decode has already matched that byte
        /// to the decoded count, so each case's fixed-offset reads stay inside the frame.
        /// </summary>
        private SBM_MSGERROR Parse(Byte[] inData, int count)
        {

            int index = 0;
            int len = inData[index++];
            SBM_MESSAGE inCommand = (SBM_MESSAGE)inData[index++];
            // Numbers above MAX are rejected before they index the size table.
            if (inCommand > SBM_MESSAGE.MAX)    // Check for message beyond current version
            {
                return SBM_MSGERROR.DECODE_BAD_MSG_NUM;
            }

            if (len != McuMsgInDataSize[(int)inCommand])
            {
                return SBM_MSGERROR.DECODE_MSG_SIZE;
            }

            switch (inCommand)
            {
                case SBM_MESSAGE.STATUS:
                {
                    int newstat;
                    // Four bytes, least significant first: 01 00 00 80 gives 0x80000001, which is
                    // negative as an int.
                    newstat  = (int)((inData[index++] & 0xFF)
                            | ((inData[index++] << 8) & 0xFF00)
                            | ((inData[index++] << 16) & 0xFF0000)
                            | ((inData[index++] << 24) & 0xFF000000));
                    // The raw word goes out before any VVS adjustment below, on every status
                    // message, changed or not.
                    if (SBMStatusResponse != null)
                    {
                        SBMStatus status = new SBMStatus();
                        status.m_Status = (uint)newstat;
                        SBMStatusResponse(status);
                    }
                    InBootMode = ((newstat & (int)SBM_STATUS.OPERATING_IN_BOOT_MODE) != 0);
                    // Created on the first status so later battery-data replies have an object
                    // whose percent they can update.
                    if (m_CurrentPowerStatus == null)
                    {
                        m_CurrentPowerStatus = new SBMPowerStatusChange();
                    }
                    // Taken against the stored word, which may hold the VVS latch or a bit set by
                    // ActionAndAcknowledge, so it can differ from the MCU's previous raw word.
                    int differences = newstat ^ m_CurrentStatus;
                    // Power status, power button and resume handling happen only when the word
                    // differs from the stored one.
                    if (newstat != m_CurrentStatus)
                    {
                        SBMPowerStatusChange newPowerStatus = new SBMPowerStatusChange();
                        // The percent is carried over; only battery-data replies change it.
                        newPowerStatus.m_Percent = m_CurrentPowerStatus.m_Percent;
                        newPowerStatus.m_ExternalDC = ((newstat & (int)SBM_STATUS.EXTERNAL_DC) != 0) ? true : false;
                        newPowerStatus.m_Battery = ((newstat & (int)SBM_STATUS.BATTERY) != 0) ? true : false;
                        // Sequence is important, this is what the logic says we should do    FS-7797
                        if (newPowerStatus.m_Battery == true)
                        {
                            // Bits are tested in this order and the first hit wins: charging,
                            // fully charged, error, discharging, over-voltage, then external DC
                            // counts as charging and anything else as functional. Example:
                            // charging and error both set gives Charging.
                            if ((newstat & (int)SBM_STATUS.BATTERY_CHARGING) != 0)
                            {
                               newPowerStatus.m_State = BatteryState.Charging;
                            }
                            else if ((newstat & (int)SBM_STATUS.BATTERY_FULLY_CHARGED) != 0)
                            {
                                newPowerStatus.m_State = BatteryState.Charged;
                            }
                            else if ((newstat & (int)SBM_STATUS.BATTERY_ERROR) != 0)
                            {
                                newPowerStatus.m_State = BatteryState.ErrorBatteryCommunications;
                            }
                            else if ((newstat & (int)SBM_STATUS.BATTERY_DISCHARGING) != 0)
                            {
                                newPowerStatus.m_State = BatteryState.Functional;
                            }
                            else if ((newstat & (int)SBM_STATUS.BATTERY_OVERVOLT) != 0)
                            {
                                newPowerStatus.m_State = BatteryState.ErrorBatteryOverVoltage;
                            }
                            else if (newPowerStatus.m_ExternalDC == true)
                            {
                                newPowerStatus.m_State = BatteryState.Charging;
                            }
                            else
                            {
                                newPowerStatus.m_State = BatteryState.Functional;
                            }
                        }
                        else
                        {
                           newPowerStatus.m_State = BatteryState.NotInstalled;
                            // With no battery, the battery-info query that follows battery data is
                            // no longer sent.
                            m_QueryBatteryInfo = false;
                        }
                        if (m_CurrentPowerStatus != newPowerStatus)
                        {
                            m_CurrentPowerStatus = newPowerStatus;
                            if (SBMPowerStatusResponse != null)
                            {
                                SBMPowerStatusResponse(m_CurrentPowerStatus);
                            }
                        }

                        // Notify that someone may have pressed the Power Switch
                        if (((differences & (int)SBM_STATUS.POWERBUTTON_DOWN) != 0) && (SBMPowerButtonResponse != null))
                        {
                            // Runs when the button bit flipped and a handler exists. A press
                            // records the time and reports 0 ms; a release reports the held time
                            // in milliseconds, raised to at least 1 so that 0 always means
                            // pressed. Example: a release 1500 ms after the press reports 1500.
                            long downTicks = 0;
                            int downms = 0;
                            if ((newstat & (int)SBM_STATUS.POWERBUTTON_DOWN) != 0)
                            {
                                m_PowerButtonDownTicks = (System.DateTime.Now).Ticks;
                            }
                            else // power button has been released
                            {
                                downTicks = (System.DateTime.Now).Ticks - m_PowerButtonDownTicks;
                                downms = (int)(downTicks / TimeSpan.TicksPerMillisecond);
                                if (downms == 0)
                                {
                                    downms++;
                                }

                            }

                            SBMPowerButtonResponse(new SBMPowerButtonChange(downms));
                        }

                        // Raised on every changed status while the suspend bit is set, not only
                        // when that bit turns on.
                        if (((newstat & (int)SBM_STATUS.SUSPEND_ACTIVATED) != 0) && (SBMResumeFromPauseResponse != null))
                        {
                            SBMResumeFromPauseResponse(new SBMResumeFromPause());
                        }

                    }

                    // AUTO_ON becomes 1 or 0 and is reported as both the battery and the
                    // external-DC setting, only when it differs from the cached value.
                    int powerbutton = 0 != ((int)SBM_STATUS.AUTO_ON & newstat) ? 1 : 0;
                    if (m_CurrentPowerConfig == null)
                    {
                        m_CurrentPowerConfig = new SBMPowerConfig();
                    }
                    if (SBMPowerConfigResponse != null)
                    {
                        if (m_CurrentPowerConfig.m_PowerButtonOnBattery != powerbutton)
                        {
                            m_CurrentPowerConfig.m_PowerButtonOnBattery = powerbutton;
                            m_CurrentPowerConfig.m_PowerButtonOnExternalDC = powerbutton;
                            SBMPowerConfigResponse(m_CurrentPowerConfig);
                        }
                    }
                    else
                    {
                        // With no handler the cached value becomes -1, which matches neither 0 nor
                        // 1, so the first status after a handler is attached is reported.
                        m_CurrentPowerConfig.m_PowerButtonOnBattery = ~0;
                    }

                    // The VVS adjustment below runs only with a handler attached; without one the
                    // raw bits are stored unchanged.
                    if (SBMVVSStatusResponse != null)
                    {
                        SBMVVSStatus vvs = new SBMVVSStatus();
                        // Over-current forces the enabled bit off in the word that will be stored.
                        if ((newstat & (int)SBM_STATUS.VVS_OVER_CURRENT) != 0)
                        {
                            vvs.m_Tripped = true;
                            vvs.m_Enabled = false;
                            newstat &= ~(int)SBM_STATUS.VVS_ENABLED;
                        }
                        else
                        {
                            vvs.m_Tripped = false;
                        }
                        if ((newstat & (int) SBM_STATUS.VVS_ENABLED) != 0)
                        {
                            // Latch: once over-current is stored, a later status that shows
                            // enabled without over-current is kept tripped and disabled. It clears
                            // only when a status shows neither bit, or a VVS reply reports neither
                            // enabled nor tripped.
                            if ((m_CurrentStatus & (int)SBM_STATUS.VVS_OVER_CURRENT) != 0)
                            {
                                newstat |= (int)SBM_STATUS.VVS_OVER_CURRENT;
                                newstat &= ~(int)SBM_STATUS.VVS_ENABLED;
                                vvs.m_Tripped = true;
                                vvs.m_Enabled = false;
                            }
                            else
                            {
                                vvs.m_Enabled = true;
                            }
                        }
                        else
                        {
                            vvs.m_Enabled = false;
                        }
                        // The event fires only when the enabled or over-current bit differs from
                        // the stored word. Example: stored enabled, new status with over-current
                        // gives enabled off, tripped on, and one event.
                        int vvsChange = (m_CurrentStatus ^ (newstat))
                                         & (int)(SBM_STATUS.VVS_ENABLED|SBM_STATUS.VVS_OVER_CURRENT);
                        if (vvsChange != 0)
                        {
                            SBMVVSStatusResponse(vvs);
                        }
                    }
                    // The adjusted word, not the raw one, becomes the status read by
                    // ActionAndAcknowledge and the VVS case.
                    m_CurrentStatus = newstat;
                    // We didn't get version over in first status message
                    // FS-4485, sleep 50ms to give MCU time to come up if NOT booting
                    if (m_MainVersion == 0 && SBMVersionResponse != null)
                    {
                        // Sent from the receiver thread on each status until a version reply
                        // parsed with a handler sets m_MainVersion; a reported main version of 0
                        // keeps it asking.
                        Thread.Sleep(50);
                        SendMessage(FormatQuery(SBM_MESSAGE.MCUVERSION));
                    }


                } break;

                case SBM_MESSAGE.MCUVERSION:
                {
                    // Returning here also leaves m_MainVersion at 0, so status messages keep
                    // requesting the version.
                    if (SBMVersionResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMVersion version = new SBMVersion();
                    double temp;
                    // Each version is a little-endian count of hundredths: bytes 7B 00 give 123,
                    // shown as "1.23".
                    temp = (inData[index++] + (inData[index++] << 8))/ 100.0;
                    version.m_BFW = temp.ToString("F02");
                    m_BootVersion = (int)(temp * 100);
                    temp = (inData[index++] + (inData[index++] << 8))/ 100.0;
                    version.m_MFW = temp.ToString("F02");
                    m_MainVersion = (int)(temp * 100);
                    temp = (inData[index++] + (inData[index++] << 8))/ 100.0;
                    version.m_HW = temp.ToString("F02");
                    temp = (inData[index++] + (inData[index++] << 8))/ 100.0;
                    version.m_Protocol = temp.ToString("F02");
                    // The build date packs year offset from 2000, month and day as offset*1000 +
                    // (month-1)*31 + day. Example: offset 15, month 3, day 10 give 15072;
                    // 15072/1000 = 15, 72/31 + 1 = 3, and 15072 - 15000 - 62 = 10.
                    int date = (inData[index++] + (inData[index++] << 8));
                    // (Year - 2000) * 1000 + (month - 1) * 31 + day
                    int yy = 2000 + date / 1000;
                    int mm = date % 1000 / 31 + 1;
                    int dd = date - ((yy - 2000) * 1000) - ((mm - 1) * 31);
                    // Day 31 encodes like day 0 of the next month: month 1 day 31 gives 31, which
                    // decodes as month 2 day 0, so it is moved back to month 1 day 31.
                    if (dd == 0)
                    {
                        dd = 31;
                        mm--;
                    }
                    try
                    {
                        DateTime di = new DateTime(yy, mm, dd);
                        version.m_BDATE = di.ToString("yyyy'-'MM'-'dd");
                    }
                    catch
                    {
                        // Impossible values, such as month 13 from a remainder of 372 or more,
                        // make DateTime throw, and the raw number is shown instead.
                        version.m_BDATE = "Bad Date:" + date;
                    }

                    // The second date uses the same packing and repair as the first.
                    date = (inData[index++] + (inData[index++] << 8));
                    // (Year - 2000) * 1000 + (month - 1) * 31 + day
                    yy = 2000 + date / 1000;
                    mm = date % 1000 / 31 + 1;
                    dd = date - ((yy - 2000) * 1000) - ((mm - 1) * 31);
                    if (dd == 0)
                    {
                        dd = 31;
                        mm--;
                    }
                    try
                    {
                        DateTime di = new DateTime(yy, mm, dd);
                        version.m_MDATE = di.ToString("yyyy'-'MM'-'dd");
                    }
                    catch
                    {
                        version.m_MDATE = "Bad Date:" + date;
                    }

                    SBMVersionResponse(version);
                } break;

                case SBM_MESSAGE.TEMPERATURES:
                {
                    if (SBMTemperatureResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMTemperatures temperatures = new SBMTemperatures();
                    // Signed 16-bit fixed point with 8 fraction bits: bytes 80 19 give 6528/256 =
                    // 25.5, and bytes 00 FF give -1.0.
                    temperatures.m_SB1 = (Int16)(inData[index++] + (Int16)(inData[index++] << 8))/ 256.0;
                    temperatures.m_SB2 = (Int16)(inData[index++] + (Int16)(inData[index++] << 8))/ 256.0;
                    temperatures.m_RF1 = (Int16)(inData[index++] + (Int16)(inData[index++] << 8))/ 256.0;
                    temperatures.m_RF2 = (Int16)(inData[index++] + (Int16)(inData[index++] << 8))/ 256.0;
                    SBMTemperatureResponse(temperatures);
                } break;

                case SBM_MESSAGE.VVS:
                {
                    if (SBMVVSResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMVVS vvs = new SBMVVS();
                    // Each flag is true only for the byte value 1.
                    vvs.m_Enabled = (inData[index++]==1);
                    vvs.m_Tripped = (inData[index++]==1);
                    // Thousandths, with the sign taken from the high byte: 88 13 gives 5.0.
                    vvs.m_Voltage = (inData[index++] + (Int16)(inData[index++] << 8)) / 1000.0;
                    vvs.m_MeasureVoltage = (inData[index++] + (Int16)(inData[index++] << 8)) / 1000.0;
                    vvs.m_MaxCurrent = (inData[index++] + (Int16)(inData[index++] << 8)) / 1000.0;
                    vvs.m_Current = (inData[index++] + (Int16)(inData[index++] << 8)) / 1000.0;
                    // Maintain Mainline's idea of VVS states
                    // In other words, don't get ahead of the status message
                    if (vvs.m_Enabled && ((m_CurrentStatus & (int)SBM_STATUS.VVS_OVER_CURRENT) != 0))
                    {
                        // A reply that says enabled while the stored status holds over-current is
                        // reported as tripped, so the reply never shows VVS back on ahead of a
                        // status message.
                        vvs.m_Enabled = false;
                        vvs.m_Tripped = true;
                    }
                    // The stored bits are then rewritten to match what is reported, so the next
                    // status compares its VVS bits against this reply.
                    if (vvs.m_Tripped)
                    {
                        m_CurrentStatus |= (int)SBM_STATUS.VVS_OVER_CURRENT;
                        vvs.m_Enabled = false;
                    }
                    else
                    {
                        m_CurrentStatus &= ~(int)SBM_STATUS.VVS_OVER_CURRENT;
                    }
                    if (vvs.m_Enabled)
                    {
                        m_CurrentStatus |= (int)SBM_STATUS.VVS_ENABLED;
                    }
                    else
                    {
                        m_CurrentStatus &= ~(int)SBM_STATUS.VVS_ENABLED;
                    }
                    SBMVVSResponse(vvs);


                } break;

                case SBM_MESSAGE.CHARGERDATA:
                {
                    if (SBMChargerDataResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMChargerData chgData = new SBMChargerData();
                    // Raw signed 16-bit values with no scaling, the same units
                    // SendBatteryChargerCommand sends.
                    chgData.m_MaxChargeCurrent = inData[index++] + (Int16)(inData[index++] << 8);
                    chgData.m_MaxChargeVoltage = inData[index++] + (Int16)(inData[index++] << 8);
                    SBMChargerDataResponse(chgData);
                } break;

                case SBM_MESSAGE.BATTERYDATA:
                {
                    if (SBMBatteryDetailsResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMBatteryDetails batDetails = new SBMBatteryDetails();
                    // Battery number, then one skipped byte; twelve words follow, 26 bytes in all.
                    batDetails.m_Battery = inData[index++];
                    index++;
                    batDetails.m_Voltage = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_Current = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_AvgCurrent = inData[index++] + (Int16)(inData[index++] <<8);
                    batDetails.m_Temperature= (inData[index++] + (Int16)(inData[index++] << 8))/ 256.0;
                    batDetails.m_MaxError = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_RelativeCharge = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_AbsoluteCharge = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_RemainCapacity = inData[index++] + (Int16)(inData[index++] << 8);
                    batDetails.m_FullCapacity = inData[index++] + (Int16)(inData[index++] << 8);
                    // Times arrive in minutes and become seconds, with negatives clamped to 0: 90
                    // gives 5400.
                    batDetails.m_RTTE = (inData[index++] + (Int16)(inData[index++] << 8)) * 60; // Convert to seconds
                    if(batDetails.m_RTTE < 0) batDetails.m_RTTE=0;
                    batDetails.m_AvgRTTE = (inData[index++] + (Int16)(inData[index++] << 8)) * 60;// Convert to seconds
                    if(batDetails.m_AvgRTTE < 0 ) batDetails.m_AvgRTTE=0;
                    batDetails.m_ChargeCycles = inData[index++] + (Int16)(inData[index++] << 8);
                    // For one manufacturer name the relative charge is rescaled against 98 minus
                    // the max error and clamped to 0..100: relative 49 with max error 0 gives
                    // 4900/98 = 50. This needs battery info parsed earlier with a handler
                    // attached.
                    if (m_BatteryInfo != null && m_BatteryInfo.m_ManufactureName == "NF2040H")
                    {
                        batDetails.m_RelativeCharge = (batDetails.m_RelativeCharge * 100) / (98-batDetails.m_MaxError);
                        batDetails.m_RelativeCharge = Math.Min( 100,batDetails.m_RelativeCharge);
                        batDetails.m_RelativeCharge = Math.Max(0, batDetails.m_RelativeCharge);
                    }
                    SBMBatteryDetailsResponse(batDetails);
                    // A changed percent updates the shared power status in place and is raised
                    // through SBMPowerStatusResponse.
                    if (m_CurrentPowerStatus != null && batDetails.m_RelativeCharge != m_CurrentPowerStatus.m_Percent)
                    {
                        m_CurrentPowerStatus.m_Percent = batDetails.m_RelativeCharge;
                        // For the same manufacturer, a Charged state below 100 percent without
                        // external DC is shown as Functional.
                        if (m_BatteryInfo != null &&
                            m_BatteryInfo.m_ManufactureName == "NF2040H" &&
                            m_CurrentPowerStatus.m_Percent < 100 &&
                            m_CurrentPowerStatus.m_State == BatteryState.Charged &&
                            m_CurrentPowerStatus.m_ExternalDC == false)
                        {
                            m_CurrentPowerStatus.m_State = BatteryState.Functional;
                        }
                        if (SBMPowerStatusResponse != null)
                        {
                            SBMPowerStatusResponse(m_CurrentPowerStatus);
                        }
                    }
                    // Until battery info has been parsed, each battery-data reply is followed
                    // after 50 ms by a battery-info query sent from this thread.
                    if (m_QueryBatteryInfo == false) break;
                    Thread.Sleep(50);
                    SendBatteryInfo();
                } break;

                case SBM_MESSAGE.BATTERYINFO:
                {
                    if (SBMBatteryInfoResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    StringBuilder sb = new StringBuilder();
                    if (m_BatteryInfo == null)
                    {
                        m_BatteryInfo = new SBMBatteryInfo();
                    }

                    // The cached info is replaced on every reply; the battery-data case reads its
                    // manufacturer name.
                    m_BatteryInfo = new SBMBatteryInfo();
                    m_BatteryInfo.m_Battery = inData[index++];
                    index++;
                    // Battery number, a skipped byte, the serial as unsigned 16 bits, three
                    // 16-byte text fields and three date words make up the 58-byte layout.
                    m_BatteryInfo.m_SerialNumber = ((inData[index++] + (Int16)(inData[index++] << 8)) & 0xFFFF);
                    int i;
                    // Text stops at a NUL or after 16 bytes; bytes outside 0x20..0x7D are skipped,
                    // not replaced. The index then advances a full 16 bytes however much was read.
                    for (i = index; inData[i] != 0 && i < 16 + index; i++)
                    {
                        if (inData[i] >= 0x20 && inData[i] < 0x7E)
                        {
                            sb.Append((char)(inData[i]));
                        }
                    }
                    m_BatteryInfo.m_VendorName = sb.ToString();
                    index += 16;   //skip over weirdness we didn't fill in the mcu
                    sb.Length = 0;
                    for (i = index; inData[i] != 0 && i < index + 16; i++)
                    {
                        if (inData[i] >= 0x20 && inData[i] < 0x7E)
                        {
                            sb.Append((char)(inData[i]));
                        }
                    }
                    m_BatteryInfo.m_Chemistry = sb.ToString();
                    sb.Length = 0;
                    index += 16;   //skip over weirdness we didn't fill in the mcu
                    for (i = index; inData[i] != 0 && i < index + 16; i++)
                    {
                        if (inData[i] >= 0x20 && inData[i] < 0x7E)
                        {
                            sb.Append((char)(inData[i]));
                        }
                    }
                    m_BatteryInfo.m_ManufactureName = sb.ToString();
                    index += 16; //skip over weirdness
                    // Extract dd/mm/yy, but display as yy/mm/dd
                    int dd = inData[index++] + (Int16)(inData[index++] << 8);
                    int mm = inData[index++] + (Int16)(inData[index++] << 8);
                    int yy = inData[index++] + (Int16)(inData[index++] << 8);
                    // Sent as day, month, year and shown year/month/day: words 5, 6 and 15 give
                    // "15/6/5".
                    m_BatteryInfo.m_ManufactureDate = String.Format("{0}/{1}/{2}", yy, mm, dd);
                    SBMBatteryInfoResponse(m_BatteryInfo);
                    // From here on, battery data no longer triggers a battery-info query.
                    m_QueryBatteryInfo = false;

                } break;

                case SBM_MESSAGE.STORAGEINFO:
                {
                    if (SBMStorageInfoResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }
                    SBMStorageInfo storageInfo = new SBMStorageInfo();
                    // Store id, property byte, then five little-endian words; a high byte of 0x80
                    // or more makes a word negative.
                    storageInfo.m_StorageID = (StorageTypes)inData[index++];
                    storageInfo.m_Property = inData[index++];
                    storageInfo.m_Length = inData[index++] + (Int16)(inData[index++] << 8);
                    storageInfo.m_Offset = inData[index++] + (Int16)(inData[index++] << 8);
                    storageInfo.m_CRC = (Int16)(inData[index++] + (Int16)(inData[index++] << 8));
                    storageInfo.m_SectorSize = inData[index++] + (Int16)(inData[index++] << 8);
                    storageInfo.m_Sectors = inData[index++] + (Int16)(inData[index++] << 8);
                    SBMStorageInfoResponse(storageInfo);
                }
                break;

                case SBM_MESSAGE.STORAGEDATA_READ:
                {
                    if (SBMStorageDataResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMStorageData data = new SBMStorageData();
                    data.m_StorageID = (StorageTypes)inData[index++];
                    // This one length byte sets how many data bytes are copied after the offset
                    // word.
                    data.m_Length = inData[index++];
                    data.m_Offset = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_Data = new byte[data.m_Length];
                    for (int i = 0; i < data.m_Length; i++)
                    {
                        data.m_Data[i] = inData[index++];
                    }
                    SBMStorageDataResponse(data);
                }
                break;

                case SBM_MESSAGE.STORAGEDATA_WRITE:
                {
                    if (SBMStorageWriteResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }

                    SBMStorageWrite data = new SBMStorageWrite();
                    data.m_StorageID = (StorageTypes)inData[index++];
                    data.m_Length = inData[index++];
                    // The reply echoes store, length and offset and adds a CRC word.
                    data.m_Offset = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_Crc = inData[index++] + (Int16)(inData[index++] << 8);
                    SBMStorageWriteResponse(data);
                }
                break;

                case SBM_MESSAGE.BRIGHTNESS:
                {
                    if (SBMBrightnessResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }
                    SBMBrightness data = new SBMBrightness();
                    // No Int16 cast here, so this word stays unsigned, unlike most others.
                    data.m_Brightness = inData[index++] + (inData[index++] << 8);
                    SBMBrightnessResponse(data);
                }
                break;

                case SBM_MESSAGE.POWERCONFIG:
                {
                    if (SBMPowerConfigResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }
                    SBMPowerConfig data = new SBMPowerConfig();
                    // Four words in the order SendPowerOnAndSuspend writes them.
                    data.m_PowerButtonOnBattery = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_PowerButtonOnExternalDC = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_SuspendToOffDuration = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_SuspendToOffBatteryCapacity = inData[index++] + (Int16)(inData[index++] << 8);
                    SBMPowerConfigResponse(data);
                }
                break;

                case SBM_MESSAGE.HWID:
                {
                    if (SBMHardwareIDResponse == null)
                    {
                        return SBM_MSGERROR.SUCCESS;
                    }
                    SBMHardwareID data = new SBMHardwareID();
                    // RF and SB each take one 16-bit word.
                    data.m_RF = inData[index++] + (Int16)(inData[index++] << 8);
                    data.m_SB = inData[index++] + (Int16)(inData[index++] << 8);
                    SBMHardwareIDResponse(data);
                }
                break;
                
                // An ACTIONS reply is accepted but raises no event.
                case SBM_MESSAGE.ACTIONS:
                    break;

                // A number at or below MAX with no case here is reported as PARSE_MSG.
                default:
                    return SBM_MSGERROR.PARSE_MSG;
            }
            return SBM_MSGERROR.SUCCESS;
        }

        /// <summary>
        /// Sends the action and waits for the receiver to show it in the status bit. A delay of 0
        /// or more clears the bit locally and waits for a status to set it; a negative delay sets
        /// it and waits for a status to clear it. Each check comes 500 ms after a send, for up to
        /// 11 sends, about 5.5 s, before returning false.
        /// </summary>
        public bool ActionAndAcknowledge(SBM_ACTIONS action, short delay, short dur, SBM_STATUS status)
        {
            int retries = 10;
            if (delay >= 0)
            {
                // Clearing first keeps a bit left over from an older status from counting as the
                // acknowledgement; only a status message from the receiver can set it again.
                m_CurrentStatus &= ~(int) status;
                do
                {
                    SendAction(action, delay, dur);
                    Thread.Sleep(500);
                    if ((m_CurrentStatus & (int) status) != 0)
                    {
                        return true;
                    }
                } while (retries-- > 0);
            }
            else
            {
                m_CurrentStatus |= (int) status;
                do
                {
                    SendAction(action, delay, dur);
                    Thread.Sleep(500);
                    if ((m_CurrentStatus & (int) status) == 0)
                    {
                        return true;
                    }
                } while (retries-- > 0);
            }
            return false;
        }

        /// <summary>
        /// True once a status shows SHUTDOWN_ACTIVATED, or shows it gone when the delay is
        /// negative.
        /// </summary>
        public bool ScheduleShutdown(short delay, short dur)
        {
            return ActionAndAcknowledge(SBM_ACTIONS.SOMSHUTDOWN, delay, dur, SBM_STATUS.SHUTDOWN_ACTIVATED);
        }
        public bool ScheduleSuspend(short delay, short dur)
        {
            return ActionAndAcknowledge(SBM_ACTIONS.SOMSLEEP, delay, dur, SBM_STATUS.SUSPEND_ACTIVATED);
        }

        /// <summary>
        /// Turns one received line into bytes in inData and returns how many precede the checksum,
        /// or 0 when the line is rejected.
        /// </summary>
        private int Decode(string hexString, byte[] inData)
        {
            // The last '<' is taken as the frame start, so text before it is reported and then
            // skipped: "xx<0002FD" decodes like "<0002FD".
            int pos = hexString.LastIndexOf('<');
            if (pos == -1)
            {
                RxSOMMissing++;
                ResponseError(SBM_MSGERROR.DECODE_NOSOM, RxSOMMissing, hexString);
                return 0;
            }
            if (pos != 0)
            {
                RxSOMNotFirst++;
                ResponseError(SBM_MSGERROR.DECODE_SOM_NOT_FIRST, RxSOMNotFirst, hexString);
            }
            int length = hexString.Length;
            // This size check only reports; decoding goes on after it. inData is 256 bytes, so
            // decoding stops when it is full; no frame is that long, so the checks reject it.
            if (length < 8 || length > inData.Length / 2)
            {
                ResponseError(SBM_MSGERROR.DECODE_MSG_SIZE, 0, hexString);
            }
            pos++;
            int byteCount = 0;
            int highNibble, lowNibble;
            // Stops with one character left, so an odd trailing character is ignored and not
            // checked as hex.
            while (pos < length - 1 && byteCount < inData.Length)
            {
                if (!HexToNibble(hexString[pos++], out highNibble) || !HexToNibble(hexString[pos++], out lowNibble))
                {
                    ResponseError(SBM_MSGERROR.DECODE_NONHEX, 0, hexString);
                    return 0;
                }
                inData[byteCount] = (byte)((highNibble << 4) + lowNibble);
                byteCount++;
            }
            // Expected count is the length byte plus 3, for the length byte, message number and
            // checksum: "<0002FD" decodes to 00 02 FD, three bytes, matching 0 + 3. A line of the
            // wrong size is dropped without a report.
            if (byteCount != inData[0] + 3)
            {
                return 0;
            }
            // For a good frame the XOR over all bytes, checksum included, is FF, because the
            // checksum is the inverted XOR of the rest: 00 ^ 02 ^ FD = FF.
            byte checksum = 0;
            for (int i = 0; i < byteCount; i++)
            {
                checksum ^= inData[i];
            }
            if ((byte)(~checksum) != 0)
            {
                RxMsgBadCheckSums++;
                ResponseError(SBM_MSGERROR.DECODE_CHECKSUM, RxMsgBadCheckSums, hexString);
                return 0;
            }
            // The checksum byte is left out of the count handed to Parse.
            return byteCount - 1;
        }

        private bool HexToNibble(char c, out int nib)
        {
            // Both upper and lower case hex digits are accepted.
            if (c >= '0' && c <= '9')
            {
                nib = c - '0';
                return true;
            }
            if (c >= 'A' && c <= 'F')
            {
                nib = c - 'A' + 10;
                return true;
            }
            if (c >= 'a' && c <= 'f')
            {
                nib = c - 'a' + 10;
                return true;
            }
            nib = 0;
            return false;
        }

        /// <summary>
        /// Folds each byte into acc; passing one call's result as acc to the next gives the same
        /// value as one call over the joined data, which the block readers below rely on. Start a
        /// fresh checksum with 0.
        /// </summary>
        public static short Crc16(byte[] contents, int count, short acc)
        {
            int i = 0;
            while (i < count)
            {
                // Shifts work on the int-promoted short, so a negative acc sign-extends; the mask
                // on each step drops those extra bits.
                acc ^= contents[i++];
                acc = (short)(((acc >> 8) & 0xFF) | ((acc << 8) & 0xFF00));
                acc ^= (short)((acc & 0xFF00) << 4);
                acc ^= (short)((acc >> 12) & 0x0F);
                acc ^= (short)(((acc & 0xFF00) >> 5) & 0x07F8);
            }
            return acc;
        }

        /// <summary>
        /// CRC over len bytes of the file starting at offset cntidx, where len 0 means up to the
        /// end. A missing file or a read that stops short returns 0x0BAD instead of a CRC.
        /// </summary>
        public static short Crc16(string file, int cntidx, int len)
        {
            FileStream fileStream = null;
            BinaryReader reader = null;
            int blockSize = 512;
            if (!File.Exists(file))
            {
                return 0x0BAD;
            }
            fileStream = File.Open(file, FileMode.Open, FileAccess.Read);
            reader = new BinaryReader(fileStream);
            fileStream.Position = cntidx;
            if (len == 0)
            {
                len = (int)fileStream.Length - cntidx;
            }
            byte[] buffer = new byte[blockSize];
            int total = 0;
            int chunk;
            short crc = 0;
            // Reads 512-byte blocks and then only the remainder: len 1300 reads 512, 512 and 276.
            while (total < len)
            {
                if (len - total > blockSize)
                {
                    chunk = blockSize;
                }
                else
                {
                    chunk = len - total;
                }
                try
                {
                    // A short read or an exception ends the loop, leaving total below len.
                    if (reader.Read(buffer, 0, chunk) != chunk)
                    {
                        break;
                    }
                    crc = Crc16(buffer, chunk, crc);
                    total += chunk;
                }
                catch
                {
                    break;
                }
            }
            fileStream.Close();
            reader.Close();
            if (len != total)
            {
                return 0x0BAD;
            }
            return crc;
        }

        /// <summary>
        /// Same block loop over an open reader from its current position, but without the failure
        /// value: a short read returns the CRC of the blocks read so far. The reader is neither
        /// closed nor repositioned.
        /// </summary>
        public static short Crc16(BinaryReader binReader, int len)
        {
            int blockSize = 512;
            byte[] buffer = new byte[blockSize];
            int total = 0;
            int chunk;
            short crc = 0;
            while (total < len)
            {
                if (len - total > blockSize)
                {
                    chunk = blockSize;
                }
                else
                {
                    chunk = len - total;
                }
                try
                {
                    if (binReader.Read(buffer, 0, chunk) != chunk)
                    {
                        break;
                    }
                    crc = Crc16(buffer, chunk, crc);
                    total += chunk;
                }
                catch
                {
                    break;
                }
            }
            return crc;
        }

        private object m_SessionId;
        /// <summary>
        /// Expected payload length of each incoming message, indexed by message number; Parse
        /// rejects any frame whose length byte differs.
        /// </summary>
        private static byte[] McuMsgInDataSize = { 0, 4, 4, 12, 8, 10, 2, 4, 26, 58, 12, 20, 6, 8, 8, 0, 0 };
        /// <summary>
        /// Payload length of each outgoing message, indexed by message number; it sizes the array
        /// in each Format method and is sent as the length byte.
        /// </summary>
        private static byte[] McuMsgOutDataSize = { 0, 0, 6, 0, 0, 2, 2, 4, 2, 2, 6, 4, 20, 6, 0, 0, 0 };
        private object m_Port;
        /// <summary>
        /// Guards SendMessage so lines from the caller's thread and the receiver thread don't
        /// interleave.
        /// </summary>
        private object m_SendLock;
        /// <summary>
        /// Zero until a version reply is parsed with a handler attached; while zero, each status
        /// message asks for the version.
        /// </summary>
        private int m_MainVersion;
        private int m_BootVersion;
        /// <summary>
        /// Tick count of the last power-button press, used to compute the held time on release.
        /// </summary>
        private long m_PowerButtonDownTicks;
        private StreamWriter m_StreamWriter;
        /// <summary>
        /// Set to null by Shutdown as the receiver's signal to stop.
        /// </summary>
        private TextReader m_StreamReader;
        private Thread m_ListenerThread;
        private long m_TimeOfLastTxMsg;
        /// <summary>
        /// Written by the receiver for status and VVS replies and by ActionAndAcknowledge on the
        /// caller's thread, with no lock.
        /// </summary>
        private int m_CurrentStatus;
        /// <summary>
        /// Created on the first status; battery-data replies update its percent in place.
        /// </summary>
        private SBMPowerStatusChange m_CurrentPowerStatus;
        /// <summary>
        /// Caches the AUTO_ON value last reported, or -1 while no handler is attached.
        /// </summary>
        private SBMPowerConfig m_CurrentPowerConfig;
        /// <summary>
        /// Last parsed battery info; its manufacturer name selects the rescaling in the
        /// battery-data case.
        /// </summary>
        private SBMBatteryInfo m_BatteryInfo;
    }
}
