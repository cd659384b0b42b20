/*
 * Asks the database, through the GCUSP_IsPurchaseWithCashlessAllowed stored procedure, whether a
 * given sales invoice may be paid cashless.
 */
using System;
using MeldaRen.Core.Data.BaseObjects;
namespace MeldaRen.Core.HelperClasses
{
public class CashlessHelper : BaseDataObject
{
    #region Constructors
    public CashlessHelper()
        : base() { }
    public CashlessHelper(BaseDataObject shareConnectionWithObject)
        : base(shareConnectionWithObject) { }
    #endregion
    #region public methods
    public bool CanPurchaseWithCashless( int salesInvoiceID )
    {
        // Starts as true, so an invoice for which the procedure returns no row counts as allowed.
        bool ReturnBool = true;
        ResetParameters();
        SetInputParameter( "@InvoiceID", System.Data.SqlDbType.Int, salesInvoiceID );
        using ( System.Data.SqlClient.SqlDataReader dr = ExecuteStoredProc( "GCUSP_IsPurchaseWithCashlessAllowed" ) )
        {
            if ( dr.Read() )
            {
                // Only the first row is read; zero means not allowed and any other value allowed.
                ReturnBool = ( Convert.ToInt32( dr[ "CanPurchaseWithCashless" ] ) == 0 ? false : true );
            }
            dr.Close();
        }
        return ReturnBool;
    }
    #endregion
}
}
