using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Agilent.CYVOTOR.Explorer.SystemBoardMCU;
using McuStandIn;
using Xunit;

namespace Tests
{
    // The storage replies must come back within the driver's 20 ms wait, so these run alone.
    [CollectionDefinition("SystemBoard", DisableParallelization = true)]
    public class SystemBoardCollection { }

    /// <summary>
    /// Keeps every response the driver raises, for a test to wait on.
    /// </summary>
    class Responses
    {
        private readonly List<SBMResponse> m_Got = new List<SBMResponse>();

        public Responses(SBMdriver d)
        {
            d.SBMStatusResponse += On;
            d.SBMVersionResponse += On;
            d.SBMTemperatureResponse += On;
            d.SBMVVSResponse += On;
            d.SBMVVSStatusResponse += On;
            d.SBMBatteryDetailsResponse += On;
            d.SBMBatteryInfoResponse += On;
            d.SBMChargerDataResponse += On;
            d.SBMBrightnessResponse += On;
            d.SBMPowerConfigResponse += On;
            d.SBMProtocolErrorResponse += On;
            d.SBMPowerStatusResponse += On;
            d.SBMHardwareIDResponse += On;
            d.SBMPowerButtonResponse += On;
        }

        private void On(SBMResponse r)
        {
            lock (m_Got)
            {
                m_Got.Add(r);
                // PulseAll wakes every waiter, and each one rescans the whole list for its own
                // match.
                Monitor.PulseAll(m_Got);
            }
        }

        public void Clear()
        {
            lock (m_Got)
                m_Got.Clear();
        }

        /// <summary>
        /// The first T received that matches, waiting up to 5 s for it.
        /// </summary>
        public T Wait<T>(Func<T, bool> match = null) where T : SBMResponse
        {
            // The deadline is fixed once, so repeated wakeups never stretch the total wait past 5
            // s.
            DateTime end = DateTime.Now.AddSeconds(5);
            lock (m_Got)
            {
                while (true)
                {
                    // The whole list is scanned, so a response that arrived before Wait was called
                    // still counts until Clear drops it.
                    foreach (SBMResponse r in m_Got)
                        if (r is T t && (match == null || match(t)))
                            return t;
                    TimeSpan left = end - DateTime.Now;
                    Assert.True(left > TimeSpan.Zero, "no matching " + typeof(T).Name + " arrived");
                    // Wait releases the lock while sleeping, which lets On add responses.
                    Monitor.Wait(m_Got, left);
                }
            }
        }
    }

    [Collection("SystemBoard")]
    public class SystemBoardTests : IDisposable
    {
        private readonly McuServer m_Mcu = new McuServer(0);
        private SBMdriver m_Driver;

        public SystemBoardTests()
        {
            m_Mcu.Start();
        }

        public void Dispose()
        {
            // m_Driver is still null when a test failed before connecting.
            if (m_Driver != null)
                m_Driver.Shutdown();
            m_Mcu.Stop();
        }

        private SBMdriver Connect()
        {
            m_Driver = SBMdriver.SBMFactory("SOCKET", "127.0.0.1:" + m_Mcu.Port);
            Assert.NotNull(m_Driver);
            m_Driver.Start();
            return m_Driver;
        }

        /// <summary>
        /// The driver waits only 20 ms for a section's geometry, which a first, cold request can
        /// miss on a busy machine; a few tries give the section once the path is warm.
        /// </summary>
        private static SBMStorage Storage(SBMdriver d, StorageTypes type)
        {
            SBMStorage storage = new SBMStorage(d, type);
            // Up to five more tries after the first. Each builds a new storage that asks for the
            // geometry again.
            for (int i = 0; i < 5 && !storage.m_Valid; i++)
                storage = new SBMStorage(d, type);
            Assert.True(storage.m_Valid);
            return storage;
        }

