/*
 * Helpers shared across the core library: string checks and trimming, conversion of database cell
 * values that treats null and DBNull as "no value", lookups in application configuration lists,
 * mapping between DiscountType and text, rounding a decimal to a power of ten, and builders that
 * turn members and their sale invoices into MembersSalesInfo rows. Most helpers stand alone. The
 * cell conversions all use IsNotNull as their guard. The discount parsers go through
 * DiscountTypeToString, so both directions use one set of strings. RoundToNearest depends on
 * GetDecimalPlaces and Round, and a List subclass adds bulk add and remove.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Utilities
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// An extension method to determine whether a string could convert to a positive integer value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>

        public static bool IsInteger(this string val)
        {
            bool retValue = false;
            int tmpVal = 0;

            // TryParse fails for null, empty text, decimals such as "3.5" and values outside the
            // Int32 range. Only parsed values of 1 or more count, so "0" and "-4" also give false.
            if (int.TryParse(val, out tmpVal))
            {
                if (tmpVal <= 0)
                    retValue = false;
                else
                    retValue = true;
            }
            else
            {
                retValue = false;
            }
            return retValue;
        }


        /// <summary>
        /// Same check as IsInteger except at the boundary: zero passes here, so "0" gives true
        /// while "-1", "abc" and null give false.
        /// </summary>
        public static bool IsIntegerOrZero(this string val)
        {
            bool retValue = false;
            int tmpVal = 0;

            if (int.TryParse(val, out tmpVal))
            {
                if (tmpVal < 0)
                    retValue = false;
                else
                    retValue = true;
            }
            else
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Replaces every underscore with a space, e.g. "Part_Time" becomes "Part Time"; a null
        /// string throws.
        /// </summary>
        public static string DisplayEnum(this string enumString)
        {
            return enumString.Replace("_", " ");
        }

        /// <summary>
        /// Text no longer than length comes back unchanged. With showDots the result is still
        /// length characters, the last three being dots: length 10 on "Hello wonderful world" gives
        /// "Hello w...". In that case length must be at least 3, or Substring receives a negative
        /// count and throws.
        /// </summary>
        public static string TrimString(this string text, int length, bool showDots)
        {
            string ret = text;
            if (text.Length > length)
            {
                if (showDots)
                {
                    ret = text.Substring(0, length - 3) + "...";
                }
                else
                {
                    ret = text.Substring(0, length);
                }
            }

            return ret;
        }


        /// <summary>
        /// Hours 0 to 11 give Morning, 12 to 15 Afternoon and 16 to 23 Evening. Minutes are
        /// ignored, so 15:59 is still Afternoon.
        /// </summary>
        public static TimeOfDay TimeOfDayGreeting(this DateTime sourceDateTime)
        {
            if (sourceDateTime.TimeOfDay.Hours < 12)
            {
                return TimeOfDay.Morning;
            }
            else if (sourceDateTime.TimeOfDay.Hours < 16)
            {
                return TimeOfDay.Afternoon;
            }
            else
            {
                return TimeOfDay.Evening;
            }
        }

        /// <summary>
        /// This function would determine if the httpcontext is being called from localhost. If the method is called from an IP address other than localhost
        /// it returns false. This function uses Request.Servervariable as a security check to get the address where the call is generated.
        /// </summary>
        public static Boolean AuthenticateLocalhost(this HttpContext details)
        {
            // Gives true only when the REMOTE_HOST and LOCAL_ADDR server variables hold the same
            // text. If either variable is absent, Get returns null and the ToString call throws
            // instead of returning false.
            if (details.Request.ServerVariables.Get("REMOTE_HOST").ToString() != details.Request.ServerVariables.Get("LOCAL_ADDR").ToString())
                return false;
            else
                return true;
        }


        /// <summary>
        /// Convert a Object to his specific type 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static T GetObjectValue<T>(this object rowCell)
            where T : class
        {
            Object obj = rowCell;
            T objectValue = null;
            // The as cast yields null instead of throwing when the value is not a T, so null,
            // DBNull and a value of another type all give null.
            if (obj != null && obj != DBNull.Value)
                objectValue = obj as T;
            return objectValue;
        }


        /// <summary>
        /// This function checks the object to be DBNull or NULL reference. It returns false if the Object is a DBNull or NULL Reference
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static bool IsNotNull(this Object rowCell)
        {
            // Database reads give DBNull.Value for SQL NULL, so both it and a null reference count
            // as no value. The conversion methods below use this as their guard.
            return (rowCell != null && rowCell != DBNull.Value);
        }


        /// <summary>
        /// A method that converts an object to boolean. If the object is null or DBNull it returns false.
        /// Otherwise ToBoolean conversion is done on the Obkect.
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static bool ToBool(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return false;
            return System.Convert.ToBoolean(rowCell);
        }


        /// <summary>
        /// A method that converts an object to Byte. If the object is null or DBNull it returns 0 .
        /// Otherwise ToByte conversion is done on the Obkect.
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static byte ToByte(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return 0;
            return System.Convert.ToByte(rowCell);
        }


        /// <summary>
        /// A method that converts an object to Int. If the object is null or DBNull it returns int.MinValue .
        /// Otherwise ToInt32 conversion is done on the Obkect.
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static int ToInt(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return int.MinValue;
            // Convert.ToInt32 parses numeric strings and rounds fractional numbers to the nearest
            // even integer at midpoints, so 2.5 gives 2. Non-numeric text throws FormatException.
            return System.Convert.ToInt32(rowCell);
        }


        /// <summary>
        /// A method that converts an object to Double. If the object is null or DBNull it returns double.MinValue .
        /// Otherwise ToDouble conversion is done on the Obkect.
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static double ToDouble(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return double.MinValue;
            return System.Convert.ToDouble(rowCell);
        }


        /// <summary>
        /// A method that converts an object to DateTime. If the object is null or DBNull it returns DateTime.MinValue .
        /// Otherwise ToDateTime conversion is done on the Obkect.
        /// </summary>
        /// <param name="rowCell"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return DateTime.MinValue;
            return System.Convert.ToDateTime(rowCell);
        }


        public static T ToValue<T>(this Object rowCell, T defaultValue)
        {
            if (!rowCell.IsNotNull())
            {
                return defaultValue;
            }
            // This is a direct unboxing cast, so the boxed type must match T exactly: a boxed int
            // read as long throws InvalidCastException instead of converting.
            return (T)rowCell;

        }


        public static T ToEnum<T>(this Object rowCell)
        {
            if (!rowCell.IsNotNull())
                return default(T);
            // Enum.Parse matches member names case-sensitively and also accepts numeric text. Null
            // or DBNull returns default(T), the value 0 of the enum.
            return (T)Enum.Parse(typeof(T), rowCell.ToString());
        }


        public static string ToCommaSeparatedString(this List<int> ids)
        {
            if (ids != null && ids.Count > 0)
            {
                // For example, {3, 14, 7} becomes "3,14,7"; a null or empty list gives an empty
                // string.
                string[] stringArray = ids.Select(item => item.ToString()).ToArray();
                return string.Join(",", stringArray);
            }

            return string.Empty;
        }


        /// <summary>
        /// Loads the products for every invoice in one GetInvoicesProducts call, then builds the
        /// rows from the top level, where primaryMemberId is null. If the product load returns
        /// null, the result is an empty list.
        /// </summary>
        public static List<MembersSalesInfo> CreateMembersSalesInfoList(this Members members, SaleInvoices salesInvoices)
        {
            var membersSalesInfoList = new List<MembersSalesInfo>();
            var saleInvoiceIds = salesInvoices.Select(s => s.ID).ToList();

            var saleInvoice = new Buisness.SaleInvoice();
            var salesInvoiceProducts = saleInvoice.GetInvoicesProducts(saleInvoiceIds);

            if (salesInvoiceProducts != null)
            {
                membersSalesInfoList.AddRange(CreateMembersSalesList(members, null, salesInvoices, salesInvoiceProducts));
            }
            return membersSalesInfoList;
        }


        /// <summary>
        /// Walks the invoices in order and adds one row per invoice whose MemberId matches a member
        /// at this level. Invoices for other members are skipped at this level.
        /// </summary>
        private static List<MembersSalesInfo> CreateMembersSalesList(Members members,
                            int? primaryMemberId,
                            SaleInvoices salesInvoices,
                            List<SaleInvoiceProduct> salesInvoiceProducts)
        {
            var membersSalesInfoList = new List<MembersSalesInfo>();

            foreach (var saleInvoice in salesInvoices)
            {
                var products = salesInvoiceProducts.Where(m => m.SaleInvoiceID == saleInvoice.ID);
                if (products != null)
                {
                    var member = members.FirstOrDefault(m => m.MemberId == saleInvoice.MemberId);

                    if (member != null)
                    {
                        membersSalesInfoList.Add(member.CreateMembersSalesInfo(primaryMemberId, saleInvoice, products));

                        // Linked members are expanded only on the primary member's first invoice
                        // in salesInvoices, so their rows are added once even when the primary has
                        // several invoices. The recursive call scans every invoice again against
                        // the linked members and stamps their rows with this member's id as
                        // PrimaryMemberId.
                        if (member.LinkedMembers != null && member.LinkedMembers.Count > 0
                            && salesInvoices.First(s => s.MemberId == member.MemberId).ID == saleInvoice.ID)
                        {
                            membersSalesInfoList.AddRange(CreateMembersSalesList(member.LinkedMembers, member.MemberId, salesInvoices, salesInvoiceProducts));
                        }
                    }
                }
            }

            return membersSalesInfoList;
        }


        /// <summary>
        /// Maps one invoice to one row. Amount, description, due date, reference, status and type
        /// come from the invoice, and the id and names come from the member. AccountTypeIndicator
        /// 0, Quantity 1 and Total zero are fixed values.
        /// </summary>
        public static MembersSalesInfo CreateMembersSalesInfo(this Member member,
                                                                    int? primaryMemberId,
                                                                    Buisness.SaleInvoice saleInvoice,
                                                                    IEnumerable<SaleInvoiceProduct> salesInvoiceProducts)
        {
            var membersSalesInfo = new MembersSalesInfo()
            {
                MemberId = member.MemberId,
                FirstName = member.FirstNames,
                LastName = member.LastName,
                PrimaryMemberId = primaryMemberId,
                AccountTypeIndicator = 0,
                Amount = saleInvoice.Total,
                Description = saleInvoice.SaleDescription,
                DueDate = saleInvoice.DueDate,
                Quantity = 1,
                SalesInvoiceId = saleInvoice.ID,
                SalesReference = saleInvoice.Reference,
                SalesStatus = saleInvoice.StatusInd,
                SalesType = saleInvoice.TypeInd,
                Total = decimal.Zero
            };
            return membersSalesInfo;
        }


        public static int GetSqlDayOfWeekValue(this DateTime dateTime)
        {
            // DayOfWeek numbers Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7.
            return ((int)dateTime.DayOfWeek) + 1;
        }

        /// <summary>
        /// Returns the AreaId of the first configuration whose Category equals category, ignoring
        /// case because both sides are lowered. A null or empty configuration list, or no match,
        /// gives 0.
        /// </summary>
        public static int GetAreaId(this MeldaRen.Core.Transport.Application application, string category)
        {
            if (application.ApplicationConfigurations != null && application.ApplicationConfigurations.Count > 0)
            {
                var appConfiguration = application.ApplicationConfigurations.Where(apC => apC.Category.ToLower() == category.ToLower()).FirstOrDefault();
                return appConfiguration != null ? appConfiguration.AreaId : 0;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup, but both Category and Name must match, ignoring case; nothing matching
        /// gives 0.
        /// </summary>
        public static int GetAreaId(this MeldaRen.Core.Transport.Application application, string category, string areaName)
        {
            if (application.ApplicationConfigurations != null && application.ApplicationConfigurations.Count > 0)
            {
                var appConfiguration = application.ApplicationConfigurations.Where(apC => apC.Category.ToLower() == category.ToLower()
                                && apC.Name.ToLower() == areaName.ToLower()).FirstOrDefault();
                return appConfiguration != null ? appConfiguration.AreaId : 0;
            }
            return 0;
        }


        public static T GetPropertyValue<T>(this List<AppConfigurationProperty> properties, string keytoMatch, T defaultValue)
        {
            T retValue = default(T);
            try
            {
                // If no key matches, FirstOrDefault gives null and reading PropertyValue throws.
                // That error and a failed ChangeType, such as "abc" to int, both end in the catch,
                // which logs and returns defaultValue. For example, the value "15" with T as int
                // gives 15.
                retValue = (T)Convert.ChangeType(properties.Where(c => c.PropertyKey.ToLower() == keytoMatch.ToLower()).FirstOrDefault().PropertyValue, typeof(T));
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError(String.Format("Error in GetPropertyValue for key '{0}'", keytoMatch), ex);
                retValue = defaultValue;
            }
            return retValue;
        }

        public static void Clear(this StringBuilder value)
        {
            // Setting Length to 0 drops the contents. Setting Capacity to 0 afterwards, allowed
            // because Length is now 0, shrinks the builder's buffer.
            value.Length = 0;
            value.Capacity = 0;
        }

        public static string DiscountTypeToString(this DiscountType source)
        {
            string retVal = string.Empty;

            // Maps each DiscountType to a lower-case name. StringToDiscountType compares against
            // these exact strings, so editing one changes which text parses. A value with no case
            // here throws ArgumentException.
            switch (source)
            {
                case DiscountType.None:
                    retVal = "none";
                    break;
                case DiscountType.Percentage:
                    retVal = "percentage";
                    break;
                case DiscountType.Amount:
                    retVal = "amount";
                    break;
                case DiscountType.Fix:
                    retVal = "fix";
                    break;
                case DiscountType.FixMemberPrice:
                    retVal = "fixmemberprice";
                    break;
                case DiscountType.FixMemberAmountOff:
                    retVal = "fixmemberamountoff";
                    break;
                case DiscountType.FixMemberPercentOff:
                    retVal = "fixmemberpercentoff";
                    break;
                default:
                    throw new ArgumentException("DiscountType source is either empty or not in a correct format");
            }

            return retVal;
        }

        public static DiscountType StringToDiscountType(this string source)
        {
            try
            {
                // Tries every enum value in turn, comparing the lower-cased source with its name
                // from DiscountTypeToString, so "Percentage" and "PERCENTAGE" both give
                // Percentage. A null or empty source, or no match, throws inside the try. That
                // exception is rethrown as an Exception holding the source text and the inner
                // exception.
                foreach (DiscountType discountType in Enum.GetValues(typeof(DiscountType)))
                {
                    if (string.IsNullOrEmpty(source))
                    {
                        throw new Exception();
                    }
                    else if (source.ToLower() == discountType.DiscountTypeToString())
                    {
                        return discountType;
                    }
                }

                throw new Exception();
            }
            catch (Exception ex)
            {
                throw new Exception("Error while converting StringToDiscountType with the source coming as : " + source, ex);
            }
        }
        //added this overload method just in case someone does not want the exception to happen
        public static string DiscountTypeToString(this DiscountType source, string defaultValue)
        {
            // Returns defaultValue instead of throwing when the value has no mapped name.
            string retVal = defaultValue;

            try
            {
                retVal = source.DiscountTypeToString();
            }
            catch
            {
            }

            return retVal;
        }

        public static DiscountType StringToDiscountType(this string source, bool returnDefault)
        {
            // Any failure to convert, including null or unknown text, leaves the result as
            // DiscountType.None.
            DiscountType retVal = DiscountType.None;

            try
            {
                retVal = source.StringToDiscountType();
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// roundTo must be a power of ten: 0.01 rounds to two places, 1 to whole numbers and 100 to
        /// hundreds. Midpoints go away from zero, so 2.345 with 0.01 gives 2.35.
        /// </summary>
        public static decimal RoundToNearest(this decimal value, decimal roundTo)
        {
            int decimalPlace = GetDecimalPlaces(roundTo);
            decimal retVal = Round(value, decimalPlace);

            return retVal;
        }

        private static decimal Round(decimal value, int decimalPlaces)
        {
            // Negative place counts round to tens, hundreds and so on by scaling. With -2 the
            // factor is 100, so 1234.5 / 100 = 12.345 rounds to 12 and is multiplied back to 1200.
            if (decimalPlaces >= 0) { return Math.Round(value, decimalPlaces, MidpointRounding.AwayFromZero); }
            else { decimal factor = (decimal)Math.Pow(10, -decimalPlaces); return Math.Round((value / factor), 0, MidpointRounding.AwayFromZero) * factor; }
        }

        private static int GetDecimalPlaces(decimal roundTo)
        {
            // A roundTo of zero is treated as rounding to two decimal places.
            if (roundTo == 0.00M)
            {
                return 2;
            }
            double log = Math.Log10((double)roundTo);
            int decimalPlaces;

            // Log10 is a whole number only for powers of ten (0.01 gives -2, 100 gives 2). A value
            // such as 0.05 gives a fraction whose text does not parse as an int, and negative
            // input gives NaN; both cases throw. The sign is then flipped, so 0.01 yields 2 places
            // and 100 yields -2.
            if (!int.TryParse(log.ToString(), out decimalPlaces))
            {
                throw new Exception("Invalid roundTo Value");
            }

            return (0 - decimalPlaces);
        }

        /// <summary>
        /// Apply regular discount only if discount has values assigned
        /// </summary>
        /// <param name="source">SubscriptionTypesDiscount on which this method will be called</param>
        /// <param name="autoRenewal">1 for On</param>
        /// <returns></returns>
        public static bool IsRegularDiscountApplied(this Transport.SubscriptionTypesDiscount source, int autoRenewal)
        {
            // True when the discount lasts a positive number of units or never ends.
            return (source.DiscountUntilUnit > 0 || source.IsPerpetual);
        }

        public static bool ParseCardIdType(this string cardIdType, out CardIdType type)
        {
            try
            {
                type = CardIdType.None;
                // Null, empty or whitespace input leaves type as None and returns true. Otherwise
                // the name is parsed ignoring case, and an unknown name throws a wrapped
                // Exception, so this method never returns false.
                if (cardIdType != null && !string.IsNullOrEmpty(cardIdType.Trim())) 
                {
                    string tmpIdType = cardIdType.ToLower();
                    type = (CardIdType)Enum.Parse(typeof(CardIdType), tmpIdType, true);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Input cardid type '{0}' is not correct", cardIdType), ex);
            }
        }

        public static string GetCardIdByTypeAndDate(this CardIdType type, DateTime date)
        {
            // The id is a random number from 1 to 98 (Next excludes the upper bound) followed by
            // the date as ddMMyyyy. It is therefore 9 or 10 digits long, with only 98 possible ids
            // for any one date.
            Random rnd = new Random();
            var end = rnd.Next(1, 99);
            var cardid = end.ToString();
            cardid += date.ToString("ddMMyyyy");
            return cardid;
        }

        public static int Age(this DateTime BirthDate, DateTime today)
        {
            // Subtracts the years, then takes one off if the birthday has not yet come in today's
            // year. Born on the 15th of a month and checked on the 14th of the same month 30 years
            // later, the result is 29.
            int age = today.Year - BirthDate.Year;
            if (BirthDate > today.AddYears(-age)) age--;
            return age;
        }

        public static List<SubscriptionDetails> ToSubscriptionDetailsList(this IEnumerable<Subscription> subs)
        {
            // Calls GetDetails on each subscription in order, and ToList builds the list at once
            // rather than lazily.
            return subs.Select(d => d.GetDetails()).ToList();
        }

        public static bool IsDDSub(this SubscriptionDetailsResult sub)
        {
            return (sub.collectionInterface == 9); //Direct Debit
        }

        public static bool IsProRataProduct(this SubscriptionProductDetail product)
        {
            // A product counts as pro rata when it recurs (is not one-off) and has a non-empty
            // description.
            return (!product.IsOneOff && !string.IsNullOrEmpty(product.Description));
        }

        /// <summary>
        /// Copies a product at it's current state i.e. all the properties will be a clone of the provided product, except the Price
        /// </summary>
        /// <param name="productToCopy">Product to copy properties from</param>
        /// <param name="adjustedPrice">Price to set in the copy</param>
        /// <returns></returns>
        public static SubscriptionProductDetail CopyWithNewPrice(this SubscriptionProductDetail productToCopy, decimal adjustedPrice)
        {
            // Only AdjustedPrice takes the new value. OriginalProductPrice and all renewal prices
            // are carried over unchanged.
            return new SubscriptionProductDetail(productToCopy.ProductId)
            {
                AdjustedPrice = adjustedPrice,
                AllocationTypeInd = productToCopy.AllocationTypeInd,
                DiscountRoundTo = productToCopy.DiscountRoundTo,
                DiscountToApply = productToCopy.DiscountToApply,
                DiscountTypeInd = productToCopy.DiscountTypeInd,
                OriginalProductPrice = productToCopy.OriginalProductPrice,
                Description = productToCopy.Description,
                ProductRenewalPrice = productToCopy.ProductRenewalPrice,
                SubsequentProductRenewalPrice = productToCopy.SubsequentProductRenewalPrice,
                OriginalSubsequentProductRenewalPrice = productToCopy.OriginalSubsequentProductRenewalPrice,
                IsOneOff = productToCopy.IsOneOff,
                VariablePriceInd = productToCopy.VariablePriceInd,
                OriginalProductRenewalPrice = productToCopy.OriginalProductRenewalPrice,
                ProductPriceOnStartOfSub = productToCopy.ProductPriceOnStartOfSub
            };

        }
    }


    /// <summary>
    /// A List&lt;T&gt; base with params helpers for adding or removing several items in one call.
    /// It is abstract, so a subclass is needed to use it.
    /// </summary>
    public abstract class ListWithExtras<T> : List<T>
    {
        //Bonus methods

        public void AddItems(params T[] items)
        {
            // Items are appended in argument order, and duplicates are kept.
            foreach (var i in items) { //Do not wanna a) get into a Linq Cast situation or b)... well just (a)
                this.Add(i);
            }
        }

        public void RemoveItems(params T[] items)
        {
            foreach (var i in items) { 
                    // List.Remove takes out only the first equal element per argument and ignores
                    // items not present, so passing an item twice removes two occurrences.
                    this.Remove(i);
            }
        }
    }
}
