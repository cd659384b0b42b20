/*
 * Builds the second authentication message. It carries the caller's authentication string in a
 * JSON object with empty Parameters, a fresh Guid Id and fixed request flags.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    class AuthenticationRequestB
    {
        public AuthenticationRequestB(string authenticationString)
        {
            AuthenticationString = authenticationString;
        }
        public string AuthenticationString { get; set; }

        public override string ToString()
        {
            // JsonConvert.ToString adds the surrounding quotes and escapes the string, so it is
            // spliced in bare. Each call yields a new Id.
            return @"{
                ""Parameters"": { },
                ""AuthenticationString"": " + JsonConvert.ToString(AuthenticationString) + @",
                ""Caption"": ""AuthenticationRequestB"",
                ""Id"": """ + Guid.NewGuid().ToString() + @""",
                ""IsNotification"": false,
                ""IsResponse"": false,
                ""RequestId"": """ + Guid.Empty.ToString() + @"""
            }
            ";
        }
    }
}
