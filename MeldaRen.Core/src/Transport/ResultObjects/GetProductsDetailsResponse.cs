/*
 * Sealed response describing one product: its id, reference, descriptions in two languages, web
 * comments, calendar id, site group id, slot size, and its ResourceInd and RestrictGender values
 * from the constants namespace.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetProductsDetailsResponse : BaseResponseObject
    {
        public string CalendarId { get; set; }

        public int DensiitySlotSize { get; set; }

        public string Description { get; set; }

        public string ID { get; set; }

        public string Reference { get; set; }

        public ResourceInd ResourceInd { get; set; }

        public RestrictGender RestrictGender { get; set; }

        public string SiteGroupId { get; set; }

        public string SecondLanguageDescription { get; set; }

        public string WebComments { get; set; }
    }
}
