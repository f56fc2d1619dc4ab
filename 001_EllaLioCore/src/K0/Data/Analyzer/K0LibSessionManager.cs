/*
 * Drives one analyzer session as a chain of queued requests, each with a response callback that
 * checks the payload, stores it in the shared AnalyzerDataProvider.AnalyzerData and starts the
 * next request. The version check comes first and picks the next step by session path.
 * Configuration, snap and record downloads span several frames, so payload bytes carry over
 * between callbacks in the inherited buffer, lastCopiedBytes and tmpNode fields. After a full
 * record download, an averaged sample is built and written back for every record with more than
 * one sample. The records are then exported as XML. Each step checks the bootstrap cancellation
 * token or the response data and reports failure through protocolActionFailed or StatusChanged.
 */
using MITEVEX.VCom;
using MITEVEX.Lang.Core;
using System;
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Communication;
using EllaLio.Core.Utils;
using EllaLio.Core.K0.Report;
using static EllaLio.Core.LibSessionManager;

namespace EllaLio.Core.K0.Data.Analyzer
{
    /// <summary>
    /// Holds the request and response handlers for this analyzer family. Most handlers end by
    /// queuing the next request with AddRequest, so a session's order comes from the chain of
    /// Action callbacks rather than from a caller sequencing the calls.
    /// </summary>
    public class K0LibSessionManager : KxSessionManager
    {
        #region Analyzer
        /// <summary>
        /// Position in MemorySlots of the record whose averaged sample is being built or written.
        /// The index only grows during one averaging pass and is reset to 0 by
        /// downloadRecordsResponse before the pass starts.
        /// </summary>
        private int currAVGRequestIndex;
        /// <summary>
        /// Number of calculation bytes already placed at the start of tmpNode by a non-final
        /// averaged-calculation frame. The final frame's payload is copied from this offset onward.
        /// </summary>
        private int avgFirstPartLength;
        /// <summary>
        /// Averaged sample under construction for the current record. It is created in
        /// analysisAVGRequest, filled by the two write steps and the calculation response, and
        /// added to the record's Samples when the last calculation frame arrives.
        /// </summary>
        private Sample AVGSample;

        // Constructor accepting an abstract communication manager.
        public K0LibSessionManager(LibCommunicationManager comm)
        {
            // Keeps the communication manager whose Family and Layer are later used to parse frame
            // headers and to tag the averaging write requests.
            _Comm = comm;
            // Status starts as Undefined, so no result is reported until a handler calls
            // StatusChanged.
            Status = ExitCode.Undefined;
        }

        /// <summary>
        /// [CM092DA] versionRequest is the first step of the flow.
        /// </summary>
        protected override void versionRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // A cancelled bootstrap queues nothing, which stops the whole chain at this step.
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // Only the serial-number path reports bootstrap progress at this point.
            if (sessionPath == CommunicationEnums.e_AnalyzerSessionPath.SerialNumber)
            {
                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
            }

            // Builds an operator-level version request with an empty addon. The session path is
            // carried inside the request, so versionResponse can choose the next step from
            // callerRequest.SessionPath.
            var request = Request.New(CommandConstants.VERSION, addon: "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.VCOM_LAYER_TCP);

            // Success continues in versionResponse. Failure goes to the shared
            // protocolActionFailed handler, as with every request built in this class.
            request.Action = versionResponse;
            request.ActionFail = protocolActionFailed;

            AddRequest(request, false);
        }

