namespace EllaLio.Core.Data.Analyzer
{
	/// <summary> Stato del data logger (DATA_LOGGER_SAMPLE.status). </summary>
	public enum DL_STATUS_ENUM : byte
	{
		DL_WAIT = 0,
		DL_RUN,
		DL_PAUSE
	};
}
