namespace AASW15.Models
{
    /// <summary>
    /// Specifies an Alarm instance that can be disabled until the current alarm conditions clear.
    /// </summary>
    public class AlarmTriggered
    {
        private bool _IsActive;

        public string Tag;

        /// <summary>
        /// True if user disabled the alarm
        /// </summary>
        public bool Disabled;

        /// <summary>
        /// True if is triggerd, false if is cleared. If is Cleared the alarm activation state is cleared
        /// </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                // Clearing the alarm always resets Disabled, so it is never disabled once
                // inactive.
                if (!_IsActive) //When alarm is cleared it should also be enabled
                {
                    Disabled = false;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tag">Tag identifying the alarm</param>
        /// <param name="isActive">Is the value that mean TRUE for active</param>
        /// <param name="disabled">True if the alarm starts disabled</param>
        public AlarmTriggered(string tag, bool isActive, bool disabled = false)
        {
            // Assigns the field directly so a starting inactive state keeps the given Disabled
            // value.
            Tag = tag;
            Disabled = disabled;
            _IsActive = isActive;
        }
    }
}
