/*
 * Ordered strength levels run from Weak at 0 to Excellent at 3, so comparing the numbers ranks
 * signal quality.
 */
namespace MITEVEX.BLE.Core
{
	public enum e_SignalRangeStrength : byte
	{
		Weak = 0,
		Fair = 1,
		Good = 2,
		Excellent = 3,
	}
}
