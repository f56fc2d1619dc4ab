/*
 * Holds an analyzer configuration in private fields, each exposed by a property that shares one
 * dirty flag. The constructor copies every setting, fills eight analog output slots from two
 * arrays of four, and leaves IsChanged false. Each setter compares the new value with the stored
 * one, and only on a real change does it store the value and set IsChanged. Nothing in the class
 * sets the flag back to false after construction; only the public IsChanged setter can clear it.
 */
using EllaLio.Core.K2.Data.Analyzer;

namespace EllaLio.Core.Data.Models;
public class AnalyzerConfigurationH2
{
	private GAS_LINE_ENUM probeSwitchMode;
	private ushort probeSwitchTimeMin;

	private byte peltierOn;
	private byte inputStandBy;
	private byte alarmsDuringStandBy;

	private byte autozeroO2dilutorAldavex;
	private byte autoZeroAfterStandBy;
	private bool autozeroAtStartup;
	private byte autozeroInstant;

	private byte heatedProbeOn;
	private ushort heatedProbeT;

	private bool autoAutozeroOn;
	private ushort autoAutozeroCycleMin;

	private MODBUS_BAUD_ENUM modbusSpeed;
	private byte modbusAddress;
	private ushort modbusDelay;
	private MODBUS_PARITY_ENUM modbusParity;

	/// <summary>
	/// Eight analog output slots. Slots 1 to 4 come from the constructor's first array and slots 5
	/// to 8 from its second.
	/// </summary>
	private ANALYSIS_LIST_ENUM out_4_20mA_1;
	private ANALYSIS_LIST_ENUM out_4_20mA_2;
	private ANALYSIS_LIST_ENUM out_4_20mA_3;
	private ANALYSIS_LIST_ENUM out_4_20mA_4;
	private ANALYSIS_LIST_ENUM out_4_20mA_5;
	private ANALYSIS_LIST_ENUM out_4_20mA_6;
	private ANALYSIS_LIST_ENUM out_4_20mA_7;
	private ANALYSIS_LIST_ENUM out_4_20mA_8;

	/// <summary>
	/// Both output arrays must hold at least four items, or the indexing below throws; any items
	/// after the fourth are ignored. The parameter order does not follow the field order, so pass
	/// arguments by name when adding settings.
	/// </summary>
	public AnalyzerConfigurationH2(GAS_LINE_ENUM probeSwitchMode,
		ushort probeSwitchTimeMin,
		byte peltierOn,
		byte heatedProbeOn,
		ushort heatedProbeT,
		bool autoAutozeroOn,
		ushort autoAutozeroCycleMin,
		MODBUS_BAUD_ENUM modbusSpeed,
		byte modbusAddress,
		ushort modbusDelay,
		MODBUS_PARITY_ENUM modbusParity,
		ANALYSIS_LIST_ENUM[] out_4_20mA,
		ANALYSIS_LIST_ENUM[] out_4_20mA_list2,
		byte autoZeroAfterStandBy,
		byte inputStandBy,
		byte alarmsDuringStandby,
		byte autozeroO2dilutorAldavex,
		bool autozeroAtStartup,
		byte autozeroInstant)
	{
		this.probeSwitchMode = probeSwitchMode;
		this.probeSwitchTimeMin = probeSwitchTimeMin;
		this.peltierOn = peltierOn;
		this.autoZeroAfterStandBy = autoZeroAfterStandBy;
		this.inputStandBy = inputStandBy;
		this.alarmsDuringStandBy = alarmsDuringStandby;
		this.autozeroO2dilutorAldavex = autozeroO2dilutorAldavex;
		this.autozeroAtStartup = autozeroAtStartup;
		this.autozeroInstant = autozeroInstant;
		this.heatedProbeOn = heatedProbeOn;
		this.heatedProbeT = heatedProbeT;
		this.autoAutozeroOn = autoAutozeroOn;
		this.autoAutozeroCycleMin = autoAutozeroCycleMin;
		this.modbusSpeed = modbusSpeed;
		this.modbusAddress = modbusAddress;
		this.modbusDelay = modbusDelay;
		this.modbusParity = modbusParity;
		// Take index 2 as an example: out_4_20mA[2] becomes Out_4_20mA_3, while
		// out_4_20mA_list2[2] becomes Out_4_20mA_7.
		this.out_4_20mA_1 = out_4_20mA[0];
		this.out_4_20mA_2 = out_4_20mA[1];
		this.out_4_20mA_3 = out_4_20mA[2];
		this.out_4_20mA_4 = out_4_20mA[3];
		this.out_4_20mA_5 = out_4_20mA_list2[0];
		this.out_4_20mA_6 = out_4_20mA_list2[1];
		this.out_4_20mA_7 = out_4_20mA_list2[2];
		this.out_4_20mA_8 = out_4_20mA_list2[3];
		// The fields are assigned directly, not through the setters, so construction never raises
		// the flag; this line only makes the starting state explicit.
		this.IsChanged = false;
	}

