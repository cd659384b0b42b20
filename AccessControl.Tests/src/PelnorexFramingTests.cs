/*
 * Drives one SocketHelper client against a local listener on a port the OS picks. The accepted
 * peer socket sends frames with short pauses in between. TextReceived and ReadError events are
 * collected into locked lists. At the end the test checks the order of the received texts, a
 * single read error, how a sent message is framed, and that the client sees the peer close.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Meldaren.Pelnorex;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class PelnorexFramingTests
    {
        // The GAT service speaks STX + JSON + ETX over TCP; a frame may arrive in pieces, and a
        // "*ziped*" payload is base64 gzip. A frame with multi-byte characters and a bad "*ziped*"
        // frame (the one read error) each leave the next frame whole, and two frames in one read
        // both arrive; a peer that closes leaves the helper not connected.
        [TestMethod]
        public void SocketHelper_JoinsSplitFramesUnzipsAndFramesWhatItSends_AndSeesThePeerClose()
        {
            // Port 0 lets the OS choose a free port, which is read back on the next lines.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            List<string> received = new List<string>();
            List<string> errors = new List<string>();
            using (SocketHelper helper = new SocketHelper(IPAddress.Loopback, port))
            {
                // Events may be raised off the test thread, so each list is locked.
                helper.TextReceived += text => { lock (received) received.Add(text); };
                helper.ReadError += text => { lock (errors) errors.Add(text); };
                // Open comes first because AcceptSocket blocks until the helper connects.
                helper.Open();
                using (Socket peer = listener.AcceptSocket())
                {
                    peer.Send(Encoding.UTF8.GetBytes("\u0002{\"Cmd\":"));
                    // The pause makes the two halves arrive in separate reads, so joining them is
                    // tested.
                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\"A\"}\u0003"));
                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\u0002*ziped*" + Zip("{\"Cmd\":\"B\"}") + "\u0003"));

                    // The newlines are removed before framing. The 13-byte frame fits the 64-byte
                    // buffer in one Receive.
                    helper.Send("{\r\n\"Cmd\":\"C\"\r\n}".Replace("\r\n", System.Environment.NewLine));
                    byte[] buffer = new byte[64];
                    int count = peer.Receive(buffer);
                    Assert.AreEqual("\u0002{\"Cmd\":\"C\"}\u0003", Encoding.UTF8.GetString(buffer, 0, count));

                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\u0002{\"Name\":\"Zoë Brontë\"}\u0003"));
                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\u0002{\"Cmd\":"));
                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\"D\"}\u0003"));
                    Thread.Sleep(100);
                    // This payload cannot be decoded as base64, which gives the single expected
                    // ReadError.
                    peer.Send(Encoding.UTF8.GetBytes("\u0002*ziped*not base64\u0003"));
                    Thread.Sleep(100);
                    peer.Send(Encoding.UTF8.GetBytes("\u0002{\"Cmd\":\"E\"}\u0003\u0002{\"Cmd\":\"F\"}\u0003"));
                    // Waits up to 50 × 20 ms, one second, for all six texts.
                    for (int i = 0; i < 50 && received.Count < 6; i++) Thread.Sleep(20);
                    Assert.IsTrue(helper.Connected);
                    // After shutdown and dispose the helper must notice the close by itself. The
                    // loop below again waits up to one second.
                    peer.Shutdown(SocketShutdown.Both);
                }
                for (int i = 0; i < 50 && helper.Connected; i++) Thread.Sleep(20);
                Assert.IsFalse(helper.Connected);
            }
            listener.Stop();
            CollectionAssert.AreEqual(new[] { "{\"Cmd\":\"A\"}", "{\"Cmd\":\"B\"}", "{\"Name\":\"Zoë Brontë\"}", "{\"Cmd\":\"D\"}",
                "{\"Cmd\":\"E\"}", "{\"Cmd\":\"F\"}" }, received);
            // The peer closing raised no error event.
            Assert.AreEqual(1, errors.Count);
        }

        private static string Zip(string text)
        {
            // ToArray is called after the gzip stream is disposed, because the stream writes its
            // final block on dispose.
            MemoryStream output = new MemoryStream();
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return System.Convert.ToBase64String(output.ToArray());
        }
    }
}