        /// <summary>
        /// Binds port 0 to get a free port from the OS, then releases it so nothing listens there.
        /// </summary>
        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void Connect_SocketProbeStartAndShutdown_NullDriverSendsNothing()
        {
            SBMdriver d = Connect();
            Assert.True(d.IsConnected());
            Responses got = new Responses(d);
            d.SendQuery(SBM_MESSAGE.STATUS);
            Assert.Equal(m_Mcu.Status, got.Wait<SBMStatus>().m_Status);

            d.Shutdown();
            Assert.Equal(-1, d.RxState);
            // Polls up to 5 s (100 × 50 ms) for the server to notice the disconnect.
            for (int i = 0; i < 100 && m_Mcu.ClientCount != 0; i++)
                Thread.Sleep(50);
            Assert.Equal(0, m_Mcu.ClientCount);

            Assert.Null(SBMdriver.SBMFactory("SOCKET", "127.0.0.1:" + FreePort()));
            // a listener that never answers fails the probe
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                // The connection is accepted but never answered, so the probe fails and the
                // factory returns null.
                Assert.Null(SBMdriver.SBMFactory("SOCKET", "127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port));
            }
            finally
            {
                silent.Stop();
            }

            SBMdriver none = SBMdriver.SBMFactory("NULL", "");
            Assert.False(none.IsConnected());
            none.Start();
            // The NULL driver reports the query as sent, yet TxMsgs stays 0.
            Assert.True(none.SendQuery(SBM_MESSAGE.STATUS));
            Assert.Equal(0, none.TxMsgs);
            none.Shutdown();
        }
        [Fact]
        public void GetCurrentState_RaisesEveryReportWithTheMcuValues_BadCheckByteIsAProtocolError()
        {
            SBMdriver d = Connect();
            Responses got = new Responses(d);
            d.GetCurrentState();

            Assert.Equal(m_Mcu.Status, got.Wait<SBMStatus>().m_Status);
            SBMPowerStatusChange power = got.Wait<SBMPowerStatusChange>();
            Assert.True(power.m_ExternalDC);
            Assert.True(power.m_Battery);
            Assert.Equal(BatteryState.Charging, power.m_State);
            SBMVersion v = got.Wait<SBMVersion>();
            Assert.Equal(new[] { "1.02", "1.25", "2.00", "1.00", "2014-11-03", "2015-03-31" },
                new[] { v.m_BFW, v.m_MFW, v.m_HW, v.m_Protocol, v.m_BDATE, v.m_MDATE });
            SBMTemperatures t = got.Wait<SBMTemperatures>();
            Assert.Equal(m_Mcu.Temperatures, new[] { t.m_SB1, t.m_SB2, t.m_RF1, t.m_RF2 });
            SBMVVS vvs = got.Wait<SBMVVS>();
            Assert.False(vvs.m_Enabled);
            // VVS values arrive in thousandths and the driver gives whole units, e.g. 3300 becomes
            // 3.3.
            Assert.Equal(m_Mcu.VvsMillivolts / 1000.0, vvs.m_Voltage);
            Assert.Equal(m_Mcu.VvsMaxMilliamps / 1000.0, vvs.m_MaxCurrent);
            Assert.Equal(m_Mcu.Brightness, got.Wait<SBMBrightness>().m_Brightness);
            SBMChargerData charger = got.Wait<SBMChargerData>();
            Assert.Equal(new double[] { m_Mcu.ChargeCurrent, m_Mcu.ChargeVoltage }, new[] { charger.m_MaxChargeCurrent, charger.m_MaxChargeVoltage });
            SBMBatteryDetails bat = got.Wait<SBMBatteryDetails>();
            Assert.Equal(m_Mcu.BatteryMillivolts, bat.m_Voltage);
            Assert.Equal(m_Mcu.BatteryTemperature, bat.m_Temperature);
            Assert.Equal(m_Mcu.RelativeCharge, bat.m_RelativeCharge);
            // m_RTTE is 60 times the MCU's run time to empty, e.g. 90 becomes 5400.
            Assert.Equal(m_Mcu.RunTimeToEmpty * 60, bat.m_RTTE);
            Assert.Equal(m_Mcu.ChargeCycles, bat.m_ChargeCycles);
            SBMBatteryInfo info = got.Wait<SBMBatteryInfo>();
            Assert.Equal(new object[] { m_Mcu.BatterySerial, m_Mcu.BatteryVendor, m_Mcu.BatteryChemistry, m_Mcu.BatteryManufacturer, "2014/6/21" },
                new object[] { info.m_SerialNumber, info.m_VendorName, info.m_Chemistry, info.m_ManufactureName, info.m_ManufactureDate });
            // More than one power config can arrive. Only one with a nonzero suspend duration is
            // taken.
            SBMPowerConfig config = got.Wait<SBMPowerConfig>(c => c.m_SuspendToOffDuration != 0);
            Assert.Equal(m_Mcu.PowerButtonOnBattery, config.m_PowerButtonOnBattery);
            Assert.Equal(m_Mcu.SuspendToOffDuration, config.m_SuspendToOffDuration);
            SBMHardwareID id = got.Wait<SBMHardwareID>();
            Assert.Equal(new[] { m_Mcu.HardwareIdRF, m_Mcu.HardwareIdSB }, new[] { id.m_RF, id.m_SB });
            // the battery percent comes into the power status
            Assert.Equal(m_Mcu.RelativeCharge, got.Wait<SBMPowerStatusChange>(p => p.m_Percent != 0).m_Percent);

            string frame = McuServer.Frame(SBM_MESSAGE.BRIGHTNESS, new byte[] { 10, 0 });
            // Flips only the last character between '0' and '1', so the check byte no longer
            // matches the frame.
            m_Mcu.SendLine(frame.Substring(0, frame.Length - 1) + (frame[frame.Length - 1] == '0' ? '1' : '0'));
            Assert.Equal("DECODE_CHECKSUM", got.Wait<SBMProtocolErrors>().m_Error);
            Assert.Equal(1, d.RxMsgBadCheckSums);
            // a frame whose length is not the one of its message is rejected by the parse
            m_Mcu.SendLine(McuServer.Frame(SBM_MESSAGE.BRIGHTNESS, new byte[3]));
            // Three payload bytes is the wrong size for a brightness frame. It is counted in
            // m_Counts and in RxParseExceptions.
            Assert.Equal(1, got.Wait<SBMProtocolErrors>(e => e.m_Error == "DECODE_MSG_SIZE").m_Counts);
            Assert.Equal(1, d.RxParseExceptions);
            // a noise line longer than any frame leaves the receiver running
            got.Clear();
            m_Mcu.SendLine("<" + new string('0', 600));
            m_Mcu.Send(SBM_MESSAGE.BRIGHTNESS);
            got.Wait<SBMBrightness>();
        }

        [Fact]
        public void StatusChanges_RaiseThePowerButtonAndVvsStatusEvents()
        {
            SBMdriver d = Connect();
            Responses got = new Responses(d);
            // the press reports 0 ms, the release the time held, at least 1 ms
            foreach (bool down in new[] { true, false })
            {
                lock (m_Mcu.Sync)
                    m_Mcu.Status ^= (uint)SBM_STATUS.POWERBUTTON_DOWN;
                got.Clear();
                m_Mcu.Send(SBM_MESSAGE.STATUS);
                Assert.Equal(down, got.Wait<SBMPowerButtonChange>().m_Duration == 0);
            }

            d.SendAction(SBM_ACTIONS.VVS_ENABLE, true);
            SBMVVSStatus on = got.Wait<SBMVVSStatus>();
            Assert.True(on.m_Enabled);
            Assert.False(on.m_Tripped);
            lock (m_Mcu.Sync)
                m_Mcu.Status |= (uint)SBM_STATUS.VVS_OVER_CURRENT;
            got.Clear();
            m_Mcu.Send(SBM_MESSAGE.STATUS);
            SBMVVSStatus tripped = got.Wait<SBMVVSStatus>();
            Assert.True(tripped.m_Tripped);
            Assert.False(tripped.m_Enabled);
        }

        [Fact]
        public void Commands_ChangeTheNextReports_ScheduleShutdownIsAcknowledged()
        {
            SBMdriver d = Connect();
            Responses got = new Responses(d);
            d.SendVVSCommand(3.3);
            d.SendBackLightCommand(75);
            d.SendPowerOnSuspend(2, 1200, 20);
            // Waits until the last command shows up in a report, then clears, so the queries below
            // are judged only on fresh replies.
            got.Wait<SBMPowerConfig>(c => c.m_SuspendToOffDuration == 1200);
            got.Clear();
            d.SendQuery(SBM_MESSAGE.VVS);
            d.SendQuery(SBM_MESSAGE.BRIGHTNESS);
            d.SendQuery(SBM_MESSAGE.POWERCONFIG);
            Assert.Equal(3.3, got.Wait<SBMVVS>().m_Voltage);
            Assert.Equal(75, got.Wait<SBMBrightness>().m_Brightness);
            SBMPowerConfig config = got.Wait<SBMPowerConfig>();
            // SendPowerOnSuspend's first argument sets both power button modes, here 2 and 2.
            Assert.Equal(new[] { 2, 2, 1200, 20 }, new[] { config.m_PowerButtonOnBattery, config.m_PowerButtonOnExternalDC,
                config.m_SuspendToOffDuration, config.m_SuspendToOffBatteryCapacity });

            Assert.True(d.ScheduleShutdown(0, 0));
            // The acknowledged shutdown leaves SHUTDOWN_ACTIVATED set in the server's status.
            Assert.NotEqual(0u, m_Mcu.Status & (uint)SBM_STATUS.SHUTDOWN_ACTIVATED);
        }

        [Fact]
        public void SBMShow_WaitForResponseShowsTheVersion_ShowLastShowsTheLatestOfEachKind()
        {
            SBMdriver d = Connect();
            StringWriter text = new StringWriter();
            // A synchronized TextWriter locks on itself, so reading the StringWriter under
            // lock(writer) never sees a line half written by the driver thread.
            TextWriter writer = TextWriter.Synchronized(text); // its writes lock the writer itself
            SBMShow show = new SBMShow(d, writer);
            show.Enable(true);
            // The query goes out 200 ms late so that WaitForResponse is already waiting when the
            // reply arrives.
            Task query = Task.Run(() => { Thread.Sleep(200); d.SendQuery(SBM_MESSAGE.MCUVERSION); });
            show.WaitForResponse(SBM_MESSAGE.MCUVERSION);
            query.Wait();
            string shown;
            lock (writer)
                shown = text.ToString();
            Assert.Contains("MCU Version", shown);
            Assert.Contains("  Main Software: 1.25", shown);
            Assert.Contains("  Boot Build:    2014-11-03", shown);

            Responses got = new Responses(d);
            d.GetCurrentState();
            got.Wait<SBMBatteryInfo>();
            got.Wait<SBMHardwareID>();
            // Live output is turned off so that the text after 'from' comes only from ShowLast.
            show.Enable(false);
            int from;
            lock (writer)
                from = text.ToString().Length;
            show.ShowLast();
            lock (writer)
                shown = text.ToString().Substring(from);
            Assert.Contains("MCU STATUS", shown);
            Assert.Contains(string.Format("  RF Board1:      {0} C", m_Mcu.Temperatures[2]), shown);
            Assert.Contains("  Brightness " + m_Mcu.Brightness, shown);
            Assert.Contains("  Mfg Name        " + m_Mcu.BatteryManufacturer, shown);
            Assert.Contains("  Power Button Mode    =Auto", shown);
            show.Dispose();
        }

        [Fact]
        public void SBMShow_OneReplyEndsOneWait_TheNextWaitShowsItsOwnReply()
        {
            SBMdriver d = Connect();
            StringWriter text = new StringWriter();
            TextWriter writer = TextWriter.Synchronized(text);
            SBMShow show = new SBMShow(d, writer);
            // holds the driver thread inside the version reply until the next wait has begun
            ManualResetEvent nextWaitBegun = new ManualResetEvent(false);
            // This handler blocks the driver thread inside the version reply for up to 5 s, until
            // the second wait has begun.
            d.SBMVersionResponse += r => nextWaitBegun.WaitOne(5000);
            Task query = Task.Run(() => { Thread.Sleep(200); d.SendQuery(SBM_MESSAGE.MCUVERSION); });
            show.WaitForResponse(SBM_MESSAGE.MCUVERSION);
            query.Wait();
            query = Task.Run(() =>
            {
                Thread.Sleep(200);
                nextWaitBegun.Set();
                Thread.Sleep(200);
                d.SendQuery(SBM_MESSAGE.TEMPERATURES);
            });
            // Only the temperatures reply may end this wait. The earlier version reply is still in
            // flight when it starts.
            show.WaitForResponse(SBM_MESSAGE.TEMPERATURES);
            query.Wait();
            string shown;
            lock (writer)
                shown = text.ToString();
            Assert.Contains(string.Format("  RF Board1:      {0} C", m_Mcu.Temperatures[2]), shown);
            show.Dispose();
        }

        [Fact]
        public void SBMStorage_WriteOffSectorThenRead_GivesTheBytesBackAndLeavesTheRest()
        {
            SBMdriver d = Connect();
            McuSection section = m_Mcu.Sections[StorageTypes.EEPROM1];
            SBMStorage storage = Storage(d, StorageTypes.EEPROM1);
            Assert.Equal(section.SectorSize, storage.m_SectorSize);
            Assert.Equal(section.Sectors, storage.m_Sectors);
            Assert.Equal(section.Data.Length, storage.m_SectionSize);

            byte[] expected = (byte[])section.Data.Clone();
            byte[] data = new byte[100];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i + 1);
            data.CopyTo(expected, 70);
            Assert.True(storage.WriteStorage(new BinaryReader(new MemoryStream(data)), 70, 100, null));
            lock (m_Mcu.Sync)
                Assert.Equal(expected, section.Data);

            MemoryStream back = new MemoryStream();
            Assert.True(storage.ReadStorage(new BinaryWriter(back), 70, 100, null));
            Assert.Equal(data, back.ToArray());

            // a failed read of the sector's old bytes writes nothing
            lock (m_Mcu.Sync)
                m_Mcu.FailReads = true;
            Assert.False(storage.WriteStorage(new BinaryReader(new MemoryStream(data)), 70, 10, null));
            Assert.False(storage.WriteStorage(new BinaryReader(new MemoryStream(data)), 128, 10, null));
            lock (m_Mcu.Sync)
                Assert.Equal(expected, section.Data);

            // with no geometry (its answer missed the wait) a read or write fails and returns
            SBMStorage none;
            lock (m_Mcu.Sync)
                none = new SBMStorage(d, StorageTypes.EEPROM2);
            bool read = true;
            // The read runs on a background thread with a 10 s join, so a read that hangs fails
            // the test instead of blocking it.
            Thread reader = new Thread(() => read = none.ReadStorage(new BinaryWriter(new MemoryStream()), 0, 16, null)) { IsBackground = true };
            reader.Start();
            Assert.True(reader.Join(10000) && !read);
            Assert.False(none.WriteStorage(new BinaryReader(new MemoryStream(data)), 0, 16, null));
        }

