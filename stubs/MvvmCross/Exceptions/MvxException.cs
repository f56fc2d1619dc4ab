// Stand-in for MvvmCross (not served here): its exception types and MvxWrap.
using System;
using System.Globalization;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }

        public MvxException(string messageFormat, params object[] messageFormatArguments)
            : base(string.Format(CultureInfo.InvariantCulture, messageFormat, messageFormatArguments))
        {
        }

        public MvxException(Exception innerException, string messageFormat, params object[] formatArguments)
            : base(string.Format(CultureInfo.InvariantCulture, messageFormat, formatArguments), innerException)
        {
        }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string messageFormat, params object[] messageFormatArguments) : base(messageFormat, messageFormatArguments)
        {
        }
    }

    public static class MvxExceptionExtensions
    {
        /// <summary>
        /// Wraps the exception in an MvxException with the formatted message.
        /// </summary>
        public static Exception MvxWrap(this Exception exception, string messageFormat, params object[] formatArguments)
        {
            return new MvxException(exception, messageFormat, formatArguments);
        }
    }
}
