/*
 * Identifies electronic funds transfer systems by explicit integer codes, with None as zero.
 */
namespace MeldaRen.Core.Buisness
{
    public enum EftSystem
    {
        None = 0,
        BacsAccessEuropeDd = 1,
        Aib = 2,
        UlsterBank = 3,
        NationalIrishBank = 4,
        BankOfIreland = 5,
        AustralianDd = 6,
        DutchGuilders = 7,
        French = 8,
        Spanish = 9,
        SwissBank = 10,
        German = 11,
        Italian = 12,
        BacsAccessEuropeCc = 13,
        AustralianCc = 14,
        SwissPostOffice = 15,
        Austrian = 16,
        DutchEuro = 17,
        Swedish = 18,
        /// <summary>
        /// Codes 19 and 20 are not used, so values are not contiguous and must be matched by
        /// number, not position.
        /// </summary>
        SmartDebitDd = 21,
        SmartDebitUpg=22
    }
}
