/*
 * Holds general sale display values (date, time, sales ID, reference and bitmap) as plain strings.
 */
namespace MeldaRen.Core.Buisness
{
    public class GeneralInfo
    {
        public string ShortDate { get; set; }
        public string ShortTime { get; set; }
        public string SalesID { get; set; }
        public string SalesReference { get; set; }
        public string Bitmap { get; set; }
    }
}
