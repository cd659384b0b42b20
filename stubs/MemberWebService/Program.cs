// Runs the member web service stand-in (see PictureService.cs) until it is stopped.
// Settings, environment variables: MWS_STANDIN_PORT (14380), MWS_STANDIN_FOLDER (the temp folder's
// mws-standin-pictures), MWS_STANDIN_USER (ClientMugshotUser), MWS_STANDIN_PASSWORD (standin),
// MWS_STANDIN_APPNAME (ClientMugShot).
using System;
using System.IO;
using System.Threading;

namespace MemberWebServiceStandIn
{
    static class Program
    {
        static void Main()
        {
            string prefix = "http://127.0.0.1:" + Setting("PORT", "14380") + "/";
            var service = new PictureService(prefix, Setting("FOLDER", Path.Combine(Path.GetTempPath(), "mws-standin-pictures")),
                Setting("USER", "ClientMugshotUser"), Setting("PASSWORD", "standin"), Setting("APPNAME", "ClientMugShot"));
            service.Start();
            Console.WriteLine("Member web service stand-in at {0}, pictures in {1}", prefix, service.PicturesFolder);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable("MWS_STANDIN_" + name) ?? fallback;
        }
    }
}
