/*
 * Collects the library's shared constants: upper length limits for text fields of the records,
 * banner and manual locations, a release flag, a table of accepted analyzer configurations grouped
 * by product family, and a dealer check for K1. Apart from K1WhiteList, everything is plain data
 * that other code reads. K1WhiteList has no side effects and returns true only when the caller's
 * K1 flag is set and the last dealer is one of a fixed set. Nothing here changes at run time,
 * although the readonly array field fixes only the array reference, not the elements inside it.
 */
using EllaLio.Core.Data.Analyzer;



namespace EllaLio.Core
{
    public class LibConstants
    {

        public const string SERIALIZATION_FULL = "FULL_SERIALIZATION";
        /// <summary>
        /// The escaped backslash gives the relative path Images\banner.png, with a Windows-style
        /// separator.
        /// </summary>
        public static readonly string BannerPdfPath = "Images\\banner.png";

        /// <summary>
        /// Text length limits. These are const, so their values are copied into calling assemblies
        /// at compile time, and changing one means rebuilding those callers. In this first group,
        /// most fields allow 48, the address fields allow 146 and Notes allows 128.
        /// </summary>
        public const int MAX_LEN_TEXT_AnalyserModel = 48;
        public const int MAX_LEN_TEXT_AnalyserSN = 48;
        public const int MAX_LEN_TEXT_Operator = 48;
        public const int MAX_LEN_TEXT_Name = 48;
        public const int MAX_LEN_TEXT_Contact = 48;
        public const int MAX_LEN_TEXT_Surname = 48;
        public const int MAX_LEN_TEXT_Address = 146;
        public const int MAX_LEN_TEXT_Zip = 48;
        public const int MAX_LEN_TEXT_City = 48;
        public const int MAX_LEN_TEXT_Country = 48;
        public const int MAX_LEN_TEXT_StateProvince = 48;
        public const int MAX_LEN_TEXT_Phone = 48;
        public const int MAX_LEN_TEXT_Boiler = 48;
        public const int MAX_LEN_TEXT_BoilerAddress = 146;
        public const int MAX_LEN_TEXT_BoilerPhone = 48;
        public const int MAX_LEN_TEXT_Notes = 128;
        public const int MAX_LEN_TEXT_Email = 48;

        public const int MAX_LEN_TEXT_SiteName = 48;
        public const int MAX_LEN_TEXT_OperatorAddress = 146;

        public const int MAX_LEN_TEXT_OperatorPhone = 48;

        public const int MAX_LEN_TEXT_OperatorEmail = 48;

        public const int MAX_LEN_TEXT_Company = 48;


        /// <summary>
        /// The Cliente group uses a lower limit of 40 for every field except the zip, which is
        /// limited to 12.
        /// </summary>
        public const int MAX_LEN_TEXT_ClienteName = 40;

        public const int MAX_LEN_TEXT_ClienteContact = 40;

        public const int MAX_LEN_TEXT_ClientePhone = 40;

        public const int MAX_LEN_TEXT_ClienteEmail = 40;

        public const int MAX_LEN_TEXT_ClienteAddress = 40;

        public const int MAX_LEN_TEXT_ClienteZip = 12;

        public const int MAX_LEN_TEXT_ClienteCity = 40;

        public const int MAX_LEN_TEXT_ClienteStateProvince = 40;

        public const int MAX_LEN_TEXT_ClienteCountry = 40;

        public const int MAX_LEN_TEXT_ClienteNotes = 40;


        /// <summary>
        /// Every Sito limit is 40.
        /// </summary>
        public const int MAX_LEN_TEXT_SitoTag = 40;

        public const int MAX_LEN_TEXT_SitoManuf = 40;

        public const int MAX_LEN_TEXT_SitoModel = 40;

        public const int MAX_LEN_TEXT_SitoSN = 40;

        public const int MAX_LEN_TEXT_SitoPower = 40;

        public const int MAX_LEN_TEXT_SitoType = 40;

        public const int MAX_LEN_TEXT_SitoNotes = 40;


        /// <summary>
        /// The Intervento limits are also 40.
        /// </summary>
        public const int MAX_LEN_TEXT_InterventoOperatore = 40;

        public const int MAX_LEN_TEXT_InterventoNotes = 40;

        /// <summary>
        /// ImportBatch shares the 146 limit of the address fields above.
        /// </summary>
        public const int MAX_LEN_TEXT_ImportBatch = 146;

        /// <summary>
        /// This is static readonly rather than const, so it is read at run time and a changed value
        /// takes effect without recompiling the code that uses it.
        /// </summary>
        public static readonly bool BETA_VERSION = false;

