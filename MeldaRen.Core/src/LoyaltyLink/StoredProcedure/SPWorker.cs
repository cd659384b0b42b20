/*
 * Defines two enums: the database actions Insert, Update, Upsert and Delete, and the results
 * Success, Failure and DoneWithErrors.
 */
using System.Xml.Serialization;

using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.LoyaltyLink.Configuration;

namespace MeldaRen.Core.LoyaltyLink.StoredProcedure
{
    public enum DatabaseAction
    {
        Insert, Update, Upsert, Delete
    }
    
    public enum SuccessFailure
    {
        Success, Failure, DoneWithErrors
    }   
}
