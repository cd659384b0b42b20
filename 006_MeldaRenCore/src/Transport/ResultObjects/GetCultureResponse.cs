using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Carries the CultureInfo type from HelperClasses, not System.Globalization.
    /// </summary>
    public sealed class GetCultureResponse : BaseResponseObject
    {
        public CultureInfo CultureInfo { get; set; }
    }
}
