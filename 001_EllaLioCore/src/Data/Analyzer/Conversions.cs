/*
 * Static lookup tables for gas, pressure, temperature, altitude and velocity readings: conversion
 * factors between display units and a resolution value for each unit. The gas tables share one
 * nine-slot order, and EfficiencyDependant indexes it by casting UNIT_GAS_ENUM to byte. So
 * combDep, efficiencyDependant, every nine-entry conv array and every gas resolution array must
 * keep the same meaning per slot. Each gas class reaches the shared outer flags through its own
 * combDep property and EfficiencyDependant method, and adds its own factors and resolution
 * variants for callers to choose from. All arrays are public and mutable, and the properties
 * return the shared instances, so a write through one gas class is seen by every gas class.
 */
namespace EllaLio.Core.Data.Analyzer
{
    public static class Conversions
    {

        /// <summary>
        /// One flag per gas-unit slot, shared by every gas class through its combDep property.
        /// Slots 2, 3, 5, 7 and 8 are true; the inline labels of the resolution tables mark slot 8
        /// as %combDep.
        /// </summary>
        public static bool[] combDep = new bool[]
        { 
            false, false, true, true, false, true, false, true, true
        };
        /// <summary>
        /// One flag per gas-unit slot, read by each gas class's EfficiencyDependant. Only slot 8 is
        /// true, and slot 8 is also set in combDep.
        /// </summary>
        public static bool[] efficiencyDependant = new bool[]
        {
            false, false, false, false, false, false, false, false, true
        };

        /// <summary>
        /// Holds only a resolution table. It has no conv factors and no flag accessors, unlike the
        /// other gas classes.
        /// </summary>
        public static class Unit_O2
        {

            /// <summary>
            /// Resolution per gas-unit slot, with the slot labels given inline. It is 0 everywhere
            /// except -1 at the % slot (6) and the %combDep slot (8).
            /// </summary>
            public static int[] resol = new int[] {
                0,//ppmvd
                0,//ppmvw
                0,//mgNm3
                0,//mgm3
                0,
                0,
                -1,//%
                0,//ppmNOX
                -1//%combDep
            };
        }
        public static class Unit_CO
        {

