/*
 * Builds bug-report and database-export packages from the zipped logs and hands them to the
 * Windows shell to open. ReportBug and ExportDb both start by logging version and OS details
 * through PrintDeviceInfo. Each then asks LogZipper for an archive path and acts only when that
 * path names an existing file. ReportBug wraps the archive in an unsent e-mail saved as an .eml
 * file, while ExportDb opens the archive itself. Any exception is logged and turned into a false
 * result.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Globalization;
using System.Net.Mail;

using AASW15.Functions;
using AASW15.Interfaces;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using MimeKit;

using MITEVEX.Utility.Core;

namespace AASW17.Interfaces
{
    public class BugManager : IBugReporterService
    {
        public async Task<bool> ReportBug(string report, bool shareByEmail)
        {
            try
            {
                PrintDeviceInfo();

                using (LogZipper zipper = new LogZipper())
                {
                    var saveService = Microsoft.Maui.Controls.DependencyService.Get<ISave>();
                    // The database file is located under the save service's DatabasePath, the same
                    // folder that later receives the .eml draft.
                    string logFile = zipper.ZipLastLog(true, true, true, "pc_analyzer_", System.IO.Path.Combine(saveService.DatabasePath, Constants.DB_FILE), false);
                    // The archive path may come back blank or point at no file; both cases skip
                    // the mail and fall through to return false.
                    if (!string.IsNullOrWhiteSpace(logFile) && System.IO.File.Exists(logFile))
                    {
                        MimeMessage mail = new MimeMessage();
                        mail.To.Add(new MailboxAddress(Constants.BugReportRecipient, Constants.BugReportRecipient));
                        mail.Subject = MITEVEX.Lang.Core.LanguageManager.Instance[4099];
                        // X-Unsent set to 1 makes mail clients that honour it open the saved
                        // message as an editable draft instead of a received mail.
                        mail.Headers.Add("X-Unsent", "1");
                        // The body starts with a localized label and the stored username, then the
                        // user's report on the next line.
                        var text =
                            new TextPart("plain")
                            {
                                Text = MITEVEX.Lang.Core.LanguageManager.Instance[535] + ": " + AASW15.Functions.PrefProvider.Instance.Username + System.Environment.NewLine + report
                            };

                        // The zip is streamed from disk and Base64-encoded as a generic binary
                        // attachment that keeps its file name.
                        var attachment =
                            new MimePart("application", "octet-stream")
                            {
                                Content = new MimeContent(System.IO.File.OpenRead(logFile), ContentEncoding.Default),
                                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                ContentTransferEncoding = ContentEncoding.Base64,
                                FileName = System.IO.Path.GetFileName(logFile)
                            };

                        var multipart = new Multipart("mixed");
                        multipart.Add(text);
                        multipart.Add(attachment);
                        mail.Body = multipart;

                        {
                            var tmpEmlFile = System.IO.Path.Combine(saveService.DatabasePath, "bugreport_email.eml");
                            await mail.WriteToAsync(tmpEmlFile);
                            // Passing the .eml path to explorer.exe lets Windows open it with
                            // whatever program is associated with .eml files.
                            Process.Start("explorer.exe", tmpEmlFile);
                        }

                        return true;
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Logger.E("Email not supported on this device", fnsEx);
            }
            catch (System.Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E("Serilog.ReportBug(): Generic", ex);
            }
            finally
            {
                // Runs on every exit, including the successful return above, so
                // Logger.BugReportStop is called on success, failure and exception alike.
                Logger.BugReportStop();
            }

            // Reached when no archive file was produced or an exception was caught.
            return false;
        }

        public async Task<bool> ExportDb()
        {
            try
            {
                PrintDeviceInfo();

                using (LogZipper zipper = new LogZipper())
                {
                    var saveService = Microsoft.Maui.Controls.DependencyService.Get<ISave>();

                    // Names the archive with a minute-resolution timestamp formatted in invariant
                    // culture, so its digits and separators do not change with the device locale.
                    string logFile = zipper.ZipLastLog(true, false, false, "analyzer_" + DateTime.Now.ToString("yyyy-MM-dd_HH_mm", CultureInfo.InvariantCulture), System.IO.Path.Combine(saveService.DatabasePath, Constants.DB_FILE), true);
                    if (!string.IsNullOrWhiteSpace(logFile) && System.IO.File.Exists(logFile))
                    {
                        // The archive itself is opened through the shell; no e-mail is built on
                        // this path.
                        Process.Start("explorer.exe", logFile);

                        return true;
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Logger.E("Share not supported on this device", fnsEx);
            }
            catch (System.Exception ex)
            {
                MITEVEX.Utility.Core.Logger.E("Serilog.ExportDb(): Generic", ex);
            }

            return false;
        }

        /// <summary>
        /// Failures while gathering or logging version data are swallowed so they never stop a
        /// report or an export.
        /// </summary>
        public void PrintDeviceInfo()
        {
            try
            {
                // Logs app version, build, SVN and protocol numbers as structured properties.
                MITEVEX.Utility.Core.Logger.F("App V. {@AppVersion} (Build {Build}), SVN {Svn}, Protocol {Protocol}", new UtilInfo().GetVersionNumber(), new UtilInfo().GetBuildNumber(), Constants.SVN_NUMBER, Constants.PROTOCOL_NUMBER);
                // Logs the OS platform enum value and the full OS version string.
                MITEVEX.Utility.Core.Logger.F("Device Platform/Idiom {Platform}/{Idiom}", System.Environment.OSVersion.Platform, System.Environment.OSVersion.VersionString);
            }
            catch { }
        }
    }
}
