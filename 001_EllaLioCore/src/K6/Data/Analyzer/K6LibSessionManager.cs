/*
 * Runs the analyzer side of a session as a chain of queued requests. Each request method builds a
 * Request from a command constant, binds a success callback and protocolActionFailed, and hands it
 * to AddRequest. Each callback parses the payload after HEADER_LENGTH and, depending on the
 * session path, queues the next step or ends with StatusChanged. Multi-frame responses share the
 * fields buffer, lastCopiedBytes and tmpNode between calls, so every download resets them before
 * its first frame. Record downloads fill MemorySlots, and on most paths they then add an averaged
 * sample to each record before exporting XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K6.Report;
using EllaLio.Core.Utils;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using static EllaLio.Core.Communication.CommandConstants;
using static EllaLio.Core.Communication.CommunicationEnums;
using static EllaLio.Core.Communication.Request;
using static EllaLio.Core.LibSessionManager;

namespace EllaLio.Core.K6.Data.Analyzer;

public class K6LibSessionManager : KxSessionManager {
    /// <summary>
    /// Index into MemorySlots of the record whose averaged sample is being built. It is set to 0
    /// before the averaging loop starts and incremented whenever a record is finished or skipped.
    /// </summary>
    private int currAVGRequestIndex;
    /// <summary>
    /// Number of calculation bytes already stored in tmpNode from the non-final frame; the final
    /// frame is appended at this offset.
    /// </summary>
    private int avgFirstPartLength;
    /// <summary>
    /// Averaged sample under construction for the current record. It is added to the record's
    /// Samples only after its calculation has come back from the analyzer.
    /// </summary>
    private Sample AVGSample;
    /// <summary>
    /// Status stays Undefined until a later StatusChanged call sets it.
    /// </summary>
    public K6LibSessionManager(LibCommunicationManager comm) {
        _Comm = comm;
        Status = ExitCode.Undefined;
    }

    #region Request private methods
    protected override void versionRequest(e_AnalyzerSessionPath sessionPath) {

        // A cancelled bootstrap ends the chain quietly: nothing is queued and no failure callback
        // fires.
        if (_CancelTokenBootstrap.IsCancellationRequested) {
            return;
        }

        if (sessionPath == e_AnalyzerSessionPath.SerialNumber) {
            // Progress is reported here only on the serial-number path; the other paths report it
            // later, from the configuration frames.
            ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
        }

        var requestVersion = Request.New(CommandConstants.VERSION, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.L7);
        requestVersion.Action = versionResponse;
        requestVersion.ActionFail = protocolActionFailed;
        AddRequest(requestVersion);
    }

    /// <summary>
    /// Parses 140 bytes after the header into K6VComVersionDataT. If validation passes, it stores
    /// the version data, creates the report manager and picks the next request by path. Otherwise
    /// the validation result decides the exit code. A null response or missing AnalyzerData goes to
    /// protocolActionFailed.
    /// </summary>
    private void versionResponse(byte[] rawData, Request callerRequest) {
        if (_CancelTokenBootstrap.IsCancellationRequested) {
            return;
        }
        if (rawData != null && AnalyzerDataProvider.AnalyzerData != null) {
            // The data length declared by the frame must cover the 140 bytes copied below. A
            // shorter payload ends the session with DataStructsVersionError and is not parsed.
            if (rawData.GetDataLength(_Comm.Family, _Comm.Layer) >= 140) {
                var buffer = new byte[140];
                var dataIndex = CommandConstants.HEADER_LENGTH;
                Array.Copy(rawData, dataIndex, buffer, 0, 140);

                var tmpVersionData = new K6VComVersionDataT(buffer);
                var tmpValidation = tmpVersionData.Validation;
                if (tmpValidation == e_VersionDataValidation.OK) {
                    AnalyzerDataProvider.AnalyzerData.VComVersionDataT = tmpVersionData;
                    // The report manager is built from the dealer of the validated version data;
                    // snapResponse later relies on it for the Snap path.
                    _ReportManager = new K6ReportManager(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer);
                    // The next step depends on the path: Xml goes to remote lock, Bootstrap to
                    // pump off and SerialNumber to the serial-number request. Any other path is
                    // reported as a failure.
                    switch (callerRequest.SessionPath) {

                        case e_AnalyzerSessionPath.Xml:
                            remoteLockRequest(callerRequest.SessionPath); //1
                            break;

                        case e_AnalyzerSessionPath.Bootstrap:
                            PumpOffRequest(callerRequest.SessionPath); //1
                            break;

                        case e_AnalyzerSessionPath.SerialNumber:
                            serialNumberRequest(callerRequest.SessionPath); //1
                            break;

                        default:
                            protocolActionFailed($"Unsupported mode={callerRequest.SessionPath}", callerRequest);
                            break;
                    }
                } else {
                    // DATA and ERROR share one exit code; a validation value not listed here maps
                    // to GenericError.
                    switch (tmpValidation) {
                        case e_VersionDataValidation.DATA:
                        case e_VersionDataValidation.ERROR:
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
            } else {
                StatusChanged(ExitCode.DataStructsVersionError, callerRequest, callerRequest.SessionPath);
            }
        } else {
            protocolActionFailed("Null response", callerRequest);
        }
    }

    /// <summary>
    /// Clearing lastCopiedBytes and allocating a fresh 256-byte buffer lets the first configuration
    /// frame start with no leftover bytes from an earlier attempt.
    /// </summary>
    protected override void configurationRequest(e_AnalyzerSessionPath sessionPath) {

        if (_CancelTokenBootstrap.IsCancellationRequested) {
            return;
        }

        var configRequest = Request.New(CommandConstants.CONFIG_ALL_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.L7);
        configRequest.Action = configurationResponse;
        configRequest.ActionFail = protocolActionFailed;

        lastCopiedBytes = 0;
        buffer = new byte[256];

        AddRequest(configRequest);
    }

    /// <summary>
    /// Configuration arrives in four frames with remaining counts 3, 2, 1 and 0. Each frame is cut
    /// into 256-byte blocks, and the bytes after the last whole block stay in buffer with their
    /// count in lastCopiedBytes. The next frame first tops that block up to 256 bytes. For example,
    /// a count-3 frame of 600 data bytes fills Configuration0 and Configuration1 and carries 88
    /// bytes. The count-2 frame then copies 168 bytes to finish the block that becomes
    /// Configuration2.
    /// </summary>
    private void configurationResponse(byte[] rawData, Request callerRequest) {
        if (_CancelTokenBootstrap.IsCancellationRequested) {
            return;
        }

        if (rawData != null) {
            // The value -1 lets the catch block tell whether the exception came before the
            // remaining count could be read.
            int remainingFrames = -1;
            try {
                remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
                var contextIndex = CommandConstants.HEADER_LENGTH;
                var dataLength = 0;
                if (remainingFrames == 0) {
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 60, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
                    dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                    // Completes the block carried over from the count-1 frame. This is the only
                    // frame that neither stores a tail nor changes lastCopiedBytes.
                    Array.Copy(rawData, contextIndex, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                    dataLength -= (buffer.Length - lastCopiedBytes);
                    AnalyzerDataProvider.AnalyzerData.Configuration6 = new K6Configuration6(buffer);
                    contextIndex += (256 - lastCopiedBytes);

                    buffer = new byte[256];
                    Array.Copy(rawData, contextIndex, buffer, 0, buffer.Length);
                    dataLength -= buffer.Length;
                    AnalyzerDataProvider.AnalyzerData.Configuration7 = new Configuration7(buffer);
                    // All configuration blocks have been parsed, so the shared buffer is emptied
                    // before the next request is queued.
                    Array.Resize(ref buffer, 0);

                    // With a snapshot pending or outside the Fuels path the current fuel is read
                    // next; only the Fuels path downloads the fuel list instead.
                    if (_Snap) {
                        CurrentFuelRequest(callerRequest.SessionPath); //2
                    } else if (callerRequest.SessionPath == e_AnalyzerSessionPath.Fuels) {
                        DownloadFuels(callerRequest.SessionPath);
                    } else {
                        CurrentFuelRequest(callerRequest.SessionPath); //2
                    }
                } else if (remainingFrames == 1) {
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 50, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
                    dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                    Array.Copy(rawData, contextIndex, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                    dataLength -= (buffer.Length - lastCopiedBytes);
                    AnalyzerDataProvider.AnalyzerData.Configuration4 = new K6Configuration4(buffer);
                    contextIndex += (256 - lastCopiedBytes);

                    buffer = new byte[256];
                    Array.Copy(rawData, contextIndex, buffer, 0, buffer.Length);
                    dataLength -= buffer.Length;
                    AnalyzerDataProvider.AnalyzerData.Configuration5 = new K6Configuration5(buffer);
                    contextIndex += 256;

                    buffer = new byte[256];
                    lastCopiedBytes = dataLength;
                    Array.Copy(rawData, contextIndex, buffer, 0, dataLength);
                } else if (remainingFrames == 2) {
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 40, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
                    dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                    Array.Copy(rawData, contextIndex, buffer, lastCopiedBytes, buffer.Length - lastCopiedBytes);
                    dataLength -= (buffer.Length - lastCopiedBytes);
                    AnalyzerDataProvider.AnalyzerData.Configuration2 = new K6Configuration2(buffer);
                    contextIndex += (256 - lastCopiedBytes);

                    buffer = new byte[256];
                    // This 256-byte block is copied only to move contextIndex forward; it is not
                    // assigned to any configuration property.
                    Array.Copy(rawData, contextIndex, buffer, 0, buffer.Length);
                    dataLength -= buffer.Length;
                    contextIndex += 256;

                    buffer = new byte[256];
                    // Whatever is left after the whole blocks becomes the start of the next
                    // frame's first block.
                    lastCopiedBytes = dataLength;
                    Array.Copy(rawData, contextIndex, buffer, 0, dataLength);
                } else if (remainingFrames == 3) {
                    ProgressUpdater?.Invoke(e_ProgressType.Bootstrap, 30, LanguageManager.Instance[3115], LanguageManager.Instance[3115]);
                    dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                    Array.Copy(rawData, contextIndex, buffer, 0, buffer.Length);
                    dataLength -= buffer.Length;
                    AnalyzerDataProvider.AnalyzerData.Configuration0 = new K6Configuration0(buffer);
                    contextIndex += 256;

                    buffer = new byte[256];
                    Array.Copy(rawData, contextIndex, buffer, 0, buffer.Length);
                    dataLength -= buffer.Length;
                    AnalyzerDataProvider.AnalyzerData.Configuration1 = new Configuration1(buffer);
                    contextIndex += 256;

                    buffer = new byte[256];
                    lastCopiedBytes = dataLength;
                    Array.Copy(rawData, contextIndex, buffer, 0, dataLength);
                } else {
                    // Any other count, for example 4, fails the session because the block layout
                    // above covers counts 0 to 3 only.
                    protocolActionFailed("Wrong remaining frames", callerRequest);
                }
            } catch (Exception ex) {
                // If the count was never read (-1) or the error came on the last frame, the whole
                // configuration download is requested again. configurationRequest resets buffer
                // and lastCopiedBytes for that retry. An error on an earlier frame fails the
                // session.
                if (remainingFrames <= 0) {
                    configurationRequest(callerRequest.SessionPath); //1
                } else {
                    protocolActionFailed($"Config: {ex.Message}", callerRequest);
                }
            }
        } else {
            protocolActionFailed("Null response", callerRequest);
        }
    }

    /// <summary>
    /// Receives one record-download frame at a time and passes each payload to createNode. When the
    /// last frame arrives, or a frame holds only a header, it finishes the single-record or
    /// all-records path, or starts averaging on any other path.
    /// </summary>
    protected override void downloadRecordsResponse(byte[] rawData, Request callerRequest) {
        if (rawData != null) {
            var remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            _ = CommandConstants.HEADER_LENGTH;

            // A zero total marks the first frame. Its remaining count becomes the total for
            // progress, and MemorySlots is cleared unless a single record is being fetched.
            if (_DownloadRecordsFramesTotal == 0) {
                if (callerRequest.SessionPath != e_AnalyzerSessionPath.DownloadSingleRecord) {
                    AnalyzerDataProvider.AnalyzerData.MemorySlots.Clear();
                }
                _DownloadRecordsFramesTotal = remainingFrames;
            }

            if (_DownloadRecordsFramesTotal > 0) {
                // Progress is the share of frames received. For example, with a total of 40 and 30
                // frames remaining, 100*10/40 gives 25.
                ProgressUpdater?.Invoke(e_ProgressType.MemoriesDownloadAll, 100 * (_DownloadRecordsFramesTotal - remainingFrames) / _DownloadRecordsFramesTotal, LanguageManager.Instance[252], LanguageManager.Instance[252]);
            }

            // A header-only frame carries no node, so it finishes the download the same way the
            // last frame does, without calling createNode.
            if (rawData.Length == CommandConstants.HEADER_LENGTH) {
                if (callerRequest.SessionPath == e_AnalyzerSessionPath.DownloadSingleRecord) {
                    downloadSingleRecordCompleted(callerRequest);
                } else if (callerRequest.SessionPath == e_AnalyzerSessionPath.DownloadAllRecords) {
                    downloadAllRecordsForMobileCompleted(callerRequest);
                } else {
                    // Averaging always restarts from the first record.
                    currAVGRequestIndex = 0;
                    analysisAVGRequest(callerRequest);
                }
            } else {
                if (remainingFrames == 0) {
                    createNode(remainingFrames, rawData, callerRequest);
                    if (callerRequest.SessionPath == e_AnalyzerSessionPath.DownloadSingleRecord) {
                        downloadSingleRecordCompleted(callerRequest);
                    } else if (callerRequest.SessionPath == e_AnalyzerSessionPath.DownloadAllRecords) {
                        downloadAllRecordsForMobileCompleted(callerRequest);
                    } else {
                        currAVGRequestIndex = 0;
                        analysisAVGRequest(callerRequest);
                    }
                } else {
                    // Frames that are not the last only feed createNode; the next frame brings the
                    // next callback.
                    createNode(remainingFrames, rawData, callerRequest);
                }
            }
        } else {
            protocolActionFailed("Null reponse", callerRequest);
        }
    }

    /// <summary>
    /// Each node spans two frames. The first frame's leading byte gives the type (0 record, 1
    /// sample, 2 calculation), and its data goes into the first half of a new NODE_SIZE tmpNode.
    /// The second frame fills the second half, and the node is parsed and attached. If the first
    /// frame's type byte is anything else, tmpNode stays null, so the next frame is again treated
    /// as a first frame.
    /// </summary>
    private void createNode(int remainingFrames, byte[] rawData, Request request) {
        if (rawData == null) {
            return;
        }

        var buffer = new byte[NODE_SIZE / 2];
        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, rawData.Length - CommandConstants.DOWNLOAD_RECORDS_DATA_INDEX);

        if (tmpNode == null) { //create the first frame
            if (buffer[0] == 0) { //record
                tmpNode = new byte[NODE_SIZE];
                Array.Copy(buffer, tmpNode, buffer.Length);
            } else if (buffer[0] == 1) { //sample
                tmpNode = new byte[NODE_SIZE];
                Array.Copy(buffer, tmpNode, buffer.Length);
            } else if (buffer[0] == 2) { //calculation
                tmpNode = new byte[NODE_SIZE];
                Array.Copy(buffer, tmpNode, buffer.Length);
            }
        } else { //update the segmented details
            try {
                if (tmpNode[0] == 0) {
                    Array.Copy(buffer, 0, tmpNode, buffer.Length, buffer.Length);
                    var record = new K6Record(tmpNode);
                    // The record is kept in UserState so that, on the single-record path, the
                    // samples and calculations that follow can attach to it without using
                    // MemorySlots.
                    request.UserState = record;
                    if (request.SessionPath != e_AnalyzerSessionPath.DownloadSingleRecord) {
                        AnalyzerDataProvider.AnalyzerData.MemorySlots.Add(record);
                    }
                } else if (tmpNode[0] == 1) {
                    Array.Copy(buffer, 0, tmpNode, buffer.Length, buffer.Length);
                    var sample = new K6Sample(tmpNode);
                    if (request.SessionPath == e_AnalyzerSessionPath.DownloadSingleRecord) {
                        (request.UserState as Record).Samples.Add(sample);
                    } else {
                        // A sample that arrives before any record has been stored is parsed but
                        // not kept.
                        if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0) {
                            AnalyzerDataProvider.AnalyzerData.MemorySlots[AnalyzerDataProvider.AnalyzerData.MemorySlots.Count - 1].Samples.Add(sample);
                        }
                    }
                } else if (tmpNode[0] == 2) { //2
                    Array.Copy(buffer, 0, tmpNode, buffer.Length, buffer.Length);
                    var calculation = new K6Calculation(tmpNode);
                    if (request.SessionPath == e_AnalyzerSessionPath.DownloadSingleRecord) {
                        var sample = (request.UserState as Record).Samples.LastOrDefault() as Sample;
                        if (sample != null) {
                            sample.Calculation = calculation;
                        }
                    } else {
                        // A calculation attaches to the last sample of the last record; if either
                        // is missing, it is not kept.
                        var lastSample = AnalyzerDataProvider.AnalyzerData?.MemorySlots.LastOrDefault()?.Samples.LastOrDefault() as Sample;
                        if (lastSample != null) {
                            lastSample.Calculation = calculation;
                        }
                    }
                }
            } catch (Exception ex) {
                // Parse errors are logged with the raw frame, and tmpNode is still cleared below,
                // so the next frame starts a new node.
                SSM_ERR("Generic", rawData, ex, "createNode");
            }
            tmpNode = null;
        }
    }

    /// <summary>
    /// Walks MemorySlots from currAVGRequestIndex and skips, by recursion, any record with null
    /// Samples or fewer than two samples. For the first eligible record it builds AVGSample: a
    /// zeroed 1024-byte K6Sample numbered 0xFFFF with the analysis averaged by GetAVGAnalysis. It
    /// then starts the two-part write. Once the index passes the end, or the list is empty, the
    /// export step runs.
    /// </summary>
    private void analysisAVGRequest(Request callerRequest) {
        if (AnalyzerDataProvider.AnalyzerData.MemorySlots.Count > 0 && currAVGRequestIndex < AnalyzerDataProvider.AnalyzerData.MemorySlots.Count) {
            if (AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Count > 1) {
                AVGSample = new K6Sample(new byte[1024]);
                AVGSample.Number = 0xFFFF;
                AVGSample.Analysis = K6ReportManager.GetAVGAnalysis(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples);
                avgSample1Request(callerRequest);//3
            } else {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
        } else {
            // recordsFound is the number of memory slots, not the number of averaged samples
            // added.
            sdkAnalysesDownloadCompleted(AnalyzerDataProvider.AnalyzerData.MemorySlots.Count, callerRequest);
        }
    }

    /// <summary>
    /// Sends the first 512 bytes of the averaged analysis as part 0 of a calculation operation for
    /// the record's Number. For example, a 700-byte raw analysis is split into 512 bytes here and
    /// 188 bytes in part 1. A raw form shorter than 512 bytes fails the session instead of being
    /// sent.
    /// </summary>
    private void avgSample1Request(Request callerRequest) {
        if (AVGSample != null) {
            var buffer = AVGSample.Analysis.ToRawByte();
            if (buffer != null) {
                if (buffer.Length >= 512) {
                    var subBuffer = new byte[512];
                    Array.Copy(buffer, 0, subBuffer, 0, 512);
                    var operation = new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 0, subBuffer); //4.1
                    var writeRequest = Request.New(operation.GetWriteCommand(), "", e_AnalyzerSessionPath.Xml).SetPrivilege(e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
                    writeRequest.Action = analysisAVGlResponse;  //4.1
                    writeRequest.ActionFail = protocolActionFailed;
                    AddRequest(writeRequest);
                } else {
                    protocolActionFailed("Insufficent length", callerRequest);
                }
            } else {
                protocolActionFailed("Null data", callerRequest);
            }
        } else {
            currAVGRequestIndex++;
            analysisAVGRequest(callerRequest);
        }
    }

    /// <summary>
    /// The reply to the part-0 write is not inspected; the part-1 write follows as long as
    /// AVGSample exists.
    /// </summary>
    private void analysisAVGlResponse(byte[] rawData, Request callerRequest) {
        if (AVGSample != null) {
            avgSample2Request(callerRequest);//4.2
        } else {
            currAVGRequestIndex++;
            analysisAVGRequest(callerRequest);
        }
    }

    /// <summary>
    /// Sends the raw analysis bytes after the first 512 as part 1. When the raw form is exactly 512
    /// bytes, this part is empty. If the raw form is null, the record is skipped and the walk moves
    /// to the next record.
    /// </summary>
    private void avgSample2Request(Request callerRequest) {

        var buffer = AVGSample.Analysis.ToRawByte();
        if (buffer != null) {
                if (buffer.Length >= 512) {
                    var subBuffer = new byte[buffer.Length - 512];
                    Array.Copy(buffer, 512, subBuffer, 0, buffer.Length - 512);
                    var operation = new GetCalculationOperation(AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Number, 1, subBuffer);
                    var writeRequest = Request.New(operation.GetWriteCommand(), "", e_AnalyzerSessionPath.Xml).SetPrivilege(e_CommandPrivilege.OPERATOR, _Comm.Family, _Comm.Layer);
                    writeRequest.Action = analysisAVG2Response;
                    writeRequest.ActionFail = protocolActionFailed;
                    AddRequest(writeRequest);
                } else {
                    protocolActionFailed("Insufficent length", callerRequest);
                }
            } else {
                currAVGRequestIndex++;
                analysisAVGRequest(callerRequest);
            }
    }

    /// <summary>
    /// The part-1 reply returns the calculation in one or two frames. A non-final frame goes into a
    /// fresh 1024-byte tmpNode, and its length is kept in avgFirstPartLength. The final frame is
    /// appended at that offset and parsed into K6Calculation. For example, a 600-byte first frame
    /// leaves room for at most 424 bytes in the final frame. If the final frame arrives with no
    /// stored first part, the sample is added without a calculation.
    /// </summary>
    private void analysisAVG2Response(byte[] rawData, Request callerRequest) {
        if (rawData != null && AnalyzerDataProvider.AnalyzerData.MemorySlots != null && AVGSample != null && AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples != null) {
            var remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            var dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
            // A declared data length shorter than HEADER_LENGTH fails the session rather than
            // being copied.
            if (dataLength >= CommandConstants.HEADER_LENGTH) {
                if (remainingFrames == 0) {
                    if (tmpNode != null) {
                        // The final part must fit both the space left in tmpNode and the bytes
                        // actually received; otherwise the partial node is dropped and the session
                        // fails.
                        if (dataLength > tmpNode.Length - avgFirstPartLength || dataLength > rawData.Length - CommandConstants.HEADER_LENGTH) {
                            tmpNode = null;
                            protocolActionFailed($"Insufficente length", callerRequest);
                            return;
                        }
                        Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, avgFirstPartLength, dataLength);
                        var calculation = new K6Calculation(tmpNode);
                        AVGSample.Calculation = calculation;
                    }
                    AnalyzerDataProvider.AnalyzerData.MemorySlots[currAVGRequestIndex].Samples.Add(AVGSample);
                    currAVGRequestIndex++;
                    analysisAVGRequest(callerRequest);
                    // tmpNode is cleared after the recursive call; the methods reached from
                    // analysisAVGRequest do not read it.
                    tmpNode = null;
                } else {
                    tmpNode = new byte[1024];
                    if (dataLength > tmpNode.Length || dataLength > rawData.Length - CommandConstants.HEADER_LENGTH) {
                        tmpNode = null;
                        protocolActionFailed($"Insufficente length", callerRequest);
                        return;
                    }
                    Array.Copy(rawData, CommandConstants.HEADER_LENGTH, tmpNode, 0, dataLength);
                    avgFirstPartLength = dataLength;
                }
            } else {
                protocolActionFailed($"Insufficente length", callerRequest);
            }
        } else {
            // If the response or any needed state is missing, the current record is skipped rather
            // than failing the whole export.
            currAVGRequestIndex++;
            analysisAVGRequest(callerRequest);
        }
    }

    /// <summary>
    /// Exports AnalyzerData and all memory slots to XML and passes the result to checkFile. When
    /// there are no records it reports NoAnalysisFound, and any exception during export is reported
    /// as ErrorOnExportingFile.
    /// </summary>
    private void sdkAnalysesDownloadCompleted(int recordsFound, Request callerRequest) {
        try {
            if (recordsFound > 0) {
                var fileSaver = K6SdkConsoleXmlSaver.ExportRecordToXML(AnalyzerDataProvider.AnalyzerData, AnalyzerDataProvider.AnalyzerData.MemorySlots);
                checkFile(fileSaver, callerRequest);
            } else {
                StatusChanged(ExitCode.NoAnalysisFound, callerRequest, callerRequest.SessionPath);
            }
        } catch (Exception ex) {
            StatusChanged(ExitCode.ErrorOnExportingFile, callerRequest, callerRequest.SessionPath, ex);
        }
    }

    protected override void DownloadSnap(e_AnalyzerSessionPath sessionPath) {
        var request = Request.New(CommandConstants.SNAP, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.L7);
        request.Action = snapResponse;
        request.ActionFail = protocolActionFailed;

        // Snapshot frames are gathered into a fixed 2826-byte buffer; lastCopiedBytes starts at 0
        // so the first frame is written at the beginning.
        buffer = new byte[2826];
        lastCopiedBytes = 0;
        AddRequest(request, true);
    }

    /// <summary>
    /// A frame that is not the last appends its declared data length at lastCopiedBytes. The final
    /// frame copies whatever payload is left, capped at the free space, then parses the whole
    /// buffer as K6DataOutput. For example, after 2400 bytes have arrived, the final frame copies
    /// at most 426 bytes.
    /// </summary>
    private void snapResponse(byte[] rawData, Request callerRequest) {
        if (rawData != null) {
            ushort remainingFrames = rawData.GetRemainingFrames(_Comm.Family, _Comm.Layer);
            var contextIndex = CommandConstants.HEADER_LENGTH;

            if (remainingFrames == 0) {
                // The final frame is accepted if its payload reaches at least the last 218 bytes
                // of the buffer. With 2400 bytes already stored, it needs 2826-218-2400 = 208
                // bytes. When that holds, the last 218 bytes are zeroed first, so a shorter
                // payload leaves zeros there instead of old data.
                if (rawData.Length - contextIndex >= (buffer.Length - lastCopiedBytes) || rawData.Length - contextIndex >= (buffer.Length - 218 - lastCopiedBytes)) {
                    if (rawData.Length - contextIndex >= (buffer.Length - 218 - lastCopiedBytes)) {
                        Array.Fill<byte>(buffer, 0, buffer.Length - 218, 218);
                    }
                    Array.Copy(rawData, contextIndex, buffer, lastCopiedBytes, Math.Min(buffer.Length - lastCopiedBytes, rawData.Length - contextIndex));

                    K6DataOutput tmpDataOutput = new K6DataOutput(buffer);

                    // The Xml path saves the snapshot as an XML sample file. The Snap path turns
                    // it into a memory slot dated now, attaches the report data and returns it
                    // through UserState with Success. Other paths report nothing further.
                    switch (callerRequest.SessionPath) {
                        case e_AnalyzerSessionPath.Xml:
                            var fileSaver = K6SdkConsoleXmlSaver.ExportSampleToXML(AnalyzerDataProvider.AnalyzerData.VComVersionDataT.Dealer, tmpDataOutput);
                            checkFile(fileSaver, callerRequest);
                            break;

                        case e_AnalyzerSessionPath.Snap:
                            MemorySlotLib tmpMemory = _ReportManager.ConvertSnapToMemory(tmpDataOutput, DateTime.Now, null, AnalyzerDataProvider.AnalyzerData);
                            tmpDataOutput.PrintReportData = _ReportManager.GetReportData(tmpMemory, AnalyzerDataProvider.AnalyzerData.AnalysesListAll, AnalyzerDataProvider.AnalyzerData.Model, AnalyzerDataProvider.AnalyzerData.SerialNumber.ToString(), AnalyzerDataProvider.AnalyzerData.Sensors, AnalyzerDataProvider.AnalyzerData.Configuration5, AnalyzerDataProvider.AnalyzerData.FuelCurrent, AnalyzerDataProvider.AnalyzerData.AltitudeUnit, AnalyzerDataProvider.AnalyzerData.Configuration2.Analysis, false, null, null, null, null, false);
                            callerRequest.UserState = tmpDataOutput;
                            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
                            break;
                    }
                } else {
                    protocolActionFailed($"Insufficent length", callerRequest);
                }
                // Cleared after every final frame, parsed or not, so a later snapshot starts at
                // offset 0.
                lastCopiedBytes = 0;
            } else {
                var dataLength = rawData.GetDataLength(_Comm.Family, _Comm.Layer);
                // The copy happens only if the declared length fits both the free space in buffer
                // and the bytes actually received; otherwise the partial snapshot is dropped and
                // the session fails.
                if (dataLength <= buffer.Length - lastCopiedBytes && dataLength <= rawData.Length - contextIndex) {
                    Array.Copy(rawData, contextIndex, buffer, lastCopiedBytes, dataLength);
                    lastCopiedBytes += dataLength;
                } else {
                    lastCopiedBytes = 0;
                    protocolActionFailed($"Insufficent length", callerRequest);
                }
            }
        } else {
            protocolActionFailed($"Null reponse", callerRequest);
        }
    }

    /// <summary>
    /// Logs the raw reply and parses 256 bytes after the header as Configuration2. The
    /// serial-number path then ends with Success.
    /// </summary>
    protected override void serialNumberResponse(byte[] rawData, Request callerRequest) {
        if (_CancelTokenBootstrap.IsCancellationRequested) {
            return;
        }

        if (rawData != null) {
            SSM("CONFIG2", rawData);

            var buffer = new byte[256];
            Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
            AnalyzerDataProvider.AnalyzerData.Configuration2 = new K6Configuration2(buffer);

            StatusChanged(ExitCode.Success, callerRequest, callerRequest.SessionPath);
        } else {
            protocolActionFailed("Null response", callerRequest);
        }
    }

    protected override void PlowExtRequest(e_AnalyzerSessionPath sessionPath) {
        var tmpRequest = Request.New(CommandConstants.PLOW_EXT_REQ, "", sessionPath).SetPrivilege(e_CommandPrivilege.OPERATOR, e_DeviceFamily.Analyzer, e_VComLayer.L7);
        tmpRequest.Action = plowExtResponse;
        tmpRequest.ActionFail = protocolActionFailed;
        AddRequest(tmpRequest);
    }

    /// <summary>
    /// If rawData is shorter than 8 bytes, buffer stays zero-filled and PlowExt is built from those
    /// zeros. The chain then goes on to the sensor requests, starting at 1-based sensor number 1.
    /// </summary>
    private void plowExtResponse(byte[] rawData, Request callerRequest) {

        if (rawData != null && AnalyzerDataProvider.AnalyzerData != null) {
            buffer = new byte[8];
            if (rawData.Length >= buffer.Length) {
                Array.Copy(rawData, CommandConstants.HEADER_LENGTH, buffer, 0, buffer.Length);
            }

            AnalyzerDataProvider.AnalyzerData.Diagnostic.PlowExt = new m64(buffer);

            _CurrSensorRequest1Based = 1;
            sensorRequest(callerRequest.SessionPath);
        } else {
            protocolActionFailed("Null response", callerRequest);
        }
    }
    #endregion
}
