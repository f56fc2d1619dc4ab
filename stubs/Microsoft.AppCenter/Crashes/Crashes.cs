// Stand-in for Microsoft.AppCenter.Crashes (not served here): handled-error tracking into the
// SDK's pending logs, the error attachments and the crash report callbacks.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public byte[] Data { get; private set; }
        public string FileName { get; private set; }
        public string ContentType { get; private set; }

        public static ErrorAttachmentLog AttachmentWithBinary(byte[] data, string filename, string contentType)
        {
            return new ErrorAttachmentLog { Data = data, FileName = filename, ContentType = contentType };
        }
    }

    public class ErrorReport
    {
        public string Id { get; set; }
        public Exception Exception { get; set; }
    }

    public class SendingErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
    }

    public class SentErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; set; }
        public Exception Exception { get; set; }
    }

    public static class Crashes
    {
        /// <summary>
        /// Never called in this stub; the SDK calls it to get the attachments of each crash report
        /// it sends.
        /// </summary>
        public static Func<ErrorReport, IEnumerable<ErrorAttachmentLog>> GetErrorAttachments { get; set; }

        /// <summary>
        /// Nothing here raises these events; the SDK raises them around sending each crash report.
        /// </summary>
        public static event EventHandler<SendingErrorReportEventArgs> SendingErrorReport;
        public static event EventHandler<SentErrorReportEventArgs> SentErrorReport;
        public static event EventHandler<FailedToSendErrorReportEventArgs> FailedToSendErrorReport;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            AppCenter.Enqueue(typeof(Crashes), new ErrorTrack(exception, properties, attachments));
        }

        private sealed class ErrorTrack
        {
            public ErrorTrack(Exception exception, IDictionary<string, string> properties, ErrorAttachmentLog[] attachments)
            {
                Exception = exception;
                Properties = properties;
                Attachments = attachments;
            }

            public Exception Exception { get; }
            public IDictionary<string, string> Properties { get; }
            public ErrorAttachmentLog[] Attachments { get; }
        }
    }
}
