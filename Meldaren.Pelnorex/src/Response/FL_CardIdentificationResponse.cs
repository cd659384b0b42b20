/*
 * Builds the reply to a card identification, granting or refusing access. The reply is marked as a
 * response and not as a notification.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Response
{
    class FL_CardIdentificationResponse
    {
        bool AllowAccess { get; set; }
        Guid RequestId { get; set; }

        string Message { get; set; }

        public FL_CardIdentificationResponse(bool allowAccess, Guid requestId, string message)
        {
            AllowAccess = allowAccess;
            RequestId = requestId;

            Message = message;
        }
        // both "IsAuthorized" and "IsAuthorised" tags are sent for compatibility
        public override string ToString()
        {
            // Both Id and RequestId take the passed request id, so the reply pairs with its
            // request. A null message falls back by outcome: "Welcome" when allowed and "Access
            // denied" when refused. An empty string is sent as is, and RejectionCode is always 0.
            return @"{
                ""Parameters"": { 
                    ""RejectionCode"": 0,
                    ""IsAuthorized"": " + (AllowAccess ? "true" : "false") + @",
                    ""IsAuthorised"": " + (AllowAccess ? "true" : "false") + @",
                    ""Texts"": " + JsonConvert.ToString(AllowAccess ? (Message ?? "Welcome") : (Message ?? "Access denied")) + @"
                },
                ""IsResponse"" : true,
                ""IsNotification"" : false,
                ""Caption"": ""FL_CardIdentificationResponse"",
                ""Id"": """ + RequestId.ToString() + @""",
                ""RequestId"": """ + RequestId.ToString() + @"""
            }
            ";
        }
    }
}
