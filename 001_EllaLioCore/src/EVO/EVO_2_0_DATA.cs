/*
 * Defines the byte-sized code tables shared by the EVO types: refrigerant gas, display language,
 * refrigeration mode and measurement unit. Each enum reserves 0 for a NONE member and ends with a
 * COUNT member one past its last real entry. Valid entries therefore run from 1 to COUNT − 1, and
 * a zeroed field reads as NONE. Many gas members carry an EvoGasMQ attribute that links them to a
 * counterpart in the separately numbered e_EvoGasMQ enum.
 */
namespace EllaLio.Core.EVO
{
    /// <summary>
    /// Values are assigned purely by position from 0, so a gas's byte value is its place in this
    /// list. Inserting or reordering a member shifts every later value and changes what any stored
    /// or compared number means. With 146 gases plus NONE and COUNT, the largest value is 147,
    /// which still fits the byte base type.
    /// </summary>
    public enum e_EvoGas: byte
    {
        /// <summary>
        /// Zero is the default of any e_EvoGas field or array element, so an unset gas reads as
        /// NONE rather than as a real refrigerant; it carries no EvoGasMQ attribute.
        /// </summary>
        REFRIGERANT_GAS_NONE = 0,
        /// <summary>
        /// The attribute argument is a member of e_EvoGasMQ, whose numbering is independent of this
        /// enum. REFRIGERANT_GAS_R1234YF is 1 and e_EvoGasMQ.R1234yf is also 1, but
        /// REFRIGERANT_GAS_R134A is 2 while e_EvoGasMQ.R134a is 5. Likewise REFRIGERANT_GAS_R32 is
        /// 4, while (e_EvoGasMQ)4 is R125. Translating between the two must use the attribute
        /// value, not a numeric cast.
        /// </summary>
        [EvoGasMQ(e_EvoGasMQ.R1234yf)] REFRIGERANT_GAS_R1234YF,
        [EvoGasMQ(e_EvoGasMQ.R134a)]   REFRIGERANT_GAS_R134A,
        [EvoGasMQ(e_EvoGasMQ.R290)]    REFRIGERANT_GAS_R290,
        [EvoGasMQ(e_EvoGasMQ.R32)]     REFRIGERANT_GAS_R32,
        [EvoGasMQ(e_EvoGasMQ.R404A)]   REFRIGERANT_GAS_R404A,
        [EvoGasMQ(e_EvoGasMQ.R407C)]   REFRIGERANT_GAS_R407C,
        [EvoGasMQ(e_EvoGasMQ.R410A)]   REFRIGERANT_GAS_R410A,
        [EvoGasMQ(e_EvoGasMQ.R454B)]   REFRIGERANT_GAS_R454B,
        /// <summary>
        /// Members without an EvoGasMQ attribute, like this one, have no e_EvoGasMQ counterpart
        /// attached, so a translation that reads the attribute finds nothing for them and has to
        /// handle that case.
        /// </summary>
        REFRIGERANT_GAS_R113,
        REFRIGERANT_GAS_R114,
        REFRIGERANT_GAS_R115,
        REFRIGERANT_GAS_R116,
        [EvoGasMQ(e_EvoGasMQ.R12)]     REFRIGERANT_GAS_R12,
        [EvoGasMQ(e_EvoGasMQ.R123)]    REFRIGERANT_GAS_R123,
        REFRIGERANT_GAS_R1233ZDE,
        /// <summary>
        /// Only the ZEE variant is tagged with e_EvoGasMQ.R1234ze; REFRIGERANT_GAS_R1234ZEZ further
        /// down has no attribute.
        /// </summary>
        [EvoGasMQ(e_EvoGasMQ.R1234ze)] REFRIGERANT_GAS_R1234ZEE,
        REFRIGERANT_GAS_R124,
        [EvoGasMQ(e_EvoGasMQ.R125)]    REFRIGERANT_GAS_R125,
        REFRIGERANT_GAS_R13,
        REFRIGERANT_GAS_R14,
        REFRIGERANT_GAS_R141B,
        REFRIGERANT_GAS_R142B,
        [EvoGasMQ(e_EvoGasMQ.R143A)]   REFRIGERANT_GAS_R143A,
        [EvoGasMQ(e_EvoGasMQ.R152a)]   REFRIGERANT_GAS_R152A,
        REFRIGERANT_GAS_R170,
        [EvoGasMQ(e_EvoGasMQ.R22)]     REFRIGERANT_GAS_R22,
        [EvoGasMQ(e_EvoGasMQ.R23)]     REFRIGERANT_GAS_R23,
        REFRIGERANT_GAS_R236FA,
        [EvoGasMQ(e_EvoGasMQ.R245fa)]  REFRIGERANT_GAS_R245FA,
        [EvoGasMQ(e_EvoGasMQ.R401A)]   REFRIGERANT_GAS_R401A,
        [EvoGasMQ(e_EvoGasMQ.R401B)]   REFRIGERANT_GAS_R401B,
        [EvoGasMQ(e_EvoGasMQ.R401C)]   REFRIGERANT_GAS_R401C,
        [EvoGasMQ(e_EvoGasMQ.R402A)]   REFRIGERANT_GAS_R402A,
        [EvoGasMQ(e_EvoGasMQ.R402B)]   REFRIGERANT_GAS_R402B,
        [EvoGasMQ(e_EvoGasMQ.R403B)]   REFRIGERANT_GAS_R403B,
        [EvoGasMQ(e_EvoGasMQ.R406A)]   REFRIGERANT_GAS_R406A,
        [EvoGasMQ(e_EvoGasMQ.R407A)]   REFRIGERANT_GAS_R407A,
        [EvoGasMQ(e_EvoGasMQ.R407B)]   REFRIGERANT_GAS_R407B,
        [EvoGasMQ(e_EvoGasMQ.R407D)]   REFRIGERANT_GAS_R407D,
        [EvoGasMQ(e_EvoGasMQ.R407F)]   REFRIGERANT_GAS_R407F,
        [EvoGasMQ(e_EvoGasMQ.R408A)]   REFRIGERANT_GAS_R408A,
        [EvoGasMQ(e_EvoGasMQ.R409A)]   REFRIGERANT_GAS_R409A,
        [EvoGasMQ(e_EvoGasMQ.R410B)]   REFRIGERANT_GAS_R410B,
        [EvoGasMQ(e_EvoGasMQ.R412A)]   REFRIGERANT_GAS_R412A,
        [EvoGasMQ(e_EvoGasMQ.R413A)]   REFRIGERANT_GAS_R413A,
        [EvoGasMQ(e_EvoGasMQ.R414A)]   REFRIGERANT_GAS_R414A,
        [EvoGasMQ(e_EvoGasMQ.R414B)]   REFRIGERANT_GAS_R414B,
        [EvoGasMQ(e_EvoGasMQ.R416A)]   REFRIGERANT_GAS_R416A,
        [EvoGasMQ(e_EvoGasMQ.R417A)]   REFRIGERANT_GAS_R417A,
        [EvoGasMQ(e_EvoGasMQ.R417C)]   REFRIGERANT_GAS_R417C,
        [EvoGasMQ(e_EvoGasMQ.R420A)]   REFRIGERANT_GAS_R420A,
        [EvoGasMQ(e_EvoGasMQ.R421A)]   REFRIGERANT_GAS_R421A,
        [EvoGasMQ(e_EvoGasMQ.R421B)]   REFRIGERANT_GAS_R421B,
        [EvoGasMQ(e_EvoGasMQ.R422A)]   REFRIGERANT_GAS_R422A,
        [EvoGasMQ(e_EvoGasMQ.R422B)]   REFRIGERANT_GAS_R422B,
        [EvoGasMQ(e_EvoGasMQ.R422C)]   REFRIGERANT_GAS_R422C,
        [EvoGasMQ(e_EvoGasMQ.R422D)]   REFRIGERANT_GAS_R422D,
        [EvoGasMQ(e_EvoGasMQ.R424A)]   REFRIGERANT_GAS_R424A,
        [EvoGasMQ(e_EvoGasMQ.R426A)]   REFRIGERANT_GAS_R426A,
        [EvoGasMQ(e_EvoGasMQ.R427A)]   REFRIGERANT_GAS_R427A,
        [EvoGasMQ(e_EvoGasMQ.R428A)]   REFRIGERANT_GAS_R428A,
        [EvoGasMQ(e_EvoGasMQ.R429A)]   REFRIGERANT_GAS_R429A,
        [EvoGasMQ(e_EvoGasMQ.R434A)]   REFRIGERANT_GAS_R434A,
        [EvoGasMQ(e_EvoGasMQ.R437A)]   REFRIGERANT_GAS_R437A,
        [EvoGasMQ(e_EvoGasMQ.R438A)]   REFRIGERANT_GAS_R438A,
        [EvoGasMQ(e_EvoGasMQ.R441A)]   REFRIGERANT_GAS_R441A,
        [EvoGasMQ(e_EvoGasMQ.R443A)]   REFRIGERANT_GAS_R443A,
        [EvoGasMQ(e_EvoGasMQ.R448A)]   REFRIGERANT_GAS_R448A,
        [EvoGasMQ(e_EvoGasMQ.R449A)]   REFRIGERANT_GAS_R449A,
        [EvoGasMQ(e_EvoGasMQ.R450A)]   REFRIGERANT_GAS_R450A,
        [EvoGasMQ(e_EvoGasMQ.R452A)]   REFRIGERANT_GAS_R452A,
        REFRIGERANT_GAS_R452B,
        [EvoGasMQ(e_EvoGasMQ.R453A)]   REFRIGERANT_GAS_R453A,
        REFRIGERANT_GAS_R454A,
        REFRIGERANT_GAS_R455A,
        [EvoGasMQ(e_EvoGasMQ.R458A)]   REFRIGERANT_GAS_R458A,
        [EvoGasMQ(e_EvoGasMQ.R500)]    REFRIGERANT_GAS_R500,
        [EvoGasMQ(e_EvoGasMQ.R502)]    REFRIGERANT_GAS_R502,
        [EvoGasMQ(e_EvoGasMQ.R503)]    REFRIGERANT_GAS_R503,
        /// <summary>
        /// REFRIGERANT_GAS_R507 near the end of the list is a separate, untagged member; only this
        /// R507A entry links to e_EvoGasMQ.R507A.
        /// </summary>
        [EvoGasMQ(e_EvoGasMQ.R507A)]   REFRIGERANT_GAS_R507A,
        [EvoGasMQ(e_EvoGasMQ.R508A)]   REFRIGERANT_GAS_R508A,
        [EvoGasMQ(e_EvoGasMQ.R508B)]   REFRIGERANT_GAS_R508B,
        [EvoGasMQ(e_EvoGasMQ.R600)]    REFRIGERANT_GAS_R600,
        [EvoGasMQ(e_EvoGasMQ.R600a)]   REFRIGERANT_GAS_R600A,
        REFRIGERANT_GAS_R601A,
        [EvoGasMQ(e_EvoGasMQ.R718)]    REFRIGERANT_GAS_R718,
        /// <summary>
        /// This member is tagged with e_EvoGasMQ.R744, whereas REFRIGERANT_GAS_R744A at the end of
        /// the list is a distinct member without an attribute.
        /// </summary>
        [EvoGasMQ(e_EvoGasMQ.R744)]    REFRIGERANT_GAS_R744,
        REFRIGERANT_GAS_R11,
        REFRIGERANT_GAS_R1150,
        REFRIGERANT_GAS_R1224YDZ,
        REFRIGERANT_GAS_R1234ZEZ,
        REFRIGERANT_GAS_R1270,
        REFRIGERANT_GAS_R161,
        REFRIGERANT_GAS_R21,
        REFRIGERANT_GAS_R218,
        [EvoGasMQ(e_EvoGasMQ.R227ea)]  REFRIGERANT_GAS_R227EA,
        REFRIGERANT_GAS_R236EA,
        REFRIGERANT_GAS_R245CA,
        [EvoGasMQ(e_EvoGasMQ.R403A)]   REFRIGERANT_GAS_R403A,
        [EvoGasMQ(e_EvoGasMQ.R405A)]   REFRIGERANT_GAS_R405A,
        [EvoGasMQ(e_EvoGasMQ.R407E)]   REFRIGERANT_GAS_R407E,
        [EvoGasMQ(e_EvoGasMQ.R407H)]   REFRIGERANT_GAS_R407H,
        [EvoGasMQ(e_EvoGasMQ.R409B)]   REFRIGERANT_GAS_R409B,
        REFRIGERANT_GAS_R41,
        [EvoGasMQ(e_EvoGasMQ.R411A)]   REFRIGERANT_GAS_R411A,
        [EvoGasMQ(e_EvoGasMQ.R411B)]   REFRIGERANT_GAS_R411B,
        [EvoGasMQ(e_EvoGasMQ.R415A)]   REFRIGERANT_GAS_R415A,
        [EvoGasMQ(e_EvoGasMQ.R415B)]   REFRIGERANT_GAS_R415B,
        REFRIGERANT_GAS_R417B,
        [EvoGasMQ(e_EvoGasMQ.R418A)]   REFRIGERANT_GAS_R418A,
        [EvoGasMQ(e_EvoGasMQ.R419A)]   REFRIGERANT_GAS_R419A,
        REFRIGERANT_GAS_R422E,
        [EvoGasMQ(e_EvoGasMQ.R423A)]   REFRIGERANT_GAS_R423A,
        [EvoGasMQ(e_EvoGasMQ.R425A)]   REFRIGERANT_GAS_R425A,
        [EvoGasMQ(e_EvoGasMQ.R430A)]   REFRIGERANT_GAS_R430A,
        [EvoGasMQ(e_EvoGasMQ.R431A)]   REFRIGERANT_GAS_R431A,
        [EvoGasMQ(e_EvoGasMQ.R432A)]   REFRIGERANT_GAS_R432A,
        [EvoGasMQ(e_EvoGasMQ.R433A)]   REFRIGERANT_GAS_R433A,
        [EvoGasMQ(e_EvoGasMQ.R435A)]   REFRIGERANT_GAS_R435A,
        [EvoGasMQ(e_EvoGasMQ.R436A)]   REFRIGERANT_GAS_R436A,
        [EvoGasMQ(e_EvoGasMQ.R436B)]   REFRIGERANT_GAS_R436B,
        REFRIGERANT_GAS_R439A,
        REFRIGERANT_GAS_R440A,
        [EvoGasMQ(e_EvoGasMQ.R442A)]   REFRIGERANT_GAS_R442A,
        [EvoGasMQ(e_EvoGasMQ.R444A)]   REFRIGERANT_GAS_R444A,
        REFRIGERANT_GAS_R444B,
        REFRIGERANT_GAS_R445A,
        REFRIGERANT_GAS_R446A,
        REFRIGERANT_GAS_R447A,
        REFRIGERANT_GAS_R449B,
        REFRIGERANT_GAS_R454C,
        REFRIGERANT_GAS_R456A,
        REFRIGERANT_GAS_R457A,
        REFRIGERANT_GAS_R50,
        [EvoGasMQ(e_EvoGasMQ.R501)]    REFRIGERANT_GAS_R501,
        [EvoGasMQ(e_EvoGasMQ.R504)]    REFRIGERANT_GAS_R504,
        REFRIGERANT_GAS_R507,
        [EvoGasMQ(e_EvoGasMQ.R509A)]   REFRIGERANT_GAS_R509A,
        [EvoGasMQ(e_EvoGasMQ.R510A)]   REFRIGERANT_GAS_R510A,
        REFRIGERANT_GAS_R511A,
        [EvoGasMQ(e_EvoGasMQ.R512A)]   REFRIGERANT_GAS_R512A,
        [EvoGasMQ(e_EvoGasMQ.R513A)]   REFRIGERANT_GAS_R513A,
        REFRIGERANT_GAS_R515A,
        REFRIGERANT_GAS_R601,
        REFRIGERANT_GAS_R717,
        REFRIGERANT_GAS_R744A,
        /// <summary>
        /// Equals the number of members before it: NONE is 0 and REFRIGERANT_GAS_R744A is 146, so
        /// COUNT is 147. It is a bound, not a gas, so a check such as value &gt; NONE &amp;&amp;
        /// value &lt; COUNT accepts exactly the 146 gases.
        /// </summary>
        REFRIGERANT_GAS_COUNT
    }

