using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;
namespace Meldaren.Pelnorex
{
    /// <summary>
    /// Wraps one TCP connection whose messages are framed as STX (0x02), UTF-8 text, ETX (0x03),
    /// raising TextReceived once per complete frame.
    /// </summary>
    class SocketHelper : IDisposable
    {
        public delegate void DataReceivedEventHandler(string data);
        public event DataReceivedEventHandler TextReceived;
        public delegate void ReadErrorEventHandler(string data);
        public event ReadErrorEventHandler ReadError;

        TcpClient _client;
        /// <summary>
        /// Reads arrive at most 1024 bytes at a time, so a frame may span several callbacks and is
        /// reassembled in _datagramReceived.
        /// </summary>
        byte[] _inBuffer = new byte[1024];

        IPAddress _ipAddress;
        int _port;

        int _openTimeout = 1000;
        int _readTimeout = 1000;
        int _writeTimeout = 1000;

        /// <summary>
        /// Holds bytes received but not yet consumed as a complete frame, including any partial
        /// frame carried over to the next read.
        /// </summary>
        List<byte> _datagramReceived;

        public bool Connected { get; set; }

        public SocketHelper(IPAddress ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;

            _datagramReceived = new List<byte>();
        }

        public void Open()
        {
            // Resets state before building a new client so a reopen starts from a clean Connected
            // flag.
            Close();

            _client = new TcpClient();
            _client.SendTimeout = _writeTimeout;
            _client.ReceiveTimeout = _readTimeout;

            // BeginConnect plus a bounded wait gives a connect timeout of _openTimeout (1000 ms),
            // which TcpClient does not offer directly.
            IAsyncResult asyncConn = _client.BeginConnect(_ipAddress, _port, null, null);
            if (!asyncConn.AsyncWaitHandle.WaitOne(_openTimeout))
            {
                _client.Close();
                _client = null;

                throw new Exception("Unable to open connection - timeout");
            }

            // EndConnect rethrows any connection failure, such as a refused connection, to the
            // caller of Open.
            _client.EndConnect(asyncConn);

            if (_client.Connected)
            {
                Connected = true;
                // Starts the receive loop; each completed read re-arms itself from
                // InternalDataReceived.
                _client.Client.BeginReceive(_inBuffer, 0, _inBuffer.Length, SocketFlags.None, InternalDataReceived, null);
            }
        }

        /// <summary>
        /// Receive callback. A count of zero means the peer closed the socket, and in that case the
        /// helper is closed and no further read is queued, which ends the loop.
        /// </summary>
        private void InternalDataReceived(IAsyncResult ar)
        {
            int count = 0;

            try
            {
                if (_client != null && _client.Client != null && _client.Connected)
                {
                    count = _client.Client.EndReceive(ar);
                }

                // this is the zero length datagram - socket disconnected
                if (count > 0)
                {
                    // we have data in our buffer - we now need to look for the <STX> and <ETX> values

                    try
                    {
                        // Copies only the bytes actually read; the rest of _inBuffer still holds
                        // stale data from earlier reads.
                        byte[] tmp = new byte[count];
                        Array.Copy(_inBuffer, tmp, count);

                        string message = ConvertBytesToString(tmp);

                        // One read may bring several complete frames; each is raised in turn.
                        while (!string.IsNullOrEmpty(message))
                        {
                            if (TextReceived != null)
                            {
                                TextReceived(message);
                            }
                            message = ConvertBytesToString(new byte[0]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A socket error inside the parse step ends the loop, while any other
                        // error is reported and reading continues.
                        if (ex is SocketException)
                        {
                            Close();
                            return;
                        }
                        else
                        {
                            if (ReadError != null)
                            {
                                ReadError("Error (1) reading Pelnorex data from device: " + ex.ToString());
                            }
                        }
                    }

                    // Re-arms the read only after a non-empty read.
                    _client.Client.BeginReceive(_inBuffer, 0, _inBuffer.Length, SocketFlags.None, InternalDataReceived, null);
                }
                else
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Close();

                if (ReadError != null)
                {
                    ReadError("Error (2) reading Pelnorex data from device: " + ex.ToString());
                }
            }
        }
        /// <summary>
        /// Appends the new bytes and returns the first complete frame's payload, or null if none is
        /// complete yet. Later complete frames stay buffered for the next call.
        /// </summary>
        string ConvertBytesToString(byte[] receivedData)
        {
            var STX = (byte)0x2;
            var ETX = (byte)0x3;

            string result = null;

            _datagramReceived.AddRange(receivedData);

            while (_datagramReceived.Contains(ETX) && _datagramReceived.Contains(STX))
            {
                result = Encoding.UTF8.GetString(_datagramReceived.ToArray());

                // just get the bit in the STX/ETX
                var startPos = result.IndexOf((char)STX) + 1;
                var endPos = result.IndexOf((char)ETX, startPos);

                result = result.Substring(startPos, endPos - startPos);

                // we have received a complete datagram, need to remove everything up to and including the ETX from the incoming buffer
                _datagramReceived = _datagramReceived.Skip(_datagramReceived.IndexOf(ETX, _datagramReceived.IndexOf(STX) + 1) + 1).ToList();

                // A "*ziped*" prefix (7 characters) marks a base64 string of gzip data; the rest
                // of the payload is unpacked before use.
                if (result.StartsWith("*ziped*"))
                {
                    result = DecompressString(result.Substring(7));
                }

                // Payloads of two characters or fewer, for example an empty "{}", are dropped, and
                // the loop moves on to the next buffered frame.
                if (!string.IsNullOrEmpty(result) && result.Length > 2)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Base64-decodes and gunzips the input, then reads it as UTF-8. An empty input gives an
        /// empty string, and malformed base64 throws FormatException.
        /// </summary>
        string DecompressString(string inputString)
        {
            var result = string.Empty;

            if (!string.IsNullOrEmpty(inputString))
            {
                using (var outStream = new MemoryStream())
                {
                    using (var inStream = new MemoryStream(Convert.FromBase64String(inputString), false))
                    using (var gzipStream = new GZipStream(inStream, CompressionMode.Decompress))
                    {
                        gzipStream.CopyTo(outStream);
                    }

                    result = Encoding.UTF8.GetString(outStream.ToArray());
                }
            }

            return result;
        }

        /// <summary>
        /// Line breaks are removed so the pretty-printed JSON built by the request classes goes out
        /// as a single line between STX and ETX.
        /// </summary>
        byte[] ConvertStringToBytes(string command)
        {
            var buffer = new List<byte>();

            var toSend = command.Replace(Environment.NewLine, "");

            var byteData = new List<byte>();

            byteData.Add((byte)0x02);       // <STX>

            byteData.AddRange(Encoding.UTF8.GetBytes(toSend));

            byteData.Add((byte)0x03);       // <ETX>

            return byteData.ToArray();
        }

        /// <summary>
        /// Does nothing when no client exists. Any send failure is swallowed after marking the
        /// helper as closed.
        /// </summary>
        public void Send(string command)
        {
            if (_client != null && _client.Client != null)
            {
                try
                {
                    var off = ConvertStringToBytes(command);

                    _client.Client.Send(off);
                }
                catch
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            Connected = false;
            // Cleared before the close, so the pending receive that the close ends finds no client.
            TcpClient client = _client;
            _client = null;
            if (client != null)
            {
                client.Close();
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