        [Fact]
        public void SBMInstall_UpdateMain_WritesAValidImageAndRefusesABadOrMissingFile()
        {
            SBMdriver d = Connect();
            Storage(d, StorageTypes.PROGRAM);
            Storage(d, StorageTypes.BOOT);
            byte[] program = m_Mcu.Sections[StorageTypes.PROGRAM].Data;
            byte[] before = (byte[])program.Clone();
            byte[] image = new byte[300];
            // Bytes 0-1 hold the CRC and bytes 2-3 hold the length, low byte first: 300 gives
            // 0x2C, 0x01.
            for (int i = 6; i < image.Length; i++)
                image[i] = (byte)(i * 5);
            image[2] = (byte)image.Length;
            image[3] = (byte)(image.Length >> 8);
            image[4] = 130;
            // The CRC covers everything after the CRC field, i.e. length - 2 bytes starting at
            // index 2.
            short crc = SBMdriver.Crc16(image[2..], image.Length - 2, 0);
            // Flipping bit 0 of the stored CRC makes the first UpdateMain reject the image.
            image[0] = (byte)(crc ^ 1);
            image[1] = (byte)(crc >> 8);
            string file = Path.GetTempFileName();
            try
            {
                int boot, main;
                File.WriteAllBytes(file, image);
                Assert.False(SBMInstall.UpdateMain(d, file, out boot, out main));
                Assert.False(SBMInstall.UpdateMain(d, file + ".none", out boot, out main));
                // Neither the bad image nor the missing file may change the program section.
                lock (m_Mcu.Sync)
                    Assert.Equal(before, program);

                image[0] = (byte)crc;
                File.WriteAllBytes(file, image);
                Assert.True(SBMInstall.UpdateMain(d, file, out boot, out main));
                // MCU versions "1.02" and "1.25" come back as 102 and 125.
                Assert.Equal(102, boot);
                Assert.Equal(125, main);
                lock (m_Mcu.Sync)
                {
                    // Only the first 300 bytes are replaced, and the MCU must have left boot mode.
                    Assert.Equal(image, program[..image.Length]);
                    Assert.Equal(before[image.Length..], program[image.Length..]);
                    Assert.Equal(0u, m_Mcu.Status & (uint)SBM_STATUS.OPERATING_IN_BOOT_MODE);
                }

                // an image whose check after flashing gets no answer is no success
                SBMInstall install = new SBMInstall(d);
                Assert.True(install.ReadMainInfo(file));
                // The progress callback stops the server once the last chunk is reported, so the
                // check after flashing gets no answer.
                Assert.False(install.Install(r => { if (r.Done == r.Total) m_Mcu.Stop(); }));
                // with no answer the main section has no geometry, and the file is not taken
                Assert.False(SBMInstall.UpdateMain(d, file, out boot, out main));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Crc16_OverArrayBlocksFileAndReader_AgreeAndMissingFileGives0BAD()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal((short)0x2189, SBMdriver.Crc16(check, check.Length, 0));

            byte[] data = new byte[1300];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * 7 + 3);
            short whole = SBMdriver.Crc16(data, data.Length, 0);
            short acc = 0;
            for (int at = 0; at < data.Length; at += 100)
                acc = SBMdriver.Crc16(data[at..(at + 100)], 100, acc);
            Assert.Equal(whole, acc);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, data);
                // For the file overload a length of 0 means up to the end of the file.
                Assert.Equal(whole, SBMdriver.Crc16(file, 0, 0));
                Assert.Equal(SBMdriver.Crc16(data[2..], data.Length - 2, 0), SBMdriver.Crc16(file, 2, 0));
                Assert.Equal(SBMdriver.Crc16(data[10..], 600, 0), SBMdriver.Crc16(file, 10, 600));
                // A length running past the end of the file gives 0x0BAD.
                Assert.Equal((short)0x0BAD, SBMdriver.Crc16(file, 0, data.Length + 1));
                using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                {
                    reader.ReadBytes(5);
                    // The reader overload starts at the reader's current position, here byte 5.
                    Assert.Equal(SBMdriver.Crc16(data[5..], 1000, 0), SBMdriver.Crc16(reader, 1000));
                }
            }
            finally
            {
                File.Delete(file);
            }
            // The file is deleted by now, so the result is 0x0BAD.
            Assert.Equal((short)0x0BAD, SBMdriver.Crc16(file, 0, 0));
        }
    }
}
