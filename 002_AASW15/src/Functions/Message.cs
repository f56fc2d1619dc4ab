/*
 * Defines the message objects that components pass around: each carries the sender plus a small
 * payload such as a snapshot, a progress percentage, error details, download results or a status
 * value. Most derive from BaseMessage and hand the sender to its constructor, and their values are
 * mostly fixed in constructors. The progress messages clamp their percentage to 0–100, and
 * MessageErrors can turn its level and text into an AlertMessage with LanguageManager titles and
 * button labels.
 */
using EllaLio.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using EllaLio.Core.Utils;
using AASW15.Functions;
using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang.Core;
using MITEVEX.VCom;
using System;
using System.Collections.Generic;

namespace AASW15.Functions
{
    public sealed class MessageAnalysisRecover : BaseMessage
    {
        public MessageAnalysisRecover(object sender) :
            base(sender)
        { }

        public override string ToString()
        {
            // Returns a fixed name with no state in it.
            return $"MessageAnalysisRecover";
        }
    }

    public sealed class MessageAutoZeroing : BaseMessage
    {
        public DataOutput Snap { get; private set; }

        public long AZelapsedSec { get; internal set; }

        public bool AZFailed { get; set; }

        /// <summary>
        /// Success path: stores the snapshot and elapsed seconds and leaves AZFailed false.
        /// </summary>
        public MessageAutoZeroing(object sender, DataOutput snap, long azElapsedSec) : base(sender)
        {
            Snap = snap;
            AZelapsedSec = azElapsedSec;
        }

        /// <summary>
        /// Failure path: Snap stays null and AZelapsedSec stays 0, so receivers should check
        /// AZFailed before reading them.
        /// </summary>
        public MessageAutoZeroing(object sender, bool failed)
            : base(sender)
        {
            AZFailed = failed;
        }
    }

    /// <summary>
    /// Primary-constructor parameters are copied into the private field and the Analyzer property.
    /// </summary>
    public sealed class MessageDevicePairedChanged(object sender, Device analyzer)
    {
        private object _sender = sender;

        public Device Analyzer { get; private set; } = analyzer;
    }

    public sealed class MessageErrors : BaseMessage
    {
        public enum e_ErrorStage
        {
            BluetoothPairedAndroid,
            BootstrapFailed,
            FirmwareIncompatible,
            SessionService,
            BluetoothMissingCharacteristic,
            DeviceNotCompatible,
            BackupFailed
        }

        public enum e_ErrorLevel
        {
            Info,
            Warning,
            Error
        }
        public e_ErrorLevel ErrorLevel { get; private set; }

        public e_ErrorStage ErrorStage { get; private set; }
        
        public string ErrorTranslated { get; private set; }
        
        public Exception Ex { get; private set; }

        /// <summary>
        /// Resolves the text id through LanguageManager at construction time, then chains to the
        /// string constructor, so ErrorTranslated always holds text rather than an id.
        /// </summary>
        public MessageErrors(object sender, e_ErrorStage errStage, e_ErrorLevel errLevel, int errorTranslateId, Exception ex = null)
          : this(sender, errStage, errLevel, LanguageManager.Instance[errorTranslateId], ex)
        { }

        public MessageErrors(object sender, e_ErrorStage errStage, e_ErrorLevel errLevel, string errorTranslate, Exception ex = null)
            : base(sender)
        {
            ErrorStage = errStage;
            ErrorLevel = errLevel;
            ErrorTranslated = errorTranslate;
            Ex = ex;
        }

        /// <summary>
        /// Both parameters are LanguageManager ids; an accept id of zero or less means no accept
        /// button text.
        /// </summary>
        public AlertMessage GetAlertMessage(int cancel = 180, int accept = -1)
        {

            string title;
            // The default branch covers values cast into the enum outside its three members and
            // uses the same title as Info.
            switch (ErrorLevel)
            {
                case e_ErrorLevel.Info:
                    title = LanguageManager.Instance[2902];
                    break;
                case e_ErrorLevel.Warning:
                    title = LanguageManager.Instance[2900];
                    break;
                case e_ErrorLevel.Error:
                    title = LanguageManager.Instance[2901];
                    break;
                default:
                    title = LanguageManager.Instance[2902];
                    break;
            }

            string textCancel = LanguageManager.Instance[cancel];
            string textAccept = null;
            // With the default accept of -1, textAccept stays null and only the cancel label is
            // set.
            if (accept > 0)
            {
                textAccept = LanguageManager.Instance[accept];
            }
            // The last argument is true only for the Error level, never for Info or Warning.
            AlertMessage am = new AlertMessage(title, ErrorTranslated, textAccept, textCancel,
                    ErrorLevel == e_ErrorLevel.Error);
            return am;
        }
    }

