using Agilent.IxbeTro.Utility;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
	public enum SBM_ACTIONS : int
	{
		/// <summary>
		/// Values 0 to 32 are action codes for the ACTIONS message; the comment on each entry gives
		/// its number.
		/// </summary>
		DO_AND_SEND_ALL = 0,		// from 0 to 32,
		VVS_ENABLE,							// 1
		VVS_CLEAR_OVER_LIMIT,				// 2
		ANALOG_SUPPLY,						// 3
		VVS_RAMP_MODE,						// 4   0=disabled, 1=Auto ramp
		KEYLED,								// 5   shows as keyboard led
		POWERBUTTON,						// 6
		FRONTPANEL_INRESET,					// 7
		RESET_USBHUBS,						// 8
		USB_MUX_TO_EXT,						// 9	1=external, 0=internal
		/// <summary>
		/// Code 10 is not used; the explicit value keeps the boot and program codes at 11 and 12.
		/// </summary>
		OPERATE_IN_PROGRAM_MODE = 11,		// 11
		OPERATE_IN_BOOT_MODE,				// 12	booted or rebooted into Boot
		SOMREADYFORSLEEP,					// 13
		SOMSLEEP,							// 14
		SOMSHUTDOWN,						// 15
		CLEARCOLDSTART,						// 16
		MCU_RESET,							// 17
		AUTOPOWER,							// 18
		OVERRIDE_TS,						// 19
		POWERLED,							// 20
		USB_TO_JTAG,						// 21
		/// <summary>
		/// Storage actions start at 98 and the following entries count up from it.
		/// </summary>
		LOADSTORAGE = 98,					// 98
		SAVESTORAGE,						// 99
		MCU_STOP,							// 100
		RESERVED = 255,						// 255
	}

	/// <summary>
	/// Bit flags of the system status word; several can be set at once, so test them with a mask.
	/// </summary>
	public enum SBM_STATUS : int
	{
		EXTERNAL_DC				= (1 <<  0),
		BATTERY					= (1 <<  1),
		VVS_ENABLED				= (1 <<  2),
		ANALOG_SUPPLY			= (1 <<  3),
		CHARGER_MANUAL			= (1 <<  4),
		KEYLED					= (1 <<  5),
		POWERBUTTON_INHIBIT		= (1 <<  6),
		FRONTPANEL_INRESET		= (1 <<  7),
		AUTO_ON					= (1 <<  8),
		SHUTDOWN_ACTIVATED		= (1 <<  9),
		SUSPEND_ACTIVATED		= (1 << 10),
		POWERBUTTON_DOWN		= (1 << 11),
		OPERATING_IN_BOOT_MODE	= (1 << 12),
		DIGITAL_SUPPLIES		= (1 << 13),
		RESUME_FROM_SUSPEND		= (1 << 14),
		RESUME_FROM_COLSTART	= (1 << 15),
		MCU_COLDSTARTED			= (1 << 16),
		VVS_OVER_CURRENT		= (1 << 17),
		SYSTEM_OVER_TEMP		= (1 << 18),

		BATTERY_CHARGING		= (1 << 19),
		BATTERY_FULLY_CHARGED	= (1 << 20),
		BATTERY_DISCHARGING		= (1 << 21),
		BATTERY_CRTICAL_LOW		= (1 << 22),
		BATTERY_FULLY_DISCHARGED= (1 << 23),

		ANALOG_SUPPLY_NOT_IN_LIMITS = (1 << 24),

		REVSERVED_25			= (1 << 25),
		REVSERVED_26			= (1 << 26),
		REVSERVED_27			= (1 << 27),
		REVSERVED_28			= (1 << 28),
		REVSERVED_29			= (1 << 29),
		REVSERVED_30			= (1 << 30),
		/// <summary>
		/// 1 &lt;&lt; 31 sets the sign bit of int, so this value is negative.
		/// </summary>
		REVSERVED_31			= (1 << 31),

		// no bit in this status word
		BATTERY_ERROR			= 0,
		BATTERY_OVERVOLT		= 0,
	}

	public enum BatteryState : int
	{
		Charging,
		Charged,
		ErrorBatteryCommunications,
		Functional,
		ErrorBatteryOverVoltage,
		NotInstalled,
	}


	/// <summary>
	/// The number is the message id sent to the MCU.
	/// </summary>
	public enum SBM_MESSAGE : int
	{
		NOOP			= 0,	//'0 '  No  Operation
		STATUS			= 1,	//'20  System status word
		ACTIONS			= 2,	//'30  Perform actions
		MCUVERSION		= 3,	//'42  MCU Firmware revisions
		TEMPERATURES	= 4,	//'6 Four temperature sensor readings
		VVS				= 5,	//'8 VVS output voltage
		BRIGHTNESS		= 6,	//'10  System Brightness level
		CHARGERDATA		= 7,	//'12  Charger measurements
		BATTERYDATA		= 8,	//'14  Battery measurements
		BATTERYINFO		= 9,	//'16  Battery information & state
		STORAGEINFO		= 10,	//'18 Storage command
		STORAGEDATA_READ= 11,	//'20  Storrage poll
		STORAGEDATA_WRITE=12,	//'22
		POWERCONFIG		= 13,	//'24  Power Configuration
		HWID			= 14,	//'26	hardware ID

		/// <summary>
		/// MAX counts the messages, so new ones go above it.
		/// </summary>
		MAX,	// keep this at the end
	}

	// sent from the MCU in response to a message sent from us
	public enum SBM_MSGERROR : int
	{
		SUCCESS = 0,
		MESSAGE_IN,
		MESSAGE_OUT,
		DECODE_NOSOM,
		DECODE_SOM_NOT_FIRST,
		DECODE_NONHEX,
		DECODE_BAD_MSG_NUM,
		DECODE_MSG_SIZE,
		DECODE_CHECKSUM,
		PARSE_ERROR,
		PARSE_MSG,
		PARSE_EXECPTION,
		WRITE_EXCEPTION,
	}

	/// <summary>
	/// Numbering starts at 1, so 0 is not a storage type.
	/// </summary>
	public enum StorageTypes : int
	{
		EEPROM1 = 1,
		EEPROM2,
		SECURE,
		PROGRAM,
		BOOT,
		INFO1,
		INFO2,
		IVECTOR,
		RAM
	}
}
