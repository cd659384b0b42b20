/*
 * Serializable product id and description pair; the two department properties carry no DataMember
 * attribute, so the data contract serializer leaves them out.
 */
using System.Runtime.Serialization;
namespace MeldaRen.Core.HelperClasses
{
    [DataContract]
   public  class ProductLookupInfo
    {
         [DataMember]
        public string Id { get; set; }
         [DataMember]
         public string Description { get; set; }
        public string DepartmentId { get; set; }
        public string DepartmentDesc { get; set; }
    }
}
