/*
 * Drives one analyzer family through chains of request and response callbacks. Each method queues
 * a Request whose Action names the next handler and whose ActionFail usually points at
 * protocolActionFailed, so control moves from reply to reply rather than through loops. The
 * bootstrap part checks a 140-byte version block, reads eight 256-byte configuration pages spread
 * over four frames, rebuilds stored records, samples and calculations from half-node frames, then
 * uploads an averaged analysis per slot before exporting to XML. The H2 part runs two timed
 * sequences built on repeated snaps: a periodic autozero, sample, clean and pause cycle, and a PC
 * datalogger sequence. Multi-frame replies share buffer, lastCopiedBytes and tmpNode, so a second
 * multi-frame transfer started before the first ends would overwrite them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Utils;
using sw.j1grpc;
using MITEVEX.Lang.Core;
using EllaLio.Core.Data.Models;
using EllaLio.Core.K2.Report;
using MITEVEX.VCom;
using static EllaLio.Core.LibSessionManager;
using System.Collections.Generic;

namespace EllaLio.Core.K2.Data.Analyzer
{
    /// <summary>
    /// Overrides the request hooks of KxSessionManager for this analyzer. Each hook queues its
    /// request and returns at once, and the work goes on in the callback, so a caller must not
    /// expect any data to be ready when a request method returns.
    /// </summary>
    public class K2LibSessionManager : KxSessionManager
    {
        /// <summary>
        /// Position in AnalyzerData.MemorySlots for the average-upload loop. It is set to 0 just
        /// before analysisAVGRequest starts, and every branch that gives up on or finishes a slot
        /// adds one before recursing, which is what moves the loop forward.
        /// </summary>
        int currAVGRequestIndex;
        /// <summary>
        /// The average sample under construction for the slot at currAVGRequestIndex. It is sent to
        /// the analyzer in two halves and is appended to that slot's Samples only when the last
        /// frame of the second reply arrives.
        /// </summary>
        private Sample AVGSample;
        /// <summary>
        /// Only stores the communication manager and marks the status as undefined. No request is
        /// sent until one of the request hooks or Start methods is called.
        /// </summary>
        public K2LibSessionManager(LibCommunicationManager comm)
        {
            _Comm = comm;
            Status = ExitCode.Undefined;
        }

        /// <summary>
        /// Version handshake. It returns quietly when the bootstrap token is cancelled, so nothing
        /// is queued and no status change is raised on that path.
        /// </summary>
        protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) { return; }

            // Progress.
            if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.SerialNumber)
            {
                // Progress is shown only when the version check opens a serial number session. The
                // same LanguageManager entry serves as both title and message.
                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
            }

            // Add request.
            Request request = (Request.New(CommandConstants.VERSION, Constants.STRING_EMPTY, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink));
            // Action and ActionFail must be set before AddRequest. After that the queue may answer
            // at any time and would find no handler to call.
            request.Action = versionResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request, false);
        }

        /// <summary>
        /// Takes the first 140 data bytes after the header as the version block and lets
        /// K2VComVersionDataT judge it. A VALID result stores the block, builds the report manager
        /// and continues the session by path. Every other result ends the session through
        /// StatusChanged with a matching exit code.
        /// </summary>
        private void versionResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) { return; }

            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // A reply with fewer than 140 data bytes is reported as DataStructsVersionError,
                // not as a protocol failure. A layout of a different size is treated as a version
                // mismatch.
                if (CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer) >= 140)
                {
                    byte[] versionData;
                    versionData = new byte[140];
                    // Exactly 140 bytes are copied even when the reply is longer. Any extra data
                    // after the block is ignored.
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, versionData, 0, 140);

                    VComVersionDataT vComVersion = new K2VComVersionDataT(versionData);
                    // ERROR and DATA both map to DataStructsError. Any result not listed falls to
                    // GenericError.
                    switch (vComVersion.Validation)
                    {
                        case e_VersionDataValidation.VALID:
                            AnalyzerDataProvider.AnalyzerData.VComVersionDataT = vComVersion;
                            // snapResponse calls _ReportManager.ConvertSnapToMemory, and this is
                            // the only place the file assigns it. The snap paths therefore expect
                            // a successful version exchange earlier in the connection.
                            _ReportManager = new K2ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);
                            // The version check is shared by three sessions. Xml goes on to the
                            // remote lock, Bootstrap to pump off, and SerialNumber to the serial
                            // number read. Any other path fails with its name in the message.
                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml: remoteLockRequest(callerRequest.SessionPath); break;
                                case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap: PumpOffRequest(callerRequest.SessionPath); break;
                                case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber: serialNumberRequest(callerRequest.SessionPath); break;
                                default: protocolActionFailed("Unsupported mode=" + callerRequest.SessionPath.ToString(), callerRequest, null, null); break;
                            }
                            break;
                        case e_VersionDataValidation.ERROR: StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath, null, null); break;
                        case e_VersionDataValidation.DATA: StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath, null, null); break;
                        case e_VersionDataValidation.PROTOCOL_VERSION: StatusChanged(ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath, null, null); break;
                        case e_VersionDataValidation.VERSION: StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath, null, null); break;
                        case e_VersionDataValidation.MANUFACTURER: StatusChanged(ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath, null, null); break;
                        case e_VersionDataValidation.DEALER: StatusChanged(ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath, null, null); break;
                        default: StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath, null, null); break;
                    }
                }
                else
                {
                    // Signal connection does not match data structure
                    StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath, null, null);
                }
            }
            else
            {
                // A null reply and missing AnalyzerData are both reported as "Null response".
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// Starts the full configuration read, which arrives as four frames with remaining-frame
        /// counts 3, 2, 1 and 0.
        /// </summary>
        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) { return; }

            Request request = Request.New(CommandConstants.CONFIG_ALL_REQ, Constants.STRING_EMPTY, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
            request.Action = configurationResponse;
            request.ActionFail = protocolActionFailed;
            // configurationResponse carries a half-filled page from one frame to the next in
            // buffer and lastCopiedBytes. Both are reset so that bytes left by an earlier transfer
            // are not taken as the start of page 0.
            lastCopiedBytes = 0;
            buffer = new byte[256];
            AddRequest(request, false);
        }

        /// <summary>
        /// Splits each frame's data into 256-byte pages. A page that straddles two frames is
        /// finished with the leading bytes of the next frame. For example, if frame 3 holds 600
        /// data bytes, pages 0 and 1 take 512 and the last 88 are kept with lastCopiedBytes = 88.
        /// Frame 2 then copies 168 bytes to finish page 2, moves past one more 256-byte page, and
        /// keeps its own tail.
        /// </summary>
        private void configurationResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) { return; }

            if (rawData != null)
            {
                // Starts at -1 so the catch block can tell whether the header was parsed. Any
                // count of 0 or less, including this value, makes the catch resend the whole
                // configuration request; a positive count fails the session instead.
                int remainingFrames = -1;
                try
                {
                    // Counts down to 0 over the transfer. Each case below assumes the frames
                    // arrive in order 3, 2, 1, 0.
                    remainingFrames = CommandExtensions.GetRemainingFrames(rawData, _Comm.Family, _Comm.Layer);
                    int index = CommandConstants.HEADER_LENGTH;
                    int bRemaining = 0;

                    switch (remainingFrames)
                    {
                        // Last frame. It finishes page 6 from the carried bytes, reads page 7 in
                        // full and then routes the session onward.
                        case 0:
                            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                            bRemaining = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                            // The copy length is 256 minus lastCopiedBytes, which is exactly what
                            // the carried part of the page lacks. With 88 carried bytes, 168 come
                            // from this frame and the data index moves by the same 168.
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                            bRemaining -= (buffer.Length - lastCopiedBytes);
                            AnalyzerDataProvider.AnalyzerData.Configuration6 = new K2Configuration6(buffer);
                            index += (256 - lastCopiedBytes);

                            buffer = new byte[256];
                            Array.Copy(rawData, index, buffer, 0, buffer.Length);
                            bRemaining -= buffer.Length;
                            AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(buffer);
                            // The buffer is left as an empty array. Every later user in this file
                            // (configurationRequest, DownloadSnap, the Cfg4 read, plowExtResponse)
                            // assigns a new array before copying into it.
                            Array.Resize(ref buffer, 0);

                            // _Snap is tested first, so a snap session goes on to the current fuel
                            // even when the path is Fuels. Only a Fuels session with _Snap false
                            // downloads the fuel list.
                            if (_Snap)
                            {
                                CurrentFuelRequest(callerRequest.SessionPath);
                            }
                            else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.Fuels)
                            {
                                DownloadFuels(callerRequest.SessionPath);
                            }
                            else
                            {
                                CurrentFuelRequest(callerRequest.SessionPath);
                            }

                            break;
                        // Frame 1 finishes page 4 with the carried bytes, reads page 5 whole, and
                        // keeps the rest of the frame as the start of page 6.
                        case 1:
                            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                            bRemaining = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                            bRemaining -= (buffer.Length - lastCopiedBytes);
                            AnalyzerDataProvider.AnalyzerData.Configuration4 = new K2Configuration4(buffer);
                            index += (256 - lastCopiedBytes);

                            buffer = new byte[256];
                            Array.Copy(rawData, index, buffer, 0, buffer.Length);
                            bRemaining -= buffer.Length;
                            AnalyzerDataProvider.AnalyzerData.Configuration5 = new K2Configuration5(buffer);
                            index += 256;

                            buffer = new byte[256];
                            // bRemaining began as the frame's data length and had each copied
                            // chunk taken away. What is left is the number of bytes that start the
                            // next page, and that is stored as the carry-over. Example: 600 − 168
                            // − 256 = 176 bytes carried into frame 0.
                            lastCopiedBytes = bRemaining;
                            Array.Copy(rawData, index, buffer, 0, bRemaining);
                            break;
                        // Frame 2 finishes page 2 (Configuration2), moves past the next full
                        // 256-byte page without assigning it, and carries the tail.
                        case 2:
                            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                            bRemaining = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                            bRemaining -= (buffer.Length - lastCopiedBytes);
                            AnalyzerDataProvider.AnalyzerData.Configuration2 = new K2Configuration2(buffer);
                            index += (256 - lastCopiedBytes);

                            buffer = new byte[256];
                            Array.Copy(rawData, index, buffer, 0, buffer.Length);
                            bRemaining -= buffer.Length;
                            index += 256;

                            buffer = new byte[256];
                            lastCopiedBytes = bRemaining;
                            Array.Copy(rawData, index, buffer, 0, bRemaining);
                            break;
                        // First frame of the transfer. It copies from buffer offset 0 and ignores
                        // lastCopiedBytes, because no page is open yet.
                        case 3:
                            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                            bRemaining = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                            Array.Copy(rawData, index, buffer, 0, buffer.Length);
                            bRemaining -= buffer.Length;
                            AnalyzerDataProvider.AnalyzerData.Configuration0 = new K2Configuration0(buffer);
                            index += 256;

                            buffer = new byte[256];
                            Array.Copy(rawData, index, buffer, 0, buffer.Length);
                            bRemaining -= buffer.Length;
                            AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(buffer);
                            index += 256;

                            buffer = new byte[256];
                            lastCopiedBytes = bRemaining;
                            Array.Copy(rawData, index, buffer, 0, bRemaining);
                            break;
                        // Any other remaining-frame count fails the session without retrying.
                        default:
                            protocolActionFailed("Wrong remaining frames", callerRequest, null, null);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exception
                    if (remainingFrames <= 0) { configurationRequest(callerRequest.SessionPath); }
                    else { protocolActionFailed("Config: " + ex.Message, callerRequest, null, null); }
                }
            }
            else
            {
                // A null frame ends the configuration read at once, even in the middle of the
                // sequence.
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// Downloads stored records frame by frame. Every data frame carries half of a node, which
        /// createNode pairs up. A frame holding only a header, or the frame whose remaining count
        /// is 0, ends the download. That end is routed by session path: single record, all records,
        /// or otherwise the average-upload loop.
        /// </summary>
        protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null)
            {
                int remainingFrames = CommandExtensions.GetRemainingFrames(rawData, _Comm.Family, _Comm.Layer);

                int index = CommandConstants.HEADER_LENGTH;
                // A zero total marks the first frame of a download. Only then is the frame total
                // captured and the slot list emptied.
                if (_DownloadRecordsFramesTotal == 0)
                {
                    // Clear memory
                    if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        // A single-record download keeps the slot list intact, because that record
                        // is parked in request.UserState instead of being added to MemorySlots.
                        AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
                    }
                    _DownloadRecordsFramesTotal = remainingFrames;
                }

                // Guards the percentage below against division by zero when the first frame
                // already reports 0 remaining frames.
                if (_DownloadRecordsFramesTotal > 0)
                {
                    // Percentage of frames done. With 40 frames in total and 30 remaining the bar
                    // shows 100·(40−30)/40 = 25, and integer division truncates a value like 2.5
                    // to 2.
                    ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remainingFrames) / _DownloadRecordsFramesTotal, LanguageManager.Instance[252, false], LanguageManager.Instance[252, false]);
                }

                // A frame with no payload beyond the header ends the download without calling
                // createNode, so any half node waiting in tmpNode is left there.
                if (rawData.Length == CommandConstants.HEADER_LENGTH)
                {
                    if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        downloadSingleRecordCompleted(callerRequest);
                    }
                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords)
                    {
                        downloadAllRecordsForMobileCompleted(callerRequest);
                    }
                    else
                    {
                        // The average loop walks the slots from the first one, so the index is
                        // reset before it starts.
                        currAVGRequestIndex = 0;
                        analysisAVGRequest(callerRequest);
                    }
                    return;
                }

                // The final frame still carries the second half of a node, so it is stored before
                // the completion branch runs.
                if (remainingFrames == 0)
                {
                    createNode(remainingFrames, rawData, callerRequest);
                    if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                    {
                        downloadSingleRecordCompleted(callerRequest);
                    }
                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords)
                    {
                        downloadAllRecordsForMobileCompleted(callerRequest);
                    }
                    else
                    {
                        currAVGRequestIndex = 0;
                        analysisAVGRequest(callerRequest);
                    }
                }
                else
                {
                    // Intermediate frames only feed createNode. Nothing else advances until the
                    // frame with 0 remaining arrives.
                    createNode(remainingFrames, rawData, callerRequest);
                }
            }
            else
            {
                // Null response
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// Rebuilds one node from two consecutive frames. The first half is parked in tmpNode,
        /// whose first byte picks the kind of node: 0 record, 1 sample, 2 calculation. When the
        /// second half arrives the node is parsed and attached: a record to the slot list, a sample
        /// to the newest record, a calculation to the newest sample. tmpNode is then cleared for
        /// the next pair.
        /// </summary>
        private void createNode(int remainingFrames, byte[] rawData, Request request)
        {
            if (rawData == null) { return; }

            // Each frame's copy goes into a buffer half the size of a node. The copy length is
            // worked out from the frame length and DOWNLOAD_RECORDS_DATA_INDEX, not from the
            // data-length header field.
            byte[] b = new byte[LibSessionManager.NODE_SIZE / 2];
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, b, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);

            // A null tmpNode means this frame opens a new node.
            if (tmpNode == null)
            {
                // Only the first-byte values 0, 1 and 2 open a node. For any other value tmpNode
                // stays null, and the next frame is again read as a first half.
                if (b[0] == 0)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(b, tmpNode, b.Length);
                }
                else if (b[0] == 1)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(b, tmpNode, b.Length);
                }
                else if (b[0] == 2)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(b, tmpNode, b.Length);
                }
            }
            else
            {
                try
                {
                    // The kind comes from the first byte of the stored first half, not from the
                    // current frame.
                    if (tmpNode[0] == 0)
                    {
                        Array.Copy(b, 0, tmpNode, b.Length, b.Length);
                        MemorySlotLib record = new K2Record(tmpNode);
                        request.UserState = record;
                        // The record always goes into request.UserState. In a single-record
                        // download that is the only place it is kept, and later samples are added
                        // to it through a cast of UserState.
                        if (request.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord) { AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(record); }
                    }
                    else if (tmpNode[0] == 1)
                    {
                        Array.Copy(b, 0, tmpNode, b.Length, b.Length);
                        Sample sample = new K2Sample(tmpNode);
                        if (request.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            ((MemorySlotLib)request.UserState).Samples.Add(sample);
                        }
                        else
                        {
                            // In a full download, a sample that arrives before any record has been
                            // stored is dropped.
                            if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0)
                            {
                                AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1].Samples.Add(sample);
                            }
                        }
                    }
                    else if (tmpNode[0] == 2)
                    {
                        Array.Copy(b, 0, tmpNode, b.Length, b.Length);
                        Calculation calculation = new K2Calculation(tmpNode);
                        if (request.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            // LastOrDefault returns null when the record has no samples yet, and
                            // the calculation is then dropped instead of throwing.
                            Sample sample = ((MemorySlotLib)request.UserState).Samples.LastOrDefault() as Sample;
                            if (sample != null)
                            {
                                sample.Calculation = calculation;
                            }
                        }
                        else
                        {
                            // The null-conditional chain yields null when there are no slots or
                            // the last slot has no samples, so the calculation is dropped in that
                            // case too.
                            Sample sample = AnalyzerDataProvider.AnalyzerData?.MemorySlots.LastOrDefault()?.Samples.LastOrDefault() as Sample;
                            if (sample != null)
                            {
                                sample.Calculation = calculation;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure is handed to SSM_ERR and the download goes on. The node is
                    // lost, but the frame pairing stays aligned because tmpNode is still cleared
                    // below.
                    SSM_ERR("Generic", rawData, ex, "createNode");
                }
                // Cleared after every second half, whether parsing worked or not, so the next
                // frame is always read as a new first half. analysisAVG2Response also uses
                // tmpNode, which is safe only because the two transfers do not overlap.
                tmpNode = null;
            }
        }

        /// <summary>
        /// Loops over the slots by recursion. A slot with two or more samples gets an average
        /// sample, built from K2ReportManager.GetAVGAnalysis and sent to the analyzer in two
        /// writes. Slots with 0 or 1 samples, or a null sample list, are skipped. Once the index
        /// passes the last slot, the export runs with the slot count. Each skipped slot adds a
        /// stack frame, so a long run of skips nests deeply.
        /// </summary>
        private void analysisAVGRequest(Request callerRequest)
        {
            if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0 && currAVGRequestIndex < AnalyzerDataProvider.AnalyzerData.MemorySlots.Count)
            {
                if (AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Count > 1)
                {
                    // A blank 1024-byte sample is the base for the average. Only Number, Analysis
                    // and, later, Calculation are set on it.
                    AVGSample = new K2Sample(new byte[1024]);
                    AVGSample.Number = 65535u;
                    AVGSample.Analysis = K2ReportManager.GetAVGAnalysis(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples);
                    avgSample1Request(callerRequest);
                }
                else
                {
                    currAVGRequestIndex++;
                    // Skipping a slot recurses straight to the next index. No request is queued on
                    // this path.
                    analysisAVGRequest(callerRequest);
                }
            }
            else
            {
                // SDK does not require downloaded REC/SMP/CLK data, instead it uses analyses for reports.
                sdkAnalysesDownloadCompleted(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
            }
        }
        /// <summary>
        /// Sends bytes 0–511 of the averaged analysis as part 0 for the slot's record number. An
        /// analysis shorter than 512 bytes fails the session instead of being padded.
        /// </summary>
        private void avgSample1Request(Request callerRequest)
        {
            if (AVGSample != null)
            {
                byte[] analysisPart = AVGSample.Analysis.ToRawByte();
                if (analysisPart != null)
                {
                    if (analysisPart.Length >= 512)
                    {
                        byte[] tmpData = new byte[512];
                        Array.Copy(analysisPart, 0, tmpData, 0, 512);
                        byte[] command = new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 0, tmpData).GetWriteCommand();
                        // Uses the family and layer of the live connection, unlike the bootstrap
                        // requests, which name Analyzer and DataLink directly. The Xml path only
                        // labels the request; the reply goes to analysisAVGlResponse whatever the
                        // path.
                        Request request = Request.New(command, Constants.STRING_EMPTY, CommunicationEnums.e_AnalyzerSessionPath.Xml).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
                        request.Action = analysisAVGlResponse;
                        AddRequest(request, false);
                    }
                    else
                    {
                        protocolActionFailed("Insufficent length", callerRequest, null, null);
                    }
                }
                else
                {
                    protocolActionFailed("Null data", callerRequest, null, null);
                }
            }
            else
            {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
        }
        /// <summary>
        /// The reply data is not inspected. Reaching this handler is enough to send part 1, as long
        /// as AVGSample is still set.
        /// </summary>
        private void analysisAVGlResponse(byte[] rawData, Request callerRequest)
        {
            if (AVGSample != null)
            {
                avgSample2Request(callerRequest);
            }
            else
            {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
        }
        /// <summary>
        /// Sends the bytes after offset 511 as part 1. Example: a 1000-byte analysis goes out as
        /// 512 bytes in part 0 and 488 here. A 512-byte analysis sends an empty part 1. AVGSample
        /// is dereferenced without a check, so this must only be called after one, as
        /// analysisAVGlResponse does.
        /// </summary>
        private void avgSample2Request(Request callerRequest)
        {
            byte[] analysisPart = AVGSample.Analysis.ToRawByte();
            if (analysisPart != null)
            {
                if (analysisPart.Length >= 512)
                {
                    // The length is the analysis length minus 512. The 512-byte check just above
                    // keeps it from going negative.
                    byte[] tmpData = new byte[analysisPart.Length - 512];
                    Array.Copy(analysisPart, 512, tmpData, 0, analysisPart.Length - 512);
                    byte[] command = new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 1, tmpData).GetWriteCommand();
                    Request request = Request.New(command, Constants.STRING_EMPTY, CommunicationEnums.e_AnalyzerSessionPath.Xml).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
                    request.Action = analysisAVG2Response;
                    request.ActionFail = protocolActionFailed;
                    AddRequest(request, false);
                }
                else
                {
                    protocolActionFailed("Insufficent length", callerRequest, null, null);
                }
            }
            else
            {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
        }
        /// <summary>
        /// Handles the reply to part 1, which may span frames. A non-final frame stores its payload
        /// at the start of a fresh tmpNode. The final frame adds its payload, builds the
        /// calculation if tmpNode exists, appends AVGSample to the slot and moves to the next slot.
        /// If any input is missing, the slot is skipped rather than failing the session.
        /// </summary>
        private void analysisAVG2Response(byte[] rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData.MemorySlots != null && AVGSample != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null)
            {
                int remainingFrames = CommandExtensions.GetRemainingFrames(rawData, _Comm.Family, _Comm.Layer);
                int bufferLength = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                // The data-length field must be at least HEADER_LENGTH. A shorter reply fails the
                // session.
                if (bufferLength >= CommandConstants.HEADER_LENGTH)
                {
                    if (remainingFrames == 0)
                    {
                        if (tmpNode != null)
                        {
                            // The final frame's payload is placed at an offset equal to its own
                            // data length. When no earlier frame filled tmpNode, the calculation
                            // is not set and the sample is stored without one.
                            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, bufferLength, bufferLength);
                            Calculation calculation = new K2Calculation(tmpNode);
                            AVGSample.Calculation = calculation;
                        }

                        // The average sample is appended after the slot's real samples, so it is
                        // always the last entry of a slot that qualified.
                        AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Add(AVGSample);
                        currAVGRequestIndex++;
                        analysisAVGRequest(callerRequest);
                        tmpNode = null;
                    }
                    else
                    {
                        // A new 1024-byte array is made for every non-final frame. With more than
                        // two frames, only the most recent non-final payload survives.
                        tmpNode = new byte[1024];
                        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, 0, bufferLength);
                    }
                }
                else
                {
                    protocolActionFailed("Insufficente length", callerRequest, null, null);
                }
            }
            else
            {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
        }

        /// <summary>
        /// Exports only when at least one slot exists. ExportRecordToXML returns a function that
        /// checkFile uses to produce the file. No slots means NoAnalysisFound, and any exception in
        /// the export becomes ErrorOnExportingFile with the exception attached.
        /// </summary>
        private void sdkAnalysesDownloadCompleted(int recordsFound, Request callerRequest)
        {
            try
            {
                if (recordsFound > 0)
                {
                    // The whole AnalyzerData, averaged samples included, goes to the XML saver. In
                    // this path the report is built from analyses rather than from the raw record,
                    // sample and calculation data.
                    Func<string, string> generateFile = K2SdkConsoleXmlSaver.ExportRecordToXML(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                    checkFile(generateFile, callerRequest);
                }
                else
                {
                    StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath, null, null);
                }
            }
            catch (Exception ex)
            {
                StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, ex, null);
            }
        }

        /// <summary>
        /// True from StartH2Periodic until the Done step sets the stopwatch to null. While the
        /// periodic run is active, H2GetFutureStep uses that null to return Idle.
        /// </summary>
        public bool H2PeriodicRunning { get { return _H2PeriodicStarted != null; } }

        /// <summary>
        /// Clock of the current periodic cycle. StartH2Periodic creates it stopped, so elapsed time
        /// reads 0. It is replaced by a started one each time the autozero of a new cycle is
        /// confirmed, so every step boundary is measured from that cycle's autozero start.
        /// </summary>
        private Stopwatch _H2PeriodicStarted = null;
        /// <summary>
        /// Status shared by every periodic step. It goes to the periodic callback and to each
        /// failure report. Its StopRequest flag is what StopH2Periodic sets.
        /// </summary>
        private H2PeriodicStats _H2Stats;

        /// <summary>
        /// The Configuration4 that is patched and written to the analyzer during the periodic run.
        /// Its clean time is changed again once the first clean finishes.
        /// </summary>
        private K2Configuration4 _H2Cfg4Fresh;
        /// <summary>
        /// Configuration4 values as they were before the run. It is parsed separately from the same
        /// bytes in the periodic path and copied from Configuration4K2 in the datalogger path. The
        /// final restore and the datalogger steps read from it, so it must be set before those
        /// steps run.
        /// </summary>
        private K2Configuration4 _H2Cfg4Original;
        /// <summary>
        /// Time since the last counted datalogger snap. It is used to pace samples to the requested
        /// frequency.
        /// </summary>
        private Stopwatch _H2LastSnap;
        /// <summary>
        /// Started when the datalogger autozero starts, or is skipped. The AZ-waiting snap reports
        /// its elapsed seconds next to the original autozero time, so
        /// StartH2DataloggerPCAutoZeroWaiting needs a datalogger run to have reached that point
        /// first.
        /// </summary>
        private Stopwatch _H2DataloggerPCAZTimer;
        /// <summary>
        /// Set by StopH2DataloggerPC and cleared by both datalogger Start methods. Each datalogger
        /// step checks it and throws, so the sequence ends through protocolActionFailed.
        /// </summary>
        private bool _H2DataloggerPCStop;
        /// <summary>
        /// Assigned only in StartH2DataloggerPC but invoked in the Done branch of the periodic run.
        /// A periodic run with no earlier datalogger start therefore finds it null and skips it.
        /// </summary>
        private Action _H2StopSessionServiceCsv;
        /// <summary>
        /// When true, the datalogger sequence restores the configuration and starts the autozero
        /// timer without sending the autozero command.
        /// </summary>
        private bool _H2AutozeroSkip;

        public void StartH2Periodic(Action<ExitCode, H2PeriodicStats, Request> H2PeriodicResponse, ushort az, GAS_LINE_ENUM im, ushort fq, ushort l1tl, ushort l1l2c, ushort l2tl, ushort cl, ushort p, ushort c, string csvPath)
        {
            // Resets status and all periodic settings, then starts with a read of configuration
            // page 4, so the run can begin from the analyzer's current values. Times are in
            // minutes except fq, which is in seconds. c goes to the stats constructor beside the
            // Idle step and the zero counters. csvPath is passed on to the stats object.
            Status = ExitCode.Undefined;
            // A stopwatch that is created but not started reads 0 ms. Until the first autozero is
            // confirmed, H2GetFutureStep therefore works with 0 elapsed minutes and normally
            // chooses autozero1.
            _H2PeriodicStarted = new Stopwatch();
            _H2Stats = new H2PeriodicStats(H2Steps.Idle, 0, c, "00", "00", 0, false, false, false, false, csvPath);
            _H2PeriodicResponse = H2PeriodicResponse;
            _H2AutoZeroAttemptMinutes = az;
            _H2InputMode = im;
            _H2FrequencySec = fq;
            _H2L1TestLengthMinutes = l1tl;
            _H2L1L2CleanMinutes = l1l2c;
            _H2L2TestLengthMinutes = l2tl;
            _H2CleanMinutes = cl;
            _H2PauseMinutes = p;

            _H2Cfg4Fresh = null;
            _H2Cfg4Original = null;
            _H2LastSnap = new Stopwatch();
            V("StartH2Periodic. Az={Az}[m], Mode={Mode}, Freq={Freq}[s]",
                _H2AutoZeroAttemptMinutes, _H2InputMode, _H2FrequencySec);

            // first we prepare the configuration 4
            H2PeriodicPresetCfg4Read(CommunicationEnums.e_AnalyzerSessionPath.H2Periodic);
        }

        /// <summary>
        /// Only raises the flag. The run ends the next time H2GetFutureStep is evaluated, which
        /// returns Done. Called before any StartH2Periodic, it does nothing because no stats object
        /// exists.
        /// </summary>
        public void StopH2Periodic()
        {
            V("Stopping H2 periodic...");
            if (_H2Stats != null)
            {
                _H2Stats.StopRequest = true;
            }
        }

        /// <summary>
        /// Periodic settings copied from StartH2Periodic. All are minutes except the frequency,
        /// which is seconds between counted samples.
        /// </summary>
        private ushort _H2AutoZeroAttemptMinutes;
        private GAS_LINE_ENUM _H2InputMode;
        private ushort _H2FrequencySec;
        private ushort _H2L1TestLengthMinutes;
        private ushort _H2L1L2CleanMinutes;
        private ushort _H2L2TestLengthMinutes;
        private ushort _H2CleanMinutes;
        private ushort _H2PauseMinutes;

        /// <summary>
        /// Autozero attempt, 1 to 3. The total autozero allowance grows with it, and every later
        /// step boundary moves with that total. Example: 2-minute attempts give 2, 4 and 6 minutes
        /// for attempts 1, 2 and 3.
        /// </summary>
        private int _H2AutoZeroCurrentAttempt = 1;
        private int _H2AutoZeroTotalMinutes { get { return _H2AutoZeroCurrentAttempt * _H2AutoZeroAttemptMinutes; } }

        // ---------------------------------
        //
        //  INITIALIZATION
        //
        // ---------------------------------

        private void H2PeriodicPresetCfg4Read(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // First periodic step. It reads page 4 alone, not the full configuration.
            V("H2PeriodicPresetCfg4Read.Sending Configuration4 read request");
            Request request = Request.New(CommandConstants.CONFIG_PAGE_4_REQ, Constants.STRING_EMPTY, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
            request.Action = H2PeriodicPresetCfg4ReadResponse;
            request.ActionFail = protocolActionFailed;
            // The read response copies 256 bytes into buffer, so a buffer of that size must be in
            // place before the reply arrives.
            buffer = new byte[256];
            lastCopiedBytes = 0;
            AddRequest(request, false);
        }

        /// <summary>
        /// Checks that the reply's second byte is the read-configuration function code. It then
        /// parses page 4 twice, one copy to patch and one to keep, patches autozero, clean time and
        /// switch mode, and writes the patched page to RAM. Its confirmation starts an initial
        /// short clean.
        /// </summary>
        private void H2PeriodicPresetCfg4ReadResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPresetCfg4ReadResponse.Got configuration4. Length={Length}", rawData.Length);
                // The null test comes after rawData.Length is used in the log call above, so a
                // null reply ends up in the catch block as an exception.
                if (rawData != null && rawData.Length > 1 && rawData[1] == CommandConstants.READ_CONFIGURATION_FUNCTION)
                {
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                    // Two separate parses of the same bytes let the patches below change
                    // _H2Cfg4Fresh while _H2Cfg4Original keeps the values read from the analyzer.
                    _H2Cfg4Fresh = new K2Configuration4(buffer);
                    _H2Cfg4Original = new K2Configuration4(buffer);
                    // The product is computed as an int and then narrowed to ushort, so values
                    // above 1092 minutes wrap. For example, 1100 × 60 = 66000 becomes 464 seconds.
                    _H2Cfg4Fresh.AutozeroTimeSec = (ushort)(_H2AutoZeroAttemptMinutes * 60); // starting value
                    _H2Cfg4Fresh.AutozeroAuto = false; // suspend autozero 
                    _H2Cfg4Fresh.DataloggerAutocleanTime = 3; // only 3 seconds of H2 cleaning
                    _H2Cfg4Fresh.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_DATALOGGER; // no auto handling of lines, no purge
                    V("H2PeriodicPresetCfg4ReadResponse.Sending patched configuration4 Az[s]={Az} AzAuto={AzAuto} Clean[s]={Clean} SwitchMode={SwitchMode}",
                        _H2Cfg4Fresh.AutozeroTimeSec,
                        _H2Cfg4Fresh.AutozeroAuto,
                        _H2Cfg4Fresh.DataloggerAutocleanTime,
                        _H2Cfg4Fresh.GasLineSwitchMode);
                    // The patched page is written with H2WriteConfigurationRAM using the same
                    // extra argument as every other page-4 write in this file.
                    Request request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, _H2Cfg4Fresh.ToRawByte(), 5), Constants.STRING_EMPTY, callerRequest.SessionPath);
                    request.Action = H2PeriodicPresetCfg4WriteResponse0Clean;
                    request.ActionFail = protocolActionFailed;
                    AddRequest(request, false);
                }
                else
                {
                    protocolActionFailed("H2PeriodicPresetCfg4ReadResponse.Can't read Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicPresetCfg4ReadResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// A second byte of 41 is taken as write confirmation; every page-4 write in this file is
        /// checked against that value. On success the local copy is updated and a clean is started
        /// with the 3-second clean time just written.
        /// </summary>
        protected void H2PeriodicPresetCfg4WriteResponse0Clean(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPresetCfg4WriteResponse0Clean.Got write confirmation={Raw}", Stringify(rawData));
                if (rawData != null && rawData.Length > 1 && rawData[1] == 41)
                {
                    AnalyzerDataProvider.AnalyzerData.Configuration4 = _H2Cfg4Fresh; // back to DL mode
                    Request request = Request.New(CommandConstants.CLEAN_SET(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                    request.Action = H2Periodic0CleanResponse;
                    request.ActionFail = protocolActionFailed;
                    AddRequest(request, false);
                }
                else
                {
                    protocolActionFailed("H2PeriodicPresetCfg4WriteResponse0Clean.Can't write Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicPresetCfg4WriteResponse0Clean.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// A second byte of 56 confirms the clean command, the same value H2PeriodicCleanResponse
        /// and the datalogger clean step check. Snapping then starts on the CleanWaiting path,
        /// which snapResponse sends to H2PeriodicCleanWaiting.
        /// </summary>
        protected void H2Periodic0CleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Periodic0CleanResponse.Got CLEAN confirmation={Raw}", Stringify(rawData));
                if (rawData != null && rawData.Length > 1 && rawData[1] == 56)
                {
                    V("H2Periodic0CleanResponse OK. Start snapping waiting for clean done");
                    // From here, snaps repeat until the analyzer reports the clean as done.
                    DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting);
                }
                else
                {
                    protocolActionFailed("H2Periodic0CleanResponse.Can't clean", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Periodic0CleanResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Confirms the write of the full clean time and then enters the step machine. The write
        /// request has no snap data in UserState, so the first step decision is made with autozero
        /// treated as not done.
        /// </summary>
        protected void H2PeriodicPresetCfg4WriteResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPresetCfg4WriteResponse.Got write confirmation={Raw}", Stringify(rawData));
                // The step decision that follows runs on an unstarted stopwatch (0 minutes), so it
                // normally moves from Idle to autozero1. That opens the first cycle.
                if (rawData != null && rawData.Length > 1 && rawData[1] == 41)
                {
                    AnalyzerDataProvider.AnalyzerData.Configuration4 = _H2Cfg4Fresh; // back to DL mode

                    // NOW WE START THE STEP-BY-STEP PROCESS
                    H2PeriodicNextStep(callerRequest);
                }
                else
                {
                    protocolActionFailed("H2PeriodicPresetCfg4WriteResponse.Can't write Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicPresetCfg4WriteResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        // ---------------------------------
        //
        //  NEXT STEP
        //
        // ---------------------------------

        public enum H2Steps
        {
            /// <summary>
            /// Steps of one periodic cycle in time order, autozero1 to Pause. Done and Idle end the
            /// run. Idle is also the starting value in the stats and the step chosen once the cycle
            /// clock is cleared.
            /// </summary>
            Idle = 0,
            autozero1,
            autozero2,
            autozero3,
            /// <summary>
            /// Sampling on the first gas line after autozero. With GAS_LINE_AUTO it is followed by
            /// CleanL1L2 and L2; otherwise it lasts until Clean.
            /// </summary>
            Datalogger,
            CleanL1L2,
            L2,
            Clean,
            Pause,
            Done,
            // Name other callers use for the first line's sampling step.
            L2_1 = Datalogger,
        }

        /// <summary>
        /// One snap of analyzer data. Each H2 polling loop in this file is a repeated call of this
        /// method, and the session path decides where snapResponse sends the result.
        /// </summary>
        protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request request = Request.New(CommandConstants.SNAP, Constants.STRING_EMPTY, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
            request.Action = snapResponse;
            request.ActionFail = protocolActionFailed;
            // 3042 bytes is the whole snap image. lastCopiedBytes counts how much of it earlier
            // frames have filled.
            buffer = new byte[3042];
            lastCopiedBytes = 0;
            // This is the only AddRequest call in the file that passes true.
            AddRequest(request, true);
        }

        /// <summary>
        /// Gathers a multi-frame snap into buffer and parses it once the last frame arrives. Xml
        /// sessions export the sample. The H2 and Snap paths convert it to a memory slot, attach
        /// report data, store the result in request.UserState and pass it to the handler for the
        /// path. A short or null reply in a periodic session is retried through the step machine
        /// rather than failing.
        /// </summary>
        private void snapResponse(byte[] rawData, Request callerRequest)
        {
            if (rawData != null)
            {

                // Frames before the last one are only appended. Parsing happens only when the
                // count reaches 0.
                ushort remainingFrames = CommandExtensions.GetRemainingFrames(rawData, _Comm.Family, _Comm.Layer);
                int index = CommandConstants.HEADER_LENGTH;
                if (remainingFrames == 0)
                {
                    // The final frame is accepted when its payload after the header is at least as
                    // long as the space left, or up to 386 bytes shorter. Example: with 2000 bytes
                    // copied, 1042 remain, and a payload of 656 bytes or more passes. Because the
                    // first test implies the second, the last 386 bytes are zeroed on every
                    // accepted frame.
                    if (rawData.Length - index >= buffer.Length - lastCopiedBytes || rawData.Length - index >= buffer.Length - 386 - lastCopiedBytes)
                    {
                        if (rawData.Length - index >= buffer.Length - 386 - lastCopiedBytes)
                        {
                            Array.Fill(buffer, (byte)0, buffer.Length - 386, 386);
                        }

                        // Math.Min keeps the copy inside the 3042-byte buffer. Example: with 2000
                        // bytes already stored and a 1100-byte payload, only 1042 bytes are
                        // copied.
                        Array.Copy(rawData, index, buffer, lastCopiedBytes, Math.Min(rawData.Length - index, buffer.Length - lastCopiedBytes));
                        K2DataOutput dataOut = new K2DataOutput(buffer);

                        switch (callerRequest.SessionPath)
                        {
                            case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                {
                                    Func<string, string> generateFile = K2SdkConsoleXmlSaver.ExportSampleToXML(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, dataOut);
                                    checkFile(generateFile, callerRequest);
                                }
                                break;
                            case CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting:
                            case CommunicationEnums.e_AnalyzerSessionPath.H2Periodic:
                            case CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPC:
                            case CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting:
                            case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                                {
                                    // Needs _ReportManager and the configuration pages from the
                                    // bootstrap. The snap is stamped with the local time at which
                                    // it was parsed.
                                    MemorySlotLib slot = _ReportManager.ConvertSnapToMemory(dataOut, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);
                                    dataOut.PrintReportData = _ReportManager.GetReportData(slot, AnalyzerDataProvider.AnalyzerData.AnalysesListAll, AnalyzerDataProvider.AnalyzerData.Model, AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(), AnalyzerDataProvider.AnalyzerData.Sensors, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.FuelCurrent, AnalyzerDataProvider.AnalyzerData.AltitudeUnit, AnalyzerDataProvider.AnalyzerData.Configuration2.Analysis, AnalyzerDataProvider.AnalyzerData.H2AnyKind, null, null, null, null, false);
                                    // H2PeriodicNextStep reads the data logger sample from
                                    // UserState. Without this the step machine would see no snap
                                    // data and treat autozero as not done.
                                    callerRequest.UserState = dataOut;
                                    // Routing by path: CleanWaiting polls the first clean,
                                    // H2Periodic runs the step machine, H2DataLoggerPC polls the
                                    // datalogger clean, and AZWaiting reports the original
                                    // autozero seconds with the seconds elapsed. A plain Snap ends
                                    // the session with Success, which is how the periodic run ends
                                    // after Idle.
                                    if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting) { H2PeriodicCleanWaiting(dataOut, callerRequest); }
                                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2Periodic) { H2PeriodicNextStep(callerRequest); }
                                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPC) { H2DataloggerFourCleanWaiting(dataOut, callerRequest); }
                                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting) { _H2DataloggerPCAZWaitingResponse(_H2Cfg4Original.AutozeroTimeSec, _H2DataloggerPCAZTimer.ElapsedMilliseconds / 1000, ExitCode.Success, callerRequest); }
                                    else { StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null); }
                                }
                                break;
                        }
                    }
                    else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2Periodic || callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
                    {
                        // A rejected final frame in a periodic session goes back to the step
                        // machine, not to the handler for the path. A CleanWaiting session that
                        // lands here therefore continues as a periodic step.
                        E(null, "SnapResponse ignoring snap wrong response, trying again...");
                        H2PeriodicNextStep(callerRequest);
                    }
                    else
                    {
                        protocolActionFailed("Insufficent length", callerRequest, null, _H2Stats);
                    }
                    // Reset after every final frame, accepted or not, so the next snap starts
                    // filling at offset 0.
                    lastCopiedBytes = 0;
                }
                else
                {
                    // Frames before the last are appended at the running offset. Example: two
                    // frames of 1000 bytes leave lastCopiedBytes at 2000 before the final frame.
                    int bufferLength = CommandExtensions.GetDataLength(rawData, _Comm.Family, _Comm.Layer);
                    Array.Copy(rawData, index, buffer, lastCopiedBytes, bufferLength);
                    lastCopiedBytes += bufferLength;
                }
            }
            else if (callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2Periodic || callerRequest.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting)
            {
                // A null reply in a periodic session is treated like a short one and goes back to
                // the step machine. Other paths fail.
                E(null, "SnapResponse ignoring snap null response, trying again...");
                H2PeriodicNextStep(callerRequest);
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, _H2Stats);
            }
        }

        /// <summary>
        /// Heart of the periodic run. It reads the latest snap, updates the stats and reports them,
        /// then asks H2GetFutureStep for the step. A new step queues that step's command chain,
        /// whose last reply calls back here. An unchanged step sleeps and snaps again, and the snap
        /// reply also comes back here. Every Thread.Sleep blocks whichever thread runs this
        /// callback.
        /// </summary>
        protected void H2PeriodicNextStep(Request callerRequest)
        {
            try
            {
                // Stays null when the request carries no snap, for example after a command
                // confirmation. GetValueOrDefault then passes false.
                bool? azDone = null;
                string azAsString = "";
                string clAsString = "";
                K2DataOutput dataOutput = callerRequest?.UserState as K2DataOutput;
                if (dataOutput != null)
                {
                    azDone = dataOutput.DataLoggerSample.AutozeroDone();
                    _H2Stats.AutoZeroDone = dataOutput.DataLoggerSample.AutozeroDone();
                    _H2Stats.CleanDone = dataOutput.DataLoggerSample.CleanDone();
                    _H2Stats.L1 = (dataOutput.DataLoggerSample.statuses & DL_STATUSES_ENUM.L1_STATUS) == DL_STATUSES_ENUM.L1_STATUS;
                    _H2Stats.L2 = (dataOutput.DataLoggerSample.statuses & DL_STATUSES_ENUM.L2_STATUS) == DL_STATUSES_ENUM.L2_STATUS;
                    azAsString = _H2Stats.AutoZeroDone ? "AZ:Done" : "AZ:Run";
                    clAsString = _H2Stats.CleanDone ? "CL:Done" : "CL:Run";
                    // Stats are reported only when snap data came in, so command replies that
                    // re-enter here do not raise the callback.
                    _H2PeriodicResponse?.Invoke(ExitCode.Success, _H2Stats, callerRequest);
                }
                // Cleared on every pass. Only a paced datalogger or L2 snap, or the first snap
                // after autozero, sets it again, so it marks only the snap queued in this pass.
                _H2Stats.SaveToCSV = false;
                H2Steps nextStep = H2GetFutureStep(azDone.GetValueOrDefault());
                // Entering a step sends its commands once. Staying in a step only polls.
                if (nextStep != _H2Stats.CurrentStep)
                {
                    V("H2PeriodicNextStep. Advancing from {Current} --> {Next}. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                        _H2Stats.CurrentStep, nextStep, _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                    _H2Stats.CurrentStep = nextStep;
                    switch (_H2Stats.CurrentStep)
                    {
                        // Opens a cycle: the cycle counter goes up and the attempt returns to 1.
                        // The line is set first (OFF with no argument, L2 with false, any other
                        // mode with true), then the pump starts, then autozero. The autozero
                        // confirmation restarts the cycle clock.
                        case H2Steps.autozero1:
                            // starting new cycle, starting over
                            _H2Stats.CurrentCycle++;
                            _H2AutoZeroCurrentAttempt = 1;
                            // switch line BEFORRE autozero
                            if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_OFF)
                            {
                                V("H2PeriodicNextStep. Switching off before AZ. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeAZResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            else if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_L2)
                            {
                                V("H2PeriodicNextStep. Switching L2 before AZ. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeAZResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            else
                            {
                                V("H2PeriodicNextStep. Switching L1 before AZ. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(true), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeAZResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            break;
                        // Second attempt. Raising the attempt to 2 lengthens the autozero
                        // allowance and moves every later boundary by one attempt length.
                        // AUTOZERO_SET(true) leads to the stop handler, which then sends
                        // AUTOZERO_SET(false) to start again.
                        case H2Steps.autozero2:
                            // stop current autozero and starting over
                            _H2AutoZeroCurrentAttempt = 2;
                            V("H2PeriodicNextStep. Retry #2 AZ. Stopping AZ. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            Request request3 = Request.New(CommandConstants.AUTOZERO_SET(true), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request3.Action = H2PeriodicAutozeroRetryStopResponse;
                            request3.ActionFail = protocolActionFailed;
                            AddRequest(request3, false);
                            break;
                        case H2Steps.autozero3:
                            // stop current autozero and starting over
                            _H2AutoZeroCurrentAttempt = 3;
                            V("H2PeriodicNextStep. Retry #3 AZ. Stopping AZ. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            Request request4 = Request.New(CommandConstants.AUTOZERO_SET(true), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request4.Action = H2PeriodicAutozeroRetryStopResponse;
                            request4.ActionFail = protocolActionFailed;
                            AddRequest(request4, false);
                            break;
                        // Autozero is over, either done or out of attempts. AUTOZERO_SET(true)
                        // goes to the handler that takes and counts the first sample.
                        case H2Steps.Datalogger:
                            // stop last autozero and start datalogger
                            V("H2PeriodicNextStep. Stop AZ before SNAP. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                   _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            Request request5 = Request.New(CommandConstants.AUTOZERO_SET(true), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request5.Action = H2PeriodicAZStopBeforeSnapResponse;
                            request5.ActionFail = protocolActionFailed;
                            AddRequest(request5, false);
                            break;
                        // The L1–L2 clean switches with the same SWITCH_LINE(false) as the L2 step
                        // and then cleans. The sample counter restarts at 0 here.
                        case H2Steps.CleanL1L2:
                            V("H2PeriodicNextStep. Advancing to L1-L2 intra clean. Activating L2. Minutes={Minutes}({Seconds}s).Cycles={CurCyles}/{TotCycle}. Samples #{Samples}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples);
                            _H2Stats.Samples = 0;
                            Request request6 = Request.New(CommandConstants.SWITCH_LINE(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request6.Action = H2PeriodicSwitchBeforeCleanResponse;
                            request6.ActionFail = protocolActionFailed;
                            AddRequest(request6, false);
                            break;
                        case H2Steps.L2:
                            V("H2PeriodicNextStep. Activating L2. Minutes={Minutes}({Seconds}s).Cycles={CurCyles}/{TotCycle}. Samples #{Samples}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples);
                            _H2Stats.Samples = 0;
                            Request request7 = Request.New(CommandConstants.SWITCH_LINE(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request7.Action = H2PeriodicSwitchResponse;
                            request7.ActionFail = protocolActionFailed;
                            AddRequest(request7, false);
                            break;
                        // Same line choice by mode as the autozero step, then a clean through
                        // H2PeriodicSwitchBeforeCleanResponse.
                        case H2Steps.Clean:
                            // switch line BEFORRE clean
                            if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_OFF)
                            {
                                V("H2PeriodicNextStep. Switching off before CLEAN. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeCleanResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            else if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_L2)
                            {
                                V("H2PeriodicNextStep. Switching L2 before CLEAN. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeCleanResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            else
                            {
                                V("H2PeriodicNextStep. Switching L1 before CLEAN. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                Request request2 = Request.New(CommandConstants.SWITCH_LINE(true), Constants.STRING_EMPTY, callerRequest.SessionPath);
                                request2.Action = H2PeriodicSwitchBeforeCleanResponse;
                                request2.ActionFail = protocolActionFailed;
                                AddRequest(request2, false);
                            }
                            // The reset happens after the request is queued but before any reply
                            // is handled, so the clean step starts with 0 samples.
                            _H2Stats.Samples = 0;
                            break;

                        // The pump is switched off for the pause. The next cycle's autozero step
                        // switches it on again.
                        case H2Steps.Pause:
                            // stop clean and switch POMP off
                            V("H2PeriodicNextStep. Switching PUMP off. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            Request request9 = Request.New(CommandConstants.PUMP_OFF, Constants.STRING_EMPTY, callerRequest.SessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
                            request9.Action = H2PeriodicPumpOffResponse;
                            request9.ActionFail = protocolActionFailed;
                            AddRequest(request9, false);
                            break;
                        // Reached only after Done has cleared the cycle clock. This last snap runs
                        // on the plain Snap path, which ends the session with Success.
                        case H2Steps.Idle:
                            V("H2PeriodicNextStep. Bye bye. Switch back to sessionManager. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.Snap);
                            break;
                        // End of the run, by stop request or once the last cycle is over. The
                        // clock is stopped but kept, the line is switched off, the original page-4
                        // values are restored, and the step machine is entered again while still
                        // in Done.
                        case H2Steps.Done:
                            V("H2PeriodicNextStep. Cycles over, final switching line off. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            // A stopped clock keeps its elapsed time, so H2GetFutureStep goes on
                            // returning Done until the keep branch below clears it.
                            _H2PeriodicStarted.Stop();
                            Request request10 = Request.New(CommandConstants.SWITCH_LINE(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                            request10.Action = H2PeriodicFinalSwitchOffResponse;
                            request10.ActionFail = protocolActionFailed;
                            AddRequest(request10, false);
                            break;
                        default:
                            SSM_ERR("H2NextStep unexpected step '" + _H2Stats.CurrentStep.ToString() + "'", null, null, "H2PeriodicNextStep");
                            break;
                    }
                }
                else
                {
                    V("H2PeriodicNextStep. Keeping step {Current}. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                        _H2Stats.CurrentStep, _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                    // Polling while a step lasts. Each branch sleeps and snaps again, and the snap
                    // reply re-enters this method.
                    switch (_H2Stats.CurrentStep)
                    {
                        case H2Steps.autozero1:
                        case H2Steps.autozero2:
                        case H2Steps.autozero3:
                            // Once autozero reports done, polling speeds up to 250 ms so the move
                            // to Datalogger is not delayed by a full second.
                            if (azDone.GetValueOrDefault())
                            {
                                System.Threading.Thread.Sleep(250);
                            }
                            else
                            {
                                // 1-second sleep here
                                System.Threading.Thread.Sleep(1000);
                            }
                            DownloadSnap(callerRequest.SessionPath);
                            break;
                        // Paces counted snaps to the frequency. Padding is the frequency minus the
                        // time since the last counted snap. Example, fq = 10: 9.2 s since the last
                        // snap gives 800 ms, so the method sleeps 0.8 s and takes a counted,
                        // CSV-marked snap. 3 s since gives 7000 ms, so it sleeps 1 s and takes an
                        // uncounted snap. With Samples at 0 the snap goes out at once and is
                        // counted, while SaveToCSV stays false.
                        case H2Steps.Datalogger:
                        case H2Steps.L2:
                            // check check time elapsed since last snap
                            int padding = 0;
                            if (_H2Stats.Samples > 0)
                            {
                                int msElapsedSinceLastSnap = (int)_H2LastSnap.ElapsedMilliseconds;
                                int msFreqRequired = _H2FrequencySec * 1000;
                                if (msFreqRequired > msElapsedSinceLastSnap)
                                {
                                    // Stays 0 once the frequency time has already passed, so an
                                    // overdue sample is taken at once.
                                    padding = msFreqRequired - msElapsedSinceLastSnap;
                                }
                                if (padding < 2000) // we do not pad more than 2 sec
                                {
                                    System.Threading.Thread.Sleep(padding);
                                    _H2Stats.SaveToCSV = true;
                                }
                                else
                                {
                                    // 1-second sleep here
                                    System.Threading.Thread.Sleep(1000);
                                    // Uncounted snaps keep the stats fresh between samples. They
                                    // neither restart _H2LastSnap nor raise Samples, so the
                                    // padding keeps shrinking until it falls under 2000 ms.
                                    V("H2PeriodicNextStep. Padding SNAP. SleepTime={SleepTime} Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                        padding, _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                                    DownloadSnap(callerRequest.SessionPath);
                                    return;
                                }
                            }
                            V("H2PeriodicNextStep. SNAP. SleepTime={SleepTime} Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples} {AzDone} {ClDone}",
                                padding, _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples, azAsString, clAsString);
                            DownloadSnap(callerRequest.SessionPath);
                            // The sample timer restarts after the snap is queued, so pacing is
                            // measured between queued requests, not between replies.
                            _H2LastSnap.Restart();
                            _H2Stats.Samples++;
                            break;
                        // The clean, L1–L2 clean and pause steps only poll once a second until the
                        // clock moves the cycle on.
                        case H2Steps.CleanL1L2:
                            // 1-second sleep here
                            System.Threading.Thread.Sleep(1000);
                            DownloadSnap(callerRequest.SessionPath);
                            break;
                        case H2Steps.Clean:
                            // 1-second sleep here
                            System.Threading.Thread.Sleep(1000);
                            DownloadSnap(callerRequest.SessionPath);
                            break;
                        case H2Steps.Pause:
                            // 1-second sleep here
                            System.Threading.Thread.Sleep(1000);
                            DownloadSnap(callerRequest.SessionPath);
                            break;
                        // Second pass through Done, after the switch-off and restore. The CSV stop
                        // callback runs, and clearing the clock makes the next step decision
                        // return Idle.
                        case H2Steps.Done:
                            // done, we do not need to snap any more, on success we will provide the last null H2Stats
                            V($"H2PeriodicNextStep. [DONE] Stop CSV writing");
                            _H2StopSessionServiceCsv?.Invoke();
                            V($"H2PeriodicNextStep. [DONE] Last SNAP with null to go idle");
                            // This makes H2PeriodicRunning false. The snap below comes back here
                            // with Idle as the new step.
                            _H2PeriodicStarted = null;
                            DownloadSnap(callerRequest.SessionPath);
                            break;
                        default:
                            SSM_ERR("H2NextStep unexpected step '" + _H2Stats.CurrentStep.ToString() + "'", null, null, "H2PeriodicNextStep");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in a step ends the periodic run through protocolActionFailed with
                // the current stats.
                protocolActionFailed("H2PeriodicNextStep.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Picks the step from the cycle clock alone. The cycle lasts T = autozero allowance + L1 +
        /// (L1L2 clean + L2 if AUTO) + clean + pause minutes, and each step starts at its part of
        /// that sum. Example: 2-minute attempts, attempt 1, AUTO, L1 = 5, L1L2 = 1, L2 = 5, clean =
        /// 2, pause = 1 gives T = 16. CleanL1L2 starts at minute 7, L2 at 8, Clean at 13, Pause at
        /// 15, and at 16 the cycle ends.
        /// </summary>
        private H2Steps H2GetFutureStep(bool azDone)
        {
            // A cleared clock means the run has finished. Idle is returned, which ends the loop
            // with a plain snap.
            if (_H2PeriodicStarted == null)
            {
                SSM_W("H2GetFutureStep.Stopped", null, "H2GetFutureStep");
                _H2Stats.Minutes = "--";
                _H2Stats.Seconds = "--";
                return H2Steps.Idle;
            }
            // A stop request outranks the clock and gives Done at once, whatever step is running.
            if (_H2Stats.StopRequest)
            {
                SSM_W("H2GetFutureStep.Stop request", null, "H2GetFutureStep");
                _H2Stats.Minutes = "--";
                _H2Stats.Seconds = "--";
                // return giving stop command
                return H2Steps.Done;
            }
            // Whole seconds and minutes, truncated. Example: 125,400 ms becomes 125 s, which is 2
            // minutes and 5 seconds, shown as "02" and "05".
            int elapsedSeconds = (int)(_H2PeriodicStarted.ElapsedMilliseconds / 1000);
            int elapsedMinutes = elapsedSeconds / 60;

            // PadLeft only adds zeros to reach two characters. 7 becomes "07", and 123 stays
            // "123".
            _H2Stats.Minutes = elapsedMinutes.ToString().PadLeft(2, '0');
            _H2Stats.Seconds = (elapsedSeconds - elapsedMinutes * 60).ToString().PadLeft(2, '0');
            // TOTAL AZ (attempt * AZ minutes) + L1 + L1L2 + L2 + CL + PAUSE(0 safe) >= this.Minute --> last period
            if (elapsedMinutes >= _H2AutoZeroTotalMinutes + _H2L1TestLengthMinutes + (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? _H2L1L2CleanMinutes + _H2L2TestLengthMinutes : 0) + _H2CleanMinutes + _H2PauseMinutes)
            {
                // this cycle is over
                if (_H2Stats.CurrentCycle >= _H2Stats.TotalCycles)
                {
                    // no more cycles, switch line and exit
                    return H2Steps.Done;
                }
                else
                {
                    // start over with new cycle
                    return H2Steps.autozero1;
                }
            }
            else if (_H2PauseMinutes > 0 && elapsedMinutes >= _H2AutoZeroTotalMinutes + _H2L1TestLengthMinutes + (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? _H2L1L2CleanMinutes + _H2L2TestLengthMinutes : 0) + _H2CleanMinutes)
            {
                // A pause of 0 minutes is skipped, and the cycle goes straight from clean to its
                // end.
                return H2Steps.Pause;
            }
            else if (_H2CleanMinutes > 0 && elapsedMinutes >= _H2AutoZeroTotalMinutes + _H2L1TestLengthMinutes + (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_AUTO ? _H2L1L2CleanMinutes + _H2L2TestLengthMinutes : 0))
            {
                // A clean time of 0 skips the clean step. The last sampling step then runs until
                // the pause or the end of the cycle.
                return H2Steps.Clean;
            }
            else if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_AUTO && elapsedMinutes >= _H2AutoZeroTotalMinutes + _H2L1TestLengthMinutes + _H2L1L2CleanMinutes)
            {
                // L2 exists only in AUTO mode, and its length is not checked for 0. A zero L2
                // length lets Clean or the end of the cycle match first.
                return H2Steps.L2;
            }
            else if (_H2InputMode == GAS_LINE_ENUM.GAS_LINE_AUTO && _H2L1L2CleanMinutes > 0 && elapsedMinutes >= _H2AutoZeroTotalMinutes + _H2L1TestLengthMinutes)
            {
                // The L1–L2 clean needs AUTO mode and a length above 0. Otherwise L2, or the later
                // steps, follow L1 directly.
                return H2Steps.CleanL1L2;
            }
            else if (elapsedMinutes >= _H2AutoZeroAttemptMinutes * 3)
            {
                // After three attempt lengths, sampling starts even if autozero has not reported
                // done. With 2-minute attempts that is minute 6.
                return H2Steps.Datalogger;                // enough AZ
            }
            else if (elapsedMinutes >= _H2AutoZeroAttemptMinutes * 2)
            {
                if (!azDone)
                {
                    // At two attempt lengths an unfinished autozero gets its third try. A finished
                    // one goes to sampling, and the allowance stays at the current attempt's
                    // total.
                    return H2Steps.autozero3;
                }
                else
                {
                    return H2Steps.Datalogger;            // enough AZ
                }
            }
            else if (elapsedMinutes >= _H2AutoZeroAttemptMinutes)
            {
                if (!azDone)
                {
                    return H2Steps.autozero2;
                }
                else
                {
                    return H2Steps.Datalogger;            // enough AZ
                }
            }
            // Under one attempt length, for example minutes 0–1 with 2-minute attempts, the first
            // autozero keeps running.
            return H2Steps.autozero1;
        }

        /// <summary>
        /// A second byte of 57 is the switch confirmation checked by every line switch in this
        /// file. A mismatch here does not stop the chain. The four patched page-4 fields are put
        /// back from the saved original and written. When no original exists, the restore handler
        /// is called directly with this reply.
        /// </summary>
        protected void H2PeriodicFinalSwitchOffResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicFinalSwitchOffResponse.ALL DONE! Got switch off confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 57)
                {
                    E(null, "H2PeriodicFinalSwitchOffResponse wrong data. Trying again. Data={Data}", Stringify(rawData));
                }
                if (_H2Cfg4Original != null)
                {
                    V("H2PeriodicFinalSwitchOffResponse.Restoring changed configuration!");
                    // Only these four fields go back to their saved values. Any other field keeps
                    // what Configuration4K2 currently holds.
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroTimeSec = _H2Cfg4Original.AutozeroTimeSec;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto = _H2Cfg4Original.AutozeroAuto;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = _H2Cfg4Original.DataloggerAutocleanTime;
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = _H2Cfg4Original.GasLineSwitchMode;
                    Request request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), Constants.STRING_EMPTY, callerRequest.SessionPath);
                    request.Action = H2PeriodicFinalCfg4Restore;
                    request.ActionFail = protocolActionFailed;
                    V("H2PeriodicFinalSwitchOffResponse.Sending RESTORED configuration4 Az[s]={Az} AzAuto={AzAuto} Clean[s]={Clean} SwitchMode={SwitchMode}",
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroTimeSec,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.AutozeroAuto,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime,
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                    AddRequest(request, false);
                }
                else
                {
                    V("H2PeriodicFinalSwitchOffResponse. No need to restore config, going idle now with fake call...");
                    // The restore handler then tests the switch reply for the write confirmation
                    // value, and a mismatch there does not stop the chain either.
                    H2PeriodicFinalCfg4Restore(rawData, callerRequest);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicFinalSwitchOffResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Runs after the restore write, or is called directly, and re-enters the step machine. The
        /// step is still Done, so the keep branch clears the clock.
        /// </summary>
        private void H2PeriodicFinalCfg4Restore(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicFinalCfg4Restore.Got restore4 confirmation={Raw}", Stringify(rawData));
                // A missing confirmation does not stop the run.
                if (rawData == null || rawData.Length < 2 || rawData[1] != 41)
                {
                    E(null, "H2PeriodicFinalCfg4Restore.Can't get restore4 confirmation. Trying again. Data={Raw}", Stringify(rawData));
                }
                // go back to idle
                V("H2PeriodicFinalCfg4Restore completed. Keep done...");
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicFinalCfg4Restore.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Polls every 500 ms until the snap reports the clean as done. It then sets the full clean
        /// time (clean minutes × 60, so 2 minutes gives 120 s) in _H2Cfg4Fresh and writes it. The
        /// confirmation of that write opens the first cycle.
        /// </summary>
        private void H2PeriodicCleanWaiting(K2DataOutput dataOutput, Request callerRequestWrong)
        {
            try
            {
                V("H2PeriodicCleanWaiting. Dataoutput={DataOutput}", dataOutput);
                if (dataOutput != null)
                {
                    // A snap with no data output counts as still cleaning and is polled again, as
                    // in the else branch below.
                    if (dataOutput.DataLoggerSample.CleanDone())
                    {
                        _H2Cfg4Fresh.DataloggerAutocleanTime = (ushort)(_H2CleanMinutes * 60); // normal mode
                        // The write uses the H2Periodic path, so every request from here on routes
                        // snaps to the step machine rather than back to this wait.
                        Request request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, _H2Cfg4Fresh.ToRawByte(), 5), Constants.STRING_EMPTY, CommunicationEnums.e_AnalyzerSessionPath.H2Periodic);
                        request.Action = H2PeriodicPresetCfg4WriteResponse;
                        request.ActionFail = protocolActionFailed;
                        V("H2PeriodicCleanWaiting.Sending clean-restored configuration4 Az[s]={Az} AzAuto={AzAuto} Clean[s]={Clean} SwitchMode={SwitchMode}",
                            _H2Cfg4Fresh.AutozeroTimeSec,
                            _H2Cfg4Fresh.AutozeroAuto,
                            _H2Cfg4Fresh.DataloggerAutocleanTime,
                            _H2Cfg4Fresh.GasLineSwitchMode);
                        AddRequest(request, false);
                    }
                    else
                    {
                        V("H2PeriodicCleanWaiting. Still cleaning. Snapping again");
                        // The sleep paces the poll and blocks whichever thread runs this callback.
                        System.Threading.Thread.Sleep(500);
                        DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting);
                    }
                }
                else
                {
                    V("H2PeriodicCleanWaiting. Still cleaning. Snapping again");
                    System.Threading.Thread.Sleep(500);
                    DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2PeriodicCleanWaiting);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Datalogger_4_CleanWaiting.Ex: " + ex.Message, null, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Runs after the line switch at the start of a cycle. The pump is started whatever the
        /// reply held.
        /// </summary>
        protected void H2PeriodicSwitchBeforeAZResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicSwitchBeforeAZResponse.Got switch confirmation={Raw}", Stringify(rawData));
                // A mismatch does not stop the chain. The pump start below is sent in either case.
                if (rawData == null || rawData.Length < 2 || rawData[1] != 57)
                {
                    E(null, "H2PeriodicSwitchBeforeAZResponse.Can't switch. Trying again. Data={Data}", Stringify(rawData));
                }
                V("H2PeriodicNextStep. Start the PUMP. Starting PUMP on cycle={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                Request request = Request.New(CommandConstants.PUMP_ON, Constants.STRING_EMPTY, callerRequest.SessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
                request.Action = H2PeriodicPumpOnResponse;
                request.ActionFail = protocolActionFailed;
                AddRequest(request, false);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicSwitchBeforeAZResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// A second byte of 53 is expected here, the same value the pump-off handler checks.
        /// Autozero is started with AUTOZERO_SET(false) in either case.
        /// </summary>
        protected void H2PeriodicPumpOnResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPumpOnResponse.Got pump ON confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 53)
                {
                    E(null, "H2PeriodicPumpOnResponse.Can't switch pump ON. Trying again. Data={Data}", Stringify(rawData));
                }
                V("H2PeriodicPumpOnResponse. Start the AUTOZERO step. Starting autozero on cycle={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                Request request = Request.New(CommandConstants.AUTOZERO_SET(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                request.Action = H2PeriodicAutozeroStartResponse;
                request.ActionFail = protocolActionFailed;
                AddRequest(request, false);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicPumpOnResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// A second byte of 55 is expected here, the same value the datalogger autozero step
        /// checks. In either case a fresh started clock replaces the old one. The cycle's step
        /// times therefore count from here, not from the line switch or the pump start.
        /// </summary>
        protected void H2PeriodicAutozeroStartResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicAutozeroStartResponse.Got AZ start confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 55)
                {
                    E(null, "H2PeriodicAutozeroStartResponse.Can't get AZ start confirmation. Trying again. Data={Raw}", Stringify(rawData));
                }
                V("H2PeriodicAutozeroStartResponse. Starting periodic timer. Starting autozero on cycle={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                // Only this handler restarts the clock. Autozero retries do not, so attempts 2 and
                // 3 use time from the same cycle clock.
                _H2PeriodicStarted = Stopwatch.StartNew();
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicAutozeroStartResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// The reply to AUTOZERO_SET(true) is not checked. The chain goes straight on to
        /// AUTOZERO_SET(false).
        /// </summary>
        protected void H2PeriodicAutozeroRetryStopResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicAutozeroStopRetryResponse.Got Stop AZ confirmation={Raw}", Stringify(rawData));
                V("H2PeriodicAutozeroStopRetryResponse. Restarting the AUTOZERO step. Starting autozero on cycle={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                Request request = Request.New(CommandConstants.AUTOZERO_SET(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                request.Action = H2PeriodicAutozeroRetryStartResponse;
                request.ActionFail = protocolActionFailed;
                AddRequest(request, false);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicAutozeroStopRetryResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Ends a retry without touching the clock or the stats. The step machine then polls in
        /// autozero2 or autozero3.
        /// </summary>
        protected void H2PeriodicAutozeroRetryStartResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicAutozeroRetryStartResponse.Got AZ start confirmation={Raw}", Stringify(rawData));
                V("H2PeriodicAutozeroRetryStartResponse. Starting snapping during autozero on cycle={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicAutozeroRetryStartResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// The first sample of the Datalogger step is taken right after autozero stops and is
        /// always marked for CSV. Samples is not reset on entering Datalogger. The steps that reset
        /// it are CleanL1L2, L2 and Clean.
        /// </summary>
        private void H2PeriodicAZStopBeforeSnapResponse(byte[] data, Request request)
        {
            try
            {
                // now snap
                V("H2PeriodicAZStopBeforeSnapResponse. AZ Stop response-->Starting SNAP. Minutes={Minutes}({Seconds}s). Cycles={CurCyles}/{TotCycle}. Samples={Samples}",
                    _H2Stats.Minutes, _H2Stats.Seconds, _H2Stats.CurrentCycle, _H2Stats.TotalCycles, _H2Stats.Samples);
                // Set after H2PeriodicNextStep has already cleared it, so it marks this snap. The
                // next step-machine pass clears it again.
                _H2Stats.SaveToCSV = true;
                DownloadSnap(request.SessionPath);
                _H2LastSnap.Restart();
                _H2Stats.Samples++;
            }
            catch (Exception ex)
            {
                protocolActionFailed($"H2PeriodicAZStopBeforeSnapResponse.Ex: " + ex.Message, request, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Used only by the L2 step. Whatever the reply, the step machine goes on polling L2.
        /// </summary>
        protected void H2PeriodicSwitchResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicSwitchResponse.Got a switch confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 57)
                {
                    E(null, "H2PeriodicSwitchResponse.Can't get switch confirmation.Trying again. Data={Raw}", Stringify(rawData));
                }
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicSwitchResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Shared by the L1–L2 clean and the end-of-cycle clean. After the switch it always sends
        /// CLEAN_SET.
        /// </summary>
        protected void H2PeriodicSwitchBeforeCleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicSwitchBeforeCleanResponse.Got switch confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 57)
                {
                    E(null, "H2PeriodicSwitchBeforeCleanResponse.Can't get switch confirmation. Trying again. Data={Raw}", Stringify(rawData));
                }
                V("H2PeriodicSwitchBeforeCleanResponse. Activating clean. Cycles={CurCyles}/{TotCycle}", _H2Stats.CurrentCycle, _H2Stats.TotalCycles);
                Request request2 = Request.New(CommandConstants.CLEAN_SET(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                request2.Action = H2PeriodicCleanResponse;
                request2.ActionFail = protocolActionFailed;
                AddRequest(request2, false);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicSwitchBeforeCleanResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Closes both clean steps. The step machine then polls until the clock moves on.
        /// </summary>
        protected void H2PeriodicCleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicCleanResponse.Got CLEAN confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 56)
                {
                    E(null, "H2PeriodicCleanResponse.Can't get CLEAN confirmation. Trying again. Data={Raw}", Stringify(rawData));
                }
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicCleanResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Closes the pause step. The next cycle's autozero step starts the pump again.
        /// </summary>
        protected void H2PeriodicPumpOffResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2PeriodicPumpOffResponse.Got pump OFF confirmation={Raw}", Stringify(rawData));
                if (rawData == null || rawData.Length < 2 || rawData[1] != 53)
                {
                    E(null, "H2PeriodicPumpOffResponse.Can't get pump OFF confirmation. Trying again. Data={Raw}", Stringify(rawData));
                }
                H2PeriodicNextStep(callerRequest);
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2PeriodicPumpOffResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        // --------------------
        //
        // SERVICE H-2 CSV DATALOGGER PC
        //
        // --------------------

        public void StartH2DataloggerPC(bool skipAz, Action<bool, ushort, ExitCode, Request> H2DlPcResponse, Action stopSessionServiceCsv)
        {
            // Starts the datalogger sequence: it saves Configuration4K2 as the original, shortens
            // the clean and turns off automatic line switching, cleans until done, restores those
            // two fields, then starts or skips autozero and reports through the callback. The
            // clean wait runs on the H2DataLoggerPC snap path. The stop flag is cleared here, so a
            // stop raised before this call has no effect.
            Status = ExitCode.Undefined;
            _H2AutozeroSkip = skipAz;
            _H2DataloggerPCResponse = H2DlPcResponse;
            _H2Cfg4Fresh = null;
            _H2Cfg4Original = null;
            _H2DataloggerPCStop = false;
            _H2StopSessionServiceCsv = stopSessionServiceCsv;
            V("StartH2DataloggerPC");
            // first we prepare the configuration 4
            H2Datalogger_1_PresetCfg4(CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPC);
        }

        /// <summary>
        /// Only raises the flag. The next datalogger step or clean poll throws and ends the
        /// sequence through protocolActionFailed.
        /// </summary>
        public void StopH2DataloggerPC()
        {
            V("Stopping H2 dataloggerPC...");
            _H2DataloggerPCStop = true;
        }

        /// <summary>
        /// Takes a single snap on the AZ-waiting path. Its reply passes the original autozero
        /// seconds and the seconds elapsed since the datalogger autozero started. The caller must
        /// call again to poll, and the datalogger run must have reached its autozero step first.
        /// </summary>
        public void StartH2DataloggerPCAutoZeroWaiting(Action<ushort, long, ExitCode, Request> snapAZWaitingResponse)
        {
            Status = ExitCode.Undefined;
            _H2DataloggerPCAZWaitingResponse = snapAZWaitingResponse;
            _H2DataloggerPCStop = false;
            V("StartH2DataloggerPC snap-AZ-Waiting");
            DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath.H2DataLoggerPCAZWaiting);
        }

        /// <summary>
        /// Unlike the periodic run, this step reads no page from the analyzer. It copies the held
        /// Configuration4K2, patches clean time and switch mode, and writes it. The clean time of 3
        /// s applies only to the first clean.
        /// </summary>
        private void H2Datalogger_1_PresetCfg4(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            try
            {
                // select clean as requested
                ushort cleanTime = 3;
                V("H2Datalogger_1_PresetCfg4. Setting clean=" + cleanTime.ToString());
                // The copy is taken before the patches below, so the original clean time and
                // switch mode can be put back after the clean.
                _H2Cfg4Original = AnalyzerDataProvider.AnalyzerData.Configuration4K2.Copy() as K2Configuration4;
                AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = cleanTime;
                // select Switch Mode as needed
                if (AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
                {
                    V("H2Datalogger_1_PresetCfg4. Setting switch l1l2 OFF");
                    // Only AUTO is turned to OFF. Any other switch mode is written unchanged.
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_OFF;
                }
                Request request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), Constants.STRING_EMPTY, sessionPath);
                request.Action = H2Datalogger_2_Start0Clean;
                request.ActionFail = protocolActionFailed;
                V("H2Datalogger_1_PresetCfg4.Sending patched configuration4 Clean[s]={Clean} SwitchMode={SwitchMode}",
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime,
                    AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                AddRequest(request, false);
            }
            catch (Exception ex)
            {
                // This catch passes a null request to protocolActionFailed.
                protocolActionFailed("H2PeriodicPresetCfg4ReadResponse.Ex: " + ex.Message, null, ex, _H2Stats);
            }
        }

        // starting with 0s clean
        private void H2Datalogger_2_Start0Clean(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Datalogger_2_Start0Clean.Got write confirmation={Raw}", Stringify(rawData));
                // The stop check comes before the reply is read, so a stop wins over a good
                // confirmation.
                if (_H2DataloggerPCStop) { throw new Exception("Stop requested"); }
                // The write confirmation value is checked here as for every page-4 write. The
                // clean then starts with the 3-second time just written.
                if (rawData != null && rawData.Length > 1 && rawData[1] == 41)
                {
                    Request request = Request.New(CommandConstants.CLEAN_SET(), Constants.STRING_EMPTY, callerRequest.SessionPath);
                    request.Action = H2Datalogger_3_CleanResponse;
                    request.ActionFail = protocolActionFailed;
                    AddRequest(request, false);
                }
                else
                {
                    protocolActionFailed("H2Datalogger_2_Start0Clean.Can't write Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Datalogger_2_Start0Clean.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// On a clean confirmation, snapping starts on the datalogger path. snapResponse sends each
        /// snap to H2DataloggerFourCleanWaiting.
        /// </summary>
        private void H2Datalogger_3_CleanResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Datalogger_3_CleanResponse {Raw}", rawData);
                if (_H2DataloggerPCStop) { throw new Exception("Stop requested"); }
                if (rawData != null && rawData.Length > 1 && rawData[1] == 56)
                {
                    V("H2Datalogger_3_CleanResponse OK. Start snapping...");
                    // The session path of the clean request is reused, so the snap reply returns
                    // to the datalogger clean wait.
                    DownloadSnap(callerRequest.SessionPath);
                }
                else
                {
                    protocolActionFailed("H2Datalogger_3_CleanResponse.Can't write Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Datalogger_3_CleanResponse.Ex: " + ex.Message, null, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Runs after the original clean time and switch mode are written back. With autozero
        /// skipped, the timer starts and the callback runs at once. Otherwise, after a 1-second
        /// sleep, AUTOZERO_SET(false) is sent and its confirmation does the same.
        /// </summary>
        private void H2Datalogger_4_StartAZ(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Datalogger_4_StartAZ.Got write confirmation={Raw}", Stringify(rawData));
                if (_H2DataloggerPCStop) { throw new Exception("Stop requested"); }
                if (rawData != null && rawData.Length > 1 && rawData[1] == 41)
                {
                    // With skip set, the timer still starts and the callback gets the original
                    // autozero seconds, so the caller's autozero wait works the same on both
                    // paths.
                    if (_H2AutozeroSkip)
                    {
                        ushort azSec = _H2Cfg4Original.AutozeroTimeSec;
                        _H2DataloggerPCAZTimer = Stopwatch.StartNew();
                        V("H2Datalogger_5_AutozeroStartResponse. AZ Started, waiting AZ to finish...");
                        _H2DataloggerPCResponse(_H2AutozeroSkip, azSec, ExitCode.Success, callerRequest);
                    }
                    else
                    {
                        V("H2Datalogger_4_StartAZ.Starting AZ (1000 sleep)");
                        // The sleep comes before the autozero command and blocks whichever thread
                        // runs this callback.
                        System.Threading.Thread.Sleep(1000);
                        Request request = Request.New(CommandConstants.AUTOZERO_SET(false), Constants.STRING_EMPTY, callerRequest.SessionPath);
                        request.Action = H2Datalogger_5_AutozeroStartResponse;
                        request.ActionFail = protocolActionFailed;
                        AddRequest(request, false);
                    }
                }
                else
                {
                    protocolActionFailed("H2Datalogger_4_StartAZ.Can't write Configuration4", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Datalogger_4_StartAZ.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Starts the autozero timer only once the start is confirmed. The callback receives the
        /// skip flag, the original autozero seconds and Success.
        /// </summary>
        private void H2Datalogger_5_AutozeroStartResponse(byte[] rawData, Request callerRequest)
        {
            try
            {
                V("H2Datalogger_5_AutozeroStartResponse.Got AZ start confirmation={Raw}", Stringify(rawData));
                if (_H2DataloggerPCStop) { throw new Exception("Stop requested"); }
                if (rawData != null && rawData.Length > 1 && rawData[1] == 55)
                {
                    ushort azSec = _H2Cfg4Original.AutozeroTimeSec;
                    _H2DataloggerPCAZTimer = Stopwatch.StartNew();
                    V("H2Datalogger_5_AutozeroStartResponse. AZ Started, waiting AZ to finish...");
                    _H2DataloggerPCResponse(_H2AutozeroSkip, azSec, ExitCode.Success, callerRequest);
                }
                else
                {
                    protocolActionFailed("H2Datalogger_5_AutozeroStartResponse.Can't start AZ", callerRequest, null, _H2Stats);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2Datalogger_5_AutozeroStartResponse.Ex: " + ex.Message, callerRequest, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Polls every 500 ms until the clean is done. It then restores the original clean time,
        /// puts AUTO back if the original used it, and writes the page. The write confirmation
        /// leads to the autozero step. A stop request raised at any point, including while still
        /// cleaning, ends the sequence through the catch block.
        /// </summary>
        private void H2DataloggerFourCleanWaiting(K2DataOutput dataOutput, Request callerRequest)
        {
            try
            {
                V("H2DataloggerFourCleanWaiting. Dataoutput={DataOutput}", dataOutput);
                // we do consider stop (closing of CSV file) at any time, also when going idle
                if (_H2DataloggerPCStop)
                {
                    throw new Exception("Stop requested");
                }
                if (dataOutput != null)
                {
                    // A snap with no data output counts as still cleaning, as in the else branch
                    // below.
                    if (dataOutput.DataLoggerSample.CleanDone())
                    {
                        V("H2DataloggerFourCleanWaiting. Resetting cleanTime back to {CleanTime}", _H2Cfg4Original.DataloggerAutocleanTime);
                        // Only the clean time and, when it was AUTO, the switch mode are restored.
                        // The rest of Configuration4K2 keeps its current values.
                        AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime = _H2Cfg4Original.DataloggerAutocleanTime;
                        // switch Switch Mode as needed
                        if (_H2Cfg4Original.GasLineSwitchMode == GAS_LINE_ENUM.GAS_LINE_AUTO)
                        {
                            V("H2DataloggerFourCleanWaiting. Setting switch l1l2 back to AUTO");
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode = GAS_LINE_ENUM.GAS_LINE_AUTO;
                        }
                        Request request = Request.New(CommandConstants.H2WriteConfigurationRAM(CommunicationEnums.e_CommandPrivilege.OPERATOR, AnalyzerDataProvider.AnalyzerData.Configuration4K2.ToRawByte(), 5), Constants.STRING_EMPTY, callerRequest.SessionPath);
                        request.Action = H2Datalogger_4_StartAZ;
                        request.ActionFail = protocolActionFailed;
                        V("H2DataloggerFourCleanWaiting.Sending restore configuration4 Clean[s]={Clean} SwitchMode={SwitchMode}",
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.DataloggerAutocleanTime,
                            AnalyzerDataProvider.AnalyzerData.Configuration4K2.GasLineSwitchMode);
                        AddRequest(request, false);
                    }
                    else
                    {
                        V("H2DataloggerFourCleanWaiting. Still cleaning. Snapping again");
                        // 500-miliseconds sleep here
                        System.Threading.Thread.Sleep(500);
                        DownloadSnap(callerRequest.SessionPath);
                    }
                }
                else
                {
                    V("H2DataloggerFourCleanWaiting. Still cleaning. Snapping again");
                    System.Threading.Thread.Sleep(500);
                    DownloadSnap(callerRequest.SessionPath);
                }
            }
            catch (Exception ex)
            {
                protocolActionFailed("H2DataloggerFourCleanWaiting.Ex: " + ex.Message, null, ex, _H2Stats);
            }
        }

        /// <summary>
        /// Reads 256 bytes after the header as Configuration2 and ends the serial number session
        /// with Success. This replaces any Configuration2 the full configuration read stored
        /// earlier.
        /// </summary>
        protected override void serialNumberResponse(byte[] rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) { return; }

            if (rawData != null)
            {
                SSM("CONFIG2", rawData, "serialNumberResponse");
                byte[] logData;
                logData = new byte[256];
                // Exactly 256 bytes are copied from just after the header, the same page size the
                // configuration read uses.
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, logData, 0, logData.Length);
                AnalyzerDataProvider.AnalyzerData.Configuration2 = new K2Configuration2(logData);
                StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath, null, null);
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// Queues the PLOW_EXT read, whose reply goes to plowExtResponse. Unlike the other
        /// bootstrap requests, it does not check the cancellation token.
        /// </summary>
        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            Request request = Request.New(CommandConstants.PLOW_EXT_REQ, Constants.STRING_EMPTY, sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.DataLink);
            request.Action = plowExtResponse;
            request.ActionFail = protocolActionFailed;
            AddRequest(request, false);
        }

        private void plowExtResponse(byte[] rawData, Request callerRequest)
        {
            // A null reply or missing AnalyzerData fails the session.
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // An 8-byte buffer is made first. When the reply is shorter than 8 bytes the copy
                // is skipped, and the value is built from eight zero bytes.
                buffer = new byte[8];
                if (rawData.Length >= buffer.Length)
                {
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                }
                AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(buffer);
                // Sensor numbering starts at 1, and the sensor loop begins only after PlowExt has
                // been stored.
                _CurrSensorRequest1Based = 1;
                sensorRequest(callerRequest.SessionPath);
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }
    }
}
