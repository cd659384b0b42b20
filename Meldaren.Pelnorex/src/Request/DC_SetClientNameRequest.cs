/*
 * Builds the request that gives this connection a client name. The name is sent escaped as the
 * name parameter, with a new Guid Id on every render.
 */
using System;
using Newtonsoft.Json;

namespace Meldaren.Pelnorex.Request
{
    class DC_SetClientNameRequest
    {
        public string ClientName { get; set; }

        public DC_SetClientNameRequest(string clientName)
        {
            ClientName = clientName;
        }
        public override string ToString()
        {
            return @"{
  ""Caption"": ""DC_SetClientNameRequest"",
  ""Id"": """ + Guid.NewGuid().ToString() + @""",
  ""Parameters"": {
                ""name"": " + JsonConvert.ToString(ClientName) + @"
  }
        }";
        }
    }
}
