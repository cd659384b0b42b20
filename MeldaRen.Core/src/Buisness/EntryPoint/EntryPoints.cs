/*
 * Decides whether a member may pass one entry point, or a non-member who holds a single
 * subscription, product or booking reference. It tests each kind of infringement and restriction
 * configured on the entry point and records the outcome for each kind in an InfringementResponses
 * collection. The loading constructors fetch the entry point details through a data interface and
 * build the EntryPoint and the responses from them. Every CheckEntryPoint overload funnels into
 * one method, which clears the per-check caches and then runs either the full pass
 * (CheckAllEntryPoints) or the staged quick pass (CheckEntryPointsQuick); a separate method
 * handles non-members. Each pass writes its verdict to EntryStatus, which callers read after the
 * call, and the full pass can also report the subscription whose usage should be counted, while
 * unpaid-sale and correspondence lookups are cached in fields for the length of one check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Web;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using CollectionInterfaceType = MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd;

namespace MeldaRen.Core.Buisness.EntryPoint
{
   /// <summary>
   /// EntryStatus and the entries in Responses are overwritten by every check, so they always
   /// describe the most recent call on this instance only.
   /// </summary>
   public class EntryPoints : IEntryPoints
   {
      /// <summary>
      /// Verdict of the latest check. It is None until a check runs, and each pass sets it back to
      /// None at its start before deciding it.
      /// </summary>
      private MeldaRen.Core.Constants.EntrypointResponse _entryStatus = EntrypointResponse.None;
      /// <summary>
      /// Built from the entry point details by the constructors that load an entry point.
      /// CheckEntryPoint resets it before each check, and the passes set ApplyInfringement (and
      /// sometimes Response) on its entries by response type.
      /// </summary>
      private InfringementResponses _responses = null;

      /// <summary>
      /// Callers read the per-kind outcome here after a check; each entry's ApplyInfringement and
      /// Response are what the averages in the passes are computed from.
      /// </summary>
      public InfringementResponses Responses
      {
         get
         {
            return _responses;
         }
      }

      /// <summary>
      /// Restriction types to skip. GetResponsesToCheck drops the matching response kinds from the
      /// full and non-member passes, and CheckRestrictionQuick leaves restrictions of these types
      /// out of the quick pass.
      /// </summary>
      RestrictionIgnores _restrictionIgnoreList = new RestrictionIgnores();
      public RestrictionIgnores RestrictionIgnoreList
      {
         get
         {
            return _restrictionIgnoreList;
         }
         set
         {
            _restrictionIgnoreList = value;
         }
      }

      /// <summary>
      /// Infringement types to skip, used by GetResponsesToCheck and by CheckInfringementQuick.
      /// When the entry point has IgnoreInfringements set, CheckEntryPoint calls
      /// SetIgnoreListForIgnoreFlag on this list before either pass runs.
      /// </summary>
      InfringementIgnores _infringementIgnoreList = new InfringementIgnores();
      public InfringementIgnores InfringementIgnoreList
      {
         get
         {
            return _infringementIgnoreList;
         }
         set
         {
            _infringementIgnoreList = value;
         }
      }

      /// <summary>
      /// Entry point under test, carrying its site, restrictions, infringements and booking grace
      /// periods; only the loading constructors assign it.
      /// </summary>
      private EntryPoint _entrypoint;
      public EntryPoint Entrypoint
      {
         get
         {
            return _entrypoint;
         }
      }

      public EntrypointResponse EntryStatus
      {
         get
         {
            return _entryStatus;
         }
      }

      /// <summary>
      /// Per-check cache of whether the member has active correspondence of each type. Reset seeds
      /// a null for every CorrespondenceType, and the first IsInfringeMemberCorrespondence call
      /// fills every entry at once.
      /// </summary>
      private Dictionary<CorrespondenceType, bool?> _correspondenceMessages;
      /// <summary>
      /// Per-check caches for the two unpaid-sales tests: null means not yet computed in this
      /// check. Reset puts both back to null, so a result never carries over into another check.
      /// </summary>
      private bool? _memberUnpaidSales = null;
      private bool? _primaryAndLinkUnpaidSales = null;

      /// <summary>
      /// Data access dependencies, any of which may be null. EntryPointsData and MembersData are
      /// filled with defaults when a pass needs them, and SubscriptionData falls back to a default
      /// only inside GetSubByRef; the others are handed on unchanged to EntryPoint, SaleInvoices,
      /// Member and Correspondences.
      /// </summary>
      private Data.IEntryPointsData EntryPointsData;
      private Data.IRestrictionsData RestrictionsData;
      private Data.ISaleInvoicesData SaleInvoicesData;
      private Data.IMembersData MembersData;
      private Data.ICorrespondencesData CorrespondencesData;
      private Data.ISubscriptionData SubscriptionData;
      /// <summary>
      /// Booking provider, created on first use by GetBooking and kept for later checks on this
      /// instance.
      /// </summary>
      private IBooking _booking;

      /// <summary>
      /// Connection settings. When _serverName is null, GetEntryPointsData and GetBooking use the
      /// parameterless data constructors; otherwise they build their objects from these values.
      /// </summary>
      string _dbName;
      string _serverName;
      string _userId;
      string _password;
      bool _useTrustedSecurity;
      string _applicationName;

      /// <summary>
      /// Loads the entry point by ID with every data dependency left null, so default data objects
      /// are used.
      /// </summary>
      public EntryPoints(string entryPointID)
         : this(entryPointID, null, null, null, null, null, null) { }

      /// <summary>
      /// Stores the dependencies and seeds the per-check caches, then loads the entry point details
      /// by ID through GetEntryPointsData. No connection settings are stored here, so a null
      /// entryPointsData becomes a default Data.EntryPoints that stays cached in the field.
      /// </summary>
      public EntryPoints(string entryPointID, Data.IEntryPointsData entryPointsData
                                            , Data.IRestrictionsData restrictionsData
                                            , Data.ISaleInvoicesData salesInvoicesData
                                            , Data.IMembersData membersData
                                            , Data.ICorrespondencesData correspondencesData
                                            , Data.ISubscriptionData subscriptionsData)
      {
         EntryPointsData = entryPointsData;
         RestrictionsData = restrictionsData;
         SaleInvoicesData = salesInvoicesData;
         MembersData = membersData;
         CorrespondencesData = correspondencesData;
         SubscriptionData = subscriptionsData;

         Reset();

         Data.IEntryPointsData entryPointsDataToUse = GetEntryPointsData();
         EntryPointDetails entryPointDetails = entryPointsDataToUse.Retrieve(entryPointID);
         _entrypoint = new EntryPoint(entryPointDetails, RestrictionsData);
         _responses = new InfringementResponses(entryPointDetails);
      }

      /// <summary>
      /// Same loading as the constructor above, but the connection settings are stored first. That
      /// order matters: when entryPointsData is null, GetEntryPointsData reads them to build a data
      /// object for that server and database instead of a default one.
      /// </summary>
      public EntryPoints(string entryPointID, Data.IEntryPointsData entryPointsData
                                            , Data.IRestrictionsData restrictionsData
                                            , Data.ISaleInvoicesData salesInvoicesData
                                            , Data.IMembersData membersData
                                            , Data.ICorrespondencesData correspondencesData
                                            , Data.ISubscriptionData subscriptionsData
                                            , string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
      {
         _dbName = dbName;
         _serverName = serverName;
         _userId = userId;
         _password = password;
         _useTrustedSecurity = useTrustedSecurity;
         _applicationName = applicationName;

         EntryPointsData = entryPointsData;
         RestrictionsData = restrictionsData;
         SaleInvoicesData = salesInvoicesData;
         MembersData = membersData;
         CorrespondencesData = correspondencesData;
         SubscriptionData = subscriptionsData;

         Reset();

         Data.IEntryPointsData entryPointsDataToUse = GetEntryPointsData();
         EntryPointDetails entryPointDetails = entryPointsDataToUse.Retrieve(entryPointID);
         _entrypoint = new EntryPoint(entryPointDetails, RestrictionsData);
         _responses = new InfringementResponses(entryPointDetails);
      }

      /// <summary>
      /// Loads the entry point found by site and swipe-reader prefix, with every data dependency
      /// null.
      /// </summary>
      public EntryPoints(string siteID, string entryPointPrefix)
         : this(siteID, entryPointPrefix, null, null, null, null, null, null) { }

      /// <summary>
      /// Looks the entry point up by site ID and prefix instead of by ID. It falls back to a
      /// default Data.EntryPoints directly rather than through GetEntryPointsData, which gives the
      /// same object type here because no connection settings are stored. That default is kept only
      /// in a local and is not stored in EntryPointsData.
      /// </summary>
      public EntryPoints(string siteID, string entryPointPrefix, Data.IEntryPointsData entryPointsData
                                                               , Data.IRestrictionsData restrictionsData
                                                               , Data.ISaleInvoicesData saleInvoicesData
                                                               , Data.IMembersData membersData
                                                               , Data.ICorrespondencesData correspondencesData
                                                               , Data.ISubscriptionData subscriptionData)
      {
         EntryPointsData = entryPointsData;
         RestrictionsData = restrictionsData;
         SaleInvoicesData = saleInvoicesData;
         MembersData = membersData;
         CorrespondencesData = correspondencesData;
         SubscriptionData = subscriptionData;

         Reset();

         Data.IEntryPointsData entryPointsDataToUse = EntryPointsData ?? new Data.EntryPoints();
         EntryPointDetails entryPointDetails = entryPointsDataToUse.Retrieve(siteID, entryPointPrefix);
         _entrypoint = new EntryPoint(entryPointDetails, RestrictionsData);
         _responses = new InfringementResponses(entryPointDetails);
      }

      /// <summary>
      /// Stores connection settings only. No entry point is retrieved, no data dependency is set
      /// and Reset is not called, so Entrypoint and Responses stay null for this instance;
      /// GetEntryPointsData and GetBooking build their objects from these settings.
      /// </summary>
      public EntryPoints(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
      {
         _dbName = dbName;
         _serverName = serverName;
         _userId = userId;
         _password = password;
         _useTrustedSecurity = useTrustedSecurity;
         _applicationName = applicationName;
      }

      /// <summary>
      /// Returns the cached entry point data object, creating it on the first call. The result is
      /// the parameterless Data.EntryPoints when no server name is stored, otherwise one built from
      /// the stored connection settings; an injected instance is returned as is.
      /// </summary>
      public Data.IEntryPointsData GetEntryPointsData()
      {
         return EntryPointsData ?? (EntryPointsData = _serverName == null ? new Data.EntryPoints() : new Data.EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
      }

      /// <summary>
      /// Same lazy creation as GetEntryPointsData, for the booking provider. The result is cached
      /// in _booking, which Reset does not clear.
      /// </summary>
      public IBooking GetBooking()
      {
         return _booking ?? (_booking = _serverName == null ? new Booking() : new Booking(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
      }

      /// <summary>
      /// Simplest form: not for a booking or activity, and member facing. Passing false with a
      /// facing value selects the overload that takes isForBookingOrActivity and facing, which adds
      /// infringeOnUnpaidSalesInBasket true and access Unknown.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck)
      {
         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, false, ApplicationFacingType.MemberFacing);
      }

      /// <summary>
      /// Like the overload above but with a facing chosen by the caller; isForBookingOrActivity is
      /// false.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, ApplicationFacingType facing)
      {
         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, false, facing);
      }

      /// <summary>
      /// Forwards with isForBookingOrActivity false to the overload that also takes access, which
      /// sets infringeOnUnpaidSalesInBasket true.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, ApplicationFacingType facing, MeldaRen.Core.Constants.EntrypointAccessedByType access)
      {
         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, false, facing, access);
      }

      /// <summary>
      /// Runs the same check as the four-argument CheckEntryPoint: not for a booking or activity,
      /// member facing, with infringeOnUnpaidSalesInBasket true and access Unknown.
      /// </summary>
      public bool CheckEntryPointDateRange(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, SystemTypes systemType, bool exitOnFirstDeny)
      {
         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, false, ApplicationFacingType.MemberFacing);
      }

      /// <summary>
      /// Member facing, with unpaid sales in the basket counted and access Unknown.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity)
      {
         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, ApplicationFacingType.MemberFacing, true);
      }

      /// <summary>
      /// Discards the subscription ref chosen by the full pass. The defaults passed on are
      /// infringeOnUnpaidSalesInBasket true, access Unknown and no site override.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity, ApplicationFacingType facing)
      {
         int? usedSubscriptionRef;

         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, facing, true, MeldaRen.Core.Constants.EntrypointAccessedByType.Unknown, out usedSubscriptionRef, null);
      }

      /// <summary>
      /// As above but with the caller's access kind. The full pass uses it to skip the subscription
      /// checks for bookings, products and external data, and some product and resource checks.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity, ApplicationFacingType facing, MeldaRen.Core.Constants.EntrypointAccessedByType access)
      {
         int? usedSubscriptionRef;

         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, facing, true, access, out usedSubscriptionRef, null);
      }

      /// <summary>
      /// Lets the caller choose whether unpaid sales still in the basket count.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
      {
         int? usedSubscriptionRef;

         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, facing, infringeOnUnpaidSalesInBasket, MeldaRen.Core.Constants.EntrypointAccessedByType.Unknown, out usedSubscriptionRef, null);
      }

      /// <summary>
      /// siteIdOverride replaces the entry point's site when the full pass gathers the member's
      /// subscriptions.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket, string siteIdOverride)
      {
         int? usedSubscriptionRef;

         return CheckEntryPoint(member, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, facing, infringeOnUnpaidSalesInBasket, MeldaRen.Core.Constants.EntrypointAccessedByType.Unknown, out usedSubscriptionRef, siteIdOverride);
      }

      /// <summary>
      /// Central check. Responses are reset and the per-check caches cleared before anything runs,
      /// so every response entry and cached flag reflects this call only. A full check evaluates
      /// every kind not ignored and may report a subscription ref; a quick check leaves
      /// usedSubscriptionRef null. The returned bool is whatever the chosen pass returns, while the
      /// decision itself is in EntryStatus.
      /// </summary>
      public bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck, bool isForBookingOrActivity, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket, MeldaRen.Core.Constants.EntrypointAccessedByType access, out int? usedSubscriptionRef, string siteIdOverride = null)
      {
         bool result = false;
         usedSubscriptionRef = null;

         Responses.Reset();
         Reset();

         // Applied before either pass, since both read InfringementIgnoreList to decide what to
         // skip.
         if (Entrypoint.IgnoreInfringements)
         {
            InfringementIgnoreList.SetIgnoreListForIgnoreFlag();
         }

         if (doFullCheck)
         {
            result = CheckAllEntryPoints(member, spanStartDateTime, spanEndDateTime, isForBookingOrActivity, facing, infringeOnUnpaidSalesInBasket, access, out usedSubscriptionRef, siteIdOverride);
         }
         else
         {
            result = CheckEntryPointsQuick(member, spanStartDateTime, spanEndDateTime, isForBookingOrActivity, facing);
         }

         // A null member is logged as -1.
         int memberId = -1;
         if (member != null)
         {
            memberId = member.MemberId;
         }

         // The trace records the inputs, the returned bool and EntryStatus. Debug.WriteLine is
         // compiled only into builds that define DEBUG.
         string debugMessage = string.Format("Entry point check for member {0} from {1} to {2} full check {3} isForBookingOrActivity {4} facingType {5} infringeOnUnpaidSalesInBasket {6} returns {7} with response {8}",
            memberId, spanStartDateTime, spanEndDateTime, doFullCheck, isForBookingOrActivity, facing, infringeOnUnpaidSalesInBasket, result, EntryStatus);

         System.Diagnostics.Debug.WriteLine(debugMessage);

         return result;
      }

      /// <summary>
      /// Lists every entry point of a site. Being static, it always reads through a default
      /// Data.EntryPoints, and it returns null when the data layer returns no table. For example, a
      /// prefix "!Sxyz" gives the type for code 0 and reader prefix "xyz"; an empty or DBNull
      /// column gives code -1 and an empty reader prefix.
      /// </summary>
      public static IList<EntryPointDetail> GetDetails(string siteId)
      {
         IList<EntryPointDetail> entryPoints = null;
         try
         {
            // The using block disposes the DataTable once its rows are copied into
            // EntryPointDetail objects.
            using (DataTable data = new Data.EntryPoints().GetDetails(siteId))
            {
               if (data != null)
               {
                  entryPoints = new List<EntryPointDetail>();

                  foreach (DataRow row in data.Rows)
                  {
                     // Each row's swipe decoder prefix supplies both the type, from its first two
                     // characters, and the reader prefix, from the rest. Convert.ToString turns
                     // DBNull into an empty string. A value shorter than two characters yields an
                     // empty reader prefix instead of letting Substring throw, and one of exactly
                     // two gives an empty reader prefix too.
                     entryPoints.Add(
                     new EntryPointDetail()
                     {
                        Id = Convert.ToString(row[@"Id"]),
                        Description = Convert.ToString(row[@"Description"]),
                        SiteId = Convert.ToString(row[@"SiteID"]),
                        Type = GetEntryPointType(Convert.ToString(row[@"Swipedecoderprefix"])),
                        SwipeReaderPrefix = Convert.ToString(row[@"Swipedecoderprefix"]).Length < 2 ? string.Empty : Convert.ToString(row[@"Swipedecoderprefix"]).Substring(2)
                     });
                  }
               }
            }
         }
         catch { throw; }

         return entryPoints;
      }

      /// <summary>
      /// Turns the numeric code from GetPrefixType into EntryPointType by parsing its decimal text.
      /// Enum.Parse accepts numeric strings, so -1 becomes the enum value -1 whether or not a
      /// member is declared with it.
      /// </summary>
      private static EntryPointType GetEntryPointType(string value)
      {
         return (EntryPointType)Enum.Parse(typeof(EntryPointType), GetPrefixType(value).ToString());
      }

      /// <summary>
      /// Maps the first two characters to codes 0 to 5 for the six recognised pairs, and any other
      /// pair to -1. The pair is compared after ToUpper, so "!s" and "!S" give the same code.
      /// </summary>
      private static int GetPrefixType(string prefix)
      {
         // Null, empty or one-character prefixes give -1.
         if (string.IsNullOrEmpty(prefix) || prefix.Length < 2) return -1;

         switch (prefix.Substring(0, 2).ToUpper())
         {
            case @"!S":
               return 0;
            case @"!L":
               return 1;
            case @"!B":
               return 2;
            case @"!V":
               return 3;
            case @"!W":
               return 4;
            case @"!K":
               return 5;
            default:
               return -1;
         }
      }

      /// <summary>
      /// Full pass. Each kind left by GetResponsesToCheck is evaluated once, in the order
      /// Enum.GetValues gives, and may set ApplyInfringement on its entry; a case that breaks early
      /// leaves its entry as Responses.Reset left it. The subscription kinds also choose a ref
      /// through GetPriorityUsageSubRef, and because each overwrites usedSubscriptionRef, the last
      /// one to run decides what is returned. Every path returns true, so callers read EntryStatus
      /// and Responses for the outcome.
      /// </summary>
      private bool CheckAllEntryPoints(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool isForBookingOrActivity, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket, MeldaRen.Core.Constants.EntrypointAccessedByType access, out int? usedSubscriptionRef, string siteIdOverride)
      {
         usedSubscriptionRef = null;
         
         //set up the params and what they are expected to return
         bool result = false;
         // result means no subscription usage should be reported. hasNoPermittedProduct records
         // that a permitted product sale or a booked activity was found, which later lets
         // staff-facing checks lift subscription denials.
         bool hasNoPermittedProduct = false;

         _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.None;
         Subscriptions memberSubs = null;
         Subscriptions currentSubs = null;
         Subscriptions entrypointSubs = null;
         Subscriptions memberSubsByRestriction = null;

         // Anyone without a member record, or with MemberId 0, is let in without checks, and no
         // responses are set.
         if (member == null || member.MemberId == 0)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
            return true;
         }
         // The defaults are stored in the fields, so later helpers in this check reuse them.
         MembersData = MembersData ?? new Data.Members();
         EntryPointsData = EntryPointsData ?? new Data.EntryPoints();

         //Stop the whole thing running multiple times the member has already asked to ignore the response.
         foreach (EntrypointInfringementResponseType responseToCheck in GetResponsesToCheck(InfringementIgnoreList, RestrictionIgnoreList))
         {
            switch (responseToCheck)
            {
               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales:
                  // Cached per check, so the facing and basket flag of the first call fix the
                  // answer for the rest of the check.
                  if (IsInfringeMemberUnpaidSales(member, facing, infringeOnUnpaidSalesInBasket))
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales].ApplyInfringement = true;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales:
                  // Also cached per check; a null result table from the data layer counts as an
                  // infringement.
                  if (IsInfringePrimaryAndLinkUnpaidSales(member.MemberId, facing, infringeOnUnpaidSalesInBasket))
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales].ApplyInfringement = true;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages:
                  if (IsInfringeMemberCorrespondence(member.MemberId, CorrespondenceType.ReceptionMessage, spanStartDateTime, spanEndDateTime))
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages].ApplyInfringement = true;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages:
                  if (IsInfringeMemberCorrespondence(member.MemberId, CorrespondenceType.OfficeMessage, spanStartDateTime, spanEndDateTime))
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages].ApplyInfringement = true;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription:
                  //NoCurrentEntryPointSubscription will not infringe when the entrypoint is accessed by a booking, a product or external data.
                  if (access == MeldaRen.Core.Constants.EntrypointAccessedByType.Booking || access == MeldaRen.Core.Constants.EntrypointAccessedByType.Product || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }

                  // Takes the subscriptions for the override site when one is given, else for the
                  // entry point's site, and keeps those that are AddedOrAdjusted. A member with
                  // none breaks without setting this entry; that case is reported by
                  // NoEntryPointSubscription instead.
                  memberSubs = member.GetMemberSubscriptionsBySite(siteIdOverride ?? _entrypoint.SiteId)
                                     .FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     break;
                  }

                  //The member subscriptions should be filtered on the restriction too as it's the same check
                  if (Entrypoint.Restrictions.HasAny(RestrictionType.SubType))
                  {
                     memberSubsByRestriction = memberSubs.FilterMemberSubsOnPermittedSubs(Entrypoint.Restrictions.GetAll(RestrictionType.SubType));
                  }
                  else
                  {
                     memberSubsByRestriction = memberSubs;
                  }

                  // Only the span start is passed to the Current filter; the span end is used by
                  // the Valid filters in the InvalidEntryTime case.
                  currentSubs = memberSubsByRestriction.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                  if (currentSubs == null || currentSubs.Count <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription].ApplyInfringement = true;
                  }
                  else
                  {
                     // Looks for a suitable subscription ref from subscription profile (only for restictions Sub Type)
                     //note: if no priority sub ref is found that means there there is no subscription capacity
                     usedSubscriptionRef = GetPriorityUsageSubRef(currentSubs, Entrypoint.Restrictions.GetAll(RestrictionType.SubType), spanStartDateTime, spanEndDateTime);
                     
                     // With no ref found, result is set, which at the end clears
                     // usedSubscriptionRef. The entry is still marked as not infringed because a
                     // current subscription exists.
                     if (!usedSubscriptionRef.HasValue) result = true;

                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime:
                  //InvalidEntryTime will not infringe when the entrypoint is accessed by a booking, a product or external data.
                  if (access == MeldaRen.Core.Constants.EntrypointAccessedByType.Booking || access == MeldaRen.Core.Constants.EntrypointAccessedByType.Product || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }
                  memberSubs = member.GetMemberSubscriptionsBySite(siteIdOverride ?? _entrypoint.SiteId)
                                     .FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     break;
                  }

                  // Unlike the case above, subscription-type restrictions are applied after the
                  // Current filter and only for staff-facing checks, so member-facing checks judge
                  // entry time against every current subscription.
                  currentSubs = memberSubs.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                  //restriction filtering only happens in the staff facing environment
                  if (facing == ApplicationFacingType.StaffFacing)
                  {
                     if (Entrypoint.Restrictions.HasAny(RestrictionType.SubType))
                     {
                        currentSubs = currentSubs.FilterMemberSubsOnPermittedSubs(Entrypoint.Restrictions.GetAll(RestrictionType.SubType));
                     }
                  }

                  if (currentSubs == null || currentSubs.Count <= 0)
                  {
                     break;
                  }

                  //The filter used depends on the access point and state of isForBookingOrActivity.
                  entrypointSubs = currentSubs.FilterEntrypointSubs((isForBookingOrActivity) ? FilterType.ValidOverlap : FilterType.Valid, spanStartDateTime, spanEndDateTime);

                  if (entrypointSubs == null || entrypointSubs.Count <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime].ApplyInfringement = true;
                  }
                  else
                  {
                     // Looks for a suitable subscription ref from subscription profile (only for restictions Sub Type)
                     //note: if no priority sub ref is found that means there there is no subscription capacity

                     Restrictions restrictions = null;

                     //restriction filtering only happens in the staff facing environment
                     if ((facing == ApplicationFacingType.StaffFacing))
                     {
                        // For member-facing checks restrictions stay null, so
                        // GetPriorityUsageSubRef returns null and result is set.
                        restrictions = Entrypoint.Restrictions.GetAll(MeldaRen.Core.Constants.RestrictionType.SubType);
                     }
                     usedSubscriptionRef = GetPriorityUsageSubRef(entrypointSubs, restrictions, spanStartDateTime, spanEndDateTime);
                     
                     if (!usedSubscriptionRef.HasValue) result = true;

                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription:
                  //NoEntryPointSubscription will not infringe when the entrypoint is accessed by a booking, a product or external data.
                  if(access == MeldaRen.Core.Constants.EntrypointAccessedByType.Booking || access == MeldaRen.Core.Constants.EntrypointAccessedByType.Product || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }

                  // Here an empty list is itself the infringement.
                  memberSubs = member.GetMemberSubscriptionsBySite(siteIdOverride ?? _entrypoint.SiteId)
                                     .FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription].ApplyInfringement = true;
                  }
                  else
                  {
                     // Looks for a suitable subscription ref from subscription profile (only for restictions Sub Type)
                     //note: if no priority sub ref is found that means there there is no subscription capacity
                     usedSubscriptionRef = GetPriorityUsageSubRef(memberSubs, Entrypoint.Restrictions.GetAll(RestrictionType.SubType), spanStartDateTime, spanEndDateTime);
                     
                     if (!usedSubscriptionRef.HasValue) result = true;

                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription:
                  if (access == MeldaRen.Core.Constants.EntrypointAccessedByType.Booking || access == MeldaRen.Core.Constants.EntrypointAccessedByType.Product || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }

                  // Only entry points with subscription-type restrictions take part; without them
                  // the entry is left as reset.
                  if (!Entrypoint.Restrictions.HasAny(MeldaRen.Core.Constants.RestrictionType.SubType))
                  {
                     break;
                  }

                  Restrictions permittedSubs = Entrypoint.Restrictions.GetAll(RestrictionType.SubType);
                  // Unlike the other subscription cases, the member's site subscriptions are not
                  // first narrowed to AddedOrAdjusted, and the type match is an exact,
                  // case-sensitive string comparison. For example, restriction IDs {"GOLD"}
                  // against subscriptions with SubTypeId "GOLD" and "SILVER" keep only the first.
                  IEnumerable<Subscription> memberSubPrimaryCheck = member.GetMemberSubscriptionsBySite(siteIdOverride ?? _entrypoint.SiteId).Where(s => permittedSubs.Select(r => r.ID).Contains(s.SubTypeId));

                  int totalResults = memberSubPrimaryCheck.Count();
                  if (totalResults <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription].ApplyInfringement = true;
                  }
                  else
                  {
                     // Looks for a suitable subscription ref from subscription profile
                     usedSubscriptionRef = GetPriorityUsageSubRef(memberSubPrimaryCheck.ToList(), permittedSubs, spanStartDateTime, spanEndDateTime);
                     
                     // No subscription capacity
                     if (usedSubscriptionRef == null) result = true;

                     // Marked as not infringed even when no ref was chosen; in that case result
                     // alone records that no usage should be reported.
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite:
                  // Checked for every access kind, unlike the subscription cases. Only entry
                  // points with permitted-site restrictions take part, and the member's SiteID
                  // must equal one of their IDs, ignoring case.
                  if (!Entrypoint.Restrictions.Exists(res => RestrictionType.Permitted_Site == res.Type))
                  {
                     break;
                  }

                  IEnumerable<Restriction> restrictionsSite = Entrypoint.Restrictions.Where(restrictionCheck => restrictionCheck.Type == RestrictionType.Permitted_Site);
                  if (restrictionsSite.Count(restSite => restSite.ID.Equals(member.SiteID, StringComparison.OrdinalIgnoreCase)) <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite].ApplyInfringement = true;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite].ApplyInfringement = false;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct:
                  //Check for products after check for subscription.
                  //If the member has a sale for a permitted product today,
                  //update result flag and change infringement response to ALLOW

                  //Make sure only the staff facing application performs this check.
                  if (access == MeldaRen.Core.Constants.EntrypointAccessedByType.Booking || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }

                  // Product access is not skipped here, unlike in the subscription cases. A sale
                  // today of a permitted product for this entry point clears the infringement,
                  // sets result so that no subscription usage is reported, and sets
                  // hasNoPermittedProduct for the override step below.
                  if (facing == ApplicationFacingType.StaffFacing)
                  {
                     IEnumerable<Restriction> restrictionsProd = Entrypoint.Restrictions.Where(products => products.Type == RestrictionType.Permitted_Product);
                     if (restrictionsProd.Count() <= 0)
                     {
                        break;
                     }

                     bool salesResult = MembersData.GetProductSalesForMember(member.MemberId, _entrypoint.EntryPointId, DateTime.Today);
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct].ApplyInfringement = !salesResult;

                     if (salesResult)
                     {
                        result = true;
                        hasNoPermittedProduct = true;
                     }
                  }

                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource:
                  //Check for activities after the check for products -called "Resources" in the bookings section.
                  //If there was a product plus an extra activity sale for the day then SET result flag to true and result = AllowEntry

                  //Make sure only the staff facing application performs this check.
                  if (access == MeldaRen.Core.Constants.EntrypointAccessedByType.Product || access == MeldaRen.Core.Constants.EntrypointAccessedByType.ExternalData)
                  {
                     break;
                  }

                  // Booking access is not skipped here. The activity check is given the entry
                  // point's swipe and exit grace periods and the current time, not the requested
                  // span.
                  if (facing == ApplicationFacingType.StaffFacing)
                  {
                     IEnumerable<Restriction> restrictionsProd = Entrypoint.Restrictions.Where(products => products.Type == RestrictionType.Permitted_Resource_Product);
                     if (restrictionsProd.Count() <= 0)
                     {
                        break;
                     }

                     bool activityResult = EntryPointsData.CheckActivityRestrictions(member.MemberId, _entrypoint.EntryPointId, _entrypoint.BookingSwipeGracePeriod, _entrypoint.BookingExitGracePeriod, DateTime.Now);
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource].ApplyInfringement = !activityResult;

                     if (activityResult)
                     {
                        result = true;
                        // Shares the same flag as the product case, so a booked activity also lets
                        // the override step below lift subscription denials.
                        hasNoPermittedProduct = true;
                     }
                  }

                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction:
                  // Status restrictions apply to every access kind and facing. The member's
                  // StatusId is matched ignoring case, and on a match the entry's Response is
                  // replaced by that restriction's own response. Single throws if two status
                  // restrictions match the same status, and Responses.Single throws unless exactly
                  // one StatusRestriction entry exists.
                  IEnumerable<Restriction> results = Entrypoint.Restrictions.Where(statusRest => statusRest.Type == RestrictionType.Status && statusRest.ID.Equals(member.StatusId, StringComparison.OrdinalIgnoreCase));
                  if (results.Count() > 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction].ApplyInfringement = true;
                     Responses.Single(res => res.Type == MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction).Response = results.Single().Response;
                  }
                  else
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction].ApplyInfringement = false;
                  }
                  break;
            }
         }

         // Infringement and restriction entries are averaged separately; either one being
         // DenyEntry denies entry below.
         EntrypointResponse infringementAverage = Responses.GetAverageInfringementResponse();
         EntrypointResponse restrictionAverage = Responses.GetAverageRestrictionResponse();

         //Check for ALLOW_FORCE_ENTRY and have been flagged to ignore subscription infringements.
         if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == infringementAverage)
         {
            // Override step: this runs when infringements deny, the restriction average is 0, the
            // check is staff facing and a product sale or booked activity was found. Subscription
            // denials are then turned into AllowEntry and the infringement average is recomputed.
            // For example, a member with no current subscription who bought a permitted product
            // today drops that denial, and the verdict comes from the remaining entries.
            if (restrictionAverage == 0)
            {
               if (facing == ApplicationFacingType.StaffFacing)
               {
                  if (hasNoPermittedProduct)
                  {
                     bool changed = false;
                     foreach (InfringementResponse response in Responses)
                     {
                        if (response.IsDeny)
                        {
                           switch (response.Type)
                           {
                              case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription:
                              case MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime:
                              case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription:
                                 response.Response = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
                                 changed = true;
                                 break;
                           }
                        }
                     }
                     // Recomputed only when something changed; the restriction average is never
                     // recomputed.
                     if (changed)
                     {
                        infringementAverage = Responses.GetAverageInfringementResponse();
                     }
                  }
               }
            }
         }

         //Set up he EntryStatus property accordingly.
         if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == infringementAverage || MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == restrictionAverage)
         {
            // DenyEntry from either average wins over ChargeInfringment, which wins over
            // AllowEntry. Averages that are None on both sides therefore also end as AllowEntry.
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.DenyEntry;
         }
         else if (MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == infringementAverage || MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == restrictionAverage)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment;
         }
         else
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
         }

         // Runs after EntryStatus is fixed and does not recompute the averages. It only changes
         // what callers see in the individual entries: permitted-subscription, product and
         // resource denials read as AllowEntry while EntryStatus stays DenyEntry.
         if (infringementAverage == MeldaRen.Core.Constants.EntrypointResponse.DenyEntry && restrictionAverage == 0 && facing == ApplicationFacingType.StaffFacing)
         {
            foreach (InfringementResponse response in Responses)
            {
               if (response.IsDeny)
               {
                  switch (response.Type)
                  {
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription:
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct:
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource:
                        response.Response = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
                        break;
                  }
               }
            }
         }

         // This mimics the Subscription Infringement check which returns a 'Force Entry'
         // if the member has a sufficient subscription for only those subscriptions listed in the profile 
         // profile subscription section
         if(result)
         {
            // result is set when no usage-limited subscription was chosen, or when a product sale
            // or activity allowed entry; either way no subscription usage is reported.
            usedSubscriptionRef = null;
         }

         return true;
      }

      // Searches a list of subscriptions for one with an associated priority usage (where restrictions exist)
      internal static int? GetPriorityUsageSubRef(List<Subscription> currentSubs, Restrictions restrictions, DateTime spanStartDateTime, DateTime spanEndDateTime)
      {
         // Narrows in stages and returns null as soon as a stage leaves nothing: first
         // subscriptions current over the span, then those valid and with capacity. From the rest
         // it keeps permitted types that have usage left and picks the one with the least
         // UsageRemaining. For example, permitted subscriptions with 5 and 2 uses left give the
         // second one's ref; ties keep list order because OrderBy is stable.
         if (currentSubs == null || currentSubs.Count == 0)
         {
            return null;
         }

         // For restrictions of type Permitted Subscription find subscription with highest priority

         if(restrictions == null || restrictions.Count == 0)
         {
            // A caller passing null restrictions, as the member-facing InvalidEntryTime case does,
            // never gets a ref.
            return null;
         }

         currentSubs = Subscriptions.FilterEntrypointSubs(currentSubs, FilterType.Current, spanStartDateTime, spanEndDateTime);

         if (currentSubs == null || currentSubs.Count == 0)
         {
            return null;
         }

         // For all valid subs less those subscriptions that are valid and have subscription capacity
         currentSubs = Subscriptions.FilterEntrypointSubs(currentSubs, FilterType.ValidAndCapacity, spanStartDateTime, spanEndDateTime);

         if (currentSubs == null || currentSubs.Count == 0)
         {
            return null;
         }

         // One surviving subscription with MaximumUsage 0 or null is enough to return null, even
         // when another survivor still has a limited count left.
         if(currentSubs.Where(s => s.MaximumUsage == 0 || s.MaximumUsage == null).Count() > 0)
         {
            return null;
         }

         // Restrictions are guaranteed to be of type Permitted Subscription
         // Find subscription from profile with highest priority
         List<string> permittedSubTypes = restrictions.Select(r => r.ID.ToUpper()).ToList();
         IEnumerable<Subscription> filtered = currentSubs.Where(s => permittedSubTypes.Contains(s.SubTypeId.ToUpper()));

         Subscription first = filtered.Where(s => s.MaximumUsage > 0 && s.UsageRemaining > 0).OrderBy(s => s.UsageRemaining).FirstOrDefault();

         if (first == null)
         {
            return null;
         }

         return first.SubscriptionRef;
      }

      /// <summary>
      /// Checks all entry points for a non member without any infringement checking.
      /// This method is a version of the method for members, but customized here for non members.
      /// Allowing them to bypass the infringement checking should mean they should not cause 
      /// infrigement level issues.
      /// </summary>
      /// <param name="subscriptionRef"></param>
      /// <param name="productRef"></param>
      /// <param name="bookingRef"></param>
      /// <param name="spanStartDateTime"></param>
      /// <param name="spanEndDateTime"></param>
      /// <param name="isForBookingOrActivity"></param>
      /// <param name="facing"></param>
      /// <returns></returns>
      public bool CheckAllEntryPointsForNonMember(int? subscriptionRef, long? productRef, int? bookingRef, DateTime spanStartDateTime, DateTime spanEndDateTime, bool isForBookingOrActivity, ApplicationFacingType facing)
      {
         // Unlike CheckEntryPoint, this does not call Reset, so the cached member flags are left
         // alone; none of the cases here read them.
         _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.None;
         Responses.Reset();
         Subscriptions currentSubs = null;
         Subscriptions entrypointSubs = null;
         // Loaded at most once per call, by the first subscription case that needs it, and reused
         // by the rest.
         Subscriptions _nonMemberSubs = null;
         Subscriptions memberSubsByRestriction = null;

         MembersData = MembersData ?? new Data.Members();
         EntryPointsData = EntryPointsData ?? new Data.EntryPoints();

         //Check that there is only a subscriptionRef, productRef or activityRef being passed in and no more.
         //To bypass a members & non members Sales and Correspondence infringement checking here.
         //Being passed a member Ref or more than one of those ref's will cause an error.
         int passed = 0; //Workout how many params are passed in, should only ever be one, not 0 or less than 1, and not greater than 1.
         if (subscriptionRef.HasValue) ++passed;
         if (productRef.HasValue) ++passed;
         if (bookingRef.HasValue) ++passed;
         // Exactly one reference is required. For example, a subscription ref together with a
         // product ref counts 2 and no refs counts 0; both end as DenyEntry, return true and leave
         // every response as reset.
         if (passed != 1)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.DenyEntry;
            return true;
         }

         //Stop the whole thing running multiple times.
         foreach (EntrypointInfringementResponseType responseToCheck in GetResponsesToCheck(InfringementIgnoreList, RestrictionIgnoreList))
         {
            switch (responseToCheck)
            {
               // Unpaid-sales and message kinds are not evaluated for non-members, so their
               // entries stay as reset.
               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales:
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales:
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages:
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages:
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription:
                  //If the sub ref has been passed in, lets check that as it must be a MembershipSub
                  if (subscriptionRef.HasValue)
                  {
                     // GetSubByRef returns an empty collection for an unknown reference, which
                     // leaves the AddedOrAdjusted filter below empty and ends the case.
                     _nonMemberSubs = _nonMemberSubs ?? GetSubByRef(subscriptionRef.Value);

                     currentSubs = _nonMemberSubs.FilterEntrypointSubs(FilterType.AddedOrAdjusted);
                     if (currentSubs == null || currentSubs.Count <= 0)
                     {
                        break;
                     }

                     if (Entrypoint.Restrictions.HasAny(RestrictionType.SubType))
                     {
                        memberSubsByRestriction = currentSubs.FilterMemberSubsOnPermittedSubs(Entrypoint.Restrictions.GetAll(RestrictionType.SubType));
                     }
                     else
                     {
                        memberSubsByRestriction = currentSubs;
                     }

                     // Only the span start is used for Current, as in the member pass; unlike that
                     // pass, no subscription ref is chosen here.
                     Subscriptions currentSubsForDates = memberSubsByRestriction.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                     if (currentSubsForDates == null || currentSubsForDates.Count <= 0)
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription].ApplyInfringement = true;
                     }
                     else
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription].ApplyInfringement = false;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime:
                  //If the sub ref has been passed in, lets check that as it must be a MembershipSub
                  if (subscriptionRef.HasValue)
                  {
                     _nonMemberSubs = _nonMemberSubs ?? GetSubByRef(subscriptionRef.Value);

                     currentSubs = _nonMemberSubs.FilterEntrypointSubs(FilterType.AddedOrAdjusted);
                     if (currentSubs == null || currentSubs.Count <= 0)
                     {
                        break;
                     }

                     // Subscription-type restrictions are not applied here, whatever the facing.
                     currentSubs = currentSubs.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                     if (currentSubs == null || currentSubs.Count <= 0)
                     {
                        break;
                     }

                     //The filter used depends on the access point and state of isForBookingOrActivity.
                     entrypointSubs = currentSubs.FilterEntrypointSubs((isForBookingOrActivity) ? FilterType.ValidOverlap : FilterType.Valid, spanStartDateTime, spanEndDateTime);

                     if (entrypointSubs == null || entrypointSubs.Count <= 0)
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime].ApplyInfringement = true;
                     }
                     else
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime].ApplyInfringement = false;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription:
                  //If the sub ref has been passed in, lets check that as it must be a MembershipSub
                  if (subscriptionRef.HasValue)
                  {
                     _nonMemberSubs = _nonMemberSubs ?? GetSubByRef(subscriptionRef.Value);

                     // An unknown reference gives an empty collection, and so sets this
                     // infringement.
                     currentSubs = _nonMemberSubs.FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                     if (currentSubs == null || currentSubs.Count <= 0)
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription].ApplyInfringement = true;
                     }
                     else
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription].ApplyInfringement = false;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription:
                  //If the sub ref has been passed in, lets check that as it must be a MembershipSub
                  if (subscriptionRef.HasValue)
                  {
                     _nonMemberSubs = _nonMemberSubs ?? GetSubByRef(subscriptionRef.Value);

                     if (!Entrypoint.Restrictions.HasAny(RestrictionType.SubType))
                     {
                        break;
                     }
                     //Only one sub can be sent in so we can ahve some minor simplifications to the query used.
                     Restrictions permittedSubs = Entrypoint.Restrictions.GetAll(RestrictionType.SubType);
                     // For each permitted-subscription restriction, the sub type IDs of the loaded
                     // subscription are searched for its ID with an exact string match, and
                     // matching restrictions are counted. With one subscription the count is 0, or
                     // the number of restrictions sharing its type.
                     int matchCount = permittedSubs.Select(restrictionCheck => new { restrictionCheck, memberSubID = _nonMemberSubs.Select(subs => subs.SubTypeId) })
                                                .Where(a => a.memberSubID.Contains(a.restrictionCheck.ID))
                                                .Select(a => a.restrictionCheck)
                                                .Count();

                     if (matchCount <= 0)
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription].ApplyInfringement = true;
                     }
                     else
                     {
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription].ApplyInfringement = false;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite:
                  //Do nothing as we are ignoring the site for these items as it makes no sense to check.
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct:
                  //If the product ref has been passed in, check it for a product sale today.

                  //Only perform the check if in staff facing app..
                  if (facing == ApplicationFacingType.StaffFacing)
                  {
                     if (productRef.HasValue)
                     {
                        IEnumerable<Restriction> restrictionsProd = Entrypoint.Restrictions.Where(products => products.Type == RestrictionType.Permitted_Product);
                        if (restrictionsProd.Count() <= 0)
                        {
                           break;
                        }

                        // A sale today of that product for this entry point clears the
                        // infringement. Unlike the member pass, it does not lift any other denial.
                        bool result = MembersData.GetProductSalesForNonMember(productRef.Value, _entrypoint.EntryPointId, DateTime.Today);
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct].ApplyInfringement = !result;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource:
                  //If the booking ref has been passed in, check it against the activity restrictions.

                  //Only perform the check if in staff facing app..
                  if (facing == ApplicationFacingType.StaffFacing)
                  {
                     if (bookingRef.HasValue)
                     {
                        IEnumerable<Restriction> restrictionsProd = Entrypoint.Restrictions.Where(products => products.Type == RestrictionType.Permitted_Resource_Product);
                        if (restrictionsProd.Count() <= 0)
                        {
                           break;
                        }

                        // The booking is checked against the entry point's grace periods at the
                        // current time, not against the requested span.
                        bool activityResult = EntryPointsData.CheckActivityRestrictionsByBookingRef(bookingRef.Value, _entrypoint.EntryPointId, _entrypoint.BookingSwipeGracePeriod, _entrypoint.BookingExitGracePeriod, DateTime.Now);
                        Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource].ApplyInfringement = !activityResult;
                     }
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction:
                  //No point in checking this for non-members as it will have no effect.
                  break;
            }
         }

         // Same status decision and Responses adjustment as the member pass, but without the
         // earlier step that lifts subscription denials after a product or activity match.
         EntrypointResponse infringementResult = Responses.GetAverageInfringementResponse();
         EntrypointResponse restrictionResult = Responses.GetAverageRestrictionResponse();

         //Set up he EntryStatus property accordingly.
         if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == infringementResult || MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == restrictionResult)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.DenyEntry;
         }
         else if (MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == infringementResult || MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == restrictionResult)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment;
         }
         else
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
         }

         if (infringementResult == MeldaRen.Core.Constants.EntrypointResponse.DenyEntry && restrictionResult == 0 && facing == ApplicationFacingType.StaffFacing)
         {
            foreach (InfringementResponse response in Responses)
            {
               if (response.IsDeny)
               {
                  switch (response.Type)
                  {
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription:
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct:
                     case MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource:
                        response.Response = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
                        break;
                  }
               }
            }
         }

         return true;
      }

      /// <summary>
      /// Retrieves a subscription for use in the entry point, this is only for
      /// external non members, who are guaranteed to have a subscription used.
      /// </summary>
      /// <param name="subscriptionRef"></param>
      /// <returns></returns>
      private Subscriptions GetSubByRef(int subscriptionRef)
      {
         Subscriptions memberSubs = new Subscriptions();

         // Falls back to a default Data.Subscriptions without storing it. A null result from
         // Retrieve leaves the collection empty rather than returning null, so callers can filter
         // it directly.
         Data.ISubscriptionData dataToUse = SubscriptionData ?? new Data.Subscriptions();
         SubscriptionDetails subDetails = dataToUse.Retrieve(subscriptionRef);

         if (subDetails != null)
         {
            Subscription sub = new Subscription(subDetails);
            memberSubs.Add(sub);
         }

         return memberSubs;
      }

      /// <summary>
      /// Staged pass. Non-status restrictions are tried by expected response in the order
      /// AllowEntry, ChargeInfringment, DenyEntry, and a DenyEntry answer ends the pass. Then deny
      /// infringements, deny status restrictions, charge infringements and charge status
      /// restrictions run in turn, each able to set EntryStatus, and the pass returns after any
      /// deny. If nothing set a status, it ends as AllowEntry. Unlike the full pass, subscriptions
      /// are not limited to a site and no subscription ref is chosen.
      /// </summary>
      private bool CheckEntryPointsQuick(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool isForBookingOrActivity, ApplicationFacingType facing)
      {
         _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.None;

         if (member == null || member.MemberId == 0)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
            return true;
         }

         // Status restrictions are left out here; CheckStatusQuick checks them separately after
         // the infringements.
         List<Restriction> restrictionNotStatusResults = Entrypoint.Restrictions.FindAll(candidRes => RestrictionType.Status != candidRes.Type);

         if (restrictionNotStatusResults != null && restrictionNotStatusResults.Count > 0)
         {
            //We'll assume the member has already paid for results and as such we'll start off by
            //assuming they are allowed entry until the method CheckRestriction says otherwise
            EntrypointResponse restrictionExpectedResponse = MeldaRen.Core.Constants.EntrypointResponse.None;
            if (!CheckRestrictionQuick(restrictionNotStatusResults, member, MeldaRen.Core.Constants.EntrypointResponse.AllowEntry, out restrictionExpectedResponse))
            {
               return false;
            }
            // An AllowEntry answer ends the restriction stages. Otherwise the charge stage runs,
            // and the deny stage runs only if that one does not answer ChargeInfringment. For
            // example, with a single DenyEntry permitted-site restriction for another site, the
            // first two stages find nothing to check, the third answers DenyEntry, and the pass
            // ends.
            if (restrictionExpectedResponse == MeldaRen.Core.Constants.EntrypointResponse.AllowEntry)
            {
               _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
            }
            else
            {
               if (!CheckRestrictionQuick(restrictionNotStatusResults, member, MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment, out restrictionExpectedResponse))
               {
                  return false;
               }
               if (MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == restrictionExpectedResponse)
               {
                  _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment;
               }
               else
               {
                  if (!CheckRestrictionQuick(restrictionNotStatusResults, member, MeldaRen.Core.Constants.EntrypointResponse.DenyEntry, out restrictionExpectedResponse))
                  {
                     return false;
                  }
                  if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == restrictionExpectedResponse)
                  {
                     _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.DenyEntry;
                     return true;
                  }
               }
            }
         }

         List<Infringement> infringementDenyResults = Entrypoint.Infringements.FindAll(candidInf => MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == candidInf.Response);

         if (infringementDenyResults != null)
         {
            // Deny infringements are checked with isForBookingOrActivity false, so entry time is
            // judged with the Valid filter even for bookings; the charge check below passes the
            // caller's flag.
            if (!CheckInfringementQuick(infringementDenyResults, member, spanStartDateTime, spanEndDateTime, MeldaRen.Core.Constants.EntrypointResponse.DenyEntry, false))
            {
               return false;
            }
            //CheckEntryPoints should really call both CheckRestriction and CheckInfringment each run through the for loop, however for optimization reasons
            //both restrictions and infringements of a given type can have a different expected result, so they need to be done with a separate loop.

            //We call the checks at the end as the restrictions results will change everytime the date is updated at the client end, 
            //whereas the infringment check doesn't need to change for the date.
         }

         //If any of the DENY infringements have met we want to exit the loop.
         if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == _entryStatus)
         {
            return true;
         }

         // Only status restrictions whose response is DenyEntry; a match sets EntryStatus to
         // DenyEntry.
         List<Restriction> restrictionStatusResults = Entrypoint.Restrictions.FindAll(candidRes => MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == candidRes.Response && RestrictionType.Status == candidRes.Type);
         if (restrictionStatusResults != null)
         {
            if (!CheckStatusQuick(restrictionStatusResults, member, MeldaRen.Core.Constants.EntrypointResponse.DenyEntry))
            {
               return false;
            }
         }

         if (MeldaRen.Core.Constants.EntrypointResponse.DenyEntry == _entryStatus)
         {
            return true;
         }

         //Generate the CHARGE restictions results
         List<Infringement> infringementChargeResults = Entrypoint.Infringements.FindAll(candidInf => MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == candidInf.Response);

         if (infringementChargeResults != null)
         {
            // A hit here sets ChargeInfringment and can overwrite an AllowEntry set by the
            // restriction stages.
            if (!CheckInfringementQuick(infringementChargeResults, member, spanStartDateTime, spanEndDateTime, MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment, isForBookingOrActivity))
            {
               return false;
            }
         }

         // Charge status restrictions are reached only when no deny was found, and a match sets
         // ChargeInfringment.
         List<Restriction> restrictionStatusResultsForCharge = Entrypoint.Restrictions.FindAll(candidRes => MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment == candidRes.Response && RestrictionType.Status == candidRes.Type);
         if (restrictionStatusResultsForCharge != null)
         {
            if (!CheckStatusQuick(restrictionStatusResultsForCharge, member, MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment))
            {
               return false;
            }
         }

         // Still None only when no stage set a status, for example when no configured restriction
         // or infringement applies to the member.
         if (MeldaRen.Core.Constants.EntrypointResponse.None == _entryStatus)
         {
            _entryStatus = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
         }

         return true;
      }

      /// <summary>
      /// Evaluates the given infringements whose configured response equals expectedResponse and
      /// whose type is not ignored, one distinct type at a time, and stops at the first that
      /// applies. That one marks its entry and sets EntryStatus to expectedResponse, and types the
      /// switch does not handle, such as StatusRestriction, are passed over. Unpaid sales are
      /// always judged member facing with infringeOnUnpaidSalesInBasket false, whatever the caller
      /// passed, and that cached answer serves both the deny and the charge calls.
      /// </summary>
      private bool CheckInfringementQuick(List<Infringement> infringements, Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, EntrypointResponse expectedResponse, bool isForBookingOrActivity)
      {
         bool result = false;
         //if expectedReponse is DenyEntry, loginfring will be full list of DENY_ENTRY infringements
         //if expectedReponse is ChargeInfringment, loginfring will be full list of CHARGE_INFRINGMENT infringements
         List<Infringement> loginfring = infringements.Where(infringementCheck => infringementCheck.Response == expectedResponse && !InfringementIgnoreList.Contains(infringementCheck.Type)).ToList();

         foreach (EntrypointInfringementType infringementType in loginfring.Select(infr => infr.Type).Distinct())
         {
            Subscriptions memberSubs = null;
            Subscriptions currentSubs = null;
            Subscriptions entrypointSubs = null;
            Subscriptions memberSubsByRestriction = null;
            switch (infringementType)
            {
               case MeldaRen.Core.Constants.EntrypointInfringementType.UnpaidSales:
                  if (IsInfringeMemberUnpaidSales(member, ApplicationFacingType.MemberFacing, false))
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.PrimaryLinkUnpaidSales:
                  if (IsInfringePrimaryAndLinkUnpaidSales(member.MemberId, ApplicationFacingType.MemberFacing, false))
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.ReceptionMessages:
                  if (IsInfringeMemberCorrespondence(member.MemberId, CorrespondenceType.ReceptionMessage, spanStartDateTime, spanEndDateTime))
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.OfficeMessages:
                  if (IsInfringeMemberCorrespondence(member.MemberId, CorrespondenceType.OfficeMessage, spanStartDateTime, spanEndDateTime))
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.NoEntryPointSubscription:
                  // Quick checks use all of the member's subscriptions, not only those for the
                  // entry point's site.
                  memberSubs = member.MemberSubscriptions.FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.NoCurrentEntryPointSubscription:
                  memberSubs = member.MemberSubscriptions.FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     break;
                  }

                  if (Entrypoint.Restrictions.HasAny(RestrictionType.SubType))
                  {
                     memberSubsByRestriction = memberSubs.FilterMemberSubsOnPermittedSubs(Entrypoint.Restrictions.GetAll(RestrictionType.SubType));
                  }
                  else
                  {
                     memberSubsByRestriction = memberSubs;
                  }

                  // Current is judged at the span start, as in the full pass.
                  currentSubs = memberSubsByRestriction.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                  if (currentSubs == null || currentSubs.Count <= 0)
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription].ApplyInfringement = true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointInfringementType.InvalidEntryTime:
                  memberSubs = member.MemberSubscriptions.FilterEntrypointSubs(FilterType.AddedOrAdjusted);

                  if (memberSubs == null || memberSubs.Count <= 0)
                  {
                     break;
                  }

                  currentSubs = memberSubs.FilterEntrypointSubs(FilterType.Current, spanStartDateTime);

                  if (currentSubs == null || currentSubs.Count <= 0)
                  {
                     break;
                  }

                  entrypointSubs = currentSubs.FilterEntrypointSubs((isForBookingOrActivity) ? FilterType.ValidOverlap : FilterType.Valid, spanStartDateTime, spanEndDateTime);

                  if (entrypointSubs == null || entrypointSubs.Count <= 0)
                  {
                     result = true;
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime].ApplyInfringement = true;
                  }
                  break;
            }

            // Stops at the first infringement that applies; later types are not evaluated and
            // their entries stay as reset.
            if (result)
            {
               break;
            }
         }//end foreach

         if (result)
         {
            _entryStatus = expectedResponse;
         }

         return true;
      }

      /// <summary>
      /// Sets EntryStatus to expectedResponse when any given restriction's ID equals the member's
      /// StatusId, ignoring case; with no match EntryStatus is left as it was. Unlike
      /// CheckRestrictionQuick, it neither consults RestrictionIgnoreList nor marks Responses, and
      /// it returns true on every path.
      /// </summary>
      private bool CheckStatusQuick(List<Restriction> restrictions, Member member, EntrypointResponse expectedResponse)
      {
         bool result = false;
         //Only one potential restriction type being checked here, so no need for a foreach loop.
         if (restrictions.Count(candidRes => candidRes.ID.Equals(member.StatusId, StringComparison.OrdinalIgnoreCase)) > 0)
         {
            result = true;
         }

         if (result)
         {
            _entryStatus = expectedResponse;
         }
         return true;
      }

      /// <summary>
      /// Tries the restrictions configured with expectedResponse, skipping ignored types, one
      /// distinct type at a time. A permitted-site or subscription-type restriction the member
      /// meets sets averageResult to AllowEntry and ends the loop. A miss marks its infringement in
      /// Responses, and the first miss sets averageResult to expectedResponse, returning at once
      /// for AllowEntry and ChargeInfringment but moving on for DenyEntry. averageResult stays None
      /// when nothing is left to check, and the bool is true on every path.
      /// </summary>
      private bool CheckRestrictionQuick(List<Restriction> restrictions, Member member, EntrypointResponse expectedResponse, out EntrypointResponse averageResult)
      {
         bool result = false;
         averageResult = MeldaRen.Core.Constants.EntrypointResponse.None;

         //if expectedReponse is AllowEntry, restrictToCheck will be full list of ALLOW restrictions
         //if expectedReponse is Deny, restrictToCheck will be full list of DENY restrictions
         //if expectedReponse is ChargeInfringment, restrictToCheck will be full list of CHARGE restrictions
         List<Restriction> restrictToCheck = restrictions.Where(restrictionCheck => restrictionCheck.Response == expectedResponse && !RestrictionIgnoreList.Contains(restrictionCheck.Type)).ToList();

         if (restrictToCheck == null || restrictToCheck.Count <= 0)
         {
            return true;
         }

         foreach (RestrictionType restrictionType in restrictToCheck.Select(rest => rest.Type).Distinct())
         {
            result = false;
            switch (restrictionType)
            {
               // Site IDs compare ignoring case, so a restriction "north" matches member site
               // "NORTH".
               case RestrictionType.Permitted_Site:
                  IEnumerable<Restriction> siteRestrictions = restrictToCheck.Where(restrictionCheck => restrictionCheck.Type == RestrictionType.Permitted_Site);
                  if (siteRestrictions.Count(restSite => restSite.ID.Equals(member.SiteID, StringComparison.OrdinalIgnoreCase)) <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite].ApplyInfringement = true;
                  }
                  else
                  {
                     result = true;
                  }
                  break;

               case RestrictionType.SubType:
                  IEnumerable<Restriction> subTypeRestrictions = restrictToCheck.Where(restrictionCheck => restrictionCheck.Type == RestrictionType.SubType);
                  // Counts the restrictions whose ID appears exactly among the sub type IDs of all
                  // the member's subscriptions, with no date or site filter; one hit is enough.
                  int matchedRestrictionCount = subTypeRestrictions.Select(restrictionCheck => new { restrictionCheck, memberSubID = member.MemberSubscriptions.Select(subs => subs.SubTypeId) })
                                                   .Where(a => a.memberSubID.Contains(a.restrictionCheck.ID))
                                                   .Select(a => a.restrictionCheck).Count();

                  if (matchedRestrictionCount <= 0)
                  {
                     Responses[MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription].ApplyInfringement = true;
                  }
                  else
                  {
                     result = true;
                  }
                  break;

               // continue moves to the next type without touching averageResult, so these types
               // never decide a stage.
               case RestrictionType.Permitted_Resource_Product:
               case RestrictionType.Status:
               case RestrictionType.Permitted_Product:
                  continue;
            }

            //if any test has met its expecations we can assume it has met its restrictions and avoid spending time with the other restrictions
            if (result == true)
            {
               averageResult = MeldaRen.Core.Constants.EntrypointResponse.AllowEntry;
               break;
            }
            // Example for DenyEntry with a missed site restriction and then a met subscription
            // type: the first type sets DenyEntry, the second sets AllowEntry and breaks, so the
            // stage answers AllowEntry.
            switch (averageResult)
            {
               case MeldaRen.Core.Constants.EntrypointResponse.DenyEntry:
                  averageResult = expectedResponse;
                  break;

               case MeldaRen.Core.Constants.EntrypointResponse.None:
                  averageResult = expectedResponse;
                  switch (expectedResponse)
                  {
                     case MeldaRen.Core.Constants.EntrypointResponse.AllowEntry:
                        return true;

                     case MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment:
                        return true;
                  }
                  break;

               case MeldaRen.Core.Constants.EntrypointResponse.AllowEntry:
               case MeldaRen.Core.Constants.EntrypointResponse.ChargeInfringment:
                  return true;
            }
         }
         return true;
      }

      private bool IsInfringeMemberUnpaidSales(Member member, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
      {
         //Checking SalesInvoices.GetUnpaidMemberSalesInvoices in a loop here is not ideal
         //however in order for it to benefit from caching, not a good idea to put it outside loop
         //as there can be significant optimizations depending on the number of restrictions this run through

         if (_memberUnpaidSales == null)
         {
            // True when the member's own invoices show unpaid sales, or, for a member with
            // LinkedTo above 0, when HasUnpaidSalesForPrimary finds one; both lookups run even if
            // the first already found one. The facing and basket flag of the first call decide the
            // cached value.
            if (HasUnpaidSales(member.MemberId, facing, infringeOnUnpaidSalesInBasket))
            {
               _memberUnpaidSales = true;
            }
            if (member.LinkedTo > 0)
            {
               if (HasUnpaidSalesForPrimary(member, facing, infringeOnUnpaidSalesInBasket))
               {
                  _memberUnpaidSales = true;
               }
            }
         }
         // Still null here only when neither lookup found anything.
         if (_memberUnpaidSales == null)
         {
            _memberUnpaidSales = false;
         }
         return _memberUnpaidSales.Value;
      }

      private bool IsInfringePrimaryAndLinkUnpaidSales(int memberId, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
      {
         //Checking SalesInvoices.GetUnpaidMemberSalesInvoices in a loop here is not ideal
         //however in order for it to benifit from caching, not a good idea to put it outside loop
         //as there can be significant optimizations depending on the number of restrictions this run through
         if (_primaryAndLinkUnpaidSales == null)
         {
            // Set to false before the query, so only a null table or at least one row turns it
            // true. The new Member is built from this instance's data dependencies to run the
            // query, and the staff-facing choice is passed on as a bool.
            _primaryAndLinkUnpaidSales = false;
            Member member = new Member(MembersData, SubscriptionData);
            DataTable data = member.GetUnpaidSalesForPrimaryOrLinks(memberId, facing == ApplicationFacingType.StaffFacing, infringeOnUnpaidSalesInBasket);

            if (data == null)
            {
               _primaryAndLinkUnpaidSales = true;
            }
            else if (data.Rows.Count > 0)
            {
               _primaryAndLinkUnpaidSales = true;
            }
         }
         if (_primaryAndLinkUnpaidSales == null)
         {
            _primaryAndLinkUnpaidSales = false;
         }
         return _primaryAndLinkUnpaidSales.Value;
      }

      private bool HasUnpaidSales(int memberId, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
      {
         SaleInvoices salesHistory = null;

         // Gathers the member's invoices with status Current, PartialPayment and WriteOff into one
         // list before filtering.
         salesHistory = new SaleInvoices(memberId, MeldaRen.Core.Constants.SaleInvoice.StatusInd.Current, SaleInvoicesData);
         salesHistory.AddRange(new SaleInvoices(memberId, MeldaRen.Core.Constants.SaleInvoice.StatusInd.PartialPayment, SaleInvoicesData));
         salesHistory.AddRange(new SaleInvoices(memberId, MeldaRen.Core.Constants.SaleInvoice.StatusInd.WriteOff, SaleInvoicesData));
         // The cutoff is today for staff facing and tomorrow otherwise. For example, an invoice
         // due today is dropped by a staff-facing check but counts for a member-facing one.
         DateTime ignoreFrom = facing == ApplicationFacingType.StaffFacing ? DateTime.Today : DateTime.Today.AddDays(1);
         salesHistory.RemoveAll(inv => inv.DueDate.Date >= ignoreFrom);

         // Basket invoices are dropped only for staff-facing checks that do not count basket
         // sales; member-facing checks keep them.
         if (!infringeOnUnpaidSalesInBasket && facing == ApplicationFacingType.StaffFacing)
         {
            salesHistory.RemoveAll(inv => inv.IsInBasket);
         }

         //Bookings are filtered out here so that a current booking is not taken into account, reducing the unpaid sales.
         if (salesHistory.Count(invoice => invoice.CollectioninterfaceInd == CollectionInterfaceType.Normal && invoice.TypeInd != MeldaRen.Core.Constants.SaleInvoice.TypeInd.Bookings) > 0)
         {
            return true;
         }

         // Booking invoices count only when BookingHasUnpaidSale says so for at least one of them.
         IEnumerable<SaleInvoice> bookingInvoices = salesHistory.Where(invoice => invoice.CollectioninterfaceInd == CollectionInterfaceType.Normal && invoice.TypeInd == MeldaRen.Core.Constants.SaleInvoice.TypeInd.Bookings);

         // Reached only when no ordinary unpaid invoice was found; the provider is then cached for
         // later checks on this instance.
         IBooking bookingProvider = GetBooking();

         foreach (var bookingInvoice in bookingInvoices)
         {
            if (BookingHasUnpaidSale(bookingProvider, bookingInvoice))
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// A booking invoice counts as unpaid once the booking's start plus SwipeCheckPeriod hours
      /// has passed; for example, a 10:00 start with a period of 2 counts from 12:00. When no
      /// booking is found for the invoice, it counts only when it carries a DishonourBookingId
      /// above 0.
      /// </summary>
      internal bool BookingHasUnpaidSale(IBooking booking, SaleInvoice bookingInvoice)
      {
         BookingDetails bookingDetails = booking.GetBookingDetailsOnInvoiceID(bookingInvoice.ID);

         //This sale is linked to bookings just after checkin.
         if (bookingDetails != null)
         {
            if (bookingDetails.StartDateTime.AddHours(bookingDetails.SwipeCheckPeriod) <= DateTime.Now)
            {
               return true;
            }
         }

         //This sale is linked to a booking dishonour.
         if (bookingDetails == null)
         {
            if (bookingInvoice.DishonourBookingId > 0)
            {
               return true;
            }
         }

         return false;
      }

      private bool HasUnpaidSalesForPrimary(Member member, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
      {
         bool ignorePrimary = true;
         SaleInvoices salesHistory = new SaleInvoices();
         // Same cutoff as HasUnpaidSales: today for staff facing, tomorrow otherwise. It is passed
         // to the link invoice query along with the member and the member it is linked to.
         DateTime ignoreFrom = facing == ApplicationFacingType.StaffFacing ? DateTime.Today : DateTime.Today.AddDays(1);
         List<LinkUnpaidInvoiceDetails> linkInvoices = salesHistory.GetUnpaidLinkSaleInvoices(member.MemberId, member.LinkedTo, ignoreFrom);

         // When basket sales do not count, invoices due today and in the basket are removed,
         // whatever the facing.
         if (!infringeOnUnpaidSalesInBasket)
         {
            linkInvoices.RemoveAll(inv => inv.DueDate == DateTime.Today && inv.IsInBasket);
         }

         // ignorePrimary starts true and, once cleared by any invoice, stays cleared for the rest
         // of the loop. An invoice clears it when it applies to links and IgnorePrimarySubsInd is
         // 0 or the invoice is for this member, likewise for corporate links with
         // IgnoreCorporateSubsInd, or when it applies to neither. For example, with
         // IgnorePrimarySubsInd 1, an invoice for another member with only ApplyToLinks set leaves
         // it true and is passed over, even if PrimaryPays is false.
         foreach (MeldaRen.Core.Transport.ResultObjects.LinkUnpaidInvoiceDetails invoice in linkInvoices)
         {
            if (invoice.ApplyToLinks && (member.IgnorePrimarySubsInd == 0 || invoice.ForMemberId == member.MemberId))
            {
               ignorePrimary = false;
            }
            if (invoice.ApplyToCorporateLinks && (member.IgnoreCorporateSubsInd == 0 || invoice.ForMemberId == member.MemberId))
            {
               ignorePrimary = false;
            }
            if (!invoice.ApplyToLinks && !invoice.ApplyToCorporateLinks)
            {
               ignorePrimary = false;
            }
            if (!ignorePrimary && !invoice.PrimaryPays)
            {
               return true;
            }
         }

         return false;
      }

      private bool IsInfringeMemberCorrespondence(int memberID, CorrespondenceType type, DateTime fromDate, DateTime toDate)
      {
         // A single database read fills the flag for every correspondence type at once. Later
         // calls for another type in the same check reuse those flags.
         // For example, checking office messages after reception messages uses the span
         // from the reception call.
         if (!_correspondenceMessages[type].HasValue)
         {
            Correspondences dbCorrespondence = new Correspondences(CorrespondencesData);
            Correspondences members = dbCorrespondence.GetMemberCorrespondences(memberID);

            // Every CorrespondenceType gets a non-null flag, true when GetActiveCount over
            // fromDate to toDate is above zero, so a later call for any type is answered from the
            // cache.
            foreach (CorrespondenceType resultType in Enum.GetValues(typeof(CorrespondenceType)))
            {
               _correspondenceMessages[resultType] = members.GetActiveCount(resultType, fromDate, toDate) > 0;
            }
         }
         return _correspondenceMessages[type].Value;
      }

      /// <summary>
      /// Starts from every EntrypointInfringementResponseType in the order Enum.GetValues gives,
      /// and removes the ignored ones. Infringement types map to the response kind of the same
      /// name. Among restriction types, SubType maps to NoPermittedSubscription,
      /// Permitted_Resource_Product to NoPermittedResource, Permitted_Site to NoPermittedSite and
      /// Permitted_Product to NoPermittedProduct. Other values remove nothing, and the order of the
      /// result is the order the passes run their cases in.
      /// </summary>
      private List<EntrypointInfringementResponseType> GetResponsesToCheck(List<EntrypointInfringementType> infringementIgnoreList, List<RestrictionType> restrictionIgnoreList)
      {
         List<EntrypointInfringementResponseType> checkList = new List<EntrypointInfringementResponseType>(Enum.GetValues(typeof(EntrypointInfringementResponseType)).Cast<EntrypointInfringementResponseType>());

         foreach (var ignore in infringementIgnoreList)
         {
            switch (ignore)
            {
               case MeldaRen.Core.Constants.EntrypointInfringementType.UnpaidSales:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.UnpaidSales);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.PrimaryLinkUnpaidSales:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.PrimaryLinkUnpaidSales);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.ReceptionMessages:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.ReceptionMessages);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.OfficeMessages:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.OfficeMessages);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.NoCurrentEntryPointSubscription:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoCurrentEntryPointSubscription);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.InvalidEntryTime:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.InvalidEntryTime);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.NoEntryPointSubscription:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoEntryPointSubscription);
                  break;
               case MeldaRen.Core.Constants.EntrypointInfringementType.StatusRestriction:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.StatusRestriction);
                  break;
            }
         }

         foreach (var ignore2 in restrictionIgnoreList)
         {
            switch (ignore2)
            {
               case RestrictionType.SubType:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSubscription);
                  break;
               case RestrictionType.Permitted_Resource_Product:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedResource);
                  break;
               case RestrictionType.Permitted_Site:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedSite);
                  break;
               case RestrictionType.Permitted_Product:
                  checkList.RemoveAll(x => x == MeldaRen.Core.Constants.EntrypointInfringementResponseType.NoPermittedProduct);
                  break;
            }
         }

         return checkList;       
      }
      
      /// <summary>
      /// Runs from the constructors that take an entry point and at the start of each
      /// CheckEntryPoint call, so the cached unpaid-sales flags and correspondence flags last for
      /// one check only.
      /// Every CorrespondenceType is seeded with null so the indexer in
      /// IsInfringeMemberCorrespondence always finds a key.
      /// </summary>
      private void Reset()
      {
         _memberUnpaidSales = null;
         _primaryAndLinkUnpaidSales = null;
         _correspondenceMessages = new Dictionary<CorrespondenceType, bool?>();

         foreach (CorrespondenceType type in Enum.GetValues(typeof(CorrespondenceType)))
         {
            _correspondenceMessages.Add(type, null);
         }
      }
   }
}