        /// <summary>
        /// Each entry pairs a product family with two small numbers. The same pairs recur under
        /// several families, so a pair is tied to its family and not accepted on its own. The table
        /// has 61 entries. K0 has 16. K6 has 17: the same as K0 plus (0,18). K1 has 16: it has no
        /// (2,x) pairs and no (255,255), but adds (3,15), (4,16) and (4,17). H20010 and H20021 have
        /// 4 each, and H20020 and POMX0x have 2 each. The comma after the last entry is legal in a
        /// C# array initializer.
        /// </summary>
        public static readonly DataStructs.CONFIGURATION_TYPE[] ACCEPTED_CONFS = new DataStructs.CONFIGURATION_TYPE[] {
            //Intake //BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,2,11),
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,2,12),
            //Pcombustibile //BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,1,1),
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,1,9),
            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,0),

            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,255,255),
            
            //CO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,2),
            //NO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,3),
            //NO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,4),
            //SO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,5),
            //H2S
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,6),
            //HCL
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,7),
            //NH3
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,8),
            //CH4
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,10),
            //Temp.Gas
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,13),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K0,0,14),





            //Intake //BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,2,11),
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,2,12),
            //Pcombustibile //BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,1,1),
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,1,9),
            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,0),
            
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,255,255),
            
            //CO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,2),
            //NO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,3),
            //NO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,4),
            //SO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,5),
            //H2S
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,6),
            //HCL
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,7),
            //NH3
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,8),
            //CH4
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,10),
            //Temp.Gas
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,13),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,14),
            //K0
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K6,0,18),





            //Pcombustibile //BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,1,1),
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,1,9),
            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,0),
            
            //CO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,2),
            //NO
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,3),
            //NO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,4),
            //SO2
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,5),
            //H2S
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,6),
            //HCL
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,7),
            //NH3
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,8),
            //CH4
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,10),
            //Temp.Gas
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,13),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,0,14),
            //Part Mat.
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,3,15),
            //PISTON I
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,4,16),
            //PISTON II
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_K1,4,17),






            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010,0,0),
            //Pcombustibile BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010,1,1),
            //Temp.Gas
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010,0,13),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20010,0,14),



            //Pcombustibile BIDI
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021,1,1),
            //Temp.Gas
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021,0,13),
            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021,0,0),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20021,0,14),


            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20020,0,0),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_ROOT_H20020,0,14),




            //Oxygen
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_POMX0x,0,0),
            //Temp.Aria
            new     DataStructs.CONFIGURATION_TYPE(PRODUCT_FAMILY_ENUM.PRODUCT_FAMILY_POMX0x,0,14)
         ,
        };

        public static readonly string PRJ_ADD = "SE";

        /// <summary>
        /// Combines a flag supplied by the caller with the last known dealer. For example,
        /// (DEALER_SE_B, true) gives true, (DEALER_SE_B, false) gives false, and (null, true) gives
        /// false.
        /// </summary>
        public static bool K1WhiteList
            (DEALER_ENUM? dealerLast, bool K1)
        {
            // The flag is checked first, so a false flag returns false whatever the dealer is.
            if (K1 == false)
            {
                return false;
            }
            // A null dealer skips the list and falls through to false.
            if (dealerLast.HasValue)
            {
                // The dealer is compared against exactly five enum values. Any other value,
                // including values added to DEALER_ENUM later, is rejected unless it is added
                // here.
                if(dealerLast == DEALER_ENUM.DEALER_KIP ||
                    dealerLast == DEALER_ENUM.DEALER_SE_A ||
                    dealerLast == DEALER_ENUM.DEALER_SE_B ||
                    dealerLast == DEALER_ENUM.DEALER_SE_C ||
                   dealerLast == DEALER_ENUM.DEALER_SE_D)
                {
                    return true;
                }
            }
            // This is reached when the flag is set but the dealer is missing or not in the list.
            return false;
        }

        /// <summary>
        /// Absolute location of the manual whose file name ends in ita; changing the host or path
        /// means editing this literal.
        /// </summary>
        public static readonly string MANUAL_ITA = "http://www.vendor.example/sites/default/files/sites/default/files/software/manualsw-ita.pdf";

        /// <summary>
        /// This is the counterpart ending in eng, with the same host and path except for the file
        /// name.
        /// </summary>
        public static readonly string MANUAL_ENG = "http://www.vendor.example/sites/default/files/sites/default/files/software/manualsw-eng.pdf";

        /// <summary>
        /// This name uses dots where BannerPdfPath uses a backslash, so it is not the same kind of
        /// path as BannerPdfPath.
        /// </summary>
        public static readonly string BannerPdfMobile = "AASW15.Assets.banner_SE.png";

    }
}
