/*
 * Runs a JSON-over-socket session with a remote service. ConnectToDeviceAndLogin opens a
 * SocketHelper and sends the first authentication request. Every reply then arrives in
 * _socketHelper_TextReceived, which moves the shared _state field through a login handshake
 * (decrypt a token, log in, set the client name) and then device setup. Each incoming message is
 * checked by typed parsers that run only when _state is in the stage they belong to, and results
 * are raised through the status, card, locker and raw-message events. Callers must reach Connected
 * before adding devices, and must call DisconnectFromDevice or Dispose before connecting again.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Meldaren.Pelnorex.Request;
using Meldaren.Pelnorex.Response;
using Newtonsoft.Json.Linq;
using _AuthenticationRequestB = Meldaren.Pelnorex.Request.AuthenticationRequestB;

namespace Meldaren.Pelnorex
{
    /// <summary>
    /// Holds at most one SocketHelper at a time. All events are raised synchronously from inside
    /// the helper's TextReceived and ReadError handlers, so subscribers run on the thread that
    /// raised those callbacks.
    /// </summary>
    public class JsonManager : IDisposable
    {
        /// <summary>
        /// Null before connecting, after a failed open, and after Dispose or DisconnectFromDevice.
        /// While it is non-null, ConnectToDeviceAndLogin refuses to open a second connection.
        /// </summary>
        private SocketHelper _socketHelper;
        /// <summary>
        /// Current handshake or setup stage. Every branch in _socketHelper_TextReceived tests it
        /// before parsing, so it decides which parser sees a message.
        /// </summary>
        private JsonManagerState _state;
        private ILogger _logger;
        /// <summary>
        /// Receives one line for every incoming message; _outputLogger receives one line for every
        /// command passed to Send.
        /// </summary>
        private ILogger _inputLogger;
        private ILogger _outputLogger;
        /// <summary>
        /// Stored when login starts and sent only after AuthenticationResponseB reports a
        /// successful login.
        /// </summary>
        private string _clientName;

        public delegate void MessageReceivedEventHandler(string message);
        /// <summary>
        /// Raised with the raw text of every incoming message that parses, after the state handling
        /// has run. Read errors are also raised here, prefixed with "Read error:".
        /// </summary>
        public event MessageReceivedEventHandler MessageReceived;
        /// <summary>
        /// Carries the human-readable status text for each handshake and device-setup transition,
        /// including failures.
        /// </summary>
        public event MessageReceivedEventHandler StatusMessageReceived;
        public delegate void CardReceivedEventHandler(string message, Guid requestId, string deviceName);
        /// <summary>
        /// Gives the card number, the request Guid (Guid.Empty when absent or unparseable) and the
        /// sending device's unique id. Answer with SendAllowAccess or SendDenyAccess, passing that
        /// Guid.
        /// </summary>
        public event CardReceivedEventHandler CardIdReceived;
        /// <summary>
        /// Raised with the locker number from a CR_GetLockerInfoResponse, which RequestLockerData
        /// asks for.
        /// </summary>
        public event MessageReceivedEventHandler LockerDataReceived;

        public JsonManagerState State { get { return _state; } }

        /// <summary>
        /// Without a callable parameterless constructor, the loggers can only be set by the
        /// three-argument constructor, which never leaves them null.
        /// </summary>
        private JsonManager()
        {
        }

        /// <summary>
        /// Any null logger is replaced with a NoLogLogger, so the rest of the class calls the
        /// loggers without null checks.
        /// </summary>
        public JsonManager(ILogger errorLogger, ILogger inputLogger, ILogger outputLogger)
        {
            _logger = errorLogger ?? new NoLogLogger();
            _inputLogger = inputLogger ?? new NoLogLogger();
            _outputLogger = outputLogger ?? new NoLogLogger();
        }

        /// <summary>
        /// Starts the session only; the method returns once AuthenticationRequestA has been sent.
        /// The rest of the handshake runs asynchronously in _socketHelper_TextReceived. Watch
        /// StatusMessageReceived or State for Connected or Error.
        /// </summary>
        public void ConnectToDeviceAndLogin(IPAddress ipAddress, int port, string clientName)
        {
            _clientName = clientName;
            _logger.LogMessage(string.Format("About to open a connection to GAT.Connect at {0}:{1}", ipAddress, port));
            // A second call while a helper exists only logs an error. To reconnect, call
            // DisconnectFromDevice or Dispose first.
            if (_socketHelper == null)
            {
                _socketHelper = new SocketHelper(ipAddress, port);
                try
                {
                    _socketHelper.Open();
                }
                catch
                {
                    // Open throws when the device is unreachable; the helper is dropped so a retry
                    // connects again.
                    _socketHelper.Dispose();
                    _socketHelper = null;
                    throw;
                }
                // Open can return without throwing and still leave Connected false. In that case
                // the state becomes Error and the helper is released.
                if (_socketHelper.Connected)
                {
                    // The handlers are attached before the first Send, so the
                    // AuthenticationResponseA reply cannot arrive without a handler.
                    _socketHelper.TextReceived += _socketHelper_TextReceived;
                    _socketHelper.ReadError += _socketHelper_ReadError;

                    var authRequest = new AuthenticationRequestA();
                    var serial = authRequest.ToString();
                    // The state is set before sending, so the reply is matched by the Connecting
                    // branch.
                    _state = JsonManagerState.Connecting;
                    Send(serial);
                }
                else
                {
                    _logger.LogError(string.Format("Failed to open connection to {0}:{1}", ipAddress.ToString(), port));
                    _state = JsonManagerState.Error;
                    _socketHelper.Dispose();
                    _socketHelper = null;
                }
    }
            else
            {
                // No connection is opened and _state is left unchanged; the existing session keeps
                // running.
                _logger.LogError(string.Format("Socket helper null connecting to {0}:{1}", ipAddress.ToString(), port));
            }
        }

        /// <summary>
        /// The reply is only recognised while the state is ReadyForCardSwipes, where it raises
        /// LockerDataReceived.
        /// </summary>
        public void RequestLockerData(string deviceName)
        {
            var request = new CR_GetLockerInfoRequest(deviceName);
            Send(request.ToString());
        }

        /// <summary>
        /// Reports socket read failures to the error log and to MessageReceived subscribers.
        /// </summary>
        void _socketHelper_ReadError(string data)
        {
            // Any exception from the logger or a subscriber is swallowed here and not passed on to
            // whatever raised ReadError.
            try
            {
                if (_logger != null)
                {
                    _logger.LogError(data);
                    if (MessageReceived != null)
                    {
                        MessageReceived(string.Format("Read error: {0}", data));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queues a DC_AddFunlineDeviceRequest. Its reply is handled only in the Connected or
        /// ReadyForCardSwipes state; there it triggers an automatic FL_StartRequest, and the state
        /// moves to DeviceAdded. Exceptions are logged with the device details and rethrown.
        /// </summary>
        public void ConnectToDevice(string deviceId, string ipAddress, int port)
        {
            try
            {
                _logger.LogMessage(string.Format("About to add device {0} at {1}:{2}", deviceId, ipAddress, port));
                SendAddDevice(deviceId, ipAddress, port);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, string.Format("Error adding device {0} at {1}:{2}", deviceId, ipAddress, port));
                throw;
            }
        }

        /// <summary>
        /// Sent automatically once a non-writer device's add response arrives; its reply is matched
        /// in the DeviceAdded state.
        /// </summary>
        private void SendStartRequest(string deviceId)
        {
            var request = new FL_StartRequest(deviceId);
            Send(request.ToString());
        }

        private void SendAddDevice(string deviceId, string ipAddress, int port)
        {
            // The fixed second argument is passed to the request unchanged; the device id, address
            // and port come from the caller.
            var request = new DC_AddFunlineDeviceRequest(deviceId, "GATAccess", ipAddress, port);
            Send(request.ToString());
        }

        /// <summary>
        /// Handles one incoming message as a state machine. Each else-if first checks _state and
        /// only then runs its parser, thanks to &amp;&amp; short-circuiting, so at most one branch
        /// acts on a message. JToken.Parse throws on text that is not JSON; that exception leaves
        /// this handler before MessageReceived is raised.
        /// </summary>
        void _socketHelper_TextReceived(string data)
        {
            // The format puts the timestamp ({1}) before the data ({0}), e.g. "2024-01-01
            // 12:00:00: Data received: '...'".
            _inputLogger.LogMessage(string.Format("{1}: Data received: '{0}'", data, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            if (_state == JsonManagerState.Connecting &&
                IsAuthenticationResponseA(data, out string authToken))
            {
                _logger.LogDiagnostics("Response received AuthenticationResponseA");
                // DecryptAuthToken returns null on any failure. In that case no reply is sent and
                // the state stays Connecting, so the handshake waits for another
                // AuthenticationResponseA.
                var decryptedAuthToken = DecryptAuthToken(authToken);
                if (!string.IsNullOrEmpty(decryptedAuthToken))
                {
                    _state = JsonManagerState.Authenticating;
                    _logger.LogDiagnostics("Auth token decrypted");
                    SendAuthenticationRequestB(decryptedAuthToken);
                }
            }
            else if (_state == JsonManagerState.Authenticating &&
                     IsAuthenticationResponseB(data, out bool isLoggedIn))
            {
                _logger.LogDiagnostics(string.Format("Response received AuthenticationResponseB with isLoggedIn: {0}", isLoggedIn));
                if (isLoggedIn)
                {
                    _logger.LogMessage("Connection to GAT.Connect successful");
                    // The state moves on before the request is sent, so the
                    // DC_SetClientNameResponse is matched by the next branch.
                    _state = JsonManagerState.ConnectedSettingClientName;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("We are connected - setting client name");
                    }

                    SendSetClientName(_clientName);
                }
                else
                {
                    // Error matches none of the branches, so from here on only MessageReceived
                    // fires for incoming data.
                    _state = JsonManagerState.Error;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("We are not connected - fail");
                    }
                }
            }
            else if (_state == JsonManagerState.ConnectedSettingClientName &&
                     IsClientNameIsSet(data, out bool isSuccessful))
            {
                if (isSuccessful)
                {
                    _logger.LogDiagnostics("Client name set - connected");
                    // Connected is the stage from which ConnectToDevice and ConnectToWriter
                    // replies are recognised.
                    _state = JsonManagerState.Connected;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("We are connected");
                    }
                }
                else
                {
                    _logger.LogDiagnostics("Client name set failed");
                    _state = JsonManagerState.Error;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("We failed to set client name");
                    }
                }
            }
            else if (_state == JsonManagerState.Connected &&
                     IsAllDevicesTerminated(data))
            {
                _logger.LogDiagnostics("Devices terminated");
                // Leaves the device stages entirely. In ReadyForCardSwipes the same caption is
                // instead consumed as ignorable by IsCardSwipe.
                _state = JsonManagerState.NotSet;
                if (StatusMessageReceived != null)
                {
                    StatusMessageReceived("Devices terminated");
                }
            }
            else if ((_state == JsonManagerState.Connected || _state == JsonManagerState.ReadyForCardSwipes) &&
                     IsDeviceAdded(data, out string deviceId, out bool? isWriter))
            {
                if (isWriter.HasValue)
                {
                    if (isWriter.Value)
                    {
                        _logger.LogDiagnostics(string.Format("Writer added with id {0}", deviceId));
                        // A writer skips the start step, going straight to ReadyForCardSwipes and
                        // sending a card-reader property request for the returned device id.
                        _state = JsonManagerState.ReadyForCardSwipes;
                        if (StatusMessageReceived != null)
                        {
                            StatusMessageReceived("Writer added - ready for card swipes");
                        }

                        var card = new CR_SetCardReaderPropertyRequest(deviceId);
                        Send(card.ToString());
                    }
                    else
                    {
                        _logger.LogDiagnostics(string.Format("Device added with id {0} - sending StartRequest", deviceId));
                        // The start request is sent first, and the DeviceAdded state then routes
                        // its FL_StartResponse to the IsDeviceStarted branch.
                        SendStartRequest(deviceId);
                        _state = JsonManagerState.DeviceAdded;
                        if (StatusMessageReceived != null)
                        {
                            StatusMessageReceived("Device added");
                        }
                    }
                }
                else
                {
                    _logger.LogError(string.Format("Unexpected data received after trying to add a device: '{0}'", data));
                }
            }
            else if (_state == JsonManagerState.DeviceAdded &&
                     IsDeviceStarted(data, out bool isDeviceStarted))
            {
                // isDeviceStarted keeps its false default when the response has no readable
                // RequestStatus.Successful value.
                _logger.LogDiagnostics(string.Format("Attempted to start device with result: {0}", isDeviceStarted ? "Success" : "Failure"));
                if (isDeviceStarted)
                {
                    _logger.LogMessage("Device added and started");
                    _state = JsonManagerState.ReadyForCardSwipes;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("We are ready for card swipes");
                    }
                }
                else
                {
                    _logger.LogMessage("Device failed to start after being added");
                    // Falls back to Connected rather than Error, so another ConnectToDevice
                    // attempt can still be handled.
                    _state = JsonManagerState.Connected;
                    if (StatusMessageReceived != null)
                    {
                        StatusMessageReceived("Error starting device");
                    }
                }
            }
            else if (_state == JsonManagerState.ReadyForCardSwipes &&
                     (IsCardSwipe(data, out string cardNumber, out Guid requestId, out string uniqueDeviceId, out bool canBeIgnored) |
                        canBeIgnored))
            {
                if (!canBeIgnored)
                {
                    _logger.LogDiagnostics(string.Format("Card swipe {0} received from device {1}", cardNumber, uniqueDeviceId));
                    // A card notification carrying neither CardNumber nor CardUniqueNumber leaves
                    // the card number null, and the event is then skipped.
                    if (CardIdReceived != null && !string.IsNullOrEmpty(cardNumber))
                    {
                        CardIdReceived(cardNumber, requestId, uniqueDeviceId);
                    }
                }
            }
            else if (_state == JsonManagerState.ReadyForCardSwipes &&
                IsLockerInfo(data, out string lockerNumber))
            {
                // A locker response with no LockerOneNumber is recognised but raises no event.
                if (LockerDataReceived != null && !string.IsNullOrEmpty(lockerNumber))
                {
                    LockerDataReceived(lockerNumber);
                }
            }
            // Raised for every message that parsed, whether or not any branch matched it.
            if (MessageReceived != null)
            {
                MessageReceived(data);
            }
        }

        /// <summary>
        /// Returns true when the top-level Caption is CR_GetLockerInfoResponse, and returns the
        /// LockerOneNumber member of the Parameters object if one is present. Properties are
        /// visited in document order, so the result does not depend on where Caption appears.
        /// </summary>
        private bool IsLockerInfo(string data, out string lockerNumber)
        {
            lockerNumber = null;
            JToken parsedJson = JToken.Parse(data);
            var isLockerInfo = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        // First() on a JProperty yields its value. The as-cast gives null when the
                        // value is an object or array, which leads to the second error log.
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            // The cast from object to string throws InvalidCastException when
                            // Caption holds a number or boolean. The same holds for the other
                            // parsers' Caption checks.
                            if ((string)value.Value == "CR_GetLockerInfoResponse")
                            {
                                isLockerInfo = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as CR_GetLockerInfoResponse, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as CR_GetLockerInfoResponse, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "Parameters")
                    {
                        // The outer loop yields the Parameters value and the inner loop its
                        // members. So for { "Parameters": { "LockerOneNumber": 12 } } the inner
                        // loop sees the LockerOneNumber property, and lockerNumber becomes "12".
                        foreach (JToken param in property.Children())
                        {
                            foreach (JToken parameter in param.Children())
                            {
                                var parameterProperty = parameter as JProperty;
                                if (parameterProperty != null)
                                {
                                    if (parameterProperty.Name == "LockerOneNumber")
                                    {
                                        var value = parameterProperty.First() as JValue;
                                        if (value != null)
                                        {
                                            // A JSON null here makes value.Value null, so ToString
                                            // throws. If the name repeats, the last occurrence
                                            // wins.
                                            lockerNumber = value.Value.ToString();
                                        }
                                        else
                                        {
                                            _logger.LogError(string.Format("Something wrong - trying to read this LockerOneNumber data (1), and it isn't. Data: '{0}'", data));
                                        }
                                    }
                                }
                                else
                                {
                                    _logger.LogError(string.Format("Something wrong - trying to read this LockerOneNumber data (3), and it isn't. Data: '{0}'", data));
                                }
                            }
                        }
                        
                    }
                }
            }

            return isLockerInfo;
        }
        /// <summary>
        /// Reads LockerOneNumber from the direct children of the given token. It returns null for a
        /// null token, for a token whose text equals that of a null LockerSegment property, or when
        /// no such member holds a JValue.
        /// </summary>
        private string GetLockerNumber(JToken lockerData)
        {
            if (lockerData == null)
            {
                return null;
            }
            else if (lockerData != null && lockerData.ToString() == "\"LockerSegment\": null")
            {
                return null;
            }
            string lockerNumber = null;

            foreach (var token in lockerData.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "LockerOneNumber")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            lockerNumber = value.Value.ToString();
                        }
                    }
                }
            }

            return lockerNumber;
        }

        /// <summary>
        /// Sent once the login succeeds; its response is matched only in the
        /// ConnectedSettingClientName state.
        /// </summary>
        private void SendSetClientName(string clientName)
        {
            var request = new DC_SetClientNameRequest(clientName);
            Send(request.ToString());
        }

        /// <summary>
        /// Returns true for a DC_SetClientNameResponse caption, with isSuccessful taken from
        /// RequestStatus.Successful. isSuccessful stays false when that member is missing.
        /// </summary>
        private bool IsClientNameIsSet(string data, out bool isSuccessful)
        {
            isSuccessful = false;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "DC_SetClientNameResponse")
                            {
                                isIt = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "RequestStatus")
                    {
                        foreach (JToken param in property.Children())
                        {
                            foreach (JToken parameter in param.Children())
                            {
                                var parameterProperty = parameter as JProperty;
                                if (parameterProperty != null)
                                {
                                    if (parameterProperty.Name == "Successful")
                                    {
                                        var value = parameterProperty.First() as JValue;
                                        if (value != null)
                                        {
                                            // The unboxing cast throws InvalidCastException unless
                                            // the JSON value is a boolean.
                                            isSuccessful = (bool)value.Value;
                                        }
                                        else
                                        {
                                            _logger.LogError(string.Format("Something wrong - trying to read this Successful data (1), and it isn't. Data: '{0}'", data));
                                        }
                                    }
                                }
                                else
                                {
                                    _logger.LogError(string.Format("Something wrong - trying to read this Successful data (2), and it isn't. Data: '{0}'", data));
                                }
                            }
                        }
                    }
                }
            }

            return isIt;
        }


        /// <summary>
        /// Queues a card-reader add request. Its DC_AddCardReaderDeviceResponse is handled in
        /// Connected or ReadyForCardSwipes, and moves the state straight to ReadyForCardSwipes.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public void ConnectToWriter(string writerName, string serialNumber, string writerType)
        {
            try
            {
                _logger.LogMessage(string.Format("About to add writer {0} at {1} of type {2}", writerName, serialNumber, writerType));
                SendAddWriter(writerName, serialNumber, writerType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, string.Format("Error adding writer {0} at {1} of type {2}", writerName, serialNumber, writerType));
                throw;
            }
        }

        private void SendAddWriter(string writerName, string serialNumber, string writerType)
        {
            // The request takes the type, then the serial number, then the name, which is the
            // reverse of this method's parameter order.
            var request = new DC_AddCardReaderDeviceRequest(writerType, serialNumber, writerName);
            Send(request.ToString());
        }

        /// <summary>
        /// Returns true only for a DC_TerminateAllDevicesResponse caption. Any other caption is
        /// logged as an error before the chain moves on to the later branches.
        /// </summary>
        private bool IsAllDevicesTerminated(string data)
        {
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "DC_TerminateAllDevicesResponse")
                            {
                                isIt = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as AuthenticationResponseA, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as AuthenticationResponseA, and it isn't. Data: '{0}'", data));
                        }
                    }
                }
            }

            return isIt;
        }

        /// <summary>
        /// Returns true for either FL_StartResponse or DC_AddCardReaderDeviceResponse, with
        /// isDeviceStarted read from RequestStatus.Successful. The value stays false when that
        /// member is missing.
        /// </summary>
        private bool IsDeviceStarted(string data, out bool isDeviceStarted)
        {
            isDeviceStarted = false;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "FL_StartResponse" || (string)value.Value == "DC_AddCardReaderDeviceResponse")
                            {
                                isIt = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as FL_StartResponse, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as FL_StartResponse, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "RequestStatus")
                    {
                        foreach (JToken param in property.Children())
                        {
                            foreach (JToken parameter in param.Children())
                            {
                                var parameterProperty = parameter as JProperty;
                                if (parameterProperty != null)
                                {
                                    if (parameterProperty.Name == "Successful")
                                    {
                                        var value = parameterProperty.First() as JValue;
                                        if (value != null)
                                        {
                                            isDeviceStarted = (bool)value.Value;
                                        }
                                        else
                                        {
                                            _logger.LogError(string.Format("Something wrong - trying to read this Successful data (1), and it isn't. Data: '{0}'", data));
                                        }
                                    }
                                }
                                else
                                {
                                    _logger.LogError(string.Format("Something wrong - trying to read this Successful data (2), and it isn't. Data: '{0}'", data));
                                }
                            }
                        }
                    }
                }
            }

            return isIt;
        }

        

        /// <summary>
        /// Tells the two add responses apart by Caption. isWriter is false for
        /// DC_AddFunlineDeviceResponse, true for DC_AddCardReaderDeviceResponse, and null with a
        /// false result otherwise. deviceId comes from the top-level UniqueDeviceId.
        /// </summary>
        private bool IsDeviceAdded(string data, out string deviceId, out bool? isWriter)
        {
            deviceId = null;
            isWriter = null;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "DC_AddFunlineDeviceResponse")
                            {
                                isIt = true;
                                isWriter = false;
                            }
                            else if ((string)value.Value == "DC_AddCardReaderDeviceResponse")
                            {
                                isIt = true;
                                isWriter = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as DC_AddFunlineDeviceResponse, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as DC_AddFunlineDeviceResponse, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "UniqueDeviceId")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            // Read from the top level of the message, not from Parameters. It
                            // stays null when the member is absent.
                            deviceId = (string)value.Value;
                        }
                    }
                }
            }

            return isIt;
        }


        
        /// <summary>
        /// Decrypts the base64 token from AuthenticationResponseA using a fixed password; null
        /// means it could not be decrypted.
        /// </summary>
        private string DecryptAuthToken(string authToken)
        {
            return DecryptString(authToken, "GAT");
        }

        /// <summary>
        /// Decodes base64 and decrypts with Rijndael using PKCS7 padding, then reads the plaintext
        /// as UTF-16. Any failure, such as bad base64, wrong padding or an oversized password, is
        /// logged and turned into a null result.
        /// </summary>
        private string DecryptString(string content, string password)
        {
            try
            {
                byte[] encryptedData = Convert.FromBase64String(content);
                // The key is a 32-byte zero-filled array with the password's UTF-16 bytes copied
                // to the front. A 3-character password fills the first 6 bytes. A password over 16
                // characters would overflow the array, making Array.Copy throw, and the catch then
                // returns null.
                var keyBytes = new byte[32];
                var initVectorBytes = new byte[16];
                Array.Copy(Encoding.Unicode.GetBytes(password), keyBytes, Encoding.Unicode.GetBytes(password).Length);
                // The IV is the first 16 bytes of that same key array.
                Array.Copy(keyBytes, initVectorBytes, 16);

                // Get decryptor
                Rijndael rm = Rijndael.Create();
                byte[] decryptedData;
                using (rm)
                {
                    rm.Key = keyBytes;
                    rm.IV = initVectorBytes;
                    rm.Padding = PaddingMode.PKCS7;

                    // Decrypt data
                    decryptedData = rm.CreateDecryptor().TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                }

                // Return decrypted string
                return Encoding.Unicode.GetString(decryptedData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error decrypting string");
                return null;
            }
        }

        /// <summary>
        /// Replies to a FL_CardIdentificationRequest with an allow decision. requestId must be the
        /// Guid delivered by CardIdReceived for that swipe.
        /// </summary>
        public void SendAllowAccess(Guid requestId, string message = null)
        {
            var response = new FL_CardIdentificationResponse(true, requestId, message);
            Send(response.ToString());
        }

        /// <summary>
        /// Sends a locker-write request to the named device for the given request id and locker
        /// number. Nothing in the message handler waits for or matches its reply.
        /// </summary>
        public void SendWriteLockerInfo(string deviceName, Guid requestId, int lockerOneNumber)
        {
            var request = new CR_WriteLockerInfoLegicRequest(deviceName, requestId, lockerOneNumber);
            Send(request.ToString());
        }

        /// <summary>
        /// Same reply as SendAllowAccess, but with a deny decision.
        /// </summary>
        public void SendDenyAccess(Guid requestId, string message = null)
        {
            var response = new FL_CardIdentificationResponse(false, requestId, message);
            Send(response.ToString());
        }

        /// <summary>
        /// Returns true for FL_CardIdentificationRequest or CR_CardDetectedNotification. It
        /// collects the Id, the UniqueDeviceId and the card number from Parameters.CardNumber or
        /// Parameters.CardUniqueNumber. canBeIgnored reports notifications that need no action.
        /// </summary>
        private bool IsCardSwipe(string data, out string cardId, out Guid requestId, out string uniqueDeviceId, out bool canBeIgnored)
        {
            uniqueDeviceId = null;
            canBeIgnored = false;
            cardId = null;
            requestId = Guid.Empty;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            var caption = (string)value.Value;
                            if (caption == "FL_CardIdentificationRequest" || caption == "CR_CardDetectedNotification")
                            {
                                isIt = true;
                            }
                            else if (caption == "FL_ActionStartedNotification" || caption == "CR_CardLostNotification" || caption == "DC_TerminateAllDevicesResponse")
                            {
                                canBeIgnored = true;
                                // Returns as soon as an ignorable caption is seen, so properties
                                // after Caption are not read and the out values keep their
                                // defaults.
                                return isIt;
                            }
                            else
                            {
                                // An unknown caption is only a diagnostic here, because such
                                // messages may still be handled by the IsLockerInfo branch that
                                // follows.
                                _logger.LogDiagnostics(string.Format("Data received, no action taken. Type '{0}': Full data '{1}'", caption, data));
                            }
                        }
                    }
                    else if (property.Name == "Id")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            // When parsing fails, TryParse sets requestId to Guid.Empty, and that
                            // empty Guid is what CardIdReceived then receives.
                            Guid.TryParse((string)value.Value, out requestId);
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Id data as a card swipe, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "UniqueDeviceId")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            uniqueDeviceId = (string)value.Value;
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this UniqueDeviceId data as a card swipe, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "Parameters")
                    {
                        foreach (JToken param in property.Children())
                        {
                            foreach (JToken parameter in param.Children())
                            {
                                var parameterProperty = parameter as JProperty;
                                if (parameterProperty != null)
                                {
                                    // Both member names fill the same out value. If both appear,
                                    // the later one in the document wins.
                                    if (parameterProperty.Name == "CardNumber" || parameterProperty.Name == "CardUniqueNumber")
                                    {
                                        var value = parameterProperty.First() as JValue;
                                        if (value != null)
                                        {
                                            // The cast throws InvalidCastException when the card
                                            // number is sent as a JSON number rather than a
                                            // string.
                                            cardId = (string)value.Value;
                                        }
                                        else
                                        {
                                            _logger.LogError(string.Format("Something wrong - trying to read this CardNumber data (1) as a card swipe, and it isn't. Data: '{0}'", data));
                                        }
                                    }
                                }
                                else
                                {
                                    _logger.LogError(string.Format("Something wrong - trying to read this CardNumber data (3) as a card swipe, and it isn't. Data: '{0}'", data));
                                }
                            }
                        }                        
                    }
                }
            }

            return isIt;
        }

        /// <summary>
        /// Returns true for an AuthenticationResponseB caption, with isLoggedIn read from LoggedIn.
        /// isLoggedIn stays false when that member is missing or not a boolean.
        /// </summary>
        private bool IsAuthenticationResponseB(string data, out bool isLoggedIn)
        {
            isLoggedIn = false;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "AuthenticationResponseB")
                            {
                                isIt = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "LoggedIn")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            // A string such as "true" is not unboxed as bool?, so it is logged as
                            // invalid and login counts as failed.
                            var l = value.Value as bool?;
                            if (l.HasValue)
                            {
                                isLoggedIn = l.Value;
                            }
                            else // not valid data received
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this LoggedIn data as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this LoggedIn data as AuthenticationResponseB, and it isn't. Data: '{0}'", data));
                        }
                    }
                }
            }

            return isIt;
        }

        /// <summary>
        /// The token passed in is the decrypted form of the AuthenticationString, not the raw
        /// received value.
        /// </summary>
        private void SendAuthenticationRequestB(string authToken)
        {
            var request = new _AuthenticationRequestB(authToken);
            Send(request.ToString());
        }

        /// <summary>
        /// Returns true for an AuthenticationResponseA caption and outputs the AuthenticationString
        /// value (still encrypted). The token is null when that member is missing.
        /// </summary>
        internal bool IsAuthenticationResponseA(string data, out string authToken)
        {
            authToken = null;
            JToken parsedJson = JToken.Parse(data);
            var isIt = false;

            foreach (var token in parsedJson.Children())
            {
                var property = token as JProperty;
                if (property != null)
                {
                    if (property.Name == "Caption")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            if ((string)value.Value == "AuthenticationResponseA")
                            {
                                isIt = true;
                            }
                            else
                            {
                                _logger.LogError(string.Format("Something wrong - trying to read this Caption data as AuthenticationResponseA, and it isn't. Data: '{0}'", data));
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this Caption data (2) as AuthenticationResponseA, and it isn't. Data: '{0}'", data));
                        }
                    }
                    else if (property.Name == "AuthenticationString")
                    {
                        var value = property.First() as JValue;
                        if (value != null)
                        {
                            authToken = (string)value.Value;
                        }
                        else
                        {
                            _logger.LogError(string.Format("Something wrong - trying to read this AuthenticationString data as AuthenticationResponseA, and it isn't. Data: '{0}'", data));
                        }
                    }
                }
            }

            return isIt;
        }

        /// <summary>
        /// Every outgoing request goes through here. With no open helper, the command is logged as
        /// an error and dropped without throwing. Exceptions from SocketHelper.Send reach the
        /// caller.
        /// </summary>
        public void Send(string command)
        {
            if (_socketHelper != null)
            {
                _outputLogger.LogMessage(string.Format("{1}: About to send command '{0}'", command, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                _socketHelper.Send(command);
            }
            else
            {
                _logger.LogError(string.Format("Attempting to send command '{0}' to socket helper which is null", command));
            }
        }

        /// <summary>
        /// Releases the socket without sending a terminate request and without resetting State. A
        /// later ConnectToDeviceAndLogin then opens a fresh helper.
        /// </summary>
        public void Dispose()
        {
            if (_socketHelper != null)
            {
                _socketHelper.Dispose();
                _socketHelper = null;
            }
        }

        /// <summary>
        /// Does nothing unless a connected helper exists. State is left as it was.
        /// </summary>
        public void DisconnectFromDevice()
        {
            if (_socketHelper != null && _socketHelper.Connected)
            {
                try
                {
                    // A failed terminate send is only logged, so the socket is still closed and
                    // released afterwards.
                    Send(new DC_TerminateAllDevicesRequest().ToString());
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error terminating all devices");
                }
                _socketHelper.Close();
                _socketHelper.Dispose();
                _socketHelper = null;
            }
        }
    }
}
