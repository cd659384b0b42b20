/*
 * Models how an entry point reacts to each infringement or restriction type and combines those
 * reactions into one outcome. Each InfringementResponse holds a type, its configured response and
 * a tri-state ApplyInfringement flag that stays null until a check sets it. InfringementResponses
 * holds one such entry per type, built from an EntryPointDetails record or, through
 * GetInfringementResponses, from a data row. After callers set the flags,
 * GetAverageInfringementResponse ranks the applied infringement types and
 * GetAverageRestrictionResponse ranks the three permit-style restriction types. Reset returns
 * every flag to null so the list can be checked again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    /// <summary>
    /// Determines and sets the response to an infringement
    /// </summary>
    public class InfringementResponse
    {
        private EntrypointInfringementResponseType _type;
        public EntrypointInfringementResponseType Type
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

        /// <summary>
        /// Null means not checked, true means the infringement applies, and false means it was
        /// checked and is fine, matching the Apply/OK/Not checked text in ToString.
        /// </summary>
        private bool? _applyInfringement;
        public bool? ApplyInfringement
        {
            get
            {
                // Rebuilds the nullable from its parts, which gives the same value as returning
                // the field directly.
                return (_applyInfringement.HasValue ? new bool?(_applyInfringement.Value) : null);
            }
            set
            {
                _applyInfringement = value;
            }
        }

        /// <summary>
        /// True only when the flag has been set to true and the configured response is DenyEntry; a
        /// null or false flag counts as not applied.
        /// </summary>
        public bool IsDeny
        {
            get
            {
                return ((ApplyInfringement ?? false) && (EntrypointResponse.DenyEntry == Response));
            }
        }

        /// <summary>
        /// Same rule as IsDeny but for ChargeInfringment, so at most one of the two can be true for
        /// a given entry.
        /// </summary>
        public bool IsCharge
        {
            get
            {
                return ((ApplyInfringement ?? false) && (EntrypointResponse.ChargeInfringment == Response));
            }
        }

        /// <summary>
        /// New entries start unchecked, so neither averaging method takes them into account until
        /// ApplyInfringement is set.
        /// </summary>
        public InfringementResponse(EntrypointInfringementResponseType type, EntrypointResponse response)
        {
            _type = type;
            _response = response;
            _applyInfringement = null;
        }

        /// <summary>
        /// Returns a list of possible infringement responses (set by entry point configuration) for a particular/specific row having infringements
        /// </summary>
        /// <param name="infringementRow"></param>
        public static List<InfringementResponse> GetInfringementResponses(DataRow infringementRow)
        {
            // Builds the same twelve types in the same order as the InfringementResponses
            // constructor, but reads each indicator column as a byte and casts it to
            // EntrypointResponse. StatusRestriction and NoPermittedResource are fixed values, not
            // columns.
            List<InfringementResponse> responses = new List<InfringementResponse>();
            // A value that Convert.ToByte cannot turn into a byte, such as DBNull or non-numeric
            // text, makes the whole method return null rather than a partial list, so callers must
            // handle null.
            try
            {
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.InvalidEntryTime, (EntrypointResponse)Convert.ToByte(infringementRow["InvalidEntryTimeInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.ReceptionMessages, (EntrypointResponse)Convert.ToByte(infringementRow["MessagesInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.OfficeMessages, (EntrypointResponse)Convert.ToByte(infringementRow["MessagesOfficeInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.UnpaidSales, (EntrypointResponse)Convert.ToByte(infringementRow["UnpaidSalesInvoicesInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.PrimaryLinkUnpaidSales, (EntrypointResponse)Convert.ToByte(infringementRow["PrimaryLinkUnpaidSalesInvoicesInd"])));
                // Column names differ from the EntryPointDetails property names, for example
                // NoSubscriptionsInd here against NoSubscriptionInd there.
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoEntryPointSubscription, (EntrypointResponse)Convert.ToByte(infringementRow["NoSubscriptionsInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoCurrentEntryPointSubscription, (EntrypointResponse)Convert.ToByte(infringementRow["ExpiredSubscriptionsInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.StatusRestriction, EntrypointResponse.None));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedSite, (EntrypointResponse)Convert.ToByte(infringementRow["RestrictedSitesInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedSubscription, (EntrypointResponse)Convert.ToByte(infringementRow["RestrictedSubscriptionsInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedProduct, (EntrypointResponse)Convert.ToByte(infringementRow["RestrictedProductInd"])));
                responses.Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedResource, EntrypointResponse.DenyEntry));
            }
            catch (FormatException) { return null; }
            catch (InvalidCastException) { return null; }
            return responses;
        }

        /// <summary>
        /// Only clears the flag; the type and the configured response are kept.
        /// </summary>
        public void Reset()
        {
            _applyInfringement = null;
        }

        /// <summary>
        /// Return a string pair that best represents (as a string) the infringement type and response type, for display in a front-end grid, etc.
        /// </summary>
        /// <returns></returns>
        public KeyValuePair<string, string> ToStringPair()
        {
            KeyValuePair<string, string> kvp = new KeyValuePair<string, string>(string.Empty, Response.ToString());
            string key = string.Empty;

            // The key joins a response prefix with the type name, for example DenyEntry with
            // UnpaidSales gives "DenyUnpaidSales"; any other response, such as None, leaves the
            // key empty.
            switch (Response)
            {
                case EntrypointResponse.AllowEntry: key = string.Format("Allow{0}", Type); break;
                case EntrypointResponse.ChargeInfringment: key = string.Format("Charge{0}", Type); break;
                case EntrypointResponse.DenyEntry: key = string.Format("Deny{0}", Type); break;
            }

            string value = string.Empty;

            // The value is a display label for the type, for example
            // NoCurrentEntryPointSubscription shows as "Membership Not In Date"; a type not listed
            // leaves it empty.
            switch (Type)
            {
                case EntrypointInfringementResponseType.UnpaidSales: value = "Unpaid Sales"; break;
                case EntrypointInfringementResponseType.PrimaryLinkUnpaidSales: value = "Primary/Linked Member Unpaid Sales"; break;
                case EntrypointInfringementResponseType.ReceptionMessages: value = "Reception Messages"; break;
                case EntrypointInfringementResponseType.OfficeMessages: value = "Office Messages"; break;
                case EntrypointInfringementResponseType.NoCurrentEntryPointSubscription: value = "Membership Not In Date"; break;
                case EntrypointInfringementResponseType.InvalidEntryTime: value = "Invalid Entry Time"; break;
                case EntrypointInfringementResponseType.NoEntryPointSubscription: value = "No Entry Point Membership"; break;
                case EntrypointInfringementResponseType.NoPermittedSubscription: value = "Membership Type Restriction"; break;
                case EntrypointInfringementResponseType.NoPermittedSite: value = "Site Restriction"; break;
                case EntrypointInfringementResponseType.NoPermittedProduct: value = "Product Restriction"; break;
                case EntrypointInfringementResponseType.NoPermittedResource: value = "Resource Restriction"; break;
                case EntrypointInfringementResponseType.StatusRestriction: value = "Status Restriction"; break;
            }

            return new KeyValuePair<string, string>(key, value);
        }

        public override string ToString()
        {
            // Example output: "[OfficeMessages]: ChargeInfringment => Apply".
            string applied = (_applyInfringement.HasValue ? (_applyInfringement.Value ? "Apply" : "OK") : "Not checked");

            return string.Format("[{0}]: {1} => {2}", _type, _response, applied);
        }
    }

    /// <summary>
    /// Infringement Response object
    /// </summary>
    public class InfringementResponses : List<InfringementResponse>
    {
        /// <summary>
        /// Find returns null when the list has no entry of that type, so callers must check the
        /// result before using it.
        /// </summary>
        public InfringementResponse this[EntrypointInfringementResponseType type]
        {
            get
            {
                return Find(inf => inf.Type == type);
            }
            // Setting replaces any existing entry of that type, so the indexer getter then finds
            // the new one.
            set
            {
                // Also removes value itself if it is already listed under another type, so the
                // same object is never listed twice; the new entry goes to the end of the list.
                RemoveAll(inf => inf.Type == type || inf == value);
                Add(value);
            }
        }

        /// <summary>
        /// Creates one entry for each of the twelve response types, all unchecked.
        /// StatusRestriction is fixed at None and NoPermittedResource at DenyEntry, and the rest
        /// come from details.
        /// </summary>
        public InfringementResponses(EntryPointDetails details)
            : base()
        {
            Add(new InfringementResponse(EntrypointInfringementResponseType.InvalidEntryTime, details.InvalidEntryTimeInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.ReceptionMessages, details.MessagesInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.OfficeMessages, details.MessagesOfficeInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.UnpaidSales, details.UnpaidSalesInvoicesInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.PrimaryLinkUnpaidSales, details.PrimaryLinkUnpaidSalesInvoices));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoEntryPointSubscription, details.NoSubscriptionInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoCurrentEntryPointSubscription, details.ExpiredSubscriptionInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.StatusRestriction, EntrypointResponse.None));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedSite, details.RestrictedSitesInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedSubscription, details.RestrictedSubscriptionInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedProduct, details.RestrictedProductInd));
            Add(new InfringementResponse(EntrypointInfringementResponseType.NoPermittedResource, EntrypointResponse.DenyEntry));
        }

        // Infringements : Law of averaging calculation, infringement response type
        /// <summary>
        /// Performs a "Law of Averaging," similar to what occurs in SQL, to determine the strictest of the entry point infringement responses (in relation 
        /// to most-restrictive = DenyEntry)
        /// </summary>
        public EntrypointResponse GetAverageInfringementResponse()
        {
            // Only entries whose flag is true and whose type is one of the nine infringement types
            // below are counted; the three permit-style restriction types are left to
            // GetAverageRestrictionResponse. Strictness ranks DenyEntry over ChargeInfringment
            // over AllowEntry, and a None response changes nothing. The first DenyEntry ends the
            // loop because nothing can outrank it. For example, applied
            // UnpaidSales=ChargeInfringment and OfficeMessages=AllowEntry give ChargeInfringment.
            EntrypointResponse entryPointResponse = EntrypointResponse.None;
            bool isDenyOccurrence = false;
            foreach (InfringementResponse response in this)
            {
                if (!response.ApplyInfringement.HasValue || !response.ApplyInfringement.Value) continue;

                EntrypointResponse resp = EntrypointResponse.None;
                switch (response.Type)
                {
                    case EntrypointInfringementResponseType.UnpaidSales:
                    case EntrypointInfringementResponseType.PrimaryLinkUnpaidSales:
                    case EntrypointInfringementResponseType.ReceptionMessages:
                    case EntrypointInfringementResponseType.OfficeMessages:
                    case EntrypointInfringementResponseType.NoCurrentEntryPointSubscription:
                    case EntrypointInfringementResponseType.InvalidEntryTime:
                    case EntrypointInfringementResponseType.NoEntryPointSubscription:
                    case EntrypointInfringementResponseType.NoPermittedSite:
                    case EntrypointInfringementResponseType.StatusRestriction:
                        resp = response.Response;
                        break;
                    // NoPermittedSubscription, NoPermittedProduct, NoPermittedResource and any
                    // other type not listed skip to the next entry.
                    default: continue;
                }

                switch (resp)
                {
                    case EntrypointResponse.AllowEntry:
                        if (EntrypointResponse.None == entryPointResponse)
                            entryPointResponse = EntrypointResponse.AllowEntry;
                        break;
                    case EntrypointResponse.ChargeInfringment:
                        if (EntrypointResponse.None == entryPointResponse
                            || entryPointResponse == EntrypointResponse.AllowEntry)
                            entryPointResponse = EntrypointResponse.ChargeInfringment;
                        break;
                    case EntrypointResponse.DenyEntry:
                        entryPointResponse = EntrypointResponse.DenyEntry;
                        isDenyOccurrence = true;
                        break;
                }

                if (isDenyOccurrence) break;
            }

            // Infringements : If the outcome of the infringements, regardless of the response type, is to allow entry, then still 
            // we have to authorise restrictions!
            if (EntrypointResponse.None == entryPointResponse)
                entryPointResponse = EntrypointResponse.AllowEntry;

            return entryPointResponse;
        }

        /// <summary>
        /// As restrictions act slightly differently from infringements ('permits' instead of 'deny's'), a different law of averaging calculation is needed
        /// for a restriction to be authorised
        /// </summary>
        public EntrypointResponse GetAverageRestrictionResponse()
        {
            // Here any checked entry counts, whether its flag is true or false, and only the three
            // restriction types are read. A false flag means the restriction permits the member
            // and is treated as AllowEntry, which wins at once and ends the loop. Otherwise
            // ChargeInfringment beats DenyEntry, and DenyEntry is kept only if nothing else was
            // found. For example, NoPermittedSubscription applied with DenyEntry and
            // NoPermittedProduct applied with ChargeInfringment give ChargeInfringment, while any
            // one of the three checked as false gives AllowEntry.
            EntrypointResponse entryPointResponse = EntrypointResponse.None;
            bool isDenyOccurrence = false;
            foreach (InfringementResponse response in this)
            {
                if (!response.ApplyInfringement.HasValue) continue;

                EntrypointResponse resp = EntrypointResponse.None;
                switch (response.Type)
                {
                    case EntrypointInfringementResponseType.NoPermittedSubscription:
                    case EntrypointInfringementResponseType.NoPermittedProduct:
                    case EntrypointInfringementResponseType.NoPermittedResource:
                        resp = EntrypointResponse.AllowEntry;
                        if (response.ApplyInfringement.Value)
                            resp = response.Response;
                        break;
                    default: continue;
                }

                switch (resp)
                {
                    case EntrypointResponse.AllowEntry:
                        entryPointResponse = EntrypointResponse.AllowEntry;
                        isDenyOccurrence = true;
                        break;
                    case EntrypointResponse.ChargeInfringment:
                        if (EntrypointResponse.None == entryPointResponse
                            || EntrypointResponse.DenyEntry == entryPointResponse)
                            entryPointResponse = EntrypointResponse.ChargeInfringment;
                        break;
                    case EntrypointResponse.DenyEntry:
                        if (EntrypointResponse.None == entryPointResponse)
                            entryPointResponse = EntrypointResponse.DenyEntry;
                        break;
                }

                if (isDenyOccurrence) break;
            }

            // With no checked restriction entries the result is AllowEntry, as it is for
            // infringements.
            if (EntrypointResponse.None == entryPointResponse)
                entryPointResponse = EntrypointResponse.AllowEntry;

            return entryPointResponse;
        }

        /// <summary>
        /// A convenience function to retrieve a comma delimited list of infringements for a particular 'Response' type (i.e. "Deny", "Charge", etc.)
        /// </summary>
        /// <param name="responseToEnlist">A comma delimited list</param>
        /// <returns></returns>
        public string GetInfrigementsListOnResponse(EntrypointResponse responseToEnlist)
        {
            // Filters on the configured response only, ignoring ApplyInfringement, and joins the
            // display labels from ToStringPair, for example "Unpaid Sales, Office Messages". With
            // no match the result is an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (InfringementResponse infRes in FindAll(infRes => infRes.Response == responseToEnlist))
            {
                sb.AppendFormat("{0}, ", infRes.ToStringPair().Value);
            }

            // Drops the trailing ", " after the last label.
            if (sb.Length > 2)
                sb.Length -= 2;

            string s = sb.ToString();
            return s;
        }

        /// <summary>
        /// Resets all apply infringements to an un-checked state
        /// </summary>
        public void Reset()
        {
            // Sets every entry back to unchecked, so both averaging methods return AllowEntry
            // until flags are set again.
            foreach (var item in this)
            {
                item.Reset();
            }
        }
    }
}
