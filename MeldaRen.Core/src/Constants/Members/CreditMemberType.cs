/*
 * Byte-sized kinds of member credit: credit, refund or void.
 */
using System;

namespace MeldaRen.Core.Constants.Members
{
    public enum CreditMemberType : byte
    {
        Credit,
        Refund,
        Void
    }
}
