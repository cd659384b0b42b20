/*
 * Describes an agency category by id and name. The constructor sets both flags to false, which is
 * also their default value.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class DefinedAgencyCategory
    {
        public String Id { get; set; }
        public String Name { get; set; }

        public bool isSystem { get; set; }
        public bool isHidden { get; set; }

        public DefinedAgencyCategory()
        {
            isSystem = false;
            isHidden = false;
        }
    }
}
