/*
 * Divides the day into 96 quarter-hour slots and converts between clock times, slot indexes and
 * quarters of an hour. It also packs per-quarter programs into schedule bytes. A thermostat hour
 * byte holds four 2-bit levels, one per quarter; a switch byte holds one on/off bit per quarter
 * for two consecutive hours. The set, get and mask methods share the same bit positions, so
 * encoding and decoding must change together. The day helpers map between DayOfWeek, e_DayOfWeek
 * and localized names from LanguageManager, and CurrentDay matches days by that text.
 */
using System;
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;

namespace ApiService.Utility
{
    public sealed class ApiTimeUtility
    {
        /// <summary>
        /// 96 is 24 hours times 4 slots. The literal 4 in the slot methods is the number of slots
        /// per hour, so it has to change together with TIME_SLOT_SPAN.
        /// </summary>
        public static readonly int TIME_SLOT_NUM = 96;
        public static readonly int TIME_SLOT_SPAN = 15;

        public static e_DayOfWeek CurrentDay(DateTime now)
        {
            return ApiDayFromSystem(now.DayOfWeek);
        }

        /// <summary>
        /// Gives the quarter of the hour, 0 to 3, from the minutes; 47 minutes gives 3.
        /// </summary>
        static int CurrentTimeSlot(DateTime now)
        {
            return now.Minute / TIME_SLOT_SPAN;
        }

        /// <summary>
        /// Gives the slot of the day, 0 to 95. For example, 13:47 gives 13*4 + 3 = 55.
        /// </summary>
        public static int CurrentSlot(DateTime now)
        {
            return now.Hour * 4 + CurrentTimeSlot(now);
        }

        /// <summary>
        /// Slot 55 gives 55/4 = 13 hours and (55%4)*15 = 45 minutes, i.e. 13:45.
        /// </summary>
        public static TimeSpan GetStartTime(int slotIndex)
        {
            return new TimeSpan(slotIndex / 4, (slotIndex % 4) * TIME_SLOT_SPAN, 0);
        }

        /// <summary>
        /// Slot 55 ends at 14:00. Slot 95 ends at 23:45 plus 15 minutes, a TimeSpan of one whole
        /// day rather than 00:00.
        /// </summary>
        public static TimeSpan GetEndTime(int slotIndex)
        {
            return GetStartTime(slotIndex) + new TimeSpan(0, TIME_SLOT_SPAN, 0);
        }

        /// <summary>
        /// Days and seconds are ignored and minutes round down to their quarter, so 13:50 gives
        /// slot 55, the same as 13:45.
        /// </summary>
        public static int GetSlotFromStartTime(TimeSpan timeSpan)
        {
            return ((timeSpan.Hours * 4) + (timeSpan.Minutes / TIME_SLOT_SPAN));
        }

        /// <summary>
        /// Reads the time as the exclusive end of a slot and returns the slot before it: 14:00
        /// gives 56 - 1 = 55. An end of 00:00 wraps to slot 95, and the one-day result of
        /// GetEndTime(95) also lands there, because Hours drops the day.
        /// </summary>
        public static int GetSlotFromEndTime(TimeSpan timeSpan)
        {
            int startSlot = GetSlotFromStartTime(timeSpan);

            if (startSlot <= 0)
            {
                return TIME_SLOT_NUM - 1;
            }
            return startSlot - 1;
        }

        /// <summary>
        /// Replaces one quarter's 2-bit field: it clears the field with the inverted mask, then
        /// shifts newProg into place and masks it so only its low two bits count. For example,
        /// prevProg 0xE4, newProg 1, 3rd quarter: 0xE4 &amp; 0xCF = 0xC4, and (1 &lt;&lt; 4) &amp;
        /// 0x30 = 0x10, giving 0xD4, so that quarter changes from 2 to 1.
        /// </summary>
        public static byte ApiSetThermostatSlotProg(byte prevProg, byte newProg, e_TimeSlot slot)
        {
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return (byte)((prevProg & ~GetThermostatSlotMask(slot)) | ((newProg) & GetThermostatSlotMask(slot)));
                case e_TimeSlot.HOUR_2ndQUARTER: return (byte)((prevProg & ~GetThermostatSlotMask(slot)) | ((newProg << 2) & GetThermostatSlotMask(slot)));
                case e_TimeSlot.HOUR_3rdQUARTER: return (byte)((prevProg & ~GetThermostatSlotMask(slot)) | ((newProg << 4) & GetThermostatSlotMask(slot)));
                case e_TimeSlot.HOUR_4thQUARTER: return (byte)((prevProg & ~GetThermostatSlotMask(slot)) | ((newProg << 6) & GetThermostatSlotMask(slot)));
                // Any other slot value replaces the whole byte with newProg.
                default: return newProg;
            }
        }

