using System;

namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Flag del data logger (DATA_LOGGER_SAMPLE.statuses). </summary>
	[Flags]
	public enum DL_STATUSES_ENUM : byte
	{
		AZERO_DONE_STATUS = 0x01,
		CLEANING_DONE_STATUS = 0x02,
		L1_STATUS = 0x04,
		L2_STATUS = 0x08
	};
}
