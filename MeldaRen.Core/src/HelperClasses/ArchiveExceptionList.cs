/*
 * Serializable record of one failure during an archive run. It holds the stage and run it belongs
 * to, the kind of data and table involved, the member row, and the exception text. It has no
 * behaviour: each public property reads and writes its own private field and is exposed as a
 * DataMember for the data contract serializer.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
     [DataContract]
   public   class ArchiveExceptionList
    {
          private int _stage;
          private int _runid;
          private string _typeOfData;
          private string _tableName;
          private int _memberid;
          private string _exception;
         /// <summary>
         /// None of the backing fields has an initialiser, so an unset instance serializes zero for
         /// Stage, RunID and MemberID and null for the three strings.
         /// </summary>
         [DataMember]
         public int Stage
         {
             get { return _stage; }
             set { _stage = value; }
         }
         [DataMember]
         public int RunID
         {
             get { return _runid; }
             set { _runid = value; }
         }
         [DataMember]
         public string TypeOfData
         {
             get { return _typeOfData; }
             set { _typeOfData = value; }
         }
         [DataMember]
         public string TableName
         {
             get { return _tableName; }
             set { _tableName = value; }
         }
         [DataMember]
         public int MemberID
         {
             get { return _memberid; }
             set { _memberid = value; }
         }
         [DataMember]
         public string ExceptionMessage
         {
             get { return _exception; }
             set { _exception = value; }
         }

    }
}
