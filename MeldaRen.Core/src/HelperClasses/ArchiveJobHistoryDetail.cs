/*
 * Serializable per-table summary of one archive run. It records how many live rows were deleted
 * and how many rows were copied to the archive, for a given kind of data and site. Each property
 * wraps its own private field and is marked as a DataMember.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
     [DataContract]
   public   class ArchiveJobHistoryDetail
    {
          private int _runid;
          /// <summary>
          /// TableName and SiteID start as empty strings, so an instance that never had them set
          /// serializes empty values; TypeOfData has no initialiser and stays null.
          /// </summary>
          private string _tableName = string.Empty;
          private int _liveRowsDeleted;
          private int _archiveRowsCopied;
          private string _typeOfData;
          private string _siteid = string.Empty;
         [DataMember]
         public int RunId
         {
             get { return _runid; }
             set { _runid = value; }
         }
         [DataMember]
         public string TableName
         {
             get { return _tableName; }
             set { _tableName = value; }
         }
         [DataMember]
         public int LiveRowsDeleted
         {
             get { return _liveRowsDeleted; }
             set { _liveRowsDeleted = value; }
         }
         [DataMember]
         public int ArchiveRowsCopied
         {
             get { return _archiveRowsCopied; }
             set { _archiveRowsCopied = value; }
         }
         [DataMember]
         public string TypeOfData
         {
             get { return _typeOfData; }
             set { _typeOfData = value; }
         }
         [DataMember]
         public string SiteID
         {
             get { return _siteid; }
             set { _siteid = value; }
         }

    }
}
