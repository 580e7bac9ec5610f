using System;
using Agilent.IxbeTro.Utility;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
	/// <summary>
	/// Base of all controller reply records. It stamps local creation time in ticks when the record
	/// is built.
	/// </summary>
	public class SBMResponse
	{
		public SBMResponse()
		{
			this.m_TimeOfMsg = DateTime.Now.Ticks;
		}

		public long m_TimeOfMsg;
	}
	// response classes for GetStatus()
	public class SBMStatus : SBMResponse
	{
		public UInt32 m_Status;

		public SBMStatus() : base() { }
	}

	// response classes for GetVersion
	public class SBMVersion : SBMResponse
	{
		public string m_MFW;
		public string m_BFW;
		public string m_HW;
		public string m_Protocol;
		public string m_BDATE;
		public string m_MDATE;

		public SBMVersion() : base() { }
	}

	// response classes for GetTemperatures()
	public class SBMTemperatures : SBMResponse
	{
		public double m_RF1;
		public double m_RF2;
		public double m_SB1;
		public double m_SB2;

		public SBMTemperatures() : base() { }
	}

	/// <summary>
	/// Voltage-source reply: set voltage and current limit next to the measured values, and whether
	/// the source is enabled or has tripped.
	/// </summary>
	public class SBMVVS : SBMResponse
	{
		public bool m_Enabled;
		public bool m_Tripped;
		public double m_Voltage;
		public double m_MeasureVoltage;
		public double m_MaxCurrent;
		public double m_Current;

		public SBMVVS()
			: base()
		{
		}
	}

	public class SBMVVSStatus : SBMResponse
	{
		public bool m_Enabled;
		public bool m_Tripped;

		public SBMVVSStatus()
			: base()
		{
		}
	}

	public class SBMChargerData : SBMResponse
	{
		public double m_MaxChargeCurrent;
		public double m_MaxChargeVoltage;

		public SBMChargerData()
			: base()
		{
		}
	}

	public class SBMBatteryDetails : SBMResponse
	{
		public int m_Battery;
		public double m_Voltage;
		public double m_Current;
		public double m_AvgCurrent;
		public double m_Temperature;
		public int m_MaxError;
		public int m_RelativeCharge;
		public int m_AbsoluteCharge;
		public double m_RemainCapacity;
		public double m_FullCapacity;
		public double m_RTTE;
		public double m_AvgRTTE;
		public int m_ChargeCycles;

		public SBMBatteryDetails()
			: base()
		{
		}
	}

	public class SBMBatteryInfo : SBMResponse
	{
		public int m_Battery;
		public int m_SerialNumber;
		public string m_VendorName;
		public string m_Chemistry;
		public string m_ManufactureName;
		public string m_ManufactureDate;

		public SBMBatteryInfo()
			: base()
		{
		}
	}

	// response classes for GetStorageInfo()
	public class SBMStorageInfo : SBMResponse
	{
		public StorageTypes m_StorageID;
		public int m_Property;
		public int m_Offset;
		public int m_Length;
		public Int16 m_CRC;
		/// <summary>
		/// Geometry fields. SBMStorage truncates these to Int16, and the section size is their
		/// product.
		/// </summary>
		public int m_SectorSize;
		public int m_Sectors;

		public SBMStorageInfo() : base() { }
	}

	// response classes for GetStorageData()
	public class SBMStorageData : SBMResponse
	{
		public StorageTypes m_StorageID;
		public int m_Length;
		public int m_Offset;
		public byte[] m_Data;

		public SBMStorageData() : base() { }
	}

	// response for WriteStorageData()
	public class SBMStorageWrite : SBMResponse
	{
		public StorageTypes m_StorageID;
		public int m_Length;
		public int m_Offset;
		public int m_Crc;

		public SBMStorageWrite() : base() { }
	}

	// response for GetLCDBrightness
	public class SBMBrightness : SBMResponse
	{
		public int m_Brightness;

		public SBMBrightness() 
			: base()
		{ }
	}

	// response for GetPowerConfig
	public class SBMPowerConfig : SBMResponse
	{
		public int m_PowerButtonOnBattery;
		public int m_PowerButtonOnExternalDC;
		public int m_SuspendToOffDuration;
		public int m_SuspendToOffBatteryCapacity;

		public SBMPowerConfig()
			: base()
		{
		}
	}

	/// <summary>
	/// Handles an error receiving a message
	/// </summary>
	public class SBMProtocolErrors : SBMResponse
	{
		public string m_Error;
		public string m_Data;
		public int m_Counts;

		public SBMProtocolErrors()
			: base()
		{
		}
	}

	/// <summary>
	/// Handles an power status message
	/// </summary>
	public class SBMPowerStatusChange : SBMResponse
	{
		/// <summary>
		/// Power-source change event carrying the charge state and percentage.
		/// </summary>
		public bool m_ExternalDC;		// true if power from dc
		public bool m_Battery;			// true if battery is connected
		public BatteryState m_State;	// charging, discharging
		public int m_Percent;			// percent charge

		public SBMPowerStatusChange()
			: base()
		{
		}
	}

	/// <summary>
	/// Handles an power button message
	/// </summary>
	public class SBMPowerButtonChange : SBMResponse
	{
		public int m_Duration;	// duration the button was press, in ms

		/// <summary>
		/// Built with the press duration supplied by the caller.
		/// </summary>
		public SBMPowerButtonChange(int duration)
			: base()
		{
			m_Duration = duration;
		}
	}
	// response for event of resuming from pause
	public class SBMResumeFromPause : SBMResponse
	{
		public SBMResumeFromPause()
			: base()
		{ }
	}

	// response for getting hardware (RF, SB) ID
	public class SBMHardwareID : SBMResponse
	{

		public int m_RF;
		public int m_SB;
		public int m_Spare1;
		public int m_Spare2;

		public SBMHardwareID()
			: base()
		{ }
	}
}
