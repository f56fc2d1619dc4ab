/*
 * Wraps App Center startup and event and error reporting, logging each step through Logger and
 * turning SDK exceptions into log entries instead of rethrowing them. Start registers the
 * crash-report callbacks before calling AppCenter.Start with the Analytics and Crashes services.
 * The detailed TrackError overload logs the error and can zip the latest log through AttachLogs.
 * AttachLogs finds the database file through the ISave service from DependencyService.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using AASW15.Interfaces;
using Microsoft.Maui.Controls;

namespace AASW15.Functions
{
    public static class AppCenterUtils
    {
        public static void Start(string appSecret)
        {
            // Every crash report gets an empty attachment list, so crashes are sent without files;
            // a warning is logged each time.
            Crashes.GetErrorAttachments = (report) =>
            {
                Logger.W("APPCENTER | Attaching crash failed, report=" + report, nameof(Start));
                return [];
            };

            //*  Report sending started
            Crashes.SendingErrorReport += (sender, e) =>
            {
                Logger.W("APPCENTER | Sending crash report...", nameof(Start));
            };

            //* Report sending succeded 
            Crashes.SentErrorReport += (sender, e) =>
            {
                Logger.W("APPCENTER | Sending crash report ok", nameof(Start));
            };
            //* Report sending failed
            Crashes.FailedToSendErrorReport += (sender, e) =>
            {
                Logger.W("APPCENTER | Sending crash report failed", nameof(Start));
            };
            Logger.D("APPCENTER | starting", nameof(Start));
            AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            try
            {
                Logger.D("APPCENTER | tracking event " + name, nameof(TrackEvent));
                Analytics.TrackEvent(name, properties);
            }
            catch (Exception ex)
            {
                Logger.E("APPCENTER | failed tracking event " + name, ex, nameof(TrackEvent));
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            try
            {
                Logger.D("APPCENTER | tracking error " + exception, nameof(TrackError));
                Crashes.TrackError(exception, properties, attachments);
            }
            catch (Exception ex)
            {
                Logger.E("APPCENTER | failed tracking error " + exception, ex, nameof(TrackError));
            }
        }

        public static void TrackError(string @class, string message, Exception ex, string logFileNamePrefix, Dictionary<string, string> props, [CallerMemberName] string method = "")
        {
            try
            {
                Logger.E(message, ex, @class + "." + method);
                ErrorAttachmentLog[] attachments = Array.Empty<ErrorAttachmentLog>();

                if (!string.IsNullOrEmpty(logFileNamePrefix))
                {
                    attachments = AttachLogs(logFileNamePrefix);
                }

                // Picks the Crashes.TrackError overload by what is present. For example, props
                // null with one zipped log goes to the call with null properties and the
                // attachments.
                if (props is null && attachments.Length == 0)
                {
                    Crashes.TrackError(ex);
                }
                else if (props is null)
                {
                    Crashes.TrackError(ex, null, attachments);
                }
                else if (attachments.Length == 0)
                {
                    Crashes.TrackError(ex, props);
                }
                else
                {
                    Crashes.TrackError(ex, props, attachments);
                }

                Logger.W("Error tracked OK", @class + "." + method);
            }
            catch (Exception ex2)
            {
                // A failure while tracking is only logged, so callers never see an exception from
                // here.
                Logger.E($"Error tracking error '{message}'", ex2, @class + "." + method);
            }
        }

        /// <summary>
        /// The result is never null: an empty array is returned when the zip name is blank or any
        /// step throws.
        /// </summary>
        public static ErrorAttachmentLog[] AttachLogs(string logFileNamePrefix)
        {
            ErrorAttachmentLog[] attachments = Array.Empty<ErrorAttachmentLog>();
            try
            {
                using (var zipper = new MITEVEX.Utility.Core.LogZipper())
                {
                    var saver = DependencyService.Get<ISave>();

                    // A null prefix becomes "_". The database file path from ISave is passed to
                    // the zipper as well.
                    string fileName = zipper.ZipLastLog(reverse: false, comFile: false, allLogs: false, logFileNamePrefix ?? "_", Path.Combine(saver.DatabasePath, Constants.DB_FILE));
                    Logger.W("Attaching '" + fileName + "'", nameof(AttachLogs));

                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        Logger.W("Attaching " + fileName, nameof(AttachLogs));
                        string filename = Path.GetFileName(fileName);
                        // The whole zip is read into memory and attached under its bare file name,
                        // without the directory.
                        attachments = [
                            ErrorAttachmentLog.AttachmentWithBinary(File.ReadAllBytes(fileName), filename, "application/octet-stream"),
                        ];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E("Can't attach", ex, nameof(AttachLogs));
            }

            return attachments;
        }
    }
}
