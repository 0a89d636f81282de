using System;
using System.Text;
using System.Runtime.InteropServices;
namespace HWInfoSDK
{
    /// <summary>
    /// Loads the HWiNFO DLL at run time and binds its exports by ordinal number instead of by name.
    /// </summary>
    class HWInfo
    {
        /// The HWi Shared Memory interface is exported from the DLL using function ordinals.
        ///
        ///		iOrdinal	Prototype				Function
        ///		--------	---------				--------
        ///		863			int  __cdecl Init(uint32 flags = 0);
        ///		416			int  __cdecl DeInit();
        ///
        ///		723			int  __cdecl GetNumberOfDetectedSensors();
        ///
        ///		366			void __cdecl ReadDataFromSensor(int iSensor);
        ///		840			void __cdecl GetSensorName(int iSensor, char sensor_desc_buf[SENSOR_MAX_STRING_LEN], int32 sensor_desc_buf_sz);
        ///		906			bool __cdecl GetSensorValue(EREADING_TYPE eType, int iSensor, int index, SENSOR_READ_RESULT *pSensorReadResult);
        ///

        #region Constants
		// Contains access to the HWiNFO KernelMode SDK. 
		// All HWiNFO functions are identified by UNIQUE ordinals. 
		// They are listed here so that function naming collisions are avoided when using static run-time linking.

		public const int SENSOR_MAX_STRING_LEN = 128;
		/// <summary>
		/// The constructor picks the DLL that matches the process bitness; a 64-bit process cannot
		/// load a 32-bit DLL.
		/// </summary>
		private const string  dll32 = "HWiNFO32.dll";
		private const string  dll64 = "HWiNFO64.dll";
		/// <summary>
		/// These ordinals must match the table above; a wrong number binds a different export,
		/// whose signature would not fit the delegate.
		/// </summary>
		private const int oHWi32_Init = 863;
		private const int oHWi32_DeInit = 416;
		private const int oHWi32_GetNumberOfDetectedSensors = 723;
		private const int oHWi32_ReadDataFromSensor = 366;
		private const int oHWi32_GetSensorName = 840;
		private const int oHWi32_GetSensorValue = 906;
        #endregion

        #region Delegates
        // int  __cdecl HWi32_Init(uint32 flags = 0);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int _HWi32_Init(uint flags);

        // int  __cdecl HWi32_DeInit();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int _HWi32_DeInit();

        // int  __cdecl GetNumberOfDetectedSensors();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int _HWi32_GetNumberOfDetectedSensors();

        // void __cdecl ReadDataFromSensor(int iSensor);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void _HWi32_ReadDataFromSensor(int iSensor);

        // void __cdecl GetSensorName(int iSensor, char sensor_desc_buf[SENSOR_MAX_STRING_LEN], int32 sensor_desc_buf_sz);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void _HWi32_GetSensorName(int iSensor, StringBuilder sensor_desc_buf, int sensor_desc_buf_sz);

        // bool __cdecl GetSensorValue(EREADING_TYPE eType, int iSensor, int index, SENSOR_READ_RESULT *pSensorReadResult);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool _HWi32_GetSensorValue(EREADING_TYPE eType, int iSensor, int index, ref SENSOR_READ_RESULT pSensorReadResult);
        #endregion

