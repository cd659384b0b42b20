/*
 * Pairs each infringement type with the response configured for it, and builds the standard set of
 * those pairs from an EntryPointDetails record. Each Infringement only holds its two values, and
 * ToString renders them as, for example, "[UnpaidSales]: DenyEntry".
 */
using System.Collections.Generic;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class Infringement
    {
        private EntrypointInfringementType _type;

        public EntrypointInfringementType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        private EntrypointResponse _response;

        public EntrypointResponse Response
        {
            get { return _response; }
            set { _response = value; }
        }

        public Infringement(EntrypointInfringementType type, EntrypointResponse response)
        {
            _type = type;
            _response = response;
        }

        public override string ToString()
        {
            return string.Format("[{0}]: {1}", _type, _response);
        }
    }

    public class Infringements : List<Infringement>
    {
        /// <summary>
        /// Adds seven entries in a fixed order, copying each response indicator from details.
        /// StatusRestriction is always None, and unlike InfringementResponses no primary-link or
        /// restriction entries are added.
        /// </summary>
        public Infringements(EntryPointDetails details)
            : base()
        {
            Add(new Infringement(EntrypointInfringementType.InvalidEntryTime, details.InvalidEntryTimeInd));
            Add(new Infringement(EntrypointInfringementType.ReceptionMessages, details.MessagesInd));
            Add(new Infringement(EntrypointInfringementType.OfficeMessages, details.MessagesOfficeInd));
            Add(new Infringement(EntrypointInfringementType.UnpaidSales, details.UnpaidSalesInvoicesInd));
            Add(new Infringement(EntrypointInfringementType.NoEntryPointSubscription, details.NoSubscriptionInd));
            Add(new Infringement(EntrypointInfringementType.NoCurrentEntryPointSubscription, details.ExpiredSubscriptionInd));
            Add(new Infringement(EntrypointInfringementType.StatusRestriction, EntrypointResponse.None));
        }
    }
}