        /// <summary>
        /// Masks and shifts a quarter down to a level 0 to 3; 0xE4 in the 3rd quarter gives 0x20
        /// &gt;&gt; 4 = 2.
        /// </summary>
        public static byte GetThermostatSlotProgram(byte hourProgram, e_TimeSlot slot)
        {
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return (byte)(hourProgram & GetThermostatSlotMask(slot));
                case e_TimeSlot.HOUR_2ndQUARTER: return (byte)((hourProgram & GetThermostatSlotMask(slot)) >> 2);
                case e_TimeSlot.HOUR_3rdQUARTER: return (byte)((hourProgram & GetThermostatSlotMask(slot)) >> 4);
                case e_TimeSlot.HOUR_4thQUARTER: return (byte)((hourProgram & GetThermostatSlotMask(slot)) >> 6);
            }

            // Reached for any e_TimeSlot other than the four quarters.
            throw new Exception("No schedule for quarter=" + slot.ToString());
        }

        /// <summary>
        /// Levels 0 to 3 map to defrost, economy, middle and comfort. summerMode selects the Cool
        /// variant, otherwise the Warm one.
        /// </summary>
        public static e_SetpointLevel GetSetpointLevelFromSchedule(byte prog, e_TimeSlot slot, bool summerMode)
        {
            var threeBitSchedule = GetThermostatSlotProgram(prog, slot);

            switch (threeBitSchedule)
            {
                case 0: return summerMode ? e_SetpointLevel.CoolDefrost : e_SetpointLevel.WarmDefrost;
                case 1: return summerMode ? e_SetpointLevel.CoolEconomy : e_SetpointLevel.WarmEconomy;
                case 2: return summerMode ? e_SetpointLevel.CoolMiddle : e_SetpointLevel.WarmMiddle;
                case 3: return summerMode ? e_SetpointLevel.CoolComfort : e_SetpointLevel.WarmComfort;
            }

            throw new Exception("No schedule for level=" + threeBitSchedule.ToString());
        }

        /// <summary>
        /// Returns bit slot0_7 of a switch byte, as 0 or 1, cast to e_DevicePower. Bits 0 to 3 are
        /// the quarters of an even hour and bits 4 to 7 those of an odd hour; 0x20 with slot 5
        /// gives 1.
        /// </summary>
        public static e_DevicePower GetSwitchLevelFromSchedule(byte biHourProg, int slot0_7)
        {
            return (e_DevicePower)((biHourProg & (1 << slot0_7)) >> slot0_7);
        }

        /// <summary>
        /// Inverse of GetSetpointLevelFromSchedule: Warm and Cool levels of the same kind share a
        /// code, and any unlisted level stays 0. Only the chosen quarter's bits are set, e.g.
        /// WarmComfort in the 4th quarter gives 3 &lt;&lt; 6 = 0xC0, so adding it to an existing
        /// hour byte needs an OR.
        /// </summary>
        public static byte GetScheduleFromSetpointLevel(e_SetpointLevel spLevel, e_TimeSlot slot)
        {
            byte threeBitSchedule = 0;

            switch (spLevel)
            {
                case e_SetpointLevel.WarmDefrost:
                case e_SetpointLevel.CoolDefrost:
                    threeBitSchedule = 0;
                    break;
                case e_SetpointLevel.WarmEconomy:
                case e_SetpointLevel.CoolEconomy:
                    threeBitSchedule = 1;
                    break;
                case e_SetpointLevel.WarmMiddle:
                case e_SetpointLevel.CoolMiddle:
                    threeBitSchedule = 2;
                    break;
                case e_SetpointLevel.WarmComfort:
                case e_SetpointLevel.CoolComfort:
                    threeBitSchedule = 3;
                    break;
            }

            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return threeBitSchedule;
                case e_TimeSlot.HOUR_2ndQUARTER: return (byte)(threeBitSchedule << 2);
                case e_TimeSlot.HOUR_3rdQUARTER: return (byte)(threeBitSchedule << 4);
                case e_TimeSlot.HOUR_4thQUARTER: return (byte)(threeBitSchedule << 6);
            }

            throw new Exception("No schedule for quarter=" + slot.ToString());
        }

        /// <summary>
        /// Quarter q (0 to 3) of an even hour goes to bit q, and of an odd hour to bit q + 4. For
        /// example, level 1 at hour 13, 2nd quarter gives 1 &lt;&lt; 5 = 0x20, which
        /// GetSwitchLevelFromSchedule(0x20, 5) reads back as 1.
        /// </summary>
        public static byte GetScheduleFromSwitchLevel(e_DevicePower switchLevel, int hour, e_TimeSlot slot)
        {
            byte oneBitSchedule = (byte)switchLevel;

            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return (byte)(hour % 2 == 0 ? oneBitSchedule : oneBitSchedule << 4);
                case e_TimeSlot.HOUR_2ndQUARTER: return (byte)(hour % 2 == 0 ? oneBitSchedule << 1 : oneBitSchedule << 5);
                case e_TimeSlot.HOUR_3rdQUARTER: return (byte)(hour % 2 == 0 ? oneBitSchedule << 2 : oneBitSchedule << 6);
                case e_TimeSlot.HOUR_4thQUARTER: return (byte)(hour % 2 == 0 ? oneBitSchedule << 3 : oneBitSchedule << 7);
            }

            throw new Exception("No schedule for quarter=" + slot.ToString());
        }

        /// <summary>
        /// Arrays of different length are unequal and two empty arrays are equal; a null array
        /// throws.
        /// </summary>
        public static bool SchedulesAreEqual(byte[] firstSchedule, byte[] secondSchedule)
        {
            if (firstSchedule.Length != secondSchedule.Length)
            {
                return false;
            }

            for (int i = 0; i < firstSchedule.Length; i++)
            {
                if (firstSchedule[i] != secondSchedule[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the same quarter as CurrentTimeSlot, but as e_TimeSlot.
        /// </summary>
        public static e_TimeSlot GetTimeSlotFromMins(DateTime date)
        {
            if (date.Minute >= 45)
                return e_TimeSlot.HOUR_4thQUARTER;
            else if (date.Minute >= 30)
                return e_TimeSlot.HOUR_3rdQUARTER;
            else if (date.Minute >= 15)
                return e_TimeSlot.HOUR_2ndQUARTER;

            return e_TimeSlot.HOUR_1stQUARTER;
        }

        /// <summary>
        /// Uses the same text id for each day as DayTranslation, which ApiDayFromSystem relies on
        /// to compare the two. Values outside the seven days give "XXX".
        /// </summary>
        public static string SystemDayTranslation(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return LanguageManager.Instance[4034];
                case DayOfWeek.Tuesday: return LanguageManager.Instance[4035];
                case DayOfWeek.Wednesday: return LanguageManager.Instance[4036];
                case DayOfWeek.Thursday: return LanguageManager.Instance[4037];
                case DayOfWeek.Friday: return LanguageManager.Instance[4038];
                case DayOfWeek.Saturday: return LanguageManager.Instance[4039];
                case DayOfWeek.Sunday: return LanguageManager.Instance[4033];
            }

            return "XXX";
        }

        /// <summary>
        /// Sunday comes first, and each call builds a new list.
        /// </summary>
        public static List<e_DayOfWeek> DaysOfWeekList()
        {
            return new List<e_DayOfWeek>()
            {
                e_DayOfWeek.Sunday,
                e_DayOfWeek.Monday,
                e_DayOfWeek.Tuesday,
                e_DayOfWeek.Wednesday,
                e_DayOfWeek.Thursday,
                e_DayOfWeek.Friday,
                e_DayOfWeek.Saturday
            };
        }
        public static string DayTranslation(e_DayOfWeek day)
        {
            switch (day)
            {
                case e_DayOfWeek.Monday: return LanguageManager.Instance[4034];
                case e_DayOfWeek.Tuesday: return LanguageManager.Instance[4035];
                case e_DayOfWeek.Wednesday: return LanguageManager.Instance[4036];
                case e_DayOfWeek.Thursday: return LanguageManager.Instance[4037];
                case e_DayOfWeek.Friday: return LanguageManager.Instance[4038];
                case e_DayOfWeek.Saturday: return LanguageManager.Instance[4039];
                case e_DayOfWeek.Sunday: return LanguageManager.Instance[4033];
            }
            return "XXX";
        }

        /// <summary>
        /// Compares by exact string against the current language's texts. Any text that matches
        /// none of them, not only Sunday's name, returns Sunday.
        /// </summary>
        public static e_DayOfWeek TranslationToDay(string day)
        {
            if (day == LanguageManager.Instance[4034])
                return e_DayOfWeek.Monday;

            if (day == LanguageManager.Instance[4035])
                return e_DayOfWeek.Tuesday;

            if (day == LanguageManager.Instance[4036])
                return e_DayOfWeek.Wednesday;

            if (day == LanguageManager.Instance[4037])
                return e_DayOfWeek.Thursday;

            if (day == LanguageManager.Instance[4038])
                return e_DayOfWeek.Friday;

            if (day == LanguageManager.Instance[4039])
                return e_DayOfWeek.Saturday;

            return e_DayOfWeek.Sunday;
        }

        /// <summary>
        /// Converts by localized name, not by numeric value: it casts 0 to 6 to e_DayOfWeek and
        /// returns the first whose DayTranslation equals SystemDayTranslation of the day. If none
        /// matches, it returns Monday.
        /// </summary>
        private static e_DayOfWeek ApiDayFromSystem(DayOfWeek day)
        {
            for (int dayIndex = 0; dayIndex < 7; dayIndex++)
            {
                if (DayTranslation((e_DayOfWeek)dayIndex) == SystemDayTranslation(day))
                    return (e_DayOfWeek)dayIndex;
            }

            return e_DayOfWeek.Monday;
        }

        /// <summary>
        /// Every slot other than the first three, the 4th quarter included, gets the top two bits.
        /// </summary>
        private static byte GetThermostatSlotMask(e_TimeSlot slot)
        {
            switch (slot)
            {
                case e_TimeSlot.HOUR_1stQUARTER: return 3; // 00000011
                case e_TimeSlot.HOUR_2ndQUARTER: return 12; // 00001100
                case e_TimeSlot.HOUR_3rdQUARTER: return 48; // 00110000
            }

            return 192; // 11000000
        }
    }
}
