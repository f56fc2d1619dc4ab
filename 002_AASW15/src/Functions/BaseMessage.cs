/*
 * Base for message types that carry a sender, with null senders rejected by ArgumentNullException.
 */
using System;

namespace AASW15.Functions
{
    public abstract class BaseMessage
    {
        public object Sender { get; }

        protected BaseMessage(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));

            Sender = sender;
        }
    }
}
