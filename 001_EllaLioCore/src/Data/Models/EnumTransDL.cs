/*
 * Pairs a data logger mode with its translated text and two flags. With the default flags,
 * ToString gives only the mode name. It appends [PCMODE] when PcMode is true and [NOT_OPERABLE]
 * when Operable is false, so pcmode true with operable false gives "Name[PCMODE][NOT_OPERABLE]".
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang;

namespace EllaLio.Core.Data.Models;

public class EnumTransDL : EnumTrans<e_DataLoggerModesU>
{
	public bool PcMode { get; set; }
	public bool Operable { get; set; }
	public EnumTransDL(e_DataLoggerModesU enumVal, string trans, bool pcmode = false, bool operable = true)
	{
		this.Enum = enumVal;
		this.Trans = trans;
		PcMode = pcmode;
		Operable = operable;
	}
	public override string ToString()
	{
		return this.Enum.ToString() + (PcMode ? "[PCMODE]" : "") + (Operable ? "" : "[NOT_OPERABLE]");
	}
}