        # region Struct Types
        // ENUM representing the type of sensor reading.
        public enum EREADING_TYPE
        {
            READING_NONE = 0,
            READING_TEMP = 1,
            READING_VOLT = 2,
            READING_FAN = 3,
            READING_CURRENT = 4,
            READING_POWER = 5,
            READING_CLOCK = 6,
            READING_USAGE = 7,
            /// <summary>
            /// Without an initializer this member takes 8, one more than READING_USAGE.
            /// </summary>
            READING_OTHER
        }
        // ENUM representing the device associated with the sensor reading.
		public enum ESENSOR_LOCATION
		{
			SENSOR_LOC_UNKNOWN = 0,
			// System Devices
			SENSOR_LOC_SYSTEM  = 10,
			SENSOR_LOC_CPU     = 11,
			SENSOR_LOC_MOBO    = 12,
			SENSOR_LOC_GPU     = 13,
			SENSOR_LOC_CHIPSET = 14,
			SENSOR_LOC_DISK    = 15,
			SENSOR_LOC_NETWORK = 16,
			SENSOR_LOC_MEMORY  = 17,
			SENSOR_LOC_BATTERY = 18,
			SENSOR_LOC_UPS     = 19,
			SENSOR_LOC_CHASSIS = 20,
			SENSOR_LOC_PSU     = 21,
			SENSOR_LOC_COOLER  = 22,
			// Generic Locations
			SENSOR_LOC_VRM     = 100,
			SENSOR_LOC_VRM_CORE= 101,
			SENSOR_LOC_VRM_MEM = 102,
			SENSOR_LOC_VRM_AUX = 103,
			// Other
			SENSOR_LOC_AUX     = 200,
		}
        // ENUM representing the particular sensor on a device
		public enum EREADING_LOCATION
		{ 
			READING_LOC_UNKNOWN = 0,
			// CPU
			READING_LOC_PACKAGE    = 10,
			READING_LOC_CORE       = 11,
			READING_LOC_THREAD     = 12,
			READING_LOC_CORE_THREAD= 13,
			READING_LOC_CPU        = 14,
			READING_LOC_CPU_CACHE  = 15,
			READING_LOC_SOCKET     = 16,
			READING_LOC_CPU_SOCKET = 17,
			READING_LOC_CPU_CORE   = 18,
			// CPU Busses
			READING_LOC_UNCORE   = 19,
			READING_LOC_SA       = 20,
			READING_LOC_RING_MESH= 21,
			READING_LOC_BUS      = 22,
			READING_LOC_PCI      = 23,
			READING_LOC_PCIE     = 24,
			READING_LOC_HT       = 25,
			READING_LOC_QPI      = 26,
			READING_LOC_UPI      = 27,
			READING_LOC_OPI      = 28,
			READING_LOC_DMI      = 29,
			READING_LOC_NB       = 30,
			READING_LOC_SOC      = 31,
			READING_LOC_MEMORY   = 32,
			READING_LOC_EDRAM    = 33,
			READING_LOC_IMC      = 34,
			// Mobo
			READING_LOC_MOBO     = 35,
			READING_LOC_VRM      = 36,
			READING_LOC_VRM_IN   = 37,
			READING_LOC_VRM_OUT  = 38,
			READING_LOC_MOS      = 39,
			READING_LOC_M2       = 40,
			READING_LOC_DIMM2    = 41,
			READING_LOC_IO       = 42,
			READING_LOC_IOD      = 43,
			READING_LOC_IOA      = 44,
			READING_LOC_AUX      = 45,
			// GPU
			READING_LOC_GPU         = 100,
			READING_LOC_GPU_CORE    = 101,
			READING_LOC_GPU_MEM     = 102,
			READING_LOC_GPU_PLL     = 103,
			READING_LOC_ISP         = 104,
			READING_LOC_MEDIA_ENG   = 105,
			READING_LOC_MEDIA_DEC   = 106,
			READING_LOC_MEDIA_ENC   = 107,
			READING_LOC_VIDEO_PROC  = 108,
			READING_LOC_GPU_COMPUTE = 109,
			READING_LOC_SHADER      = 110,
			READING_LOC_GEOM        = 111,
			READING_LOC_ROP         = 112,
			READING_LOC_GPU_COPY    = 113,
			// Rails
			READING_LOC_RAIL_VCORE   = 200,
			READING_LOC_RAIL_VCCIN   = 201,
			READING_LOC_RAIL_P12V    = 202,
			READING_LOC_RAIL_M12V    = 203,
			READING_LOC_RAIL_P5V     = 204,
			READING_LOC_RAIL_M5V     = 205,
			READING_LOC_RAIL_5VSB    = 206,
			READING_LOC_RAIL_P3_3V   = 207,
			READING_LOC_RAIL_P3_3VSB = 208,
			READING_LOC_RAIL_VBAT    = 209,
			READING_LOC_RAIL_P2_5V   = 210,
			READING_LOC_RAIL_P1_5V   = 211,
			READING_LOC_RAIL_P1_8V   = 212,
			READING_LOC_RAIL_P1_2V   = 213,
			READING_LOC_RAIL_P1_1V   = 214,
			READING_LOC_RAIL_VCCIO   = 215,
			READING_LOC_RAIL_CPU_IO  = 216,
			READING_LOC_RAIL_PCH_IO  = 217,
			READING_LOC_RAIL_ANALOG  = 218,
			READING_LOC_RAIL_VCC     = 219,
			READING_LOC_RAIL_VCCP    = 220,
			READING_LOC_RAIL_VPP     = 221,
			READING_LOC_RAIL_VDD     = 222,
			READING_LOC_RAIL_VDDA    = 223,
			READING_LOC_RAIL_VDDP    = 224,
			READING_LOC_RAIL_VTT     = 225,
			READING_LOC_RAIL_DDR_VTT = 226,
			READING_LOC_RAIL_CPU_VTT = 227,
			READING_LOC_RAIL_FSB_VTT = 228,
			READING_LOC_RAIL_VTR     = 229,
			READING_LOC_RAIL_VREF    = 230,
			READING_LOC_RAIL_VCCST   = 231,
			READING_LOC_RAIL_VCCMP   = 232,
			READING_LOC_RAIL_CPU_PLL = 233,
			READING_LOC_RAIL_SB_PLL  = 234,
			READING_LOC_RAIL_IGPU    = 235,
			READING_LOC_RAIL_INPUT   = 236,
			READING_LOC_RAIL_OUTPUT  = 237,
			READING_LOC_RAIL_FBVDD   = 238,
			READING_LOC_RAIL_FBVDDQ  = 239,
			READING_LOC_RAIL_PEXVDD  = 240,
			READING_LOC_RAIL_PCIE6P  = 241,
			READING_LOC_RAIL_PCIE8P  = 242,
			READING_LOC_RAIL_PCIE3V3 = 243,
			READING_LOC_RAIL_PCIE12V = 244,
			READING_LOC_RAIL_SRAM    = 245,
			READING_LOC_RAIL_VDDQ    = 246,
			READING_LOC_RAIL_MISC    = 247,
			READING_LOC_RAIL_12VHPWR = 248,
			// Chipset
			READING_LOC_CHIPSET    = 500,
			READING_LOC_CHIPSET_NB = 501,
			READING_LOC_CHIPSET_SB = 502,
			READING_LOC_CHIPSET_IOH= 503,
			READING_LOC_CHIPSET_PCH= 504,
			// UPS
			READING_LOC_PSU		 = 600,
			READING_LOC_PSU_INLET = 601,
			READING_LOC_PSU_OUTLET= 602,
			// Battery
			READING_LOC_BATTERY = 700,
			// Disk
			READING_LOC_DISK = 701,
			READING_LOC_SATA = 702,
			READING_LOC_ESATA = 703,
			READING_LOC_SCSI = 704,
			READING_LOC_USB = 705,
			// System Device
			READING_LOC_SYSTEM = 706,
			// Network Device
			READING_LOC_NIC = 707,
			// Chassis
			READING_LOC_CHASSIS       = 800,
			READING_LOC_CHASSIS_INLET = 801,
			READING_LOC_CHASSIS_OUTLET= 802,
			READING_LOC_CHASSIS_FRONT = 803,
			READING_LOC_CHASSIS_REAR  = 804,
			READING_LOC_POWER    = 805,
			READING_LOC_COVER    = 806,
			READING_LOC_AIC      = 807,
			READING_LOC_PERIPH_BAY = 808,
			READING_LOC_EXP_BOARD  = 809,
			READING_LOC_CHARGER    = 810,
			READING_LOC_BACKLIGHT  = 811,
			// Cooling Device
			READING_LOC_FAN      = 900,
			READING_LOC_PUMP     = 901,
			READING_LOC_COOLING_LIQUID = 902,
			READING_LOC_WATER_IN = 903,
			READING_LOC_WATER_OUT= 904,
			READING_LOC_WATERBLOCK_IN = 905,
			READING_LOC_WATERBLOCK_OUT= 906,
			READING_LOC_WATER_PUMP    = 907,
			READING_LOC_RADIATOR      = 908,
			// Other Environmental Conditions
			READING_LOC_AMBIENT  = 1000,
			READING_LOC_OPT      = 1001,
			READING_LOC_EXT      = 1002
        }
		// ENUM representing the type of usage sensor reading.
		public enum EUSAGE_TYPE
		{
			/// <summary>
			/// No initializers, so these run from 0 in declaration order. Inserting a member shifts
			/// every later value and breaks the native mapping.
			/// </summary>
			USAGE_UTILIZATION,
			USAGE_UTILIZATION_AVG,
			USAGE_STATE_RESIDENCY,
			USAGE_CLOCK_MODULATION,
			USAGE_ACTIVITY_READ,
			USAGE_ACTIVITY_WRITE,
			USAGE_ACTIVITY_TOTAL,
			USAGE_CHARGE_LEVEL,
			USAGE_HEALTH,
        }
		// ENUM representing the type of other sensor reading.
        public enum EOTHER_TYPE

