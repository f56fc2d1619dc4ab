using System;

namespace MITEVEX.BLE.Core
{
	/// <summary>
	/// Adds the Telit TIO credit-based flow control and MTU exchange to the base manager.
	/// </summary>
	public interface IBleTIOManager : IBleManager
	{
		/// <summary>
		/// Raised when the device grants credits that allow the app to send.
		/// </summary>
		Action<byte> CreditsForSendReceived { get; set; }
		Action<int> MtuReceived { get; set; }

		//Numero di credits per ricezione dall'APP su Telit iO
		int WriteCredits(byte creditsForReceive);
		//Mtu per ricezione dall'APP su Telit iO
		int WriteMTU(int mtu);

		//Numero di credits per invio da APP su Telit iO
		byte CreditForSend { get; set; }
	}
}