	/// <summary>
	/// Every setter below sets this flag, and none of them clears it, so it stays true once any
	/// setting has changed.
	/// </summary>
	public bool IsChanged { get; set; }
	public GAS_LINE_ENUM ProbeSwitchMode
	{
		get { return probeSwitchMode; }
		// Every setter follows this pattern: writing the value already stored does nothing and
		// leaves IsChanged as it is.
		set { if (probeSwitchMode != value) { IsChanged = true; probeSwitchMode = value; } }
	}
	public ushort ProbeSwitchTimeMin
	{
		get { return probeSwitchTimeMin; }
		set { if (probeSwitchTimeMin != value) { IsChanged = true; probeSwitchTimeMin = value; } }
	}

	public byte PeltierOn
	{ get { return peltierOn; } set { if (peltierOn != value) { IsChanged = true; peltierOn = value; } } }
	public byte AutoZeroAfterStandBy
	{
		get { return autoZeroAfterStandBy; }
		set { if (autoZeroAfterStandBy != value) { IsChanged = true; autoZeroAfterStandBy = value; } }
	}
	/// <summary>
	/// Backed by the inputStandBy field, which the constructor fills from its inputStandBy
	/// parameter.
	/// </summary>
	public byte InpuStandBy
	{
		get { return inputStandBy; }
		set { if (inputStandBy != value) { IsChanged = true; inputStandBy = value; } }
	}
	public byte AlarmsDuringStandBy
	{
		get { return alarmsDuringStandBy; }
		set { if (alarmsDuringStandBy != value) { IsChanged = true; alarmsDuringStandBy = value; } }
	}

	/// <summary>
	/// Backed by the autozeroO2dilutorAldavex field, which is the dilutor autozero flag given to
	/// the constructor.
	/// </summary>
	public byte AutozeroO2WithDilutor
	{
		get { return autozeroO2dilutorAldavex; }
		set { if (autozeroO2dilutorAldavex != value) { IsChanged = true; autozeroO2dilutorAldavex = value; } }
	}
	/// <summary>
	/// Unlike the byte-typed autozero and standby settings around it, this one is a bool, so
	/// compare it with true or false, not with numbers.
	/// </summary>
	public bool AutozeroAtStartup
	{
		get { return autozeroAtStartup; }
		set { if (autozeroAtStartup != value) { IsChanged = true; autozeroAtStartup = value; } }
	}
	public byte AutozeroInstant
	{
		get { return autozeroInstant; }
		set { if (autozeroInstant != value) { IsChanged = true; autozeroInstant = value; } }
	}

	public byte HeatedProbeOn
	{
		get { return heatedProbeOn; }
		set { if (heatedProbeOn != value) { IsChanged = true; heatedProbeOn = value; } }
	}
	public ushort HeatedProbeT
	{
		get { return heatedProbeT; }
		set { if (heatedProbeT != value) { IsChanged = true; heatedProbeT = value; } }
	}

	public bool AutoAutozeroOn
	{
		get { return autoAutozeroOn; }
		set { if (autoAutozeroOn != value) { IsChanged = true; autoAutozeroOn = value; } }
	}
	public ushort AutoAutozeroCycleMin
	{
		get { return autoAutozeroCycleMin; }
		set { if (autoAutozeroCycleMin != value) { IsChanged = true; autoAutozeroCycleMin = value; } }
	}

	public MODBUS_BAUD_ENUM ModbusSpeed
	{
		get { return modbusSpeed; }
		set { if (modbusSpeed != value) { IsChanged = true; modbusSpeed = value; } }
	}
	public byte ModbusAddress
	{
		get { return modbusAddress; }
		set { if (modbusAddress != value) { IsChanged = true; modbusAddress = value; } }
	}
	public ushort ModbusDelay
	{
		get { return modbusDelay; }
		set { if (modbusDelay != value) { IsChanged = true; modbusDelay = value; } }
	}
	public MODBUS_PARITY_ENUM ModbusParity
	{
		get { return modbusParity; }
		set { if (modbusParity != value) { IsChanged = true; modbusParity = value; } }
	}

	/// <summary>
	/// Each setter changes one slot. The arrays passed to the constructor are not kept, so later
	/// edits do not reach them.
	/// </summary>
	public ANALYSIS_LIST_ENUM Out_4_20mA_1
	{
		get { return out_4_20mA_1; }
		set { if (out_4_20mA_1 != value) { IsChanged = true; out_4_20mA_1 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_2
	{
		get { return out_4_20mA_2; }
		set { if (out_4_20mA_2 != value) { IsChanged = true; out_4_20mA_2 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_3
	{
		get { return out_4_20mA_3; }
		set { if (out_4_20mA_3 != value) { IsChanged = true; out_4_20mA_3 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_4
	{
		get { return out_4_20mA_4; }
		set { if (out_4_20mA_4 != value) { IsChanged = true; out_4_20mA_4 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_5
	{
		get { return out_4_20mA_5; }
		set { if (out_4_20mA_5 != value) { IsChanged = true; out_4_20mA_5 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_6
	{
		get { return out_4_20mA_6; }
		set { if (out_4_20mA_6 != value) { IsChanged = true; out_4_20mA_6 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_7
	{
		get { return out_4_20mA_7; }
		set { if (out_4_20mA_7 != value) { IsChanged = true; out_4_20mA_7 = value; } }
	}
	public ANALYSIS_LIST_ENUM Out_4_20mA_8
	{
		get { return out_4_20mA_8; }
		set { if (out_4_20mA_8 != value) { IsChanged = true; out_4_20mA_8 = value; } }
	}
}
