using ApiService.Utility;

namespace ApiService.Extensions
{
    /// <summary>
    /// Acceptances are bit flags packed in one int. The int overloads return a new value and leave
    /// the caller's variable unchanged. The account overloads write back to account.acceptances and
    /// throw on a null account.
    /// </summary>
    public static class ApiAccountExtensions
    {
        #region BIT FLAG MANAGEMENT
        #region Acceptances (GDPR flags)

        /// <summary>
        /// Attiva una specifica accettazione per l'account
        /// </summary>
        /// <param name="newAcceptance">Accettazione da attivare</param>
        public static void AcceptanceUp(this Models.ApiAccount account,  e_Acceptance newAcceptance)
        {
            account.acceptances |= (int)newAcceptance;
        }

        public static int AcceptanceUp(int acceptances,  e_Acceptance newAcceptance)
        {
            return acceptances |= (int)newAcceptance;
        }

        /// <summary>
        /// Disattiva una specifica accettazione per l'account
        /// </summary>
        /// <param name="removedAcceptance">Accettazione da disattivare</param>
        public static void AcceptanceDown(this Models.ApiAccount account,  e_Acceptance removedAcceptance)
        {
            account.acceptances &= ~(int)removedAcceptance;
        }

        public static int AcceptanceDown(int acceptances,  e_Acceptance removedAcceptance)
        {
            return acceptances &= ~(int)removedAcceptance;
        }
        /// <summary>
        /// Verifica se una specifica accettazione è attiva per l'account
        /// </summary>
        /// <param name="acceptanceToCheck">Accettazione da verificare</param>
        /// <returns>True se l'accettazione è attiva, false altrimenti</returns>
        public static bool AcceptanceIsActive(this Models.ApiAccount account,  e_Acceptance acceptanceToCheck)
        {
            // True only when every bit of the value is set, so a combined value needs all its
            // flags. A zero value always gives true.
            return (account.acceptances & (int)acceptanceToCheck) == (int)acceptanceToCheck;
        }

        public static bool AcceptanceIsActive(int acceptances,  e_Acceptance acceptanceToCheck)
        {
            return (acceptances & (int)acceptanceToCheck) == (int)acceptanceToCheck;
        }
        #endregion

        #endregion
    }
}
