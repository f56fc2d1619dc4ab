/*
 * The bits 1, 2 and 4 combine by OR, for example 0x07 for all three, and the short names alias
 * them.
 */
namespace MITEVEX.BLE.Core
{
	public enum e_S50TerminalIOEnable : byte
	{
		Disabled = 0x00,
		Enabled_DTX = 0x01,
		Received_MTX = 0x02,
		Received_CTX = 0x04,

		DTX = Enabled_DTX,
		MTX = Received_MTX,
		CTX = Received_CTX
	}
}
