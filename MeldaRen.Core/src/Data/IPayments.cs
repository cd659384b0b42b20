/*
 * Declares invoice lookups. It lists invoice ids for a session, leaving out paid invoices unless
 * includePaid is set, and returns totals for a list of invoice ids.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using System.Collections.Generic;
using EncryptionManager;

namespace MeldaRen.Core.Data
{
    public interface IPayments 
    {
        List<PaymentInvoiceTotals> GetInvoiceTotals(List<int> InvoiceIds);
        List<int> GetInvoices(string sessionId, bool includePaid = false);
    }
}
