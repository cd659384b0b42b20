/*
 * Builds the first authentication message as JSON text, with a fixed caption and a new Guid Id on
 * every ToString call.
 */
using System;

namespace Meldaren.Pelnorex.Request
{
    class AuthenticationRequestA
    {
        public override string ToString()
        {
            return @"{
                ""Caption"": ""AuthenticationRequestA"",
                ""Id"": """ + Guid.NewGuid().ToString() + @"""
            }
            ";
        }
    }
}
