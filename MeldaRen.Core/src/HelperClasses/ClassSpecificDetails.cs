/*
 * Plain holder pairing a ClassSpecificId string with an integer AreaId.
 */
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    public class ClassSpecificDetails
    {
        public string ClassSpecificId;
        public int AreaId;
    }
}