            /// <summary>
            /// The outer field is qualified because, inside this nested class, a bare combDep
            /// resolves to this property. Without the qualifier the getter would call itself until
            /// the stack overflows. The same pattern repeats in every gas class below.
            /// </summary>
            public static bool[] combDep { get { return Conversions.combDep; } }
            /// <summary>
            /// Casts the unit to byte and uses it as an index into the shared nine-entry
            /// efficiencyDependant array. A unit value above 8 throws IndexOutOfRangeException.
            /// Only slot 8 returns true; for example, passing the unit whose byte value is 8 gives
            /// true, and 0 gives false.
            /// </summary>
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Factors per gas-unit slot. Slot 4 is slot 1 divided by 1000 (1.24922 gives
            /// 0.00124922). The M suffix on the divisors makes 1/1000M and 1/10000M decimal
            /// division; written as 1/1000 they would be integer zero. Slot 6 (1/10000) maps 10000
            /// ppm to 1 in the slot the resolution tables label %. Slot 8 is
            /// 745712155/1000000000000 = 0.000745712155 exactly.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                1,//ppm
                1.24922M,
                1,//vol%
                0.277778M,
                0.00124922M,
                1/1000M,
                1/10000M,
                0.277778M,
                745712155/1000000000000M
            };
            /// <summary>
            /// Base resolution per slot for CO, labelled inline. Several other tables equal it: the
            /// _20000 and _ext variants, and the base tables of NO, NO2, SO2, H2S, NH3 and H2. A
            /// caller picks one table per sensor variant.
            /// </summary>
            public static int[] resolTYPE_CO = {
                0,//ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,//%
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// Every slot is one more than in resolTYPE_CO; for example ppmvd is 0 there and 1
            /// here. It is identical to resolTYPE_CO_LOW_DIL and resolTYPE_CO_100000.
            /// </summary>
            public static int[] resolTYPE_CO_DIL = {
                1,//ppmvd
                1,                  //        ppmvw
                1,                  //        mgNm3
                0,                  //        mgm3
                -2,                  //        mg/kWh
                -2,                  //        g/GJ
                -3,//%
                0,                  //               ppmNOx
                0//%
            };
            /// <summary>
            /// Every slot is one less than in resolTYPE_CO; for example mg/kWh goes from -3 to -4.
            /// The LOW tables of NO, NO2, SO2, H2S, NH3 and H2 repeat these exact values.
            /// </summary>
            public static int[] resolTYPE_CO_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };
            /// <summary>
            /// Same values as resolTYPE_CO_DIL, so the LOW sensor variant keeps the same resolution
            /// once diluted.
            /// </summary>
            public static int[] resolTYPE_CO_LOW_DIL = {
                1,	                //        ppmvd
                1,                  //        ppmvw
                1,                  //       mgNm3
                0,                  //       mg/m3
                -2,                  //        mg/kWh
                -2,                 //        g/GJ
                -3,                  //        %
                0,                  //        ppmNOx
                0//%combDep
            };
            /// <summary>
            /// Same values as resolTYPE_CO in every slot.
            /// </summary>
            public static int[] resolTYPE_CO_20000 = {
                0,	                //       ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //       mg/m3
                -3,                  //        mg/kWh
                -3,                 //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// The first seven slots are two more than in resolTYPE_CO (ppmvd 2, g/GJ -1, % -2).
            /// The ppmNOx slot stays at -1 and the %combDep slot is 1, so this table is not a
            /// uniform shift.
            /// </summary>
            public static int[] resolTYPE_CO_20000_DIL = {
                2,	                //       ppmvd
                2,                  //        ppmvw
                2,                  //       mgNm3
                1,                  //       mg/m3
                -1,                  //        mg/kWh
                -1,                 //        g/GJ
                -2,                  //        %
                -1,                  //        ppmNOx
                1//%combDep
            };
            /// <summary>
            /// Same values as resolTYPE_CO_DIL.
            /// </summary>
            public static int[] resolTYPE_CO_100000 = {
                1,	//       ppmvd
                1,                  //        ppmvw
                1,                  //       mgNm3
                0,                  //       mg/m3
                -2,                  //        mg/kWh
                -2,                 //        g/GJ
                -3,                  //        %
                0,                  //        ppmNOx
                0//%combDep
            };

            /// <summary>
            /// Matches resolTYPE_CO except the ppmNOx slot, which is 0 here instead of -1.
            /// </summary>
            public static int[] resolTYPE_COIR = {
                0,	//      ppmvd
                0,                  //       ppmvw
                0,                  //      mgNm3
                -1,                  //       mg/m3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                0,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// Same values as resolTYPE_CO in every slot.
            /// </summary>
            public static int[] resolTYPE_CO_ext = {
                0,                  //      ppmvd
                0,                     //   ppmvw
                0,                     //    mgNm3
                -1,                     //   mg/m3
                -3,                     //   mg/kWh
                -3,                     //   g/GJ
                -4,                     //   %
                -1,                  //        ppmNOx
                -1//%combDep
            };
        }

        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_NO
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Factors laid out like Unit_CO.conv. Slot 4 is slot 1 divided by 1000 (1.33845 gives
            /// 0.00133845), and slots 0, 2, 3, 5, 6, 7 and 8 hold the same values as CO.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 1.33845M,
                 1,//vol%
                 0.277778M,
                 0.00133845M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155/1000000000000M
            };

            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_NO = {
                0,//ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// Same values as resolTYPE_CO_LOW, one below resolTYPE_NO in every slot.
            /// </summary>
            public static int[] resolTYPE_NO_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };
        }

        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_NO2
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Only slots 1 and 4 differ from the CO factors, and slot 4 is slot 1 divided by 1000
            /// (2.05229 gives 0.00205229).
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 2.05229M,
                 1,//vol%
                 0.277778M,
                 0.00205229M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155/1000000000000M
            };

            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_NO2 = {
                0,//ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// One below resolTYPE_NO2 in every slot, as with the other LOW tables.
            /// </summary>
            public static int[] resolTYPE_NO2_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };
        }

        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_SO2
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Only slots 1 and 4 differ from the CO factors, and slot 4 is slot 1 divided by 1000
            /// (2.85535 gives 0.00285535).
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 2.85535M,
                 1,//vol%
                 0.277778M,
                 0.00285535M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155/1000000000000M
            };

            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_SO2 = {
                0,//ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// One below resolTYPE_SO2 in every slot.
            /// </summary>
            public static int[] resolTYPE_SO2_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };
        }

        /// <summary>
        /// Shares the flag accessors, but its factor table is zero in most slots.
        /// </summary>
        public static class Unit_CxHy
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }


            /// <summary>
            /// Only slot 0 (1) and slot 6 (0.0001) are non-zero. Any product a caller takes with
            /// another slot's factor yields 0.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 0,
                 0,//vol%
                 0,
                 0,
                 0,
                 0.0001M,
                 0,
                 0
            };

            /// <summary>
            /// Differs from the other gas tables: ppmvd is 2, the % slot is -2, %combDep is -1 and
            /// every other slot is 0.
            /// </summary>
            public static int[] resolTYPE_CxHy = {
                2,//ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                0,                  //        mgm3
                0,                  //        mg/kWh
                0,                  //        g/GJ
                -2,                  //        %
                0,                  //        ppmNOx
                -1//%combDep
            };
        }
        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_H2S
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Only slots 1 and 4 differ from the CO factors, and slot 4 is slot 1 divided by 1000
            /// (1.51691 gives 0.00151691).
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 1.51691M,
                 1,//vol%
                 0.277778M,
                 0.00151691M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155/1000000000000M
            };


            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_H2S = {
                0,                  //        ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };

            /// <summary>
            /// One below resolTYPE_H2S in every slot.
            /// </summary>
            public static int[] resolTYPE_H2S_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };
        }
        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_NH3
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Slot 4 is written as slot 1 times 0.001, giving 0.000760046 and keeping the
            /// divide-by-1000 relation the other gas tables hold. The M on both operands keeps the
            /// product decimal.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 0.760046M,
                 1,//vol%
                 0.277778M,
                 0.760046M*0.001M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155M/1000000000000M
            };

            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_NH3 = {
                0,                  //        ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// One below resolTYPE_NH3 in every slot.
            /// </summary>
            public static int[] resolTYPE_NH3_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };

        }
        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with its own conv factors and a
        /// base and LOW resolution table.
        /// </summary>
        public static class Unit_H2
        {
            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Slot 4 is slot 1 divided by 1000 (0.08993 gives 0.00008993). The other slots match
            /// the CO factors.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 0.08993M,
                 1,//vol%
                 0.277778M,
                 0.00008993M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155M/1000000000000M
            };

            /// <summary>
            /// Same values as resolTYPE_CO.
            /// </summary>
            public static int[] resolTYPE_H2 = {
                0,                  //        ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -4,                  //        %
                -1,                  //        ppmNOx
                -1//%combDep
            };
            /// <summary>
            /// One below resolTYPE_H2 in every slot.
            /// </summary>
            public static int[] resolTYPE_H2_LOW = {
                -1,	                //        ppmvd
                -1,                  //        ppmvw
                -1,                  //        mgNm3
                -2,                  //        mg/m3
                -4,                  //        mg/kWh
                -4,                  //        g/GJ
                -5,                  //        %
                -2,                  //        ppmNOx
                -2//%combDep
            };

        }
        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, but has a single resolution
        /// table.
        /// </summary>
        public static class Unit_CO2IR
        {

            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Slot 4 is slot 1 divided by 1000 (1.9631 gives 0.0019631). The other slots match the
            /// CO factors.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 1.9631M,
                 1,//vol%
                 0.277778M,
                 0.0019631M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155M/1000000000000M
            };


            /// <summary>
            /// Matches resolTYPE_CO except the % slot (-3 instead of -4) and the ppmNOx slot (0
            /// instead of -1).
            /// </summary>
            public static int[] resolTYPE_CO2IR = {
                0,                  //        ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -3,                  //        %
                0,                  //        ppmNOx
                -1//%combDep
            };
        }
        /// <summary>
        /// Uses the same flag accessors and slot order as Unit_CO, with a single resolution table.
        /// </summary>
        public static class Unit_HCIR
        {

            public static bool[] combDep { get { return Conversions.combDep; } }
            public static bool EfficiencyDependant(UNIT_GAS_ENUM mu)
            {
                return efficiencyDependant[(byte)mu];
            }

            /// <summary>
            /// Slot 4 is slot 1 divided by 1000 (0.7138 gives 0.0007138). The other slots match the
            /// CO factors.
            /// </summary>
            public static decimal[] conv = new decimal[] {
                 1,//ppm
                 0.7138M,
                 1,//vol%
                 0.277778M,
                 0.0007138M,
                 1/1000M,
                 1/10000M,
                 0.277778M,
                 745712155M/1000000000000M
            };


            /// <summary>
            /// Matches resolTYPE_CO except the % slot (-2) and the ppmNOx slot (0).
            /// </summary>
            public static int[] resolTYPE_HCIR = {
                0,                  //        ppmvd
                0,                  //        ppmvw
                0,                  //        mgNm3
                -1,                  //        mgm3
                -3,                  //        mg/kWh
                -3,                  //        g/GJ
                -2,                  //        %
                0,                  //        ppmNOx
                -1//%combDep
            };
        }
        /// <summary>
        /// Unlike its siblings, this class is not static and has a public empty constructor, though
        /// its only data member is a static array.
        /// </summary>
        public class Unit_CL2
        {
            public Unit_CL2()
            {

            }
            /// <summary>
            /// Holds two factors only, so an index above 1 throws, unlike the nine-entry gas
            /// tables.
            /// </summary>
            public static decimal[] conv = {
                                 1,//ppm
                 3.16347M
            };
        }
        /// <summary>
        /// Pressure tables. Their seven-slot order is separate from the gas order, so a gas unit
        /// index must not be used here.
        /// </summary>
        public static class Unit_P
        {
            /// <summary>
            /// Seven factors, one per pressure slot. Slot 1 is 1, and slots 0 and 2 both hold 0.01.
            /// </summary>
            public static decimal[] conv = {
                0.01M,
                1,
                0.01M,
                0.10197162M,
                0.0075006150M,
                0.0040146309M,
                0.00014503774M
            };

            /// <summary>
            /// Resolution per pressure slot, in the same seven-slot order as conv. Read the values
            /// by position.
            /// </summary>
            public static int[] resolTYPE_P_HIGH = {
                -2,                  //        mbar
                0,                  //        ppmvw
                -2,                  //        mm Hg
                -1,                  //        mm H2O
                -3,                  //        mg/kWh
                -3,                 //        '%
                -4                  //        Bar
            };

            /// <summary>
            /// Every slot is one below resolTYPE_P_HIGH; for example slot 0 goes from -2 to -3.
            /// </summary>
            public static int[] resolTYPE_P_LOW = {
                -3,	                //        mbar
                -1,                  //        ppmvw
                -3,                  //        mm Hg
                -3,                  //        mm H2O
                -4,                  //        mg/kWh
                -4,                 //        '%
                -5                  //        Bar
            };
        }

        /// <summary>
        /// Temperature is converted by a slope and offset rather than by a single factor, so it
        /// uses two parallel arrays indexed °C = 0 and °F = 1.
        /// </summary>
        public static class Unit_T
        {

            /// <summary>
            /// Slope per temperature slot, paired by index with convA0. For °F, 1.8 with offset 32
            /// matches the standard Celsius-to-Fahrenheit line: 100 °C × 1.8 + 32 = 212 °F.
            /// </summary>
            public static decimal[] convA1 = {
                1.0M,//°C
                1.8M//°F
            };

            /// <summary>
            /// Offset per temperature slot, paired by index with convA1. °C has offset 0, so slope
            /// 1 and offset 0 leave a Celsius value unchanged.
            /// </summary>
            public static decimal[] convA0 = { 0M, 32M };

            /// <summary>
            /// Every temperature resolution table here holds -1 for both °C and °F.
            /// </summary>
            public static int[] resolTYPE_T_RTD = {
            -1,	        //  °C
            -1              //  °F
            };

            /// <summary>
            /// Same values as resolTYPE_T_RTD.
            /// </summary>
            public static int[] resolTYPE_T_TcK =
            {
                -1,	        //  °C
                -1          //  °F
            };

            /// <summary>
            /// Same values as resolTYPE_T_RTD.
            /// </summary>
            public static int[] resolTYPE_T_TcT =
            {
            -1,	        //  °C
            -1          //  °F
            };
            /// <summary>
            /// Same values as resolTYPE_T_RTD.
            /// </summary>
            public static int[] res_Tboiler = {
                -1,	        //  °C
                -1          //  °F

            };


        }
        /// <summary>
        /// Two-slot tables, with metres in slot 0.
        /// </summary>
        public static class Unit_Altitude
        {
            /// <summary>
            /// Slot 0 (m) is 1, and slot 1 scales by 3.28083.
            /// </summary>
            public static decimal[] conv = {
                 1,//m
                 3.28083M
            };
            /// <summary>
            /// Resolution is 1 for both altitude slots, unlike the non-positive values that most
            /// other tables use.
            /// </summary>
            public static int[] resol = {
                                1,
                 1
            };
        }

        /// <summary>
        /// Four-slot tables, with metres per second in slot 0.
        /// </summary>
        public static class Unit_Velocity
        {
            /// <summary>
            /// Slot 0 (mps) is 1, and the other three slots each hold their own factor.
            /// </summary>
            public static decimal[] conv = {
                 1,//mps
                 3.6M,
                 196.8504M,
                 2.236936M

            };


            /// <summary>
            /// Resolution per velocity slot, in the same order as conv. Slot 2 is 0 and the rest
            /// are -1.
            /// </summary>
            public static int[] resolPitot = {
                -1,
 -1,
 0,
 -1
            };
        }

    }
}
