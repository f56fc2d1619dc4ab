/*
 * Turns a K0 alarm's raw type, mode, threshold and unit fields, inherited from Alarm, into display
 * text. It also lists which alarm types a given analyzer setup can offer. TypeS and
 * LoadAlarmMeasures share one text scheme: language index 600 plus the alarm type. When type or
 * mode is out of range, ModeS and ThresholdS fall back to the translation keyed "0600".
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Report;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using System.Collections.Generic;
using System;

namespace EllaLio.Core.K0.Data.Analyzer;

public class K0Alarm : Alarm
{
	public override string TypeS => LanguageManager.Instance[600 + type];

	public override string ModeS
	{
		get
		{
			string empty = "";
			// An alarm counts as valid when its type is from 1 up to, but not including,
			// ALARM_UNDEF and its mode is 0 to 3. Mode 2, for example, gives context 619 and the
			// key "0619".
			if (type >= 1 && type < (ushort)ALARM_TYPE_ENUM.ALARM_UNDEF && (byte)mode >= 0 && (byte)mode < 4)
			{
				int context = 617 + (byte)mode;
				empty = LanguageManager.Instance.GetTranslation("0" + context);
			}
			else
			{
				return LanguageManager.Instance.GetTranslation("0600");
			}

			return empty;
		}
	}

	public override string ThresholdS
	{
		get
		{
			if (type >= 1 && type < (ushort)ALARM_TYPE_ENUM.ALARM_UNDEF && (byte)mode >= 0 && (byte)mode < 4)
			{
				// The raw threshold is scaled by ten to the power Resol, cast to decimal and
				// formatted. For example, thres 125 with Resol -1 gives "12.5".
				return ((decimal)(thres * Math.Pow(10.0, Resol))).ToString();
			}

			return LanguageManager.Instance.GetTranslation("0600");
		}
	}

	public K0Alarm(int id, DataStructs.SINGLE_ALARM singleAlarm)
		:base(id, singleAlarm) {}

	/// <summary>
	/// The alarm family picks the enum that Unit is cast to: gas alarms use UNIT_GAS_ENUM, the
	/// three pressure alarms use UNIT_PRESS_ENUM, and T1 and T2 use UNIT_TEMP_ENUM. EMPTY, UNDEF
	/// and any type not listed return an empty string.
	/// </summary>
	protected override string getMUByAlarm()
	{
		string empty = "";
		switch ((ALARM_TYPE_ENUM)type)
		{
			case ALARM_TYPE_ENUM.ALARM_O2:
			case ALARM_TYPE_ENUM.ALARM_CO:
			case ALARM_TYPE_ENUM.ALARM_NO:
			case ALARM_TYPE_ENUM.ALARM_NO2:
			case ALARM_TYPE_ENUM.ALARM_SO2:
			case ALARM_TYPE_ENUM.ALARM_CxHy:
			case ALARM_TYPE_ENUM.ALARM_H2S:
			case ALARM_TYPE_ENUM.ALARM_CO2IR:
			case ALARM_TYPE_ENUM.ALARM_NH3:
			case ALARM_TYPE_ENUM.ALARM_H2:
				empty = ReportStringsManager.GetMUTrans((UNIT_GAS_ENUM)Unit);
				break;
			case ALARM_TYPE_ENUM.ALARM_PdiffInt:
			case ALARM_TYPE_ENUM.ALARM_PlowInt:
			case ALARM_TYPE_ENUM.ALARM_PlowExt:
				empty = ReportStringsManager.GetMUTrans((UNIT_PRESS_ENUM)Unit);
				break;
			case ALARM_TYPE_ENUM.ALARM_T1:
			case ALARM_TYPE_ENUM.ALARM_T2:
				empty = ReportStringsManager.GetMUTrans((UNIT_TEMP_ENUM)Unit);
				break;
			case ALARM_TYPE_ENUM.ALARM_EMPTY:
			case ALARM_TYPE_ENUM.ALARM_UNDEF:
				break;
		}

		return empty;
	}

	/// <summary>
	/// The list always starts with ALARM_EMPTY and ends with T1 and T2; when aData is null, those
	/// three are the whole list.
	/// </summary>
	internal static List<EnumTrans<byte>> LoadAlarmMeasures(AnalyzerData? aData)
	{
		List<EnumTrans<byte>> result = new();
		List<ALARM_TYPE_ENUM> alarmTypes = new();
		ALARM_TYPE_ENUM alarmType = ALARM_TYPE_ENUM.ALARM_EMPTY;
		alarmTypes.Add(alarmType);
		if (aData != null)
		{
			// A gas slot is offered only when three things hold: its sensor is not TYPE_DUMMY, its
			// bit in GasPosition is set (bit 0 for gas 1 up to bit 3 for gas 4), and it maps to a
			// non-zero alarm type. GasPosition 0b0101, for example, lets only gases 1 and 3
			// through.
			alarmType = K0DataStructsFunctions.AlarmGasType(aData.Configuration5.GetTypeGas(Configuration5.GAS1_INDEX));
			if (aData.Configuration5.GetTypeGas(Configuration5.GAS1_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY && ((aData.Configuration2.GasPosition & 1u) != 0) && alarmType != 0)
			{
				alarmTypes.Add(alarmType);
			}

			alarmType = K0DataStructsFunctions.AlarmGasType(aData.Configuration5.GetTypeGas(Configuration5.GAS2_INDEX));
			if (aData.Configuration5.GetTypeGas(Configuration5.GAS2_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY && ((aData.Configuration2.GasPosition & 2u) != 0) && alarmType != 0)
			{
				alarmTypes.Add(alarmType);
			}

			alarmType = K0DataStructsFunctions.AlarmGasType(aData.Configuration5.GetTypeGas(Configuration5.GAS3_INDEX));
			if (aData.Configuration5.GetTypeGas(Configuration5.GAS3_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY && ((aData.Configuration2.GasPosition & 4u) != 0) && alarmType != 0)
			{
				alarmTypes.Add(alarmType);
			}

			alarmType = K0DataStructsFunctions.AlarmGasType(aData.Configuration5.GetTypeGas(Configuration5.GAS4_INDEX));
			if (aData.Configuration5.GetTypeGas(Configuration5.GAS4_INDEX) != MEAS_TYPE_ENUM.TYPE_DUMMY && ((aData.Configuration2.GasPosition & 8u) != 0) && alarmType != 0)
			{
				alarmTypes.Add(alarmType);
			}

			alarmTypes.Add(ALARM_TYPE_ENUM.ALARM_PdiffInt);

			// Configuration2 must be a K0Configuration2, or this cast throws. PlowInt needs both
			// the flag and a diagnostic status other than MEAS_ABSENT; PlowExt needs only the
			// flag.
			if (((K0Configuration2)aData.Configuration2).PlowInt == 1 && aData.Diagnostic.PlowInt.Status != MEAS_STATUS_ENUM.MEAS_ABSENT)
			{
				alarmTypes.Add(ALARM_TYPE_ENUM.ALARM_PlowInt);
			}

			if (((K0Configuration2)aData.Configuration2).PlowInt == 1)
			{
				alarmTypes.Add(ALARM_TYPE_ENUM.ALARM_PlowExt);
			}
		}

		alarmTypes.Add(ALARM_TYPE_ENUM.ALARM_T1);
		alarmTypes.Add(ALARM_TYPE_ENUM.ALARM_T2);

		foreach (ALARM_TYPE_ENUM type in alarmTypes)
		{
			result.Add(new EnumTrans<byte>
			         {
				         Enum = (byte)type,
				         Trans = LanguageManager.Instance[600 + (byte)type]
			         });
		}

		return result;
	}
}