    /// <summary>
    /// LANGUAGE_COUNT is 5, so the four languages occupy 1 to 4 and NONE marks an unset choice.
    /// </summary>
    public enum e_EvoLanguages: byte
    {
        LANGUAGE_NONE = 0,
        LANGUAGE_ENGLISH,
        LANGUAGE_ITALIAN,
        LANGUAGE_FRENCH,
        LANGUAGE_SPANISH,
        LANGUAGE_COUNT
    }

    /// <summary>
    /// COLD is 1, HOT 2, AUTO_HOT_COLD 3 and AUTO_COLD_HOT 4, so REFRIGERATION_MODE_COUNT is 5 and
    /// any byte of 5 or more is outside the defined modes.
    /// </summary>
    public enum e_EvoRefrMode: byte
    {
        REFRIGERATION_MODE_NONE = 0,
        REFRIGERATION_MODE_COLD,
        REFRIGERATION_MODE_HOT,
        REFRIGERATION_MODE_AUTO_HOT_COLD,
        REFRIGERATION_MODE_AUTO_COLD_HOT,
        REFRIGERATION_MODE_COUNT
    }

    /// <summary>
    /// Units are numbered by position and are not grouped by quantity; pressure, temperature, mass,
    /// time and percentage units are interleaved. A unit's kind therefore cannot be derived from a
    /// value range and must be decided per member.
    /// </summary>
    public enum e_EvoUdm: byte
    {
        MEASURE_UNIT_NONE = 0,
        MEASURE_UNIT_BAR,
        MEASURE_UNIT_CENTIMETER_MERCURY,
        MEASURE_UNIT_CENTIGRADE,
        MEASURE_UNIT_FAHRENHEIT,
        MEASURE_UNIT_INCH_MERCURY,
        MEASURE_UNIT_KELVIN,
        MEASURE_UNIT_KILOGRAM,
        MEASURE_UNIT_KILOGRAM_PER_SQUARE_CENTIMETER,
        MEASURE_UNIT_KILOPASCAL,
        MEASURE_UNIT_MEGAPASCAL,
        MEASURE_UNIT_MICRON,
        MEASURE_UNIT_MILLIBAR,
        MEASURE_UNIT_MILLITOR,
        MEASURE_UNIT_MINUTE,
        MEASURE_UNIT_PASCAL,
        MEASURE_UNIT_PERCENTAGE,
        MEASURE_UNIT_PERCENTAGE_PER_MINUTE,
        MEASURE_UNIT_POUND,
        MEASURE_UNIT_POUND_PER_SQUARE_INCH,
        MEASURE_UNIT_POUND_PER_SQUARE_INCH_ABSOLUTE,
        MEASURE_UNIT_TORR,
        MEASURE_UNIT_SECOND,
        MEASURE_UNIT_MILLIMETER_MERCURY,
        /// <summary>
        /// MEASURE_UNIT_COUNT is 24: the 23 units sit at 1 to 23, with MILLIMETER_MERCURY last at
        /// 23.
        /// </summary>
        MEASURE_UNIT_COUNT
    }
}
