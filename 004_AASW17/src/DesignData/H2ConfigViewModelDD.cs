/*
 * Offers fixed probe settings: the probe list comes from K2Configuration4.SwitchProbes() on every
 * read, while the selected probe and minimum time ignore writes and always return Switch and 9999.
 */
using EllaLio.Core.K2.Data.Analyzer;
using MITEVEX.Lang;
using System.Collections.Generic;

namespace AASW17.DesignData
{
    public class H2ConfigViewModelDD : BaseViewModelDD
    {
        public H2ConfigViewModelDD() :base()
        {
        }

        public List<EnumTrans<GAS_LINE_ENUM>> SwitchProbes { get => K2Configuration4.SwitchProbes(); }

        public GAS_LINE_ENUM SwitchProbeSelected { get=> GAS_LINE_ENUM.Switch; set { } }

        public ushort SwitchProbeTimeMin { get => 9999; set { } }
        public string HeatedProbeMU { get => "°C"; }
    }
}