        {
            /// <summary>
            /// Also implicitly numbered from 0, so declaration order must follow the native enum
            /// exactly.
            /// </summary>
            OTHER_BOOLEAN,
            OTHER_CLOCK_RATIO,
            OTHER_MEMORY_USED,
            OTHER_MEMORY_FREE,
            OTHER_MEMORY_LOAD,
            OTHER_MEMORY_TIMING,
            OTHER_TEMP_THROTTLING,
            OTHER_TEMP_CRITICAL,
            OTHER_POWER_LIMITING,
            OTHER_PERF_LIMITING,
            OTHER_SPEED_GTS,
            OTHER_SPEED_GBPS,
            OTHER_PRESSURE,
            OTHER_FLOW,
            OTHER_FLOW_LM,
            OTHER_EFFICIENCY,
            OTHER_ERROR_COUNT,
            OTHER_FAILURE,
            OTHER_WARNING,
            OTHER_DATA_WRITTEN,
            OTHER_DATA_READ,
            OTHER_RATE_READ,
            OTHER_RATE_WRITE,
            OTHER_INTRUSION,
            OTHER_FREQUENCY,
            OTHER_FPS,
            OTHER_AC_RATING,
            OTHER_CAPACITY,
            OTHER_CHARGE_LEVEL,
            OTHER_CHARGE_RATE,
            OTHER_WEAR_LEVEL,
            OTHER_REM_TIME,
            OTHER_C0_RESIDENCY,
            OTHER_C1_RESIDENCY,
            OTHER_C2_RESIDENCY,
            OTHER_C3_RESIDENCY,
            OTHER_C4_RESIDENCY,
            OTHER_C5_RESIDENCY,
            OTHER_C6_RESIDENCY,
            OTHER_C7_RESIDENCY,
            OTHER_C8_RESIDENCY,
            OTHER_C9_RESIDENCY,
            OTHER_C10_RESIDENCY,
            OTHER_NOISE,
            OTHER_WATER_LEAK,
            OTHER_VOLUME,
            OTHER_ENERGY_KWH,
            OTHER_UPTIME_M,
            OTHER_UPTIME_H,
            OTHER_UPTIME_D,
            OTHER_PHASE_COUNT
        }
        // ENUM representing the type of temperature sensor reading.
        public enum ETEMPERATURE_TYPE
        {
            TEMPERATURE_ABS = 0,
            TEMPERATURE_OFFSET = 1,
            TEMPERATURE_CTL = 2
        }
        // ENUM representing the type of voltage sensor reading.
		public enum EVOLTAGE_TYPE
        {
            VOLTAGE_ABS = 0,
            VOLTAGE_OFFSET = 1,
            VOLTAGE_VID = 2
        }
        // ENUM representing the type of fan sensor reading.
		public enum EFAN_TYPE 
		{
			FAN_STANDARD	= 0,   // dimension: RPM
			FAN_PERCENT		= 1,   // dimension: %
			FAN_DUTY		= 2,   // dimension: %
			FAN_PUMP		= 3,   // dimension: RPM
			FAN_LC			= 4    // Liquid Cooler dimension: RPM
		};
		// ENUM representing the type of current sensor reading.
		public enum ECURRENT_TYPE
		{
			CURRENT_CONSUMPTION = 0   // dimension: current [A]
		}
		// ENUM representing the type of clock sensor reading.
		public enum ECLOCK_TYPE
		{
			CLOCK_FREQUENCY = 0,	// dimension: Hz (instantaneous clock)
			CLOCK_EFFECTIVE = 1 	// dimension: Hz (effective clock)
		};
		// ENUM representing the type of power sensor reading.
		public enum EPOWER_TYPE
		{
			POWER_CONSUMPTION = 0,		// dimension: Watts [W]
			POWER_CONSUMPTION_PERC = 1, // dimension: percentage of TDP [%]
			POWER_CONSUMPTION_NORM = 2, // dimension: normalized [%]
			POWER_LIMIT = 3				// dimension: percentage of limit [%]
		}


