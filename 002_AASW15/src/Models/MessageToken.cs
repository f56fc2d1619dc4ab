namespace AASW15.Models
{
    /// <summary>
    /// Token per la selezione del messaggio
    /// </summary>
    class MessageToken
    {
        /// <summary>
        /// Static and shared by all instances; the constructor and Dispose each add one to it, and
        /// nothing in this class ever reads it.
        /// </summary>
        public static int LastToken = 0;
        /// <summary>
        /// Progressivo
        /// </summary>
        public int Token { get; private set; }

        /// <summary>
        /// Messaggio persistente
        /// </summary>
        public bool Persistent { get; private set; }
        /// <summary>
        /// ViewModel puntata
        /// </summary>
        public string TargetViewModel { get; private set; }

        /// <summary>
        /// Tipo del messaggio che viene puntato
        /// </summary>
        public string MessageType { get; private set; }

        /// <summary>
        /// The token value is taken from the caller as given and is not drawn from LastToken.
        /// </summary>
        public MessageToken(int token, bool persistent, string targetVM, string messageType)
        {
            Token = token;
            Persistent = persistent;
            TargetViewModel = targetVM;
            MessageType = messageType;
            LastToken++;
        }

        public void Dispose()
        {
            ++LastToken;
        }

        /// <summary>
        /// Only the target view model and the message type appear here; Token and Persistent are
        /// left out.
        /// </summary>
        public override string ToString()
        {
            return TargetViewModel + "<" + MessageType + ">";
        }
    }
}
