/*
 * Loads the POS discounts that apply to one member by running a single stored procedure and
 * mapping each reader row into a DiscountDetail. The public string constants are the result-set
 * column names, and the mapping reads every column through them, so a renamed column only needs
 * its constant changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    internal class PosDiscounts : BaseDataObject, IBaseDataObject, IPosDiscountsData
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string StartDate = "StartDate";
        public const string EndDate = "EndDate";
        public const string ApplyOnce = "ApplyOnce";
        public const string DiscountValue = "DiscountValue";
        public const string QualifyingQuantity = "QualifyingQuantity";
        public const string DiscountedQuantity = "DiscountedQuantity";
        public const string DiscountType = "DiscountType";
        public const string DiscountedProducts = "DiscountedProducts";
        public const string QualifyingDiscountProducts = "QualifyingDiscountProducts";
        public const string QualifyingDiscountProduct = "QualifyingDiscountProduct";
        public const string EntityType = "EntityType";
        public const string QualifyingRecipeDescription = "QualifyingRecipeDescription";


        public PosDiscounts()
        { }

        public PosDiscounts(string dbName, string serverName, string userId, string password, 
                            bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        /// <summary>
        /// Returns one DiscountDetail per row for the member, or an empty list when the procedure
        /// yields no rows. The reader is closed only after the loop has consumed every row.
        /// </summary>
        public List<DiscountDetail> GetMemberDiscounts(int memberId)
        {

            var discounts = new List<DiscountDetail>();

            ResetParameters();

            SetInputParameter("@memberId", System.Data.SqlDbType.Int, memberId);

            var discountData = ExecuteStoredProc("GCUSP_GetPOSDiscounts");

            while (discountData.Read())
            {
                var discount = new DiscountDetail();
                discount.Name = Convert.ToString(discountData[Name]);
                discount.Description = Convert.ToString(discountData[Description]);
                discount.StartDate = Convert.ToDateTime(discountData[StartDate]);

                // A NULL EndDate, like a NULL DiscountedQuantity below, is skipped. That leaves
                // the property at the DiscountDetail default instead of failing the conversion.
                if (discountData[EndDate] != DBNull.Value)
                {
                    discount.EndDate = Convert.ToDateTime(discountData[EndDate]);
                }

                discount.Id = Convert.ToInt32(discountData[Id]);
                discount.IsApplyOnce = Convert.ToBoolean(discountData[ApplyOnce]);
                discount.DiscountValue = Convert.ToDecimal(discountData[DiscountValue]);
                discount.QualifyingQuantity = Convert.ToInt32(discountData[QualifyingQuantity]);

                if (discountData[DiscountedQuantity] != DBNull.Value)
                {
                    discount.DiscountedQuantity = Convert.ToInt32(discountData[DiscountedQuantity]);
                }

                // The stored integer is turned into its decimal string and given to Enum.Parse, so
                // a value of 2 becomes "2" and yields the member whose value is 2. Enum.Parse also
                // accepts a number that has no named member.
                discount.DiscType = (Transport.DiscountType)Enum.Parse(typeof(Transport.DiscountType), Convert.ToInt32(discountData[DiscountType]).ToString());
                // Comma-separated product lists become string lists: "A,B" gives ["A","B"]. An
                // empty or NULL column gives a list holding one empty string, because
                // Convert.ToString returns an empty string for DBNull.
                discount.DiscountableProducts = Convert.ToString(discountData[DiscountedProducts]).Split(',').ToList();

                discount.QualifyingDiscountProducts = Convert.ToString(discountData[QualifyingDiscountProducts]).Split(',').ToList();
                discount.QualifyingProduct = Convert.ToString(discountData[QualifyingDiscountProduct]);

                discount.QualifyingRecipeDescription = Convert.ToString(discountData[QualifyingRecipeDescription]);
                // The entity type column goes through the same integer-to-string-to-enum
                // conversion as DiscountType.
                discount.DiscountEntity = (DiscountEntityType)Enum.Parse(typeof(DiscountEntityType), Convert.ToInt32(discountData[EntityType]).ToString());



                discounts.Add(discount);
            }

            discountData.Close();

            return discounts;
        }

    }
}