    public sealed class MessageLicenseChanged : BaseMessage
    {
        public MessageLicenseChanged(object sender) :
            base(sender)
        {
        }
    }

    public sealed class MessagePrefsChanged : BaseMessage
    {
        public enum e_PrefStatus : int
        {
            Saved,
            FuelsLoaded,
            Error,
            FuelUpdated,
            OperatorsUpdated,
            AlarmsUpdated,
            JustRefresh,

            // Name used by the session service for a configuration written to the analyzer.
            Reseted = Saved,
        }

        public string Caller { get; set; }
        /// <summary>
        /// Status is a public field rather than a property, so any holder can reassign it.
        /// </summary>
        public e_PrefStatus Status;

        public MessagePrefsChanged(object sender, e_PrefStatus status, string callerMethod) : base(sender)
        {
            Status = status;
            Caller = callerMethod;
        }
    }

    public sealed class MessageProgress : BaseMessage
    {
        public e_ProgressType Type { get; }
        public int Progress { get; }
        public string? Message { get; }
        public string InternalDescription { get; }

        public MessageProgress(object sender, e_ProgressType type, int progress, string? message, string internalDescription) : base(sender)
        {
            Type = type;
            // Clamps to 0–100: for example -5 becomes 0, 150 becomes 100, and 42 stays 42.
            Progress = progress < 0 ? 0 : progress > 100 ? 100 : progress;
            Message = message;
            InternalDescription = internalDescription;
        }

        public override string ToString()
        {
            return $"MessageProgress type={Type} progress={Progress} message='{Message}' description={InternalDescription}";
        }

        /// <summary>
        /// Only the Bootstrap type returns true; the constructor does not call this check, so any
        /// type can still be stored.
        /// </summary>
        public static bool IsSupported(e_ProgressType type)
        {
            return type == e_ProgressType.Bootstrap;
        }
    }

    public sealed class MessageProgressMemory : BaseMessage
    {
        public e_ProgressType Type { get; }
        public int Progress { get; }
        public string? Message { get; }
        public string InternalDescription { get; }

        /// <summary>
        /// Message and description are optional and default to null, unlike in MessageProgress
        /// where both must be passed.
        /// </summary>
        public MessageProgressMemory(object sender, e_ProgressType type, int progress, string? message = null, string internalDescription = null) : base(sender)
        {
            Type = type;
            // Same clamping as MessageProgress: a value of 120 is stored as 100.
            Progress = progress < 0 ? 0 : progress > 100 ? 100 : progress;
            Message = message;
            InternalDescription = internalDescription;
        }

        public override string ToString()
        {
            return $"ProgressMemory type={Type} progress={Progress} message='{Message}' description={InternalDescription}";
        }
    }
    public sealed class MessageProgressPrinting : BaseMessage
    {
        public int Progress { get; }
        public uint? MemoryDatabaseId { get; }
        public uint? J1InterventoId { get; }
        public uint? SampleNumber { get; }
        /// <summary>
        /// Every identifier is optional and nullable, so a message can carry only a percentage.
        /// </summary>
        public MessageProgressPrinting(object sender, int progress, uint? memoryDatabaseId = null, uint? j1InterventoId = null, uint? sampleNUmber= null) : base(sender)
        {
            // Clamped the same way as the other progress messages, so -1 becomes 0.
            Progress = progress < 0 ? 0 : progress > 100 ? 100 : progress;
            MemoryDatabaseId = memoryDatabaseId;
            J1InterventoId = j1InterventoId;
            SampleNumber = sampleNUmber;
        }

        public override string ToString()
        {
            // A null identifier is interpolated as an empty string, for example "memory=
            // J1InterId=".
            return $"ProgressPrinting progress={Progress} memory={MemoryDatabaseId} J1InterId={J1InterventoId} SampleNUm={SampleNumber}";
        }

    
    }
    public sealed class MessagePumpResponse : BaseMessage
    {
        public bool PumpStatus { get; private set; }

        public MessagePumpResponse(object sender, bool status) : base(sender)
        {
            PumpStatus = status;
        }
    }

    public sealed class MessageRecord1Cleared : BaseMessage
    {
        public bool Success { get; }
        public MessageRecord1Cleared(object sender, bool success) : base(sender)
        {
            Success = success;
        }
    }

