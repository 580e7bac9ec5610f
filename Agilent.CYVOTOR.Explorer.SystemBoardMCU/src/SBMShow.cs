/*
 * Hooks a system board MCU driver's reply events, keeps the most recent reply of each kind, and
 * writes readable dumps of them to a TextWriter. Each handler casts the incoming SBMResponse to
 * its own kind and stores it in an m_Last field. It prints the reply when display is on through
 * Enable, and sets m_DoneEvent if a WaitForResponse call is waiting. WaitForResponse blocks up to
 * five seconds for such a signal, then prints the stored reply of the requested kind through
 * ShowLast. The constructor subscribes the handlers and Dispose unsubscribes them; message times
 * go to the console, while all other output goes to the writer.
 */
using System;
using System.IO;
using System.Threading;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
    /// <summary>
    /// A class to show the latest read SBM parameters
    /// </summary>
    /// <remarks>
    /// Parameters to show:
    ///  Firmware Version, Hardware Version, Temperatures, Backlight
    /// </remarks>
    public class SBMShow
    {
        /// <summary>
        /// Driver whose reply events are attached in the constructor; Dispose detaches them from
        /// this same instance, so the field must not be swapped in between.
        /// </summary>
        private SBMdriver m_SBMdriver = null;
        /// <summary>
        /// Destination for every line except message times; handlers write to it without a null
        /// check, so it must be non-null for as long as replies can arrive.
        /// </summary>
        TextWriter m_StreamW = null;
        /// <summary>
        /// Non-null only while WaitForResponse is blocked. Handlers test it before calling Set, so
        /// replies that arrive outside a wait signal nothing.
        /// </summary>
        private AutoResetEvent m_DoneEvent = null;
        /// <summary>
        /// Defaults to false, so replies are stored but not printed until Enable(true); protocol
        /// errors are the one kind printed regardless.
        /// </summary>
        private bool m_Show;

        /// <summary>
        /// Most recent reply of each kind, null until the first one arrives. ShowLast reads these,
        /// and each Show method handles the null case itself.
        /// </summary>
        private SBMStatus                    m_LastStatus;
        private SBMVersion                   m_LastVersion;
        private SBMPowerStatusChange         m_LastPowerStatusChange;
        private SBMProtocolErrors            m_LastProtocolErrors;
        private SBMResumeFromPause           m_LastSystemPauseResume;
        private SBMVVS                       m_LastVVS;
        private SBMVVSStatus                 m_LastVVSStatus;
        private SBMTemperatures              m_LastTemperatures;
        private SBMBrightness                m_LastBrightness;
        private SBMChargerData               m_LastChargerData;
        private SBMBatteryDetails            m_LastBatteryDetails;
        private SBMBatteryInfo               m_LastBatteryInfo;
        private SBMStorageInfo               m_LastStorageInfo;
        private SBMPowerConfig               m_LastPowerConfig;
        private SBMHardwareID                m_LastHWID;


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcu"></param>
        public SBMShow(SBMdriver mcu, TextWriter streamW)
        {
            // Sixteen handlers are attached below. Each one runs whenever the driver raises the
            // matching reply, whether or not display is enabled, so the m_Last fields fill even
            // while nothing prints.
            m_SBMdriver = mcu;
            m_StreamW = streamW;

            m_SBMdriver.SBMProtocolErrorResponse += OnMcuProtocolErrorResponse;
            m_SBMdriver.SBMStatusResponse        += OnMcuStatusResponse;
            m_SBMdriver.SBMPowerStatusResponse   += OnMcuPowerStatusResponse;
            m_SBMdriver.SBMVersionResponse       += OnMcuVersionResponse;
            m_SBMdriver.SBMTemperatureResponse   += OnMcuTemperatureResponse;
            m_SBMdriver.SBMVVSResponse           += OnMcuVVSResponse;
            m_SBMdriver.SBMVVSStatusResponse     += OnMcuVVSStatusResponse;
            m_SBMdriver.SBMBrightnessResponse    += OnMcuBrightnessResponse;
            m_SBMdriver.SBMChargerDataResponse   += OnMcuChargerDataResponse;
            m_SBMdriver.SBMBatteryDetailsResponse += OnMcuBatteryDetailsResponse;
            m_SBMdriver.SBMBatteryInfoResponse    += OnMcuBatteryInfoResponse;
            m_SBMdriver.SBMStorageInfoResponse    += OnMcuStorageInfoResponse;
            m_SBMdriver.SBMStorageDataResponse    += OnMcuStorageDataResponse;
            m_SBMdriver.SBMPowerConfigResponse    += OnMcuPowerConfigResponse;
            m_SBMdriver.SBMResumeFromPauseResponse += OnMcuSytemPauseResumeResponse;
            m_SBMdriver.SBMHardwareIDResponse      += OnHardwareIDResponse;

            return;
        }

        /// <summary>
        /// enable or disable display
        /// </summary>
        /// <param name="onoff"></param>
        /// <returns></returns>
        public bool Enable(bool onoff)
        {
            // Returning the old setting lets a caller turn display on for one query and then
            // restore whatever was set before.
            bool previous = m_Show;
            m_Show = onoff;
            return previous;
        }

        /// <summary>
        /// disable broadcast messages, to be called when setting changed after dispose
        /// </summary>
        public void Dispose()
        {
            // Detaching the handlers stops the driver from calling into this object; the stored
            // replies stay, so ShowLast still works afterwards. This is a plain method, not
            // IDisposable, so a using block will not call it.
            m_SBMdriver.SBMProtocolErrorResponse -= OnMcuProtocolErrorResponse;
            m_SBMdriver.SBMStatusResponse       -= OnMcuStatusResponse;
            m_SBMdriver.SBMPowerStatusResponse  -= OnMcuPowerStatusResponse;
            m_SBMdriver.SBMVersionResponse      -= OnMcuVersionResponse;
            m_SBMdriver.SBMTemperatureResponse  -= OnMcuTemperatureResponse;
            m_SBMdriver.SBMVVSResponse          -= OnMcuVVSResponse;
            m_SBMdriver.SBMVVSStatusResponse    -= OnMcuVVSStatusResponse;
            m_SBMdriver.SBMBrightnessResponse   -= OnMcuBrightnessResponse;
            m_SBMdriver.SBMChargerDataResponse  -= OnMcuChargerDataResponse;
            m_SBMdriver.SBMBatteryDetailsResponse -= OnMcuBatteryDetailsResponse;
            m_SBMdriver.SBMBatteryInfoResponse   -= OnMcuBatteryInfoResponse;
            m_SBMdriver.SBMStorageInfoResponse   -= OnMcuStorageInfoResponse;
            m_SBMdriver.SBMStorageDataResponse   -= OnMcuStorageDataResponse;
            m_SBMdriver.SBMPowerConfigResponse   -= OnMcuPowerConfigResponse;
            m_SBMdriver.SBMPowerStatusResponse   -= OnMcuPowerStatusResponse;
            m_SBMdriver.SBMResumeFromPauseResponse -= OnMcuSytemPauseResumeResponse;
            m_SBMdriver.SBMHardwareIDResponse      -= OnHardwareIDResponse;

            return;
        }

        /// <summary>
        /// wait for a response. accessor must have queried or enabled reply being sent
        /// </summary>
        /// <param name="msg"></param>
        public void WaitForResponse(SBM_MESSAGE msg)
        {
            // the handlers the constructor hooked signal this event, once per reply
            m_DoneEvent = new AutoResetEvent(false);

            // wait for the message to be recevied
            if (m_DoneEvent.WaitOne(5000, false))
            {
                // Any attached handler sets the event, not only the one for msg, so this prints
                // the latest stored reply of the requested kind, which may be older than the reply
                // that ended the wait. On a five-second timeout nothing prints. A reply that
                // arrives before the event exists sets nothing, so the query's reply must not land
                // before this call starts waiting.
                ShowLast(msg);
            }

            // disable the notification
            m_DoneEvent = null;// release the event

            return;
        }

        // msg received
        private void OnMcuStatusResponse(SBMResponse r)
        {
            // The cast throws InvalidCastException if the driver hands over another response type.
            // This handler records and prints only; m_DoneEvent is left untouched.
            m_LastStatus = (SBMStatus)r;
            if (m_Show)
            {
                ShowStatus(m_LastStatus);
            }
        }

        // show the status
        private void ShowStatus(SBMStatus v)
        {
            // Write, not WriteLine, so on the writer the header runs into the first bit line; the
            // time line goes to the console instead.
            m_StreamW.Write("MCU STATUS");
            if (v == null)
                return;

            ShowMsgTime(v);
            // Tests the low 32 bits one at a time, and each set bit prints its two-digit index and
            // its SBM_STATUS name. For example m_Status = 5 prints Bit00 and Bit02. A bit with no
            // named enum member prints as its number.
            for (int i = 0; i < 32; i++)
            {
                if ((v.m_Status & (ulong)(1 << i)) != 0)
                {
                    SBM_STATUS bit = (SBM_STATUS)(1 << i);
                    m_StreamW.WriteLine("  Bit{0}        {1}",
                        i.ToString("D2"), bit.ToString());
                }
            }
        }


        // msg received
        private void OnMcuVersionResponse(SBMResponse r)
        {
            // Stored before printing, so ShowLast and WaitForResponse see this reply even when
            // display is off.
            m_LastVersion = (SBMVersion)r;
            if (m_Show)
            {
                ShowVersion(m_LastVersion);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the version
        private void ShowVersion(SBMVersion v)
        {
            // The header prints even for null, so a kind never received still shows its title with
            // no data under it.
            m_StreamW.WriteLine("MCU Version");
            if (v == null)
                return;

            ShowMsgTime(v);
            m_StreamW.WriteLine("  Hardware:      {0}", v.m_HW);
            m_StreamW.WriteLine("  Boot Software: {0}", v.m_BFW);
            m_StreamW.WriteLine("  Main Software: {0}", v.m_MFW);
            m_StreamW.WriteLine("  Protocol:      {0}", v.m_Protocol);
            m_StreamW.WriteLine("  Boot Build:    {0}", v.m_BDATE);
            m_StreamW.WriteLine("  Main Build:    {0}", v.m_MDATE);
        }

        // msg received
        private void OnMcuPowerStatusResponse(SBMResponse r)
        {
            m_LastPowerStatusChange = (SBMPowerStatusChange)r;
            if (m_Show)
            {
                ShowPowerStatus(m_LastPowerStatusChange);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the power status
        private void ShowPowerStatus(SBMPowerStatusChange v)
        {
            m_StreamW.WriteLine("BATTERY STATUS");
            if (v == null)
                return;

            ShowMsgTime(v);
            m_StreamW.WriteLine("  External DC - {0}", v.m_ExternalDC.ToString());
            m_StreamW.WriteLine("  Battery     - {0}", v.m_Battery.ToString());
            // State and charge percent print only when a battery is reported present; otherwise
            // just the two flags appear.
            if (v.m_Battery)
            {
                m_StreamW.WriteLine("  State       - {0}", v.m_State.ToString());
                m_StreamW.WriteLine("  Percent     - {0}", v.m_Percent);
            }
        }

        // msg received
        private void OnMcuProtocolErrorResponse(SBMResponse r)
        {
            // Printed even when display is disabled, unlike every other reply kind here.
            m_LastProtocolErrors = (SBMProtocolErrors)r;
            ShowProtocolErrors(m_LastProtocolErrors);

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the protocol errors
        private void ShowProtocolErrors(SBMProtocolErrors v)
        {
            if (v == null)
                return;
            // One line with no header: the time from m_TimeOfMsg read as DateTime ticks, then the
            // error, the counts and the quoted data. The hh format is a 12-hour clock, so 13:05
            // prints as 01:05. A null argument prints nothing.
            m_StreamW.WriteLine("{0} {1} {2} '{3}'",
                new DateTime(v.m_TimeOfMsg).ToString("hh:mm:ss.fff"),                     
                v.m_Error, 
                v.m_Counts,
                v.m_Data);
        }

        // msg received
        private void OnMcuSytemPauseResumeResponse(SBMResponse r)
        {
            m_LastSystemPauseResume = (SBMResumeFromPause)r;
            if (m_Show)
            {
                ShowSystemPauseResume(m_LastSystemPauseResume);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the system pause
        private void ShowSystemPauseResume(SBMResumeFromPause v)
        {
            // Null prints nothing; otherwise the time comes first and the header after it, the
            // reverse of the other Show methods.
            if (v == null)
                return;
            ShowMsgTime(v);
            m_StreamW.WriteLine("SYSTEM PAUSE");
        }

        // msg received
        private void OnMcuVVSResponse(SBMResponse r)
        {
            m_LastVVS = (SBMVVS)r;
            if (m_Show)
            {
                ShowVVS(m_LastVVS);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread
        }

        // msg received
        private void OnHardwareIDResponse(SBMResponse r)
        {
            m_LastHWID = (SBMHardwareID)r;
            if (m_Show)
            {
                ShowHardwareID(m_LastHWID);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread
        }

        // show the hardware id
        private void ShowHardwareID(SBMHardwareID v)
        {
            // The hardware ID is left out of the parameterless ShowLast; it prints live or through
            // ShowLast(HWID).
            m_StreamW.WriteLine("HWID");
            if (v == null)
                return;
            ShowMsgTime(v);
            // Each ID prints as at least four lowercase hex digits after a literal 0x, so a value
            // of 26 prints as 0x001a.
            m_StreamW.WriteLine("  RF HWID              0x{0:x4}", v.m_RF);
            m_StreamW.WriteLine("  SB HWID              0x{0:x4}", v.m_SB);
        }

        // show vvs
        private void ShowVVS(SBMVVS v)
        {
            m_StreamW.WriteLine("VVS");
            if (v == null)
                return;
            ShowMsgTime(v);
            m_StreamW.WriteLine("  Enabled:               {0}", (v.m_Enabled ? "ON" : "OFF"));
            m_StreamW.WriteLine("  Tripped:               {0}", (v.m_Tripped ? "YES" : "NO"));
            // Each value is multiplied by 1000 and cast to int, which truncates toward zero: 1.5
            // prints as 1500 and 0.0125 prints as 12.
            m_StreamW.WriteLine("  Requested Voltage:     {0} mV", (int)(v.m_Voltage * 1000));
            m_StreamW.WriteLine("  Measured Voltage:      {0} mV", (int)(v.m_MeasureVoltage * 1000));
            m_StreamW.WriteLine("  Maximum Current Limit: {0} mA", (int)(v.m_MaxCurrent * 1000));
            m_StreamW.WriteLine("  Last Measured Current: {0} mA", (int)(v.m_Current * 1000));
        }

        // msg received
        private void OnMcuVVSStatusResponse(SBMResponse r)
        {
            m_LastVVSStatus = (SBMVVSStatus)r;
            // A status reply carries only the two flags, so they are copied into m_LastVVS, which
            // is created if no full VVS reply has come yet. ShowVVS then shows current flags,
            // while its voltage and current fields keep the last full reply's values or the
            // defaults of a new SBMVVS.
            if (m_LastVVS == null)
                m_LastVVS = new SBMVVS();
            m_LastVVS.m_Enabled = m_LastVVSStatus.m_Enabled;
            m_LastVVS.m_Tripped = m_LastVVSStatus.m_Tripped;
            if (m_Show)
            {
                ShowVVSStatus(m_LastVVSStatus);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread
        }

        // show vvs
        private void ShowVVSStatus(SBMVVSStatus v)
        {
            m_StreamW.WriteLine("VSSStatus");
            if (v == null)
                return;
            ShowMsgTime(v);
            m_StreamW.WriteLine("  Enabled:           {0}", (v.m_Enabled ? "ON" : "OFF"));
            m_StreamW.WriteLine("  Tripped:           {0}", (v.m_Tripped ? "YES" : "NO"));
        }

        // msg received
        private void OnMcuTemperatureResponse(SBMResponse r)
        {
            m_LastTemperatures = (SBMTemperatures)r;
            if (m_Show)
            {
                ShowTemperatures(m_LastTemperatures);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the temps
        private void ShowTemperatures(SBMTemperatures v)
        {
            m_StreamW.WriteLine("TEMPERATURES");
            if (v == null)
                return;

            ShowMsgTime(v);
            // Values print exactly as stored with a C suffix; no conversion or rounding happens
            // here.
            m_StreamW.WriteLine("  System Board1:  {0} C", v.m_SB1);
            m_StreamW.WriteLine("  System Board2:  {0} C", v.m_SB2);
            m_StreamW.WriteLine("  RF Board1:      {0} C", v.m_RF1);
            m_StreamW.WriteLine("  RF Board2:      {0} C", v.m_RF2);
        }

        // msg received
        private void OnMcuBrightnessResponse(SBMResponse r)
        {
            m_LastBrightness = (SBMBrightness)r;
            if (m_Show)
            {
                ShowBrightness(m_LastBrightness);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the brightness
        private void ShowBrightness(SBMBrightness v)
        {
            m_StreamW.WriteLine("BRIGHTNESS");
            if (v == null)
                return;
            ShowMsgTime(v);
            m_StreamW.WriteLine("  Brightness {0}", v.m_Brightness);
        }

        // msg received
        private void OnMcuChargerDataResponse(SBMResponse r)
        {
            m_LastChargerData = (SBMChargerData)r;
            if (m_Show)
            {
                ShowChargerData(m_LastChargerData);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the charger data
        private void ShowChargerData(SBMChargerData v)
        {
            m_StreamW.WriteLine("CHARGER DATA");
            if (v == null)
                return;

            ShowMsgTime(v);
            // Both limits print as stored, with no unit or scaling.
            m_StreamW.WriteLine("  Charge Current {0}", v.m_MaxChargeCurrent);
            m_StreamW.WriteLine("  Charge Voltage {0}", v.m_MaxChargeVoltage);
        }

        // msg received
        private void OnMcuBatteryDetailsResponse(SBMResponse r)
        {
            m_LastBatteryDetails = (SBMBatteryDetails)r;
            if (m_Show)
            {
                ShowBatteryDetails(m_LastBatteryDetails);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the battery details
        private void ShowBatteryDetails(SBMBatteryDetails v)
        {
            m_StreamW.WriteLine("BATTERY DATA");
            if (v == null)
                return;
            ShowMsgTime(v);
            // The m_Battery value appears in the sub-heading; the readings below print raw, and
            // only temperature carries a unit.
            m_StreamW.WriteLine("Battery {0} Data:", v.m_Battery);
            m_StreamW.WriteLine("  Voltage         {0}", v.m_Voltage);
            m_StreamW.WriteLine("  Current          {0}", v.m_Current);
            m_StreamW.WriteLine("  Average Current  {0}", v.m_AvgCurrent);
            m_StreamW.WriteLine("  Temperature     {0} degC", v.m_Temperature);
            m_StreamW.WriteLine("  Max Error       {0}", v.m_MaxError);
            m_StreamW.WriteLine("  Relative Charge {0}", v.m_RelativeCharge);
            m_StreamW.WriteLine("  Absolute Charge {0}", v.m_AbsoluteCharge);
            m_StreamW.WriteLine("  Remaining Capacity {0}", v.m_RemainCapacity);
            m_StreamW.WriteLine("  Full Capacity  {0}", v.m_FullCapacity);
            m_StreamW.WriteLine("  Present Run Time Empty {0}", v.m_RTTE);
            m_StreamW.WriteLine("  Average Run Time Empty {0}", v.m_AvgRTTE);
            m_StreamW.WriteLine("  Charge Cycles   {0}", v.m_ChargeCycles);
        }

        // msg received
        private void OnMcuBatteryInfoResponse(SBMResponse r)
        {
            m_LastBatteryInfo = (SBMBatteryInfo)r;
            if (m_Show)
            {
                ShowBatteryInfo(m_LastBatteryInfo);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the battery info
        private void ShowBatteryInfo(SBMBatteryInfo v)
        {
            // Null prints nothing, not even a header, so in ShowLast a missing reply leaves no
            // trace.
            if (v == null)
                return;

            ShowMsgTime(v);
            m_StreamW.WriteLine("BATTERY INFO {0}", v.m_Battery);
            m_StreamW.WriteLine("  SerialNumber    {0}", v.m_SerialNumber);
            m_StreamW.WriteLine("  DeviceName      {0}", v.m_VendorName);
            m_StreamW.WriteLine("  DeviceChemistry {0}", v.m_Chemistry);
            m_StreamW.WriteLine("  Mfg Name        {0}", v.m_ManufactureName);
            m_StreamW.WriteLine("  Mfg Date        {0}", v.m_ManufactureDate);
        }

        // msg received
        public void OnMcuStorageInfoResponse(SBMResponse r)
        {
            // Public, unlike most handlers, but attached in the constructor and detached in
            // Dispose like the rest.
            m_LastStorageInfo = (SBMStorageInfo)r;
            if (m_Show)
            {
                ShowStorageInfo(m_LastStorageInfo);
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the storage info
        private void ShowStorageInfo(SBMStorageInfo v)
        {
            // Null prints nothing. The CRC prints as four lowercase hex digits without a 0x
            // prefix, while offset and length print in decimal.
            if (v == null)
                return;

            ShowMsgTime(v);
            m_StreamW.WriteLine("Storage Info  {0}", v.m_StorageID.ToString());
            m_StreamW.WriteLine("  Offset      {0}", v.m_Offset);
            m_StreamW.WriteLine("  Length      {0}", v.m_Length);
            m_StreamW.WriteLine("  CRC         {0:x4}", v.m_CRC);
            m_StreamW.WriteLine("  Sector Size {0}", v.m_SectorSize);
            m_StreamW.WriteLine("  Sectors     {0}", v.m_Sectors);
        }

        // msg received
        public void OnMcuStorageDataResponse(SBMResponse r)
        {
            // Storage data is not kept in an m_Last field, so it shows only live while display is
            // on, and neither ShowLast overload can print it.
            SBMStorageData v = (SBMStorageData)r;
            if (m_Show)
            {
                m_StreamW.WriteLine("STORAGE DATA: Type: {0}", v.m_StorageID.ToString());
                m_StreamW.Write("  Offset={0:x4},Len={1},Data=", v.m_Offset, v.m_Length);
                // Dumps the first m_Length bytes of m_Data as space-separated two-digit hex;
                // m_Data must hold at least that many entries or indexing throws. The offset
                // prints in hex, the length in decimal.
                for (int i = 0; i < v.m_Length; i++)
                {
                    m_StreamW.Write(" {0:x2}", v.m_Data[i]);
                }
                m_StreamW.WriteLine("");
            }
            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // msg received
        private void OnMcuStorageWriteResponse(SBMResponse r)
        {
            SBMStorageWrite v = (SBMStorageWrite)r;
            if (m_Show)
            {
                m_StreamW.WriteLine("STORAGE WRITE: Type: {0}", v.m_StorageID.ToString());
                m_StreamW.Write("  Offset={0:x4},Len={1},Crc={2:x4}", v.m_Offset, v.m_Length, v.m_Length);

                // notify
                if (m_DoneEvent != null)
                    m_DoneEvent.Set();// signal the proper thread
            }
        }

        // msg received
        private void OnMcuPowerConfigResponse(SBMResponse r)
        {
            m_LastPowerConfig = (SBMPowerConfig)r;
            if (m_Show)
            {
                ShowPowerConfig(m_LastPowerConfig);
            }

            // see if anybody wants a notification
            if (m_DoneEvent != null)
                m_DoneEvent.Set();// signal the proper thread

            return;
        }

        // show the power config
        private void ShowPowerConfig(SBMPowerConfig v)
        {
            m_StreamW.WriteLine("POWER CONFIG");
            if (v == null)
                return;

            ShowMsgTime(v);
            // Zero maps to Manual and any other value to Auto.
            m_StreamW.WriteLine("  Power Button Mode    ={0}",
                v.m_PowerButtonOnBattery == 0 ? "Manual" : "Auto");
        }

        /// <summary>
        /// show for testing
        /// </summary>
        public void ShowLast()
        {
            // Prints every stored kind in a fixed order; kinds never received print their header
            // alone or nothing at all. Nothing is queried, so the output is only as fresh as the
            // last replies.
            ShowStatus(m_LastStatus);
            ShowVersion(m_LastVersion);
            ShowPowerStatus(m_LastPowerStatusChange);
            ShowProtocolErrors(m_LastProtocolErrors);
            ShowSystemPauseResume(m_LastSystemPauseResume);
            ShowVVSStatus(m_LastVVSStatus);
            ShowVVS(m_LastVVS);
            ShowTemperatures(m_LastTemperatures);
            ShowBrightness(m_LastBrightness);
            ShowChargerData(m_LastChargerData);
            ShowBatteryInfo(m_LastBatteryInfo);
            ShowBatteryDetails(m_LastBatteryDetails);
            ShowStorageInfo(m_LastStorageInfo);
            ShowPowerConfig(m_LastPowerConfig);
        }

        /// <summary>
        /// show for preboot application
        /// </summary>
        public void ShowLast(SBM_MESSAGE m)
        {
            // Kinds with no case here print nothing.
            switch (m)
            {
                // Each case prints the stored reply only, without querying the driver; power
                // status, VVS status, protocol errors and pause replies have no case and so cannot
                // be shown this way.
                case SBM_MESSAGE.STATUS:
                    ShowStatus(m_LastStatus);
                    break;
                case SBM_MESSAGE.MCUVERSION:
                    ShowVersion(m_LastVersion);
                    break;
                case SBM_MESSAGE.TEMPERATURES:
                    ShowTemperatures(m_LastTemperatures);
                    break;
                case SBM_MESSAGE.BRIGHTNESS:
                    ShowBrightness(m_LastBrightness);
                    break;
                case SBM_MESSAGE.CHARGERDATA:
                    ShowChargerData(m_LastChargerData);
                    break;
                case SBM_MESSAGE.BATTERYDATA:
                    ShowBatteryDetails(m_LastBatteryDetails);
                    break;
                case SBM_MESSAGE.BATTERYINFO:
                    ShowBatteryInfo(m_LastBatteryInfo);
                    break;
                case SBM_MESSAGE.STORAGEINFO:
                    ShowStorageInfo(m_LastStorageInfo);
                    break;
                case SBM_MESSAGE.POWERCONFIG:
                    ShowPowerConfig(m_LastPowerConfig);
                    break;
                case SBM_MESSAGE.VVS:
                    ShowVVS(m_LastVVS);
                    break;
                case SBM_MESSAGE.HWID:
                    ShowHardwareID(m_LastHWID);
                    break;

                // actions 
                case SBM_MESSAGE.ACTIONS:
                // Storage data replies are never stored, so there is nothing kept for these kinds
                // to print.
                case SBM_MESSAGE.STORAGEDATA_READ:
                case SBM_MESSAGE.STORAGEDATA_WRITE:
                default:
                    break;
            }
        }

        // show the message time
        private void ShowMsgTime(SBMResponse v)
        {
            if (v == null)
                return;
            // m_TimeOfMsg is read as DateTime ticks and formatted on a 12-hour clock. Output goes
            // to Console, not m_StreamW, so when the writer is a file the times appear apart from
            // the data they belong to.
            DateTime dt = new DateTime(v.m_TimeOfMsg);
            Console.WriteLine("Time: {0}", dt.ToString("hh:mm:ss.fff"));
        }
    }
}
