/*
 * Enumerates the 28 record fields that can be mapped to a database, numbered 0 to 27 in
 * declaration order. Each field carries a DatabaseField attribute with a number and two flags.
 * Only DateTime has an explicit value, so inserting a member in the middle renumbers every member
 * after it.
 */
using System;
using EllaLio.Core.Data.Attributes;

namespace EllaLio.Core.Data.Models
{
    public enum e_DatabaseMappableFields
    {
        /// <summary>
        /// DateTime is the only member whose numeric attribute argument is 0, and both of its flags
        /// are true.
        /// </summary>
        [DatabaseField(0, true, true)]
        DateTime = 0,

        [DatabaseField(48, true, false)]
        OperatorName,
        [DatabaseField(146, true, false)]
        OperatorAddress,
        [DatabaseField(48, true, false)]
        OperatorPhone,
        [DatabaseField(48, true, false)]
        OperatorEmail,

        [DatabaseField(48, true, false)]
        ClientNameOrCompany,
        [DatabaseField(48, true, false)]
        ClientSurnameOrContact,
        /// <summary>
        /// Within the client group, address, phone and email have the third flag true, while name
        /// and surname have it false.
        /// </summary>
        [DatabaseField(146, true, true)]
        ClientAddress,
        [DatabaseField(48, true, true)]
        ClientPhone,
        [DatabaseField(48, true, true)]
        ClientEmail,

        [DatabaseField(48, true, false)]
        SiteName,

        [DatabaseField(48, true, false)]
        BoilerModel,
        [DatabaseField(146, true, false)]
        BoilerAddress,
        [DatabaseField(48, true, false)]
        BoilerPhone,

        [DatabaseField(48, true, true)]
        AnalyserModel,
        [DatabaseField(48, true, true)]
        AnalyserSN,

        [DatabaseField(128, true, true)]
        Notes,

        /// <summary>
        /// From ClientCompany onward, every member has its second flag false and its third flag
        /// true. In the group above, the second flag is always true.
        /// </summary>
        [DatabaseField(40, false, true)]
        ClientCompany,
        [DatabaseField(40, false, true)]
        ClientContact,
        [DatabaseField(40, false, true)]
        ClientCity,
        [DatabaseField(40, false, true)]
        ClientStateProvince,
        [DatabaseField(12, false, true)]
        ClientZip,
        [DatabaseField(40, false, true)]
        ClientCountry,
        [DatabaseField(40, false, true)]
        BoilerTag,
        [DatabaseField(40, false, true)]
        BoilerManuf,
        [DatabaseField(40, false, true)]
        BoilerModelJ1,
        [DatabaseField(40, false, true)]
        BoilerSN,
        [DatabaseField(40, false, true)]
        BoilerNotes,
    }
}