		// Sensor Related Structures

		// UNION of available sensor reading types.
		// STRUCT containing reading type information.
		[StructLayout(LayoutKind.Explicit)]
		public struct READING_TYPE
		{
			/// <summary>
			/// Explicit layout models a C union: eType is at 0, and every subtype field shares
			/// offset 4. Only the field that matches eType holds meaning.
			/// </summary>
			[FieldOffset(0)]
			public EREADING_TYPE    eType; // one of READING_TEMP, READING_VOLT, READING_FAN, READING_CURRENT, READING_POWER, READING_CLOCK, READING_USAGE, READING_OTHER

			/// <summary>
			/// READING_TEMP reads its subtype here.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_TEMP;eType for temp
			public ETEMPERATURE_TYPE eTempType;

			/// <summary>
			/// The same 4 bytes, read as a voltage subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_VOLT;eType for volt
			public EVOLTAGE_TYPE eVoltType;
			/// <summary>
			/// The same 4 bytes, read as a fan subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_FAN;eType for Fan
			public EFAN_TYPE eFanType;
			/// <summary>
			/// The same 4 bytes, read as a current subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE==READING_CURRENT;eType for current
			public ECURRENT_TYPE eCurrentType;
			/// <summary>
			/// The same 4 bytes, read as a power subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_POWER;eType for Power
			public EPOWER_TYPE ePowerType;
			/// <summary>
			/// The same 4 bytes, read as a clock subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_CLOCK;eType for Clock
			public ECLOCK_TYPE eClockType;
			/// <summary>
			/// The same 4 bytes, read as a usage subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_USAGE;eType for Usage
			