    public sealed class MessageRecordsDownloaded : BaseMessage
    {
        public bool Success { get; }
        public bool Record1 { get; set; }

        public bool RegistryOnly { get; }

        public List<MemorySlotLib> Records { get; }
        /// <summary>
        /// Records is always a new list, never null: a null recs gives an empty list, and otherwise
        /// the items are copied in, so later changes to the list do not touch the caller's
        /// collection object.
        /// </summary>
        public MessageRecordsDownloaded(object sender, bool record1, bool succces, bool registryOnly, IEnumerable<MemorySlotLib>? recs) :
            base(sender)
        {
            RegistryOnly = registryOnly;
            Records = new List<MemorySlotLib>();
            if (recs != null)
            {
                // AddRange enumerates the sequence here, so a lazy query runs once at
                // construction.
                Records.AddRange(recs);
            }
            // Record1 keeps a public setter, so it can be changed after construction, unlike
            // Success and RegistryOnly.
            Record1 = record1;
            Success = succces;
        }
    }

    public sealed class MessageDownloadedChemistBySlot : BaseMessage
    {
        public TabCustomer MemoryDownloaded { get; }
        public bool Success { get; }
        public MessageDownloadedChemistBySlot(object sender, TabCustomer record, bool succces) :
            base(sender)
        {
            MemoryDownloaded = record;
            Success = succces;
        }
    }

    /// <summary>
    /// T must be a reference type; the payload is exposed as a public, reassignable field rather
    /// than a property.
    /// </summary>
    public class ReturnMessage<T>(object sender, T data) : BaseMessage(sender) where T : class
    {
        public T payload = data;
    }

    /// <summary>
    /// Primary-constructor parameters are copied into the field and properties, so both the new and
    /// previous stage travel with the paired device.
    /// </summary>
    public sealed class MessageSessionStageChanged(object sender, e_SessionStage stage, Device pairedDevice, e_SessionStage previousStage)
    {
        private object _sender = sender;

        public e_SessionStage Stage { get; private set; } = stage;

        public e_SessionStage PreviousStage { get; private set; } = previousStage;

        public Device PairedDevice { get; private set; } = pairedDevice;

        public string BatteryIcon { get; }
    }

    public sealed class MessageSettingsChanged : BaseMessage
    {
        public string Caller { get; set; }
        public MessageSettingsChanged(object sender, string callerMethod) :
            base(sender)
        {
            Caller = callerMethod;
        }
    }

    public sealed class MessageSettingsSaving : BaseMessage
    {
        public string Caller { get; set; }

        public MessageSettingsSaving(object sender, string callerMethod) :
            base(sender)
        {
            Caller = callerMethod;
        }
    }

    public sealed class MessageSnapResponse : BaseMessage
    {
        public DataOutput Snap { get; private set; }
        public bool CSVAutoStop { get; private set; }
        public H2PeriodicStats H2PeriodicStats { get; internal set; }
        public string? H2Countdown { get; internal set; }

        /// <summary>
        /// The H2 statistics and countdown can be set again inside the assembly through their
        /// internal setters; the countdown may be null.
        /// </summary>
        public MessageSnapResponse(object sender, DataOutput snap, bool csvAutoStop, H2PeriodicStats h2PeriodicStats, string? h2Countdown) : base(sender)
        {
            Snap = snap;
            CSVAutoStop = csvAutoStop;
            H2PeriodicStats = h2PeriodicStats;
            H2Countdown = h2Countdown;
        }
    }

    public sealed class MessageSoftwareUpdate : BaseMessage
    {
        public MessageSoftwareUpdate(object sender) :
            base(sender)
        {
        }
    }

    public sealed class MessageTranslation : BaseMessage
    {
        /// <summary>
        /// The string is kept as given; no LanguageManager lookup happens here, unlike
        /// MessageErrors.
        /// </summary>
        public MessageTranslation(object sender, string message) :
            base(sender)
        {
            MessageStr = message;
        }

        public string MessageStr { get; }
    }
    
    public sealed class MessageUserLogonChanged : BaseMessage
    {
        public MessageUserLogonChanged(object sender) :
            base(sender)
        {
        }
    }

    public sealed class MessageVComStatusChanged : BaseMessage
    {
        public e_VComStatus Status { get; private set; }
        /// <summary>
        /// Carries the VCom status unchanged; the private setter leaves it fixed after
        /// construction.
        /// </summary>
        public MessageVComStatusChanged(object sender, e_VComStatus status) : base(sender)
        {
            Status = status;
        }
    }
}
