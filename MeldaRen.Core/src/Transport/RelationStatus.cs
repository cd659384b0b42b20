/*
 * A Flags enum of powers of two, so statuses combine with bitwise OR, e.g. PrimaryMember |
 * CorporateContact is 1 + 8 = 9.
 */
using System;

namespace MeldaRen.Core.Transport
{
    [Flags]
    public enum RelationStatus
    { 
        PrimaryMember = 1,
        LinkedMember = 2,
        CoLinkedMember = 4,
        CorporateContact = 8,
        CorporateLink = 16,
        CoCorporateLink = 32,
        PrimaryCorporateContact = 64,
        CorporateContactLink = 128,
        CoCorporateContactLink = 256
    }
}