			public EUSAGE_TYPE eUsageType;
			/// <summary>
			/// The same 4 bytes, read as an other-type subtype.
			/// </summary>
			[FieldOffset(4)]
			//EREADING_TYPE=READING_OTHER;eType for Other
			public EOTHER_TYPE eOtherType;
		};


		// STRUCT describing the location of the sensor that is reporting the reading.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct SENSOR_LOCATION
		{
			
			public ESENSOR_LOCATION eSensorLocation;
			public ESENSOR_LOCATION eSensorLocation2;
			public int iLocationIndex;
			/// <summary>
			/// ByValTStr with CharSet.Ansi inlines 128 single-byte chars in the struct. The
			/// marshaled string holds at most 127 characters plus the terminator.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = SENSOR_MAX_STRING_LEN)]
			public string szLocationName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = SENSOR_MAX_STRING_LEN)]
			public string szLocationName2;
		}
		

		// STRUCT describing the particular device that is reporting the reading.
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct READING_LOCATION
		{
			public EREADING_LOCATION eReadingLocation; /**< enum value of the device */
				 public int iLocationIndex;  /**< index of the device (i.e.third FAN: iLocationIndex = 2) */
			public int iLocationIndex2; /**< index of the device on further level. Valid only on Location = FAN_PUMP, READING_LOC_BUS, READING_LOC_CPU_CORE, READING_LOC_CPU_CORE_THREAD */
			/// <summary>
			/// Inline fixed buffer. Changing SizeConst shifts every field that follows in
			/// SENSOR_INFO.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = SENSOR_MAX_STRING_LEN)] 
			public string szLocationName;
		}


		// STRUCT describing the sensor reporting the reading.
		[ StructLayout ( LayoutKind.Sequential )]
		public struct SENSOR_INFO
		{
			/// <summary>
			/// Nested by value, so field order and sizes here must match the native struct byte for
			/// byte.
			/// </summary>
			public SENSOR_LOCATION tSensorLocation;  
			public READING_LOCATION tReadingLocation;  
			public READING_TYPE tReadingType;
		}


		// STRUCT containing reading information for a particular sensor.
		[ StructLayout ( LayoutKind.Sequential )]
		public struct SENSOR_READ_RESULT
		{
			/// <summary>
			/// Marshalled as a 1-byte C++ bool, so leftover padding bytes are not read as true. The
			/// double that follows is 8-aligned, so the layout is the same either way.
			/// </summary>
			[MarshalAs(UnmanagedType.I1)]
			public bool IsValid;			// TRUE if the value (double) contains a valid reading; FALSE otherwise.
			public double value;				// value of the given reading
			/// <summary>
			/// Inline 32-char buffer that sits before tSensorInfo. Its size fixes the offset of
			/// everything after it.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string  szUnits;		// units string (i.e. "RPM")
			public SENSOR_INFO tSensorInfo; // sensor info for the reporting sensor
		}
		#endregion
		#region Import DLL
		/// <summary>
		/// Neither import sets SetLastError, so a failure reports no error code here.
		/// </summary>
		[DllImport("kernel32")]
		static extern IntPtr LoadLibrary(string lpFileName); 

		/// <summary>
		/// This overload passes the ordinal as the lpProcName argument. GetProcAddress treats a
		/// value whose high word is zero as an ordinal, not as a name pointer.
		/// </summary>
		[DllImport("kernel32")]
		static extern IntPtr GetProcAddress (IntPtr hModule, int ordinalNumber);
		#endregion

		#region Flags for HWi_Init() - can be OR'd together as required.
		/// <summary>
		/// These are bit flags that can be OR'd together. Each must stay a distinct bit, except for
		/// the DEFAULT alias.
		/// </summary>
		public const UInt32 HWi_FLAG_DEBUG_MODE_ENABLE	= 0x00000001;    ///< Enables WinRing0 debug mode. 
		public const UInt32 HWi_FLAG_SW_SMI_ENABLE      = 0x00000002;    ///< Enables additional Software SMI reads. Useful on most systems.
		public const UInt32 HWi_FLAG_PROB_PCI_SCAN      = 0x00000020;    ///< Not recommended.
		public const UInt32 HWi_FLAG_SMBUS_ENABLE       = 0x00000040;    ///< Enables SMBus access. Recommended on most systems.
		public const UInt32 HWi_FLAG_EC_DISABLE         = 0x00000080;    ///< Disables Embedded Controller reads.
		public const UInt32 HWi_FLAG_HPET_DISABLE       = 0x00000100;    ///< Disables High Precision Event Timer (HPET) reads.
		public const UInt32 HWi_FLAG_GPU_I2C_DISABLE 	= 0x00000400;    ///< Disables read of SPD data from external memory via the GPU's I2C bus.
		public const UInt32 HWi_FLAG_IOCTL_KERNEL       = 0x00000800;    ///< Kernel mode access
		public const UInt32 HWi_FLAG_PERSISTENT_DRIVER  = 0x00001000;    ///< Reuses existing driver or creates it and leaves it active, otherwise the driver is destroyed when HWiNFO32 exits.
		public const UInt32 HWi_FLAG_DRIVE_SCAN_DISABLE = 0x00002000;    ///< Disables scan of Hidden SMART/NVMe Disks.
		public const UInt32 HWi_FLAG_PCI_DIRECT         = 0x00004000;    ///< Enables additional PCIe bus scanning.
		public const UInt32 HWi_FLAG_CSMI_SAS_DISABLE	= 0x00008000;    ///< Disables probing for SAS Disks.
		public const UInt32 HWi_FLAG_IME_DISABLE        = 0x00010000;
		public const UInt32 HWi_FLAG_GPU_WAKE_EXT		= 0x00020000;    ///< Wakes up external GPUs to obtain ECC RAM sensors and more.
		public const UInt32 HWi_FLAG_PREFER_ADL         = 0x00040000;    ///< Prefer ADL Sensors
		public const UInt32 HWi_FLAG_CORSAIR_ASETEK     = 0x00080000;    ///< Force Corsair Asetek Liquid Cooler Controller Support
		public const UInt32 HWi_FLAG_SNAPSHOT_POLLING   = 0x00100000;    ///< Force snapshot Polling
		/// <summary>
		/// Equal to HWi_FLAG_SMBUS_ENABLE, so the default turns on SMBus access only.
		/// </summary>
		public const UInt32 HWi_FLAG_DEFAULT            = 0x00000040;    ///< Default flags.
        #endregion

        public HWInfo()
        {
            // Picks the DLL by process bitness, not OS bitness. A 32-bit process on 64-bit Windows
            // loads HWiNFO32.dll.
            if (Environment.Is64BitProcess)
            {
                hDll = LoadLibrary(dll64);
            }
            else
            {
                hDll = LoadLibrary(dll32);
            }

			// LoadLibrary returns zero when the DLL is missing or cannot be loaded, for example a
			// bitness mismatch or a failed dependency.
			if(hDll == IntPtr.Zero )
			{
				 throw new System.Exception("Error loading DLL");
			}

            // map all the DLL entry points
            Init = (_HWi32_Init)GetDelegate(hDll, oHWi32_Init, typeof(_HWi32_Init));
            DeInit = (_HWi32_DeInit)GetDelegate(hDll, oHWi32_DeInit, typeof(_HWi32_DeInit));
            GetNumberOfDetectedSensors = (_HWi32_GetNumberOfDetectedSensors)GetDelegate(hDll, oHWi32_GetNumberOfDetectedSensors, typeof(_HWi32_GetNumberOfDetectedSensors));
            ReadDataFromSensor = (_HWi32_ReadDataFromSensor)GetDelegate(hDll, oHWi32_ReadDataFromSensor, typeof(_HWi32_ReadDataFromSensor));
            GetSensorName = (_HWi32_GetSensorName)GetDelegate(hDll, oHWi32_GetSensorName, typeof(_HWi32_GetSensorName));
            GetSensorValue = (_HWi32_GetSensorValue)GetDelegate(hDll, oHWi32_GetSensorValue, typeof(_HWi32_GetSensorValue));

            // GetDelegate throws on a missing ordinal, so none of these checks can fire for an
            // unresolved export.
            if (Init == null)
            {
                throw new System.Exception("Error enumerating HWi32_Init");
            }
            if (DeInit == null)
            {
                throw new System.Exception("Error enumerating HWi32_DeInit");
            }
            if (GetNumberOfDetectedSensors == null)
            {
                throw new System.Exception("Error enumerating HWi32_GetNumberOfDetectedSensors");
            }
            if (ReadDataFromSensor == null)
            {
                throw new System.Exception("Error enumerating HWi32_ReadDataFromSensor");
            }
            if (GetSensorName == null)
            {
                throw new System.Exception("Error enumerating HWi32_GetSensorName");
            }
            if (GetSensorValue == null)
            {
                throw new System.Exception("Error enumerating HWi32_GetSensorValue");
            }
        }
        /*
         * Utility function to map C DLL entry points.
         *
         * Usage: 	_functionName = (_functionDelegateName)GetDelegate(hDLL, functionOrdinal, typeof (_functionDelegateName));
         *
         * Throws in the event that the DLL delegate entry point cannot be loaded.
         */
        System.Delegate GetDelegate(IntPtr hDll, int ordinalNumber, Type delegateType)
        {
            // A zero result means the DLL exports no function at this ordinal.
            IntPtr ptr = GetProcAddress(hDll, ordinalNumber);

            if (ptr != IntPtr.Zero)
            {
                // The delegate calls straight into the DLL. The library handle is never freed,
                // so the function pointer stays valid.
                return Marshal.GetDelegateForFunctionPointer(ptr, delegateType);
            }
            throw new System.Exception("Failed to load ordinal=" + ordinalNumber);
        }

		/*
         * Export function delegates from the HWiNFO DLL.
         */
		IntPtr hDll = IntPtr.Zero; // Handle to the HWiNFO DLL

        /// <summary>
        /// Public, writable fields. Each is set only once, in the constructor.
        /// </summary>
        public _HWi32_Init Init;
        public _HWi32_DeInit DeInit;
        public _HWi32_GetNumberOfDetectedSensors GetNumberOfDetectedSensors;
        public _HWi32_ReadDataFromSensor ReadDataFromSensor;
        public _HWi32_GetSensorName GetSensorName;
        public _HWi32_GetSensorValue GetSensorValue;
    }
}
