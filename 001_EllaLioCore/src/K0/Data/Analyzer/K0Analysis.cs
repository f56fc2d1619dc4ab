/*
 * Wraps one K0 ANALYSIS record and exposes its fields through the Analysis overrides, so shared
 * code can read and write K0 values without knowing the layout. The record starts out empty, comes
 * from a ref argument, or is decoded from raw bytes, and ToRawByte encodes it back. Copy relies on
 * that encode and decode pair. The four gas readings are reached by index, and
 * CopyAuxiliaryMeasures moves only the auxiliary measurement blocks between two K0 analyses.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K0.Data.Analyzer;

public class K0Analysis : Analysis
{
	/// <summary>
	/// This is the backing record for every property below; each getter or setter reads or writes
	/// one of its fields with no checks.
	/// </summary>
	private K0DataStructs.ANALYSIS instance;

	public K0Analysis()
	{
		instance = new K0DataStructs.ANALYSIS();
	}

	public K0Analysis(ref K0DataStructs.ANALYSIS i)
	{
		instance = i;
	}

	/// <summary>
	/// FromRawByte decodes rawData into the ANALYSIS layout; ToRawByte below does the reverse.
	/// </summary>
	public K0Analysis(byte[] rawData)
	{
		instance = this.FromRawByte<K0DataStructs.ANALYSIS>(rawData);
	}

	public override ushort Number
	{
		get
		{
			return instance.number;
		}
		set
		{
			instance.number = value;
		}
	}

	public override byte Version
	{
		get
		{
			return instance.version;
		}
		set
		{
			instance.version = value;
		}
	}

	public override DataStructs.DATE Date
	{
		get
		{
			return instance.date;
		}
		set
		{
			instance.date = value;
		}
	}

	public override DATA_LOGGER_MODE_ENUM Mode
	{
		get
		{
			return instance.mode;
		}
		set
		{
			instance.mode = value;
		}
	}

	public override byte AnalysisStatus
	{
		get
		{
			return instance.analysisStatus;
		}
		set
		{
			instance.analysisStatus = value;
		}
	}

	public override DataStructs.M64RAW Tair
	{
		get
		{
			return instance.Tair;
		}
		set
		{
			instance.Tair = value;
		}
	}

	public override DataStructs.M64RAW Tflue
	{
		get
		{
			return instance.Tflue;
		}
		set
		{
			instance.Tflue = value;
		}
	}

	public override DataStructs.M64RAW Pdraft
	{
		get
		{
			return instance.Pdraft;
		}
		set
		{
			instance.Pdraft = value;
		}
	}

	public override DataStructs.M64RAW Pgas
	{
		get
		{
			return instance.Pgas;
		}
		set
		{
			instance.Pgas = value;
		}
	}

	public override DataStructs.M64RAW GasCOAuto
	{
		get
		{
			return instance.gasCOAuto;
		}
		set
		{
			instance.gasCOAuto = value;
		}
	}

	public override DataStructs.DRAFT Draft
	{
		get
		{
			return instance.draft;
		}
		set
		{
			instance.draft = value;
		}
	}

	public override DataStructs.SMOKE Smoke
	{
		get
		{
			return instance.smoke;
		}
		set
		{
			instance.smoke = value;
		}
	}

	/// <summary>
	/// A smokeAVG of 0 or of byte.MaxValue (255) is shown as LangConsts.DEFAULT_VALUE. Any other
	/// value, such as 3, is printed as its number.
	/// </summary>
	public override string SmokeToString
	{
		get
		{
			if (instance.smoke.smokeAVG == 0 || instance.smoke.smokeAVG == byte.MaxValue)
			{
				return LangConsts.DEFAULT_VALUE;
			}

			return instance.smoke.smokeAVG.ToString();
		}
	}

	public override DataStructs.AMBIENT_GAS AmbientGas
	{
		get
		{
			return instance.ambient_gas;
		}
		set
		{
			instance.ambient_gas = value;
		}
	}

	public override DataStructs.TEMPERATURE Temperature
	{
		get
		{
			return instance.temperature;
		}
		set
		{
			instance.temperature = value;
		}
	}

	public override DataStructs.PRESSURE Pressure
	{
		get
		{
			return instance.pressure;
		}
		set
		{
			instance.pressure = value;
		}
	}

	public override DataStructs.IONIZATION Ionization
	{
		get
		{
			return instance.ionization;
		}
		set
		{
			instance.ionization = value;
		}
	}

	public override DataStructs.PITOT Pitot
	{
		get
		{
			return instance.pitot;
		}
		set
		{
			instance.pitot = value;
		}
	}

	public override DataStructs.TIGHTNESS Tightness
	{
		get
		{
			return instance.tightness;
		}
		set
		{
			instance.tightness = value;
		}
	}

	public override DataStructs.THERMAL_POWER ThermalPower
	{
		get
		{
			return instance.thermal_power;
		}
		set
		{
			instance.thermal_power = value;
		}
	}

	/// <summary>
	/// GasCOExt and Ventilation are not overrides, so a caller holding an Analysis has to cast to
	/// K0Analysis to reach them.
	/// </summary>
	public DataStructs.M64RAW GasCOExt
	{
		get
		{
			return instance.gasCOExt;
		}
		set
		{
			instance.gasCOExt = value;
		}
	}

	public DataStructs.VENTILATION Ventilation
	{
		get
		{
			return instance.ventilation;
		}
		set
		{
			instance.ventilation = value;
		}
	}

	/// <summary>
	/// Index 0 to 3 selects gas1 to gas4. A negative index, or one at or past SENSORS_COUNT,
	/// returns default(M64RAW), and so does any in-range index that has no case.
	/// </summary>
	public override DataStructs.M64RAW GetGasValue(int gasIndex)
	{
		DataStructs.M64RAW result = default(DataStructs.M64RAW);
		if (gasIndex >= 0 && gasIndex < K0AnalyzerData.SENSORS_COUNT)
		{
			switch (gasIndex)
			{
			case 0:
				result = instance.gas1;
				break;
			case 1:
				result = instance.gas2;
				break;
			case 2:
				result = instance.gas3;
				break;
			case 3:
				result = instance.gas4;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// An out-of-range index is ignored without any signal, so the caller cannot tell that nothing
	/// was stored.
	/// </summary>
	public override void SetGasValue(int gasIndex, DataStructs.M64RAW value)
	{
		if (gasIndex < 0 || gasIndex >= K0AnalyzerData.SENSORS_COUNT)
		{
			return;
		}

		switch (gasIndex)
		{
		case 0:
			instance.gas1 = value;
			break;
		case 1:
			instance.gas2 = value;
			break;
		case 2:
			instance.gas3 = value;
			break;
		case 3:
			instance.gas4 = value;
			break;
		}
	}

	/// <summary>
	/// This uses the same index mapping as GetGasValue, but wraps the reading in m64. An unmatched
	/// index falls back to new m64(error: false).
	/// </summary>
	public override m64 GetM64Gas(int gasIndex)
	{
		m64 result = new m64(error: false);
		if (gasIndex >= 0 && gasIndex < K0AnalyzerData.SENSORS_COUNT)
		{
			switch (gasIndex)
			{
			case 0:
				result = new m64(instance.gas1);
				break;
			case 1:
				result = new m64(instance.gas2);
				break;
			case 2:
				result = new m64(instance.gas3);
				break;
			case 3:
				result = new m64(instance.gas4);
				break;
			}
		}

		return result;
	}

	public override byte[] ToRawByte()
	{
		return this.ToRawByte(instance);
	}

	/// <summary>
	/// The copy is built from the bytes that ToRawByte produces, going through the same decoding as
	/// the byte[] constructor.
	/// </summary>
	public override Analysis Copy()
	{
		return new K0Analysis(ToRawByte());
	}

	/// <summary>
	/// Takes the nine auxiliary blocks, Draft through ThermalPower, from another K0Analysis. A null
	/// source, or a source of another Analysis type, changes nothing. The gas readings, Tair,
	/// Tflue, Pdraft, Pgas, both CO fields, Ventilation and the header fields are not copied.
	/// </summary>
	public override void CopyAuxiliaryMeasures(Analysis? analysis)
	{
		if (analysis != null)
		{
			if (analysis is K0Analysis)
			{
				K0Analysis source = (K0Analysis)analysis;
				Draft = source.Draft;
				Smoke = source.Smoke;
				AmbientGas = source.AmbientGas;
				Temperature = source.Temperature;
				Pressure = source.Pressure;
				Ionization = source.Ionization;
				Pitot = source.Pitot;
				Tightness = source.Tightness;
				ThermalPower = source.ThermalPower;
			}
		}
	}
}