        /// <summary>
        /// versionResponse - validates version payload and moves into next step.
        /// </summary>
        // [CM092REV]
        private void versionResponse(byte[]? rawData, Request callerRequest)
        {
            // Once cancellation is requested, a late response is ignored and no next request is
            // queued.
            if (_CancelTokenBootstrap.IsCancellationRequested) return;  // Check for cancellation first
            // Both the payload and the shared analyzer data object are needed, because a valid
            // version is stored on that object.
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // The version structure is 140 bytes long. A shorter data section cannot be parsed
                // and is reported as a data-structure version error in the else branch.
                if (rawData.GetDataLength(_Comm.Family, _Comm.Layer) >= 140)
                {
                    byte[] localRawData = new byte[140];
                    // Skips the frame header and copies exactly 140 payload bytes. Any extra bytes
                    // in the frame are ignored.
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, localRawData, 0, 140);

                    VComVersionDataT tmpVersionDataT = new K0VComVersionDataT(localRawData);
                    // The version object judges itself. Only VALIDATION continues the session, and
                    // each other outcome maps to its own exit code.
                    switch (tmpVersionDataT.Validation)
                    {
                        case e_VersionDataValidation.VALIDATION:
                            // The version is stored before the next step runs, because later steps
                            // read VComVersionDataT.Dealer, for example in snap XML export.
                            AnalyzerDataProvider.AnalyzerData.VComVersionDataT = tmpVersionDataT;
                            // A new report manager is created for the reported dealer on every
                            // successful version check. The snap report path later uses this
                            // instance.
                            _ReportManager = new K0ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);
                            // Next step by path: Xml goes to the remote lock, Bootstrap to pump
                            // off, and SerialNumber to the serial-number request. Any other path
                            // fails the request.
                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                    remoteLockRequest(callerRequest.SessionPath);
                                    break;
                                case CommunicationEnums.e_AnalyzerSessionPath.Bootstrap:
                                    PumpOffRequest(callerRequest.SessionPath);
                                    break;
                                case CommunicationEnums.e_AnalyzerSessionPath.SerialNumber:
                                    // [CM092_U110] 1 - Go to ([CM092SNR])
                                    serialNumberRequest(callerRequest.SessionPath);
                                    break;
                                default:
                                    protocolActionFailed($"Unsupported mode={callerRequest.SessionPath}", callerRequest, null, null);
                                    break;
                            }
                            break;
                        case e_VersionDataValidation.DATA:
                        case e_VersionDataValidation.ERROR:
                            // DATA and ERROR results share the same data-structure error code.
                            StatusChanged(ExitCode.DataStructsError, callerRequest, callerRequest.SessionPath);
                            break;
                        case e_VersionDataValidation.PROTOCOL_VERSION:
                            StatusChanged(ExitCode.ProtocolVersionError, callerRequest, callerRequest.SessionPath);
                            break;
                        case e_VersionDataValidation.VERSION:
                            StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                            break;
                        case e_VersionDataValidation.MANUFACTURER:
                            StatusChanged(ExitCode.DataStructsManufacturerMismatch, callerRequest, callerRequest.SessionPath);
                            break;
                        case e_VersionDataValidation.DEALER:
                            StatusChanged(ExitCode.DataStructsDealerMismatch, callerRequest, callerRequest.SessionPath);
                            break;
                        default:
                            StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath);
                            break;
                    }
                }
                else
                {
                    // A data section shorter than 140 bytes is treated as a version mismatch, not
                    // as a protocol failure.
                    StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
                }
            }
            else
            {
                // This branch covers both a null payload and a missing AnalyzerData object.
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// [CM092CFG] configurationRequest builds the instrument configuration request.
        /// </summary>
        protected override void configurationRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;
            // [CM092_U121] 1 - Send CONFIG REQ ([CM092CFG]) (start download configuration)
            var request = Request.New(CommandConstants.CONFIG_ALL_REQ, addon: "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.VCOM_LAYER_TCP);

            // The configuration arrives over several frames, and each frame is handled by
            // configurationResponse through this same callback.
            request.Action = configurationResponse;
            request.ActionFail = protocolActionFailed;

            // Resets the carry-over state before the request is sent, so a retried download
            // rebuilds the configuration blocks from the first frame.
            lastCopiedBytes = 0;
            // The reassembly buffer is one 256-byte configuration block. The first frame fills it
            // from offset 0.
            buffer = new byte[256];

            AddRequest(request, false);
        }

        /// <summary>
        /// [CM092_U121] Configuration response handler to validate incoming CONFIG frames.
        /// </summary>
        private void configurationResponse(byte[]? rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;

            if (rawData != null)
            {
                // Records the raw CONFIG frame under that tag before parsing, so the bytes are
                // kept even if parsing throws.
                SSM("CONFIG", rawData, nameof(configurationResponse));
                // Stays -1 if reading the frame header throws. The catch block uses that value to
                // choose a full retry over a failure.
                int remainingFrames = -1;
                try
                {
                    // [CM092_U121] 4. Download config to client
                    // Ricevo la configurazione
                    remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    // Payload reading starts right after the frame header. index then walks
                    // forward through the data section block by block.
                    int index = CommandConstants.HEADER_LENGTH;
                    int remainingBytes = 0;
                    switch (remainingFrames)
                    {
                        // Last frame. It first finishes the block begun in the previous frame and
                        // builds Configuration6 from it, then reads one more full block for
                        // Configuration7.
                        case 0:
                            {
                                // [CM092_U120] 3. Fuel request ([CM092FUE])
                                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                                remainingBytes = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                                // Fills only the free part of the buffer. Example: with 88 bytes
                                // carried over, 168 bytes are copied here to complete the 256-byte
                                // block.
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                remainingBytes -= buffer.Length - lastCopiedBytes;
                                AnalyzerDataProvider.AnalyzerData.Configuration6 = new K0Configuration6(buffer);
                                // Advances past the bytes just used to finish the carried block,
                                // so the next block starts at the right payload offset.
                                index += 256 - lastCopiedBytes;
                                buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, 0, buffer.Length);
                                remainingBytes -= buffer.Length;
                                AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(buffer);
                                // The buffer is emptied after the last block, since no more
                                // configuration frames are expected.
                                Array.Resize(ref buffer, 0);
                                // With _Snap set, the current fuel is always requested next.
                                // Otherwise only the Fuels path downloads the fuel list.
                                if (_Snap)
                                {
                                    CurrentFuelRequest(callerRequest.SessionPath);
                                }
                                else
                                {
                                    switch (callerRequest.SessionPath)
                                    {
                                        case CommunicationEnums.e_AnalyzerSessionPath.Fuels:
                                            DownloadFuels(callerRequest.SessionPath);
                                            break;
                                        default:
                                            CurrentFuelRequest(callerRequest.SessionPath);
                                            break;
                                    }
                                }
                            }
                            break;
                        // Second-to-last frame. It completes the carried block as Configuration4,
                        // reads a full Configuration5 block, and carries the leftover bytes into a
                        // fresh buffer for frame 0.
                        case 1:
                            {
                                // [CM092_U120] 2. System Configuration request ([CM092CFG2])
                                // Son arrivati i frame 6 e 5
                                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                                // remainingBytes starts as the frame's data length. Each block
                                // taken out is subtracted, so the leftover is what goes into the
                                // next block.
                                remainingBytes = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                remainingBytes -= buffer.Length - lastCopiedBytes;
                                AnalyzerDataProvider.AnalyzerData.Configuration4 = new K0Configuration4(buffer);
                                index += 256 - lastCopiedBytes;
                                buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, 0, buffer.Length);
                                remainingBytes -= buffer.Length;
                                AnalyzerDataProvider.AnalyzerData.Configuration5 = new K0Configuration5(buffer);
                                index += 256;
                                buffer = new byte[256];
                                // The leftover count becomes the fill offset for the next frame.
                                // It must not exceed 256, or the copy below cannot fit into the
                                // new buffer.
                                lastCopiedBytes = remainingBytes;
                                Array.Copy(rawData, index, buffer, 0, remainingBytes);
                            }
                            break;
                        // Second frame. It completes the carried block as Configuration2. The next
                        // 256-byte block is copied and then replaced without building a
                        // configuration object from it, and the bytes after it are carried
                        // forward.
                        case 2:
                            {
                                // [CM092_U120] 1. Configuration REQ (fourth version of this command) ([CM092CFG]) -  PARTE 2
                                // Son arrivati i frame 4 e 3
                                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                                remainingBytes = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                                // Example: if the first frame had 600 data bytes, 88 were carried
                                // over, so 168 bytes finish Configuration2. The carry for the next
                                // frame is then 600 - 168 - 256 in that frame's own terms.
                                Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                                remainingBytes -= buffer.Length - lastCopiedBytes;
                                AnalyzerDataProvider.AnalyzerData.Configuration2 = new K0Configuration2(buffer);
                                index += 256 - lastCopiedBytes;
                                buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, 0, buffer.Length);
                                remainingBytes -= buffer.Length;
                                index += 256;
                                buffer = new byte[256];
                                lastCopiedBytes = remainingBytes;
                                Array.Copy(rawData, index, buffer, 0, remainingBytes);
                            }
                            break;
                        // First frame. Nothing is carried in yet, so two whole blocks are read
                        // from offset 0, giving Configuration0 and Configuration1.
                        case 3:
                            {
                                // [CM092_U120] 1. Configuration REQ (fourth version of this command) ([CM092CFG]) -  PARTE 1
                                // Son arrivati i frame 1 e 0
                                ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[3115, false], LanguageManager.Instance[3115, false]);
                                remainingBytes = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                                Array.Copy(rawData, index, buffer, 0, buffer.Length);
                                remainingBytes -= buffer.Length;
                                AnalyzerDataProvider.AnalyzerData.Configuration0 = new K0Configuration0(buffer);
                                index += 256;
                                buffer = new byte[256];
                                Array.Copy(rawData, index, buffer, 0, buffer.Length);
                                remainingBytes -= buffer.Length;
                                AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(buffer);
                                index += 256;
                                buffer = new byte[256];
                                // Example: a data length of 600 leaves 600 - 256 - 256 = 88 bytes.
                                // They start the next block, and lastCopiedBytes becomes 88.
                                lastCopiedBytes = remainingBytes;
                                Array.Copy(rawData, index, buffer, 0, remainingBytes);
                            }
                            break;
                        default:
                            // Any count outside 0 to 3 does not match this layout of blocks per
                            // frame, so the download fails.
                            protocolActionFailed("Wrong remaining frames", callerRequest, null, null);
                            break;
                    }
                }
                catch (Exception e)
                {
                    // A failure while reading the header (count still -1) or on the last frame
                    // restarts the whole configuration download, and configurationRequest resets
                    // the buffer first. A failure on an earlier frame fails the request instead.
                    if (remainingFrames <= 0)
                    {
                        configurationRequest(callerRequest.SessionPath);  // Retry
                    }
                    else
                    {
                        protocolActionFailed(
                            $"Config: {e.Message}",
                            callerRequest,
                            null,
                            null
                        );
                    }
                    // Returns after either branch, so no further handling runs for the frame that
                    // failed.
                    return;
                }
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// [CM092DR] Record download response handlers and node assembly.
        /// </summary>
        protected override void downloadRecordsResponse(byte[]? rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    // Frame count taken from this frame's header. It counts down toward 0 as the
                    // record download goes on.
                    int remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    // A zero total means no frame of this download has been seen yet, so this
                    // frame starts the download and sets the expected count.
                    if (_DownloadRecordsFramesTotal == 0)
                    {
                        V($"K0LibSM.DownloadResponse0[{{Path}}]. Frames expected={{Frames}}", callerRequest.SessionPath, remainingFrames);
                        // A single-record download keeps its record in the request's UserState.
                        // Only the multi-record paths clear MemorySlots before new records are
                        // added.
                        if (callerRequest.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
                        }
                        _DownloadRecordsFramesTotal = remainingFrames;
                    }

                    if (_DownloadRecordsFramesTotal > 0)
                    {
                        // Progress is the share of frames already received. Example: a total of 10
                        // with 4 remaining gives 100 * 6 / 10 = 60.
                        ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remainingFrames) / _DownloadRecordsFramesTotal, LanguageManager.Instance[252, false], LanguageManager.Instance[252, false]);
                    }

                    // Fine Frame
                    if (rawData.Length == CommandConstants.HEADER_LENGTH)
                    {
                        // A frame that is only a header carries no node data and ends the
                        // download. Its completion is routed by session path in the same way as
                        // the final-frame branch.
                        switch (callerRequest.SessionPath)
                        {
                            case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                                downloadSingleRecordCompleted(callerRequest);
                                break;
                            case CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords:
                                downloadAllRecordsForMobileCompleted(callerRequest);
                                break;
                            default:
                                // Any other path starts the averaging pass at the first record,
                                // which ends with the XML export.
                                currAVGRequestIndex = 0;
                                analysisAVGRequest(callerRequest);
                                break;
                        }
                    }
                    // Ultimo Frame
                    else if (remainingFrames == 0)
                    {
                        // The last data frame still holds node bytes, so it is assembled before
                        // the completion step runs.
                        createNode(remainingFrames, rawData, callerRequest);
                        switch (callerRequest.SessionPath)
                        {
                            case CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord:
                                downloadSingleRecordCompleted(callerRequest);
                                break;
                            case CommunicationEnums.e_AnalyzerSessionPath.DownloadAllRecords:
                                downloadAllRecordsForMobileCompleted(callerRequest);
                                break;
                            default:
                                currAVGRequestIndex = 0;
                                analysisAVGRequest(callerRequest);
                                break;
                        }
                    }
                    // Frame supplementare
                    else
                    {
                        // An intermediate frame only adds its half-node to tmpNode. Nothing
                        // completes until the count reaches 0 or a header-only frame arrives.
                        createNode(remainingFrames, rawData, callerRequest);
                    }
                }
                else
                {
                    StatusChanged(ExitCode.ProtocolFailure, callerRequest, callerRequest.SessionPath, new Exception("Null response"));
                }
            }
            catch (Exception e)
            {
                // Capture the raw data to memory before we leave
                SSM_ERR("K0.DownloadRecordResponse", rawData, e, nameof(downloadRecordsResponse));
                // Any exception while handling a frame ends the session with GenericError, after
                // the raw frame has been saved by SSM_ERR.
                StatusChanged(ExitCode.GenericError, callerRequest, callerRequest.SessionPath, e);
            }
        }

        /// <summary>
        /// [CM092DR] Assemble memory nodes from download frames.
        /// Memory node for curve [CM093.i]
        /// </summary>
        /// <param name="remainingFrames"></param>
        /// <param name="rawData"></param>
        private void createNode(int remainingFrames, byte[]? rawData, Request request)
        {
            // A null frame adds nothing and leaves any half-built node in tmpNode unchanged.
            if (rawData == null)
            {
                return;
            }

            // Each frame carries half a node. A first frame opens tmpNode with its first half, and
            // the next frame fills the second half and completes the node.
            byte[] rawDataTmp = new byte[LibSessionManager.NODE_SIZE / 2];
            // Copies the payload after the header. The length is derived from the frame length and
            // must fit into the half-node buffer.
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, rawDataTmp, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);
            // [CM092_U35] If tmpNode do not exist, create a new array (tmpNode) with the length of NODE
            if (tmpNode == null)
            {
                // [CM092_U33] type of command is MEMORY_DATA?
                if (rawDataTmp[0] == (byte)InternalMemoryData.MEMORY_DATA)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(rawDataTmp, tmpNode, rawDataTmp.Length);
                }
                // [CM092_U38] type of command is HEART_DATA?
                else if (rawDataTmp[0] == (byte)InternalMemoryData.HEART_DATA)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(rawDataTmp, tmpNode, rawDataTmp.Length);
                }
                // [CM092_U41] type of command is CALCULATION_DATA?
                else if (rawDataTmp[0] == (byte)InternalMemoryData.CALCULATION_DATA)
                {
                    tmpNode = new byte[LibSessionManager.NODE_SIZE];
                    Array.Copy(rawDataTmp, tmpNode, rawDataTmp.Length);
                }
            }
            else
            {
                try
                {
                    // The type byte saved from the first half decides what the completed node is
                    // parsed into.
                    if (tmpNode[0] == (byte)InternalMemoryData.MEMORY_DATA)
                    {
                        // [CM092_U36] the tmpNode existing is a MEMORY_DATA node?
                        // Copy data after Memory (BufferIndex length 4096 (Bytes))
                        Array.Copy(rawDataTmp, 0, tmpNode, rawDataTmp.Length, rawDataTmp.Length);
                        Record r = new K0Record(tmpNode);
                        request.UserState = r;  // TU52 - attenzione, in caso di download multipli di record, usiamo la selezione del Record da interfaccia solo se arriviamo da download di un singolo record, mentre se siamo in download multiplo il record arriva anche dopo, e sarebbe errato selezionarlo prima di terminare il download contandolo come 1 record
                        // For multi-record downloads the record is appended to MemorySlots right
                        // away. Any samples and calculations that follow attach to the last record
                        // in that list.
                        if (request.SessionPath != CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(r);
                        }
                        // TU52 - END
                    }
                    else if (tmpNode[0] == (byte)InternalMemoryData.HEART_DATA)
                    {
                        // [CM092_U39] the tmpNode existing is a HEART_DATA node?
                        // Copy data after Heart (BufferIndex length 4096 (Bytes))
                        Array.Copy(rawDataTmp, 0, tmpNode, rawDataTmp.Length, rawDataTmp.Length);
                        Sample s = new K0Sample(tmpNode);
                        // A sample belongs to the record that came before it: the UserState record
                        // in single-record mode, otherwise the last record in MemorySlots. With no
                        // record yet, the sample is dropped.
                        if (request.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            (request.UserState as Record).Samples.Add(s);
                        }
                        else if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0)
                        {
                            AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1].Samples.Add(s);
                        }
                    }
                    else if (tmpNode[0] == (byte)InternalMemoryData.CALCULATION_DATA)
                    {
                        // [CM092_U42] the tmpNode existing is a CALCULATION_DATA node?
                        // Copy data after CALCULATION (BufferIndex length 4096 (Bytes))
                        Array.Copy(rawDataTmp, 0, tmpNode!, rawDataTmp.Length, rawDataTmp.Length);
                        K0Calculation c = new K0Calculation(tmpNode);
                        // A calculation is attached to the most recently added sample of the
                        // current record. If there is no such sample, it is discarded.
                        if (request.SessionPath == CommunicationEnums.e_AnalyzerSessionPath.DownloadSingleRecord)
                        {
                            Sample s = (request.UserState as Record).Samples.LastOrDefault() as Sample;
                            if (s != null)
                            {
                                s.Calculation = c;
                            }
                        }
                        else
                        {
                            Sample s = AnalyzerDataProvider.AnalyzerData?.MemorySlots?.LastOrDefault()?.Samples?.LastOrDefault() as Sample;
                            if (s != null)
                            {
                                s.Calculation = c;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parsing errors are only logged with the raw frame. The download goes on with
                    // the next frame.
                    SSM_ERR("Generic", rawData, e, nameof(createNode));  // TU62
                }
                // The node is closed after the second half whether or not parsing succeeded, so
                // the next frame starts a new node.
                tmpNode = null;
            }
        }

        /// <summary>
        /// Walks the records from currAVGRequestIndex. It recurses past records with one sample or
        /// none, and hands off to the XML export once the index passes the last record.
        /// </summary>
        private void analysisAVGRequest(Request callerRequest)
        {
            if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0 && currAVGRequestIndex < AnalyzerDataProvider.AnalyzerData.MemorySlots.Count)
            {
                // Only records with two or more samples get an averaged sample.
                if (AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Count > 1)
                {
                    // The averaged sample is built from a 1024-byte empty image and gets the fixed
                    // number 0xFFFF. Its analysis is computed from the record's existing samples.
                    AVGSample = new K0Sample(new byte[1024]);
                    AVGSample.Number = 0xFFFF;
                    AVGSample.Analysis = K0ReportManager.GetAVGAnalysis(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples);
                    // The averaged analysis is written to the device in two parts: the first 512
                    // bytes here, then the rest.
                    avgSample1Request(callerRequest);
                }
                else
                {
                    currAVGRequestIndex++;
                    analysisAVGRequest(callerRequest);
                }
            }
            else
            {
                sdkAnalysesDownloadCompleted(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
            }
        }

        /// <summary>
        /// Sends part 0, the first 512 bytes of the averaged analysis, for the current record's
        /// number. Its response continues with part 1.
        /// </summary>
        private void avgSample1Request(Request callerRequest)
        {
            if (AVGSample != null)
            {
                byte[] rawData = AVGSample.Analysis.ToRawByte();
                if (rawData != null)
                {
                    // An analysis shorter than 512 bytes cannot fill part 0, so the pass fails for
                    // this record.
                    if (rawData.Length >= 512)
                    {
                        byte[] rawDataOut = new byte[512];
                        Array.Copy(rawData, 0, rawDataOut, 0, 512);

                        // The write uses the Xml session path and the connection's own family and
                        // layer, unlike the fixed analyzer/TCP setting used by the bootstrap
                        // requests.
                        var request = Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 0, rawDataOut).GetWriteCommand(), addon: "", CommunicationEnums.e_AnalyzerSessionPath.Xml).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);

                        request.Action = analysisAVGlResponse;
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
        /// Continues with the second write while an averaged sample is pending. Otherwise it moves
        /// on to the next record.
        /// </summary>
        private void analysisAVGlResponse(byte[]? rawData, Request callerRequest)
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
        /// Sends part 1, every analysis byte after the first 512, for the same record. The device's
        /// answer arrives in analysisAVG2Response.
        /// </summary>
        private void avgSample2Request(Request callerRequest)
        {
            byte[] rawData = AVGSample.Analysis.ToRawByte();
            if (rawData != null)
            {
                if (rawData.Length >= 512)
                {
                    // The size of part 1 is the analysis length minus 512. Example: a 1024-byte
                    // analysis gives a 512-byte second part.
                    byte[] rawDataOut = new byte[rawData.Length - 512];
                    Array.Copy(rawData, 512, rawDataOut, 0, rawData.Length - 512);

                    var request = Request.New(new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 1, rawDataOut).GetWriteCommand(), addon: "", CommunicationEnums.e_AnalyzerSessionPath.Xml).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);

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
        /// Receives the device's calculation for the averaged sample, possibly over two frames,
        /// then adds the sample to the record and moves to the next record.
        /// </summary>
        private void analysisAVG2Response(byte[]? rawData, Request callerRequest)
        {
            // When the frame, the record list, the pending sample or the record's samples are
            // missing, this record is skipped and the pass goes on.
            if (rawData != null && AnalyzerDataProvider.AnalyzerData.MemorySlots != null && AVGSample != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null)
            {
                int remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                int ThisDataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                // The data length must be between the header size and 1024, and the frame must
                // actually hold that many bytes after its header.
                if (ThisDataLength >= CommandConstants.HEADER_LENGTH && ThisDataLength <= 1024 && rawData.Length >= CommandConstants.HEADER_LENGTH + ThisDataLength)
                {
                    if (remainingFrames == 0)
                    {
                        // With no earlier part in tmpNode, the sample is added without a
                        // calculation.
                        if (tmpNode != null)
                        {
                            // The final part must fit in tmpNode after the first part, which takes
                            // avgFirstPartLength bytes.
                            if (tmpNode.Length - avgFirstPartLength < ThisDataLength)
                            {
                                tmpNode = null;
                                protocolActionFailed("Insufficent length", callerRequest, null, null);
                                return;
                            }
                            // The final part goes after the first part, so the two frames together
                            // rebuild one calculation image.
                            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, avgFirstPartLength, ThisDataLength);
                            Calculation? calc = new K0Calculation(tmpNode);
                            AVGSample.Calculation = calc;
                        }
                        AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Add(AVGSample);
                        currAVGRequestIndex++;
                        analysisAVGRequest(callerRequest);
                        // tmpNode is shared with record-node assembly and is cleared once this
                        // calculation is done.
                        tmpNode = null;
                    }
                    else
                    {
                        // A non-final frame starts a new 1024-byte calculation image. Its length
                        // is remembered as the offset for the final part.
                        tmpNode = new byte[1024];
                        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, 0, ThisDataLength);
                        avgFirstPartLength = ThisDataLength;
                    }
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
        /// [Export report] Exports the downloaded records as XML.
        /// </summary>
        private void sdkAnalysesDownloadCompleted(int recordsFound, Request callerRequest)
        {
            try
            {
                // Zero records ends the session with NoAnalysisFound instead of writing an empty
                // export.
                if (recordsFound <= 0)
                {
                    StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath);
                    return;
                }

                // Exports all downloaded records together with the analyzer data. checkFile then
                // reports the outcome for the resulting file.
                var fileFunction = K0SdkConsoleXmlSaver.ExportRecordToXML(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                checkFile(fileFunction, callerRequest);
            }
            catch (Exception e)
            {
                StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, e);
            }
        }

        /// <summary>
        /// [Snap] Requests snap data from the device.
        /// </summary>
        protected override void DownloadSnap(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // The snap data spans several frames. snapResponse puts them back together in the
            // shared buffer.
            var request = Request.New(CommandConstants.SNAP, addon: "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.VCOM_LAYER_TCP);
            request.Action = snapResponse;
            request.ActionFail = protocolActionFailed;

            // The buffer is sized to the full snap structure, and the fill offset is reset before
            // the request is queued.
            buffer = new byte[2635];
            lastCopiedBytes = 0;
            AddRequest(request, true);
        }

        /// <summary>
        /// [Snap] Processes snap response frames.
        /// </summary>
        private void snapResponse(byte[]? rawData, Request callerRequest)
        {
            try
            {
                if (rawData != null)
                {
                    // A non-zero count means more frames follow. Their data is appended at
                    // lastCopiedBytes until the final frame arrives.
                    UInt16 remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                    int index = CommandConstants.HEADER_LENGTH;
                    if (remainingFrames == 0)
                    {
                        // The final frame must hold at least the bytes still missing from the snap
                        // buffer. Any bytes after them are ignored.
                        if (rawData.Length >= index + (buffer.Length - lastCopiedBytes))
                        {
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                            K0DataOutput output = new K0DataOutput(buffer);
                            // Xml exports the snap directly. Snap turns it into a memory record
                            // and builds report data. Other paths parse the output but take no
                            // further action here.
                            switch (callerRequest.SessionPath)
                            {
                                case CommunicationEnums.e_AnalyzerSessionPath.Xml:
                                    // Export as XML
                                    var fileFunction = K0SdkConsoleXmlSaver.ExportSampleToXML(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, output);

                                    checkFile(fileFunction, callerRequest);
                                    break;

                                case CommunicationEnums.e_AnalyzerSessionPath.Snap:
                                    // From the current snap and fuel/ansa, generate a "MemorySlotLib" and generate the full memory report
                                    MemorySlotLib m = _ReportManager.ConvertSnapToMemory(output, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);
                                    output.PrintReportData = _ReportManager.GetReportData(m, AnalyzerDataProvider.AnalyzerData.Configuration6.AnalysisList, AnalyzerDataProvider.AnalyzerData.Model, AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(), AnalyzerDataProvider.AnalyzerData.Sensors, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.FuelCurrent, AnalyzerDataProvider.AnalyzerData.AltitudeUnit, AnalyzerDataProvider.AnalyzerData.Configuration2.Analysis, false, null, null, null, null, false);

                                    // The parsed output with its report data is returned to the
                                    // caller through the request's UserState.
                                    callerRequest.UserState = output;
                                    StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                                    break;
                            }
                        }
                        else
                        {
                            protocolActionFailed("Insufficent length", callerRequest, null, null);
                        }
                        // Resets the fill offset after the final frame, whether it succeeded or
                        // failed, so the next snap starts at the beginning.
                        lastCopiedBytes = 0;
                    }
                    else
                    {
                        int remainingBytes = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                        // An intermediate frame is appended only if its length is non-negative,
                        // present in the frame, and fits in the space left in the buffer.
                        // Otherwise the snap is dropped.
                        if (remainingBytes >= 0 && rawData.Length >= index + remainingBytes && lastCopiedBytes >= 0 && remainingBytes <= buffer.Length - lastCopiedBytes)
                        {
                            Array.Copy(rawData, index, buffer, lastCopiedBytes, remainingBytes);
                            lastCopiedBytes += remainingBytes;
                        }
                        else
                        {
                            lastCopiedBytes = 0;
                            protocolActionFailed("Insufficent length", callerRequest, null, null);
                        }
                    }
                }
                else
                {
                    protocolActionFailed("Null response", callerRequest, null, null);
                }
            }
            catch (Exception e)
            {
                // Any exception during snap handling, including parsing and report building, is
                // reported as ErrorOnExportingFile.
                StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, e);
            }
        }

        /// <summary>
        /// [CM092SNR] serialNumberResponse reads the analyzer identifier.
        /// </summary>
        protected override void serialNumberResponse(byte[]? rawData, Request callerRequest)
        {
            if (_CancelTokenBootstrap.IsCancellationRequested) return;

            if (rawData != null)
            {
                // Records the raw frame under the CONFIG2 tag before the serial block is parsed.
                SSM("CONFIG2", rawData, nameof(serialNumberResponse));
                // [CM092_U122] 1 - Get serial number from resp
                byte[] rawDataSerial = new byte[0x100];
                // Copies one 256-byte block after the header. That block is parsed as
                // Configuration2, where the serial number is kept.
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, rawDataSerial, 0, rawDataSerial.Length);
                AnalyzerDataProvider.AnalyzerData.Configuration2 = new K0Configuration2(rawDataSerial);
                // [CM082_U174] 4 - Done
                StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
            }
            else
            {
                // [CM082_U174] 3 - No response > check if retry or report failure
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// [CM092PEX] PLOW Bootstrap request initialization.
        /// </summary>
        protected override void PlowExtRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            // Starts the diagnostic chain: external reading, then internal reading, then sensor
            // requests starting from sensor 1.
            var request = Request.New(CommandConstants.PLOW_EXT_REQ, addon: "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.VCOM_LAYER_TCP);

            request.Action = plowExtResponse;
            request.ActionFail = protocolActionFailed;

            AddRequest(request, false);
        }

        /// <summary>
        /// [CM092PEX] Handles PLOW_EXT response and continues with the PLOW internal request.
        /// </summary>
        private void plowExtResponse(byte[]? rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // The 8-byte reading is copied only when the frame holds it. A shorter frame
                // leaves the buffer zero-filled, and the chain still goes on.
                buffer = new byte[8];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                {
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                }
                AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(buffer);
                // The internal request follows whatever external value was stored.
                PlowIntRequest(callerRequest.SessionPath);
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }

        /// <summary>
        /// [CM092PIN] Builds and sends the PLOW internal request.
        /// </summary>
        private void PlowIntRequest(CommunicationEnums.e_AnalyzerSessionPath sessionPath)
        {
            var request = Request.New(CommandConstants.PLOW_INT_REQ, addon: "", sessionPath).SetPrivilege(CommunicationEnums.e_CommandPrivilege.OPERATOR, CommunicationEnums.e_DeviceFamily.Analyzer, e_VComLayer.VCOM_LAYER_TCP);

            request.Action = plowIntResponse;
            request.ActionFail = protocolActionFailed;

            AddRequest(request, false);
        }

        /// <summary>
        /// [CM092PIN] Handles PLOW_INT response and continues sensor requests.
        /// </summary>
        private void plowIntResponse(byte[]? rawData, Request callerRequest)
        {
            if (rawData != null && AnalyzerDataProvider.AnalyzerData != null)
            {
                // The same 8-byte rule applies to the internal reading as to the external one.
                buffer = new byte[8];
                if (rawData.Length >= CommandConstants.HEADER_LENGTH + buffer.Length)
                {
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
                }
                AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowInt = new m64(buffer);
                // Sensor requests count from 1. The counter is reset here so sensorRequest starts
                // with the first sensor.
                _CurrSensorRequest1Based = 1;
                sensorRequest(callerRequest.SessionPath);
            }
            else
            {
                protocolActionFailed("Null response", callerRequest, null, null);
            }
        }


        #endregion
    }
}
