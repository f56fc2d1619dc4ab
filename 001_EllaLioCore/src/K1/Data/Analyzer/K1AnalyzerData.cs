/*
 * Adapts a K1 analyzer's configuration to the shared AnalyzerData contract. The configuration is
 * held in one EEpConfiguration field, which K1UpdateConfiguration or the deserializing constructor
 * fills and Reset clears. Nearly every override reads its value from that object's dealr, memory,
 * analysisUser or printerUser sections. Members this analyzer does not support throw
 * NotSupportedException instead of returning a default. Serialization writes the two version
 * structures and the configuration under fixed keys, which the deserializing constructor reads
 * back.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static EllaLio.Core.K1.K1DataStructs;
using MITEVEX.Lang.Core;

namespace EllaLio.Core.K1.Data.Analyzer
{
	[Serializable]
	public class K1AnalyzerData : AnalyzerData, ISerializable
	{
		/// <summary>
		/// Value behind SensorsCount; SensorEnabled separately tests only indices 0 to 2.
		/// </summary>
		public static int SENSORS_COUNT = 3;

		#region Private properties
		/// <summary>
		/// Only K1-specific state. Model, MemoryPosition and SerialNumber give null while it is
		/// unset, but the other members that read it dereference it directly and need it set.
		/// </summary>
		private EEpConfiguration K1configuration;
		#endregion //Private properties

		#region Constructors
		public K1AnalyzerData() : base(1) {}

		/// <summary>
		/// The key names read here must match those written by GetObjectData, or GetValue fails for
		/// the missing entry.
		/// </summary>
		public K1AnalyzerData(SerializationInfo info, StreamingContext ctxt) : base(1)
		{
			this.vComDataVersionT = (K1VComVersionDataT)info.GetValue("K1VComDataVersionT", typeof(K1VComVersionDataT));
			this.vComVersionSystemT = (VComVersionSystemT)info.GetValue("VComVersionSystemT", typeof(VComVersionSystemT));
			this.K1configuration = (EEpConfiguration)info.GetValue("K1Configuration", typeof(EEpConfiguration));

			this.SerializationFlavourAddition(info);
		}
		#endregion //Constructors

		#region AnalyzerData overrides
		public override int SensorsCount => K1AnalyzerData.SENSORS_COUNT;
		public override e_AnalyzerType Family => e_AnalyzerType.K1;
		public override string Model => (this.K1Configuration?.Instance.dealr.model).GetString4Class();
		public override int MaxRecordNumber => 5;
		public override ushort? MemoryPosition => this.K1Configuration?.Instance.memory.memory_num;
		/// <summary>
		/// Any datalogger mode outside the three listed ones maps to DATA_LOGGER_MODE_MAX.
		/// </summary>
		public override DATA_LOGGER_MODE_ENUM DataLoggerMode => this.K1Configuration.Instance.memory.datalogger_mode switch
		{
			DataloggerMode.DATALOGGER_MODE_AUTO => DATA_LOGGER_MODE_ENUM.DATA_LOGGER_DATALOGGER,
			DataloggerMode.DATALOGGER_MODE_MANUAL => DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MANUAL,
			DataloggerMode.DATALOGGER_MODE_UNI10389 => DATA_LOGGER_MODE_ENUM.DATA_LOGGER_UNI10389,
			_ => DATA_LOGGER_MODE_ENUM.DATA_LOGGER_MODE_MAX
		};
		/// <summary>
		/// The period array is indexed by the numeric value of the current mode, so a mode whose
		/// byte value is 1 reads datalogger_period[1].
		/// </summary>
		public override ushort DataLoggerInterval => this.K1Configuration.Instance.memory.datalogger_period[(byte)this.K1Configuration.Instance.memory.datalogger_mode];
		public override ushort DataLoggerSamples => 3;
		public override FuelLib? FuelCurrent => this.FuelByNumber((byte)this.K1Configuration.Instance.analysisUser.combustible);
		public override bool BluetoothPrinter => true;
		/// <summary>
		/// Slot 13 of the unit array holds the altitude unit; the XML export reads the same slot
		/// for the altitude "mu" attribute.
		/// </summary>
		public override byte AltitudeUnit => (byte)this.K1Configuration.Instance.analysisUser.unit[13];
		public override string AltitudeUnitS => K1DataStructsFunctions.MU(this.K1Configuration.Instance.analysisUser.unit[13]);
		public override List<Alarm> AlarmsToList => throw new NotSupportedException();

		/// <summary>
		/// Clears the configuration after the base reset, so the members that need it cannot be
		/// used until K1UpdateConfiguration runs again.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.K1configuration = null;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("K1VComDataVersionT", this.vComDataVersionT);
			info.AddValue("VComVersionSystemT", this.vComVersionSystemT);
			info.AddValue("K1Configuration", this.K1configuration);

			this.SerializationFlavourAddition(info, ctxt);
		}

		/// <summary>
		/// Hashes a new instance that carries only a copy of the configuration, so the version
		/// fields take no part in it.
		/// </summary>
		public override int GetSerializationHash() =>
			this.Copy().GetHashCode();

		private K1AnalyzerData Copy() => new()
		{
			K1configuration = this.K1configuration.Copy()
		};

		/// <summary>
		/// The sensor positions come from the low three bits of enSensorPos: a value of 5 (binary
		/// 101) enables indices 0 and 2 and disables 1. A missing configuration or any other index
		/// gives false.
		/// </summary>
		public override bool SensorEnabled(int sensorIndexZeroBased, bool excludeO2 = false)
		{
			if (this.K1configuration == null) return false;

			return sensorIndexZeroBased switch
			{
				0 => (this.K1configuration.Instance.dealr.CfgEnable.enSensorPos & 1) == 1,
				1 => (this.K1configuration.Instance.dealr.CfgEnable.enSensorPos & 2) == 2,
				2 => (this.K1configuration.Instance.dealr.CfgEnable.enSensorPos & 4) == 4,
				_ => false,
			};
		}

		public override void UpdateConfiguration0(Configuration02 newConf) => throw new NotSupportedException();
		public override void UpdateConfiguration2(Configuration02 newConf) => throw new NotSupportedException();
		public override void UpdateConfiguration4(Configuration4 newConf) => throw new NotSupportedException();
		public override void UpdateConfiguration5(Configuration5 newConf) => throw new NotSupportedException();
		public override void UpdateConfiguration6(Configuration6 newConf) => throw new NotSupportedException();

		public override MemorySlotLib FromEmpty() => new K1Memory(0);
		public override FuelLib FuelFromEmpty(byte number) => K1Combustible.FromEmpty(number);
		#endregion //AnalyzerData overrides

		#region Properties
		public EEpConfiguration K1Configuration => this.K1configuration;
		public override uint? SerialNumber => this.K1Configuration?.Instance.dealr.snInstrument;
		#endregion //Properties

		#region Implementation
		public override ushort DataLoggerPeriodMax_s => 999;
		public override ushort DataLoggerPeriodMax_m => throw new NotSupportedException();
		public override ushort DataLoggerPeriodMax_h => throw new NotSupportedException();

		public override ushort DataLoggerSamplesMax => 5;

		/// <summary>
		/// Actualiza la configuración con los valores indicados
		/// </summary>
		/// <param name="newConf">raw data de la nueva configuración</param>
		public void K1UpdateConfiguration(EEpConfiguration newConf)
		{
			// A null argument is ignored and the current configuration is kept.
			if (newConf != null)
			{
				if (newConf is EEpConfiguration)
				{
					// The stored object is built anew from the argument's raw bytes rather than
					// keeping the caller's reference.
					this.K1configuration = new EEpConfiguration(newConf.ToRawByte());
				}
			}
		}

		/// <summary>
		/// Converts each configured report MeasureType to an AnalysisIndex and keeps only those
		/// below 32.
		/// </summary>
		public override byte[] ReportListGet(bool pitot)
		{
			var list_with_type_none = this.K1Configuration.Instance.printerUser.reportList;

			var analysis_list_to_print = new List<byte>();
			foreach (MeasureType type in list_with_type_none)
			{
				AnalysisIndex a = K1DataStructsFunctions.TypeToAnalysisIndex(type);

				// For example, a type that maps to index 40 is left out, while one that maps to 5
				// is kept as byte 5.
				if ((byte)a < 32) //not a global report to be printed ( aux measures)
				{
					analysis_list_to_print.Add((byte)a);
				}
			}
			return analysis_list_to_print.ToArray();
		}

		public override byte[] AnalysesListAll
		{
			get //source es la lista valores de AnalysisIndex
			{
				// Same length and order as analysis_list, with each entry cast to its byte value.
				var list = new byte[this.K1Configuration.Instance.analysisUser.analysis_list.Length];
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = (byte)this.K1Configuration.Instance.analysisUser.analysis_list[i];
				}

				return list;
			}
		}

		/// <summary>
		/// Reports to be printed
		/// </summary>
		public override byte[] ReportsListAll =>
			K1DataStructsFunctions.Analysis2Reports(this.AnalysesListAll);
		#endregion //Implementation
	}
}
