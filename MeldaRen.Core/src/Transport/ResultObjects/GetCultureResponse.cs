using System.Globalization;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Carries the culture as System.Globalization.CultureInfo, the type the rest of the assembly uses
    /// under that name.
    /// </summary>
    public sealed class GetCultureResponse : BaseResponseObject
    {
        public CultureInfo CultureInfo { get; set; }
    }
}
