/*
 * Enumerates outcomes of an access-control insert, numbered explicitly from 1, so the default
 * value 0 matches no named result.
 */
namespace MeldaRen.Core.HelperClasses.Enums
{
    public enum AccessControlInsertResult
    {
        AddedSuccessfully = 1,
        ValidationOK = 2,
        NoRecordsAdded = 3,
        AllIDFieldsBlank = 4,
        IntergrationIDNull = 5,
        BadStartOrEndDate = 6,
        InvalidMemberID = 7,
        InvalidEntryPoint = 8
    }
}
