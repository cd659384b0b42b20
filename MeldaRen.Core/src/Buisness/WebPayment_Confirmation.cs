using System;

using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;


namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// This class will be a used to do all actions related to WebPayment Confirmation Table
    /// </summary>
    public class WebPayment_Confirmation : BaseBusinessObject
    {
        /// <summary>
        /// Returns memberId of the member whose payment feeds into the web_payment_confirmation table is completed
        /// </summary>
        /// <param name="olaRef">olar reference created by calling CCMobile application</param>
        public Int32 GetMemberIdByOlaRef(Int32 olaRef)
        {
            // Each call creates a new data object with the default connection.
            Data.WebPayment_Confirmation webPayConfirmation = new Data.WebPayment_Confirmation();
            return webPayConfirmation.GetMemberIdByOlaRef(olaRef);
        }

        /// <summary>
        /// Returns the complete detail of the web_payment_confirmation record, whose olaref is given in the parameter.
        /// </summary>
        public WebPaymentConfirmation GetWebPaymentConfirmationByOlaref(Int32 olaRef)
        {
            // The record is looked up by olaRef. What comes back when there is no match is decided
            // by the data layer.
            Data.WebPayment_Confirmation webPayConfirmation = new Data.WebPayment_Confirmation();
            return webPayConfirmation.GetWebPaymentConfirmationByOlaref(olaRef);
        }
    }
}
