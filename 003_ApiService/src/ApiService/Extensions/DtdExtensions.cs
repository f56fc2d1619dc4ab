using static ApiService.Models.DataStructs;

namespace ApiService.Extensions
{
    public static class DtdExtensions
    {
        /// <summary>
        /// Gets the correct cmd to enable schedule mode
        /// </summary>
        /// <returns>The on and schedule command</returns>
        public static ushort DtdOnAndSchedule() => 0x101;

        /// <summary>
        /// Sets <paramref name="pars"/> to scheduleOn
        /// </summary>
        /// <param name="pars">Params instance</param>
        /// <param name="onOff">OUT the 0x--- req parameter</param>
        /// <returns>The modified <paramref name="pars"/> instance</returns>
        public static GGDTDParameters SetScheduleTo(this GGDTDParameters pars, out ushort onOff)
        {
            // 0x101 replaces the whole word. It sets bit 0, the bit SetOffOrDefrostTo clears,
            // together with bit 8.
            pars.OnOff = DtdOnAndSchedule();
            onOff = pars.OnOff;
            return pars;
        }

        /// <summary>
        /// Sets <paramref name="pars"/> to Manual
        /// </summary>
        /// <param name="pars">Params instance</param>
        /// <param name="permanent">Sets manual mode as temporary or permanent</param>
        /// <param name="onOff">OUT the 0x--- req parameter</param>
        /// <param name="functioning">OUT the functioning req parameter</param>
        /// <returns>The modified <paramref name="pars"/> instance</returns>
        public static GGDTDParameters SetManualTo(
            this GGDTDParameters pars,
            bool permanent,
            out ushort onOff,
            out ushort functioning
        )
        {
            //const galrelia api
            byte ManualPermanent = 6;
            // Functioning codes expected by the remote API: 6 means permanent manual, 7 means
            // temporary manual.
            byte ManualTemporary = 7;

            // Assigning 1 clears bit 8, which schedule mode sets.
            pars.OnOff = 1;
            onOff = pars.OnOff;

            pars.Functioning = permanent ? ManualPermanent : ManualTemporary;
            functioning = pars.Functioning;

            return pars;
        }

        /// <summary>
        /// Sets <paramref name="pars"/> to Off
        /// </summary>
        /// <param name="pars">Params instance</param>
        /// <param name="onOff">The 0x--- command</param>
        /// <returns>The modified <paramref name="pars"/> instance</returns>
        public static GGDTDParameters SetOffOrDefrostTo(this GGDTDParameters pars, out ushort onOff)
        {
            // Only bit 0 is cleared and every other bit is kept, so 0x101 becomes 0x100. unchecked
            // is required because ~1 is a negative int.
            pars.OnOff &= unchecked((ushort)~1);
            onOff = pars.OnOff;

            return pars;
        }

        /// <summary>
        /// Possibility to switch between manual permanent and manual pause only from thermostatParams bit write
        /// </summary>
        /// <param name="pars">Thermostat params</param>
        /// <param name="manualPermanent"><see langword="true" /> if the selected mode is manual pernament, <see langword="false" /> if manual pause</param>
        /// <returns>The modified <paramref name="pars"/> instance</returns>
        public static GGDTDParameters SetPreferenceTo(this GGDTDParameters pars, bool manualPermanent)
        {
            // Bit 5 (0x20). Only ThermostatParams changes; OnOff and Functioning are left as they
            // are.
            uint thBitIndex_ManualPermanent = 5;

            var thParams = pars.ThermostatParams;

            if (manualPermanent)
            {
                thParams = thParams | 1u << (int)thBitIndex_ManualPermanent;
            }
            else
            {
                thParams &= ~(1u << (int)thBitIndex_ManualPermanent);
            }

            // Callers should use the returned value rather than rely on the argument having
            // changed.
            pars.ThermostatParams = thParams;

            return pars;
        }
    }
}
