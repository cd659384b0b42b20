/*
 * Names two length-handling options, read from and written to XML as the strings Exception and
 * Truncate.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{

public enum LengthExceptionType 
{
[XmlEnum("Exception")]
Exception, 

[XmlEnum("Truncate")]
Truncate
}
}
