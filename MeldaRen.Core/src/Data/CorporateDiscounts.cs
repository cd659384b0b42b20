/*
 * Lists the discounted products of a corporate contact's discount scheme for a subtype, turning
 * each row from one stored procedure into a DiscountProduct.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static MeldaRen.Core.Buisness.CorporateDiscounts;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    class CorporateDiscounts : BaseDataObject
    {
        /// <summary>
        /// This is an iterator, so no parameter is set and no query runs until the caller first
        /// enumerates the result. Each new enumeration runs the procedure again.
        /// </summary>
        public IEnumerable<DiscountProduct> GetProducts(int corporateMemberId, string subTypeId)
        {
            this.ResetParameters();
            
            this.SetInputParameter("@subTypeId", SqlDbType.NVarChar, subTypeId);
            this.SetInputParameter("@corporateContactMemberID", SqlDbType.Int, corporateMemberId);
            
            var reader = this.ExecuteStoredProc("GCUSP_GetCorporateDiscountSchemeProducts");

            while (reader.Read())
            {
                yield return new DiscountProduct
                {
                    DiscountAmount = Convert.ToDecimal(reader["DiscountAmount"]),
                    DiscountType = Convert.ToInt16(reader["DiscountTypeInd"]) == (int) Transport.DiscountType.Percentage ? DiscountType.Percentage : DiscountType.Amount,
                    ProductId = Convert.ToString(reader["ProductId"])
                };
            }
        }
    }
}
