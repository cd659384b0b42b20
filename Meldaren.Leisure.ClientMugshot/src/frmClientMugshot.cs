/*
 * Runs a tray-resident webcam capture window that waits for a member number on the clipboard,
 * shows a live preview, and saves one snapshot per member to a folder, a database or a member web
 * service. On load the form hides itself, builds its configuration through ConfigManager, fills
 * the camera and method lists, and starts a one-second timer. Each tick checks the clipboard; text
 * with the member prefix sets MugshotConfig.MemberID and EnsureVisible shows the form and starts
 * the camera. Taking a picture scales the frame, hands it to ImageSaveManager, and on success
 * TidyUp clears the member, stops the camera and hides the form again. MugshotConfig is the shared
 * state: the UI writes its fields back into it before ConfigManager persists them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ClientMugshot.BL;
using Meldaren.WebProtocol;
using WebEye;

namespace ClientMugshot
{
    public class frmClientMugshot : Form
    {
        #region Constants

        
        /// <summary>
        /// Window class style that CreateParams ORs in so the title bar offers no working close
        /// command; the form is left only through Close, the tray Exit item or Application.Exit.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        
        /// <summary>
        /// Form width with only the camera preview and buttons showing; the configuration controls
        /// all sit at x 364 or more, so they are cut off at this width.
        /// </summary>
        private const int DEFAULT_WIDTH_NARROW = 351;
        
        /// <summary>
        /// Form width that reveals the configuration panels to the right of the preview.
        /// </summary>
        private const int DEFAULT_WIDTH_WIDE = 830;
        
        /// <summary>
        /// Clipboard text must start with this prefix; the rest of the text is parsed as the member
        /// number.
        /// </summary>
        private const string MEMBER_PREFIX = "MRM.plus2 Mugshot Member ";

        #endregion

        #region Fields
        
        /// <summary>
        /// True only after StartCapture succeeded; StopCamera checks it so StopCapture is not
        /// called on an idle control, and EnableButtons requires it.
        /// </summary>
        private bool _cameraStarted = false;
        
        /// <summary>
        /// True while the preview is overlaid by a still frame; btnTakePicture_Click then saves
        /// that held frame instead of grabbing a new one.
        /// </summary>
        private bool _cameraFrozen = false;
        
        /// <summary>
        /// Tracks whether the wide configuration layout is showing, so btnAdvanced_Click can toggle
        /// and HideConfig knows whether to warn.
        /// </summary>
        private bool _showingConfig = false;
        
        private ErrorHandler _err = new ErrorHandler();
        
        /// <summary>
        /// Window caption captured at load; EnsureVisible appends the member number to it, e.g.
        /// member 1234 gives the caption plus " - 1234".
        /// </summary>
        private string _Caption = "";
        
        /// <summary>
        /// Original text of btnAdvanced, restored by HideConfig after ShowConfig replaced it.
        /// </summary>
        private string _configCaption = "";
        
        /// <summary>
        /// Last frame grabbed from the camera, owned by this form and released through
        /// CleanUpBitmap before each new grab.
        /// </summary>
        private Bitmap _bitMap = null;
        
        /// <summary>
        /// Created in Configure; null until the Load event, which is why EnableButtons checks it.
        /// </summary>
        private ConfigManager _configManager = null;
        
        /// <summary>
        /// Re-entrancy guard for tmrCheck_Tick, which calls EnsureVisible and so
        /// Application.DoEvents; another Tick dispatched during DoEvents sees the flag and returns
        /// at once.
        /// </summary>
        private bool _inTimerEvent = false;

        #endregion

        #region ctors
        
        public frmClientMugshot()
        {
            // Called before InitializeComponent, so it runs before any control or camera is
            // created.
            ProtocolHelper.AllowLatestProtocol();

            InitializeComponent();
            InitTray();
            
            // Handlers are attached after InitializeComponent. The cbxMethod handler is attached
            // here rather than in the designer code; it fires when Configure sets SelectedIndex,
            // by which point _configManager has been assigned.
            FormClosing += new FormClosingEventHandler(frmClientMugshot_FormClosing);
            FormClosed += new FormClosedEventHandler(frmClientMugshot_FormClosed);
            Load += new EventHandler(frmClientMugshot_Load);
            cbxMethod.SelectedIndexChanged += new EventHandler(cbxMethod_SelectedIndexChanged);

        }

        #endregion

        #region Tray icon
        
        private NotifyIcon trayIcon;
        
        private ContextMenu trayMenu;
        

        private void InitTray()
        {
            //Build the context menu
            trayMenu = new ContextMenu();
            // The Configure menu item shares the double-click handler, so both just bring the form
            // back through EnsureVisible.
            trayMenu.MenuItems.Add("Configure", new EventHandler(this.trayIcon_DoubleClick));
            trayMenu.MenuItems.Add("Exit", new EventHandler(this.OnTrayExit));

            //Setup the Tray Icon
            trayIcon = new NotifyIcon();
            trayIcon.Text = "Client Mugshot";
            trayIcon.Icon = this.Icon;
            trayIcon.ContextMenu = trayMenu;
            trayIcon.DoubleClick += new EventHandler(trayIcon_DoubleClick);
            
            // The tray icon is the only visible presence while the form is hidden between members.
            trayIcon.Visible = true;

        }

        private void trayIcon_DoubleClick(object sender, EventArgs e)
        {
            EnsureVisible();
        }

        /// <summary>
        /// Stops capture first, then Close raises FormClosing, which saves settings before
        /// Application.Exit ends the message loop.
        /// </summary>
        private void OnTrayExit(object sender, EventArgs e)
        {
            StopCamera();

            Close();
            Application.Exit();
        }

        #endregion

        /// <summary>
        /// The combo index is cast straight to SaveLocation, so the order in GetMethodList must
        /// follow the enum values; provider settings for the new location are reloaded and the
        /// matching panel is shown.
        /// </summary>
        private void cbxMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            _configManager.MugshotConfig.SaveLocation = (SaveLocation)this.cbxMethod.SelectedIndex;
            
            this._configManager.LoadProviderSpecificConfigs(this._configManager.MugshotConfig);
            
            this.PopulateUiControls(this._configManager.MugshotConfig);
        }

        private void frmClientMugshot_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing the tray icon removes it from the notification area as the form goes away.
            trayIcon.Dispose();
            
            Application.Exit();
        }

        /// <summary>
        /// Brings the form up for the current member. With MemberID 0, reached from the tray menu,
        /// the configuration layout is opened as well. The DoEvents calls let the window paint
        /// before StartCamera, which can take time behind the wait cursor.
        /// </summary>
        private void EnsureVisible()
        {
            Text = (_configManager.MugshotConfig.MemberID > 0 ? _Caption + " - " + _configManager.MugshotConfig.MemberID.ToString() : _Caption);
            Show();
            WindowState = FormWindowState.Normal;
            Application.DoEvents();

            if (_configManager.MugshotConfig.MemberID == 0)
            {
                ShowConfig();
            }
            Application.DoEvents();

            StartCamera();
        }

        private void frmClientMugshot_Load(object sender, EventArgs e)
        {
            // The designer starts the form minimized; hiding it here leaves only the tray icon
            // until a member number arrives.
            this.Visible = false;
            _Caption = this.Text;
            _configCaption = this.btnAdvanced.Text;

            // Configure must finish before the timer starts, because every tick reads
            // _configManager.MugshotConfig.
            Configure();

            tmrCheck.Enabled = true;
        }

        /// <summary>
        /// Runs for every close path, including tray Exit, so UI values are written to the
        /// configuration before capture stops.
        /// </summary>
        private void frmClientMugshot_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveSettings();
            StopCamera();
        }

        /// <summary>
        /// Persist configured values.
        /// </summary>
        private void SaveSettings()
        {
            // Device name and folder path are taken for every save location; only the provider
            // fields below depend on the current location. ConfigManager.SaveSettings must come
            // last so it persists the values just copied in.
            _configManager.MugshotConfig.Device = this.GetDevice();
            _configManager.MugshotConfig.Path = this.GetFilePath();
            this.PersistProviderSpecificValues(this._configManager.MugshotConfig);
            _configManager.SaveSettings();
        }

        /// <summary>
        /// Get selected display device item string
        /// </summary>
        /// <returns></returns>
        private string GetDevice()
        {
            string result = string.Empty;
            // With no cameras listed the result stays empty, so an empty device name is stored.
            if (cbxDevices.Items.Count > 0)
            {
                result = cbxDevices.Text;
            }
            return result;
        }

        private void Configure()
        {
            _configManager = new ConfigManager();
            
            // ConfigManager.Configure fills MugshotConfig, which the device, method and panel
            // setup below all read.
            _configManager.Configure();

            // Populate device list
            GetDeviceList();

            // Populate all controls from the values configured.
            SetDefaultDevice(this._configManager.MugshotConfig.Device);

            // Populate method list
            cbxMethod.Items.AddRange(GetMethodList());

            // Setting SelectedIndex raises cbxMethod_SelectedIndexChanged, which reloads provider
            // settings; PopulateUiControls then shows the panel for the stored location.
            cbxMethod.SelectedIndex = (int)_configManager.MugshotConfig.SaveLocation;
            PopulateUiControls(this._configManager.MugshotConfig);
                       
            // With no camera, the capture buttons are hidden and the notice label takes their
            // place; StartCamera later finds no selection and starts nothing.
            if (cbxDevices.Items.Count == 0)
            {
                // No camera found.

                MessageBox.Show("Client Mugshot is unable to detect a camera!\n\nCheck a camera is installed and configured then restart Client Mugshot", "No camera", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                lblNoCamera.Visible = true;

                btnFreezeResume.Visible = false;
                btnTakePicture.Visible = false;
            }
        }

        /// <summary>
        /// Set default device or if not found select first device or if only one device regardless
        /// </summary>
        /// <param name="value">The selected device</param>
        private void SetDefaultDevice(string value)
        {
            // Select the first device if there is only one
            if (cbxDevices.Items.Count == 1)
            {
                // Setting SelectedIndex raises cbxDevices_SelectedIndexChanged, which restarts
                // capture only when it is already running, so at startup it does nothing.
                cbxDevices.SelectedIndex = 0;
            }
            else if (cbxDevices.Items.Count > 1)
            {
                // Select the configured device if available
                if (!string.IsNullOrEmpty(value))
                {
                    // Matches on the camera name returned by _ComboBoxItem.ToString; the loop does
                    // not stop at a match, so with duplicate names the last one is selected.
                    foreach (object item in cbxDevices.Items)
                    {
                        if (item.ToString() == value)
                        {
                            cbxDevices.SelectedItem = item;
                        }
                    }
                }

                // If no configured device default to first option
                if (cbxDevices.SelectedIndex < 0)
                {
                    cbxDevices.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Get list method selection
        /// </summary>
        /// <returns></returns>
        private string[] GetMethodList()
        {
            // Entry positions are the SaveLocation values: index 0 is file saving, 1 database, 2
            // web services.
            List<string> methods = new List<string>(3);
                       
            methods.Add("Save to a file");
            methods.Add("Save to your database");
            methods.Add("Save via Member Web Services");

            return methods.ToArray();
        }

        /// <summary>
        /// Get a list of all web cameras connected to the local machine
        /// </summary>
        private void GetDeviceList()
        {
         
            // Each camera id is wrapped so the list shows its name while StartCamera can still
            // recover the id from the selected item.
            foreach (WebCameraId cameraId in webCameraControl1.GetVideoCaptureDevices())
            {
                cbxDevices.Items.Add(new _ComboBoxItem(cameraId));
            }
        }

        /// <summary>
        /// Get a list of compression tpyes
        /// </summary>
        /// <returns></returns>
        /// <notes>
        /// No longer used has JPEG hard coded
        /// </notes>
        private string[] GetVideoFormatList()
        {
            List<string> videoFormats = new List<string>();
            
            return videoFormats.ToArray();
        }

        private void btnTakePicture_Click(object sender, EventArgs e)
        {
            string strFileName = GetFilePath();
            // Zero is the first method entry, saving to a file; only that location needs an
            // existing folder and a file name built here.
            if (this._configManager.MugshotConfig.SaveLocation == 0)
            {
                if (!Directory.Exists(strFileName))
                {
                    _err.LogError("The folder \"" + strFileName + "\" does not exist!\n\nPlease check your configuration settings and make sure you are saving to an existing folder", null, true);
                    return;
                }

                // The file name is the folder, a backslash, the member number and ConfigManager's
                // default extension, e.g. folder c:\Temp and member 1234 give c:\Temp\1234
                // followed by that extension.
                _configManager.MugshotConfig.FileName = strFileName + @"\" + 
                        _configManager.MugshotConfig.MemberID.ToString() + _configManager.GetDefaultExtension();
            }
            try
            {
                // A frozen frame is reused so the saved picture matches what the user froze;
                // otherwise a fresh frame replaces any old one.
                if (!_cameraFrozen || _bitMap == null)
                {
                    CleanUpBitmap();
                    _bitMap = webCameraControl1.GetCurrentImage();
                }

                Image thumb = null;
                // Frames wider than 320 pixels are scaled to 320 wide, keeping the aspect ratio
                // with integer division: 640x480 gives 480*320/640 = 240, so 320x240.
                if (_bitMap.Size.Width > 320)
                {
                    int newHeight = 0;
                    newHeight = (_bitMap.Size.Height * 320) / _bitMap.Size.Width;
                    thumb = _bitMap.GetThumbnailImage(320, newHeight, null, System.IntPtr.Zero);
                }
                else
                {
                    thumb = _bitMap;
                }

                if (thumb != null)
                {
                    ImageSaveManager imgMgr = new ImageSaveManager();
                    // On a successful save the member is cleared and the form hidden, returning to
                    // waiting for the next clipboard number; on failure the form stays open for
                    // another try.
                    if (imgMgr.SavePicture(thumb, _configManager.MugshotConfig))
                    {
                        TidyUp();
                        Visible = false;
                    }
                    else
                    {
                        _err.LogError("Could not save the picture", null, true);
                    }
                }
                else 
                {
                    _err.LogError("Could not take the picture!\n\nPlease check that your camera is connected then try again", null, true);
                }
                if (thumb != null)
                {
                    thumb.Dispose();
                }
            }
            catch (Exception bitmapException)
            {
                // Any failure while grabbing, scaling or saving lands here and is reported through
                // ErrorHandler.
                _err.LogError("Unable to get the image from your camera!\n\nPlease check that your camera is connected then try again",bitmapException, true);
            }
        }

        /// <summary>
        /// Get the file save path
        /// </summary>
        /// <returns></returns>
        private string GetFilePath()
        {
            // Returns the folder box text, which also supplies MugshotConfig.Path in SaveSettings.
            return txtFilePath.Text;
        }

        private void btnFilePath_Click(object sender, EventArgs e)
        {
            // The text box is read-only, so this dialog is the only way the folder changes in the
            // UI; the path is changed only when the user confirms with OK.
            folderBrowserDialog1.SelectedPath = txtFilePath.Text;
            folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Desktop;
            
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                txtFilePath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Resetting MemberID to 0 makes EnableButtons disable capture and makes the next
        /// EnsureVisible without a member open the configuration.
        /// </summary>
        private void TidyUp()
        {
            _configManager.MugshotConfig.MemberID = 0;
            HideConfig();
            StopCamera();
        }

        private void StartCamera()
        {
            Cursor.Current = Cursors.WaitCursor;
            
            // Stopping first lets this method also serve as a restart when the selected device
            // changes.
            StopCamera();

            _ComboBoxItem cameraId = (_ComboBoxItem) cbxDevices.SelectedItem;           
           
            // With no selected camera nothing starts, but EnableButtons still runs so the buttons
            // reflect the stopped state.
            if (null != cameraId)
            {
                try
                {
                    webCameraControl1.StartCapture(cameraId.Id);
                    // Set only after StartCapture returns; when it throws, the flag stays false
                    // and the error is logged.
                    _cameraStarted = true;
                }
                catch (Exception cameraException)
                {
                    _err.LogError("Error while starting the camera",cameraException,true);
                }
            }

            EnableButtons();

            Cursor.Current = Cursors.Default;
        }

        private void StopCamera()
        {
            // StopCapture runs only when a capture was started; the freeze state and held bitmap
            // are cleared either way.
            if (_cameraStarted)
            {
                try
                {
                    webCameraControl1.StopCapture();
                    _cameraStarted = false;
                }
                catch (Exception ex)
                {
                    _err.LogError("Error while stopping the camera",ex,true);
                }

                EnableButtons();
            }

            // Unfreezing here restores the Freeze caption and hides the overlay so the next start
            // shows the live image.
            if (_cameraFrozen)
            {
                ToggleFreezeResume();
            }
            picFreeze.Visible = false;
            CleanUpBitmap();
        }

        private void btnFreezeResume_Click(object sender, EventArgs e)
        {
            ToggleFreezeResume();
        }

        /// <summary>
        /// Toggle the images ability to update
        /// </summary>
        private void ToggleFreezeResume()
        {
            // Resuming only hides the overlay; capture kept running underneath, so the live
            // preview is already current.
            if (_cameraFrozen)
            {
                try
                {
                    this.btnFreezeResume.Text = "&Freeze";
                    _cameraFrozen = false;
                    this.picFreeze.Visible = false;
                }
                catch(Exception ex)
                {
                    _err.LogError("Error while resuming the camera",ex,true);
                }
            }
            else
            {
                try
                {
                    // Freezing grabs the current frame, scales a copy to the preview size and lays
                    // it over the preview at the same location and size; _bitMap keeps the
                    // full-size frame for saving.
                    _cameraFrozen = true;

                    this.CleanUpBitmap();
                    this._bitMap = this.webCameraControl1.GetCurrentImage();

                    Image newImage = _bitMap.GetThumbnailImage(webCameraControl1.Width, webCameraControl1.Height, null, System.IntPtr.Zero);

                    this.picFreeze.Size = this.webCameraControl1.Size;
                    this.picFreeze.Location = this.webCameraControl1.Location;
                    this.picFreeze.Image = newImage;
                    this.picFreeze.Visible = true;
                    this.btnFreezeResume.Text = "Resume";
                }
                catch (Exception ex)
                {
                    _err.LogError("Error while pausing the camera",ex,true);
                }
            }
        }

        /// <summary>
        /// Disposes the held frame and always nulls the field, so calling it twice is harmless.
        /// </summary>
        private void CleanUpBitmap()
        {
            if (null != _bitMap)
            {
                _bitMap.Dispose();
            }
            _bitMap = null;

        }

        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            // Closing the configuration writes the edited values to disk at once; opening it only
            // widens the form.
            if (_showingConfig)
            {
                HideConfig();
                SaveSettings();
                return;
            }
            ShowConfig();            
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            TidyUp();
            Visible = false;
        }

        private void ShowConfig()
        {
            Width = DEFAULT_WIDTH_WIDE;
            _showingConfig = true;
            btnAdvanced.Text = "< Less info";
        }

        private void HideConfig()
        {
            // The warning appears only when leaving the open configuration with a location other
            // than file saving.
            if (_showingConfig && _configManager.MugshotConfig.SaveLocation != SaveLocation.File)
            {
                MessageBox.Show("In order to apply any changes you have made to the configuration, you will need to exit out of Client Mugshot (by right-clicking the icon in the system tray) and restart it", "Apply changes", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            Width = DEFAULT_WIDTH_NARROW;
            _showingConfig = false;
            btnAdvanced.Text = _configCaption;
        }

        private void cbxDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a running capture is restarted on a device change, so selection changes
                // during setup do not start the camera.
                if (_cameraStarted)
                {
                    StartCamera();
                }
            }
            catch(Exception ex)
            {
                _err.LogError("Error while configuring the camera",ex,true);
            }
        }

        /// <summary>
        /// Enable/Disable buttons based on availablity
        /// </summary>
        private void EnableButtons()
        {
            // Disable all buttons
            btnFreezeResume.Enabled = false;
            btnTakePicture.Enabled = false;
            
            // Both capture buttons need a member number above zero and a running camera; otherwise
            // both stay disabled.
            if (this._configManager != null)
            {
                if (this._configManager.MugshotConfig.MemberID > 0 && _cameraStarted)
                {
                    // Enable all buttons
                    btnFreezeResume.Enabled = true;
                    btnTakePicture.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Populate provider specific fields
        /// </summary>
        private void PopulateUiControls(MugshotConfig mugshotConfig)
        {
            // Each branch makes exactly one provider panel visible and fills it; an unrecognised
            // location leaves the panels as they are.
            switch (mugshotConfig.SaveLocation)
            {
                case SaveLocation.File:
                    PopulateFileConfigs(mugshotConfig);
                    break;
                case SaveLocation.Database:
                    PopulateDbConfigs(mugshotConfig);
                    break;
                case SaveLocation.MWS:
                    PoplulateMwsConfigs(mugshotConfig);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Persist provider specific fields
        /// </summary>
        private void PersistProviderSpecificValues(MugshotConfig mugshotConfig)
        {
            // Copies back only the fields of the current location, so values for the other
            // locations stay as loaded.
            switch (mugshotConfig.SaveLocation)
            {
                case SaveLocation.File:
                    SaveFileConfigs(mugshotConfig);
                    break;
                case SaveLocation.Database:
                    SaveDbConfigs(mugshotConfig);
                    break;
                case SaveLocation.MWS:
                    SaveMwsConfigs(mugshotConfig);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Populate provider specific configurations controls for MWS.
        /// </summary>
        private void PoplulateMwsConfigs(MugshotConfig mugshotConfig)
        {
            pnlFileConfigs.Visible = false;
            pnlDbConfigs.Visible = false;
            pnlMws.Visible = true;
            this.txtMWSServiceUrl.Text = mugshotConfig.MwsUrl;
            this.txtMwsUName.Text = mugshotConfig.MwsUserId;
            this.txtMWSPassword.Text = mugshotConfig.MwsPassword;
            this.txtMWSAppName.Text = mugshotConfig.MwsAppName;
        }

        /// <summary>
        /// Populate provider specific configurations controls for Database
        /// </summary>
        private void PopulateDbConfigs(MugshotConfig mugshotConfig)
        {
            pnlFileConfigs.Visible = false;
            pnlDbConfigs.Visible = true;
            pnlMws.Visible = false;
            this.txtDBase.Text = mugshotConfig.DatabaseName;
            this.txtDataSource.Text = mugshotConfig.ServerName;
            this.txtUserid.Text = mugshotConfig.DbUserId;
            this.txtPwd.Text = mugshotConfig.DbPassword;
        }

        /// <summary>
        /// Populate provider specific configuratoin controls for File
        /// </summary>
        private void PopulateFileConfigs(MugshotConfig mugshotConfig)
        {
            pnlFileConfigs.Visible = true;
            pnlDbConfigs.Visible = false;
            pnlMws.Visible = false;
            this.txtFilePath.Text = mugshotConfig.Path;
            // The save dialog is started in the same folder as the folder box.
            this.sfdFilePath.InitialDirectory = mugshotConfig.Path;
        }

        /// <summary>
        /// Persist provider specific configurations controls for MWS
        /// </summary>
        private void SaveMwsConfigs(MugshotConfig mugshotConfig)
        {
            mugshotConfig.MwsUrl = this.txtMWSServiceUrl.Text;
            mugshotConfig.MwsUserId = this.txtMwsUName.Text;
            mugshotConfig.MwsPassword = this.txtMWSPassword.Text;
            mugshotConfig.MwsAppName = this.txtMWSAppName.Text;

        }

        /// <summary>
        /// Persist provider specific configurations controls for Database
        /// </summary>
        private void SaveDbConfigs(MugshotConfig mugshotConfig)
        {
            mugshotConfig.DatabaseName = txtDBase.Text;
            mugshotConfig.ServerName = txtDataSource.Text;
            mugshotConfig.DbUserId = txtUserid.Text;
            mugshotConfig.DbPassword = txtPwd.Text;
        }

        /// <summary>
        /// Persist provider specific configurations controls for File
        /// </summary>
        private void SaveFileConfigs(MugshotConfig mugshotConfig)
        {
            // The same text box feeds MugshotConfig.Path through GetFilePath in SaveSettings.
            mugshotConfig.Path = txtFilePath.Text;
        }

        /// <summary>
        /// Tick event to determine if a MemberID has been posted to the clipboard.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrCheck_Tick(object sender, EventArgs e)
        {
            // The flag is cleared after the try, so a failed tick still lets the next one run.
            if (!_inTimerEvent)
            {
                _inTimerEvent = true;
                // A clipboard held by another process, or offering its text in a form that
                // cannot be read, makes these calls throw. The failure is ignored, as for SetText
                // below, and the next tick looks again.
                try
                {
                    if (Clipboard.ContainsText())
                    {
                        string sClip = Clipboard.GetText();
                        // The member text is replaced on the clipboard before parsing, so the next
                        // tick no longer finds the prefix and the same member is not picked up
                        // twice.
                        if (sClip.StartsWith(MEMBER_PREFIX))
                        {
                            try
                            {
                                Clipboard.SetText("MRM.Plus2");
                            }
                            catch
                            { 
                            }

                            try
                            {
                                // Everything after the prefix must parse as a whole Int32, e.g.
                                // the prefix followed by 1234 gives 1234; text that is not a
                                // number or is out of range throws and is logged as an invalid
                                // member number.
                                int iMemberID = Int32.Parse(sClip.Substring(MEMBER_PREFIX.Length));

                                _configManager.MugshotConfig.MemberID = iMemberID;

                                EnsureVisible();

                            }
                            catch (Exception excep)
                            {
                                ErrorHandler errHandler = new ErrorHandler();
                                errHandler.LogError("Invalid Member ID", excep, true);
                            }

                        }

                    }
                }
                catch
                {
                }
                _inTimerEvent = false;

            }
        }

        /// <summary>
        /// Foil attempts to close the form by any other means than the close button.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // Adds the class style on every handle creation, so the title-bar close command stays
            // disabled for the life of the window.
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;

                return cp;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components such as the timer; the tray icon is disposed separately
            // in the FormClosed handler.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and layout: the timer interval is 1000 ms, the form is always on top
        /// and starts minimized, and the folder box is read-only with a default folder. The method
        /// combo's change handler is attached in the constructor, not here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmClientMugshot));
            this.btnTakePicture = new System.Windows.Forms.Button();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnFilePath = new System.Windows.Forms.Button();
            this.sfdFilePath = new System.Windows.Forms.SaveFileDialog();
            this.btnFreezeResume = new System.Windows.Forms.Button();
            this.cbxDevices = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.lblDbName = new System.Windows.Forms.Label();
            this.pnlDbConfigs = new System.Windows.Forms.Panel();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserid = new System.Windows.Forms.TextBox();
            this.lblUserId = new System.Windows.Forms.Label();
            this.txtDataSource = new System.Windows.Forms.TextBox();
            this.txtDBase = new System.Windows.Forms.TextBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.pnlFileConfigs = new System.Windows.Forms.Panel();
            this.pnlMws = new System.Windows.Forms.Panel();
            this.txtMWSAppName = new System.Windows.Forms.TextBox();
            this.lblAppName = new System.Windows.Forms.Label();
            this.txtMWSPassword = new System.Windows.Forms.TextBox();
            this.lblMwsPassword = new System.Windows.Forms.Label();
            this.txtMwsUName = new System.Windows.Forms.TextBox();
            this.txtMWSServiceUrl = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblServiceUrl = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbxMethod = new System.Windows.Forms.ComboBox();
            this.picFreeze = new System.Windows.Forms.PictureBox();
            this.webCameraControl1 = new WebEye.WebCameraControl();
            this.tmrCheck = new System.Windows.Forms.Timer(this.components);
            this.lblNoCamera = new System.Windows.Forms.Label();
            this.pnlDbConfigs.SuspendLayout();
            this.pnlFileConfigs.SuspendLayout();
            this.pnlMws.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFreeze)).BeginInit();
            this.SuspendLayout();
            // 
            // btnTakePicture
            // 
            this.btnTakePicture.Image = ((System.Drawing.Image)(resources.GetObject("btnTakePicture.Image")));
            this.btnTakePicture.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnTakePicture.Location = new System.Drawing.Point(12, 264);
            this.btnTakePicture.Name = "btnTakePicture";
            this.btnTakePicture.Size = new System.Drawing.Size(155, 50);
            this.btnTakePicture.TabIndex = 2;
            this.btnTakePicture.Text = "&Take Picture";
            this.btnTakePicture.UseVisualStyleBackColor = true;
            this.btnTakePicture.Click += new System.EventHandler(this.btnTakePicture_Click);
            // 
            // txtFilePath
            // 
            this.txtFilePath.Location = new System.Drawing.Point(71, 12);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.ReadOnly = true;
            this.txtFilePath.Size = new System.Drawing.Size(344, 20);
            this.txtFilePath.TabIndex = 6;
            this.txtFilePath.Text = "c:\\Temp";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Folder:";
            // 
            // btnFilePath
            // 
            this.btnFilePath.Location = new System.Drawing.Point(420, 11);
            this.btnFilePath.Name = "btnFilePath";
            this.btnFilePath.Size = new System.Drawing.Size(25, 20);
            this.btnFilePath.TabIndex = 7;
            this.btnFilePath.Text = "...";
            this.btnFilePath.UseVisualStyleBackColor = true;
            this.btnFilePath.Click += new System.EventHandler(this.btnFilePath_Click);
            // 
            // sfdFilePath
            // 
            this.sfdFilePath.DefaultExt = "jpg";
            this.sfdFilePath.Filter = "JPEG|*.jpg|All files|*.*";
            // 
            // btnFreezeResume
            // 
            this.btnFreezeResume.Image = ((System.Drawing.Image)(resources.GetObject("btnFreezeResume.Image")));
            this.btnFreezeResume.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnFreezeResume.Location = new System.Drawing.Point(177, 264);
            this.btnFreezeResume.Name = "btnFreezeResume";
            this.btnFreezeResume.Size = new System.Drawing.Size(155, 50);
            this.btnFreezeResume.TabIndex = 3;
            this.btnFreezeResume.Text = "&Freeze";
            this.btnFreezeResume.UseVisualStyleBackColor = true;
            this.btnFreezeResume.Click += new System.EventHandler(this.btnFreezeResume_Click);
            // 
            // cbxDevices
            // 
            this.cbxDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxDevices.FormattingEnabled = true;
            this.cbxDevices.Location = new System.Drawing.Point(435, 12);
            this.cbxDevices.Name = "cbxDevices";
            this.cbxDevices.Size = new System.Drawing.Size(375, 21);
            this.cbxDevices.TabIndex = 11;
            this.cbxDevices.SelectedIndexChanged += new System.EventHandler(this.cbxDevices_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(364, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Device:";
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.Location = new System.Drawing.Point(177, 383);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(155, 30);
            this.btnAdvanced.TabIndex = 5;
            this.btnAdvanced.Text = "&Configuration >";
            this.btnAdvanced.UseVisualStyleBackColor = true;
            this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(12, 383);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(155, 30);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Cl&ose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "Select the folder to save the photographs in";
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // lblDbName
            // 
            this.lblDbName.AutoSize = true;
            this.lblDbName.Location = new System.Drawing.Point(0, 12);
            this.lblDbName.Name = "lblDbName";
            this.lblDbName.Size = new System.Drawing.Size(56, 13);
            this.lblDbName.TabIndex = 24;
            this.lblDbName.Text = "Database:";
            // 
            // pnlDbConfigs
            // 
            this.pnlDbConfigs.Controls.Add(this.txtPwd);
            this.pnlDbConfigs.Controls.Add(this.lblPassword);
            this.pnlDbConfigs.Controls.Add(this.txtUserid);
            this.pnlDbConfigs.Controls.Add(this.lblUserId);
            this.pnlDbConfigs.Controls.Add(this.txtDataSource);
            this.pnlDbConfigs.Controls.Add(this.txtDBase);
            this.pnlDbConfigs.Controls.Add(this.lblDataSource);
            this.pnlDbConfigs.Controls.Add(this.lblDbName);
            this.pnlDbConfigs.Location = new System.Drawing.Point(364, 72);
            this.pnlDbConfigs.Name = "pnlDbConfigs";
            this.pnlDbConfigs.Size = new System.Drawing.Size(457, 112);
            this.pnlDbConfigs.TabIndex = 25;
            this.pnlDbConfigs.Visible = false;
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(71, 84);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new System.Drawing.Size(138, 20);
            this.txtPwd.TabIndex = 31;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(0, 87);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 30;
            this.lblPassword.Text = "Password:";
            // 
            // txtUserid
            // 
            this.txtUserid.Location = new System.Drawing.Point(71, 59);
            this.txtUserid.Name = "txtUserid";
            this.txtUserid.Size = new System.Drawing.Size(138, 20);
            this.txtUserid.TabIndex = 29;
            // 
            // lblUserId
            // 
            this.lblUserId.AutoSize = true;
            this.lblUserId.Location = new System.Drawing.Point(0, 63);
            this.lblUserId.Name = "lblUserId";
            this.lblUserId.Size = new System.Drawing.Size(46, 13);
            this.lblUserId.TabIndex = 28;
            this.lblUserId.Text = "User ID:";
            // 
            // txtDataSource
            // 
            this.txtDataSource.Location = new System.Drawing.Point(71, 33);
            this.txtDataSource.Name = "txtDataSource";
            this.txtDataSource.Size = new System.Drawing.Size(138, 20);
            this.txtDataSource.TabIndex = 27;
            // 
            // txtDBase
            // 
            this.txtDBase.Location = new System.Drawing.Point(71, 7);
            this.txtDBase.Name = "txtDBase";
            this.txtDBase.Size = new System.Drawing.Size(140, 20);
            this.txtDBase.TabIndex = 26;
            // 
            // lblDataSource
            // 
            this.lblDataSource.AutoSize = true;
            this.lblDataSource.Location = new System.Drawing.Point(0, 37);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(70, 13);
            this.lblDataSource.TabIndex = 25;
            this.lblDataSource.Text = "Data Source:";
            // 
            // pnlFileConfigs
            // 
            this.pnlFileConfigs.Controls.Add(this.txtFilePath);
            this.pnlFileConfigs.Controls.Add(this.label2);
            this.pnlFileConfigs.Controls.Add(this.btnFilePath);
            this.pnlFileConfigs.Location = new System.Drawing.Point(364, 72);
            this.pnlFileConfigs.Name = "pnlFileConfigs";
            this.pnlFileConfigs.Size = new System.Drawing.Size(455, 49);
            this.pnlFileConfigs.TabIndex = 26;
            this.pnlFileConfigs.Visible = false;
            // 
            // pnlMws
            // 
            this.pnlMws.Controls.Add(this.txtMWSAppName);
            this.pnlMws.Controls.Add(this.lblAppName);
            this.pnlMws.Controls.Add(this.txtMWSPassword);
            this.pnlMws.Controls.Add(this.lblMwsPassword);
            this.pnlMws.Controls.Add(this.txtMwsUName);
            this.pnlMws.Controls.Add(this.txtMWSServiceUrl);
            this.pnlMws.Controls.Add(this.lblUserName);
            this.pnlMws.Controls.Add(this.lblServiceUrl);
            this.pnlMws.Location = new System.Drawing.Point(364, 73);
            this.pnlMws.Name = "pnlMws";
            this.pnlMws.Size = new System.Drawing.Size(452, 112);
            this.pnlMws.TabIndex = 32;
            this.pnlMws.Visible = false;
            // 
            // txtMWSAppName
            // 
            this.txtMWSAppName.Location = new System.Drawing.Point(71, 84);
            this.txtMWSAppName.Name = "txtMWSAppName";
            this.txtMWSAppName.Size = new System.Drawing.Size(138, 20);
            this.txtMWSAppName.TabIndex = 31;
            // 
            // lblAppName
            // 
            this.lblAppName.AutoSize = true;
            this.lblAppName.Location = new System.Drawing.Point(0, 87);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(60, 13);
            this.lblAppName.TabIndex = 30;
            this.lblAppName.Text = "App Name:";
            // 
            // txtMWSPassword
            // 
            this.txtMWSPassword.Location = new System.Drawing.Point(71, 59);
            this.txtMWSPassword.Name = "txtMWSPassword";
            this.txtMWSPassword.PasswordChar = '*';
            this.txtMWSPassword.Size = new System.Drawing.Size(138, 20);
            this.txtMWSPassword.TabIndex = 29;
            // 
            // lblMwsPassword
            // 
            this.lblMwsPassword.AutoSize = true;
            this.lblMwsPassword.Location = new System.Drawing.Point(0, 63);
            this.lblMwsPassword.Name = "lblMwsPassword";
            this.lblMwsPassword.Size = new System.Drawing.Size(56, 13);
            this.lblMwsPassword.TabIndex = 28;
            this.lblMwsPassword.Text = "Password:";
            // 
            // txtMwsUName
            // 
            this.txtMwsUName.Location = new System.Drawing.Point(71, 33);
            this.txtMwsUName.Name = "txtMwsUName";
            this.txtMwsUName.Size = new System.Drawing.Size(138, 20);
            this.txtMwsUName.TabIndex = 27;
            // 
            // txtMWSServiceUrl
            // 
            this.txtMWSServiceUrl.Location = new System.Drawing.Point(71, 9);
            this.txtMWSServiceUrl.Name = "txtMWSServiceUrl";
            this.txtMWSServiceUrl.Size = new System.Drawing.Size(375, 20);
            this.txtMWSServiceUrl.TabIndex = 26;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(0, 37);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(63, 13);
            this.lblUserName.TabIndex = 25;
            this.lblUserName.Text = "User Name:";
            // 
            // lblServiceUrl
            // 
            this.lblServiceUrl.AutoSize = true;
            this.lblServiceUrl.Location = new System.Drawing.Point(0, 12);
            this.lblServiceUrl.Name = "lblServiceUrl";
            this.lblServiceUrl.Size = new System.Drawing.Size(71, 13);
            this.lblServiceUrl.TabIndex = 24;
            this.lblServiceUrl.Text = "Service URL:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(364, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(46, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Method:";
            // 
            // cbxMethod
            // 
            this.cbxMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxMethod.FormattingEnabled = true;
            this.cbxMethod.Location = new System.Drawing.Point(435, 39);
            this.cbxMethod.Name = "cbxMethod";
            this.cbxMethod.Size = new System.Drawing.Size(375, 21);
            this.cbxMethod.TabIndex = 13;
            // 
            // picFreeze
            // 
            this.picFreeze.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picFreeze.Location = new System.Drawing.Point(27, 22);
            this.picFreeze.Name = "picFreeze";
            this.picFreeze.Size = new System.Drawing.Size(50, 50);
            this.picFreeze.TabIndex = 34;
            this.picFreeze.TabStop = false;
            this.picFreeze.Visible = false;
            // 
            // webCameraControl1
            // 
            this.webCameraControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.webCameraControl1.Location = new System.Drawing.Point(12, 9);
            this.webCameraControl1.Name = "webCameraControl1";
            this.webCameraControl1.Size = new System.Drawing.Size(320, 240);
            this.webCameraControl1.TabIndex = 33;
            // 
            // tmrCheck
            // 
            this.tmrCheck.Interval = 1000;
            this.tmrCheck.Tick += new System.EventHandler(this.tmrCheck_Tick);
            // 
            // lblNoCamera
            // 
            this.lblNoCamera.BackColor = System.Drawing.SystemColors.Info;
            this.lblNoCamera.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblNoCamera.Image = ((System.Drawing.Image)(resources.GetObject("lblNoCamera.Image")));
            this.lblNoCamera.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNoCamera.Location = new System.Drawing.Point(12, 264);
            this.lblNoCamera.Name = "lblNoCamera";
            this.lblNoCamera.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.lblNoCamera.Size = new System.Drawing.Size(320, 34);
            this.lblNoCamera.TabIndex = 35;
            this.lblNoCamera.Text = "You cannot take a picture as there is no camera attached";
            this.lblNoCamera.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblNoCamera.Visible = false;
            // 
            // frmClientMugshot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 424);
            this.Controls.Add(this.lblNoCamera);
            this.Controls.Add(this.picFreeze);
            this.Controls.Add(this.webCameraControl1);
            this.Controls.Add(this.pnlFileConfigs);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbxMethod);
            this.Controls.Add(this.pnlMws);
            this.Controls.Add(this.pnlDbConfigs);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnAdvanced);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbxDevices);
            this.Controls.Add(this.btnFreezeResume);
            this.Controls.Add(this.btnTakePicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmClientMugshot";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Client Mugshot";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.pnlDbConfigs.ResumeLayout(false);
            this.pnlDbConfigs.PerformLayout();
            this.pnlFileConfigs.ResumeLayout(false);
            this.pnlFileConfigs.PerformLayout();
            this.pnlMws.ResumeLayout(false);
            this.pnlMws.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFreeze)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region Private Classes

        /// <summary>
        /// A nice inline combo box item.
        /// </summary>
        private class _ComboBoxItem
        {
            /// <summary>
            /// The camera id is kept so StartCamera can pass it to StartCapture.
            /// </summary>
            private readonly WebCameraId _id;

            public _ComboBoxItem(WebCameraId id)
            {
                _id = id;
            }

            public WebCameraId Id
            {
                get { return _id; }
            }

            /// <summary>
            /// The combo box shows this name, and GetDevice and SetDefaultDevice store and compare
            /// devices by it.
            /// </summary>
            public override string ToString()
            {
                return _id.Name;
            }
        }

        #endregion

        #region Private Controls

        /// <summary>
        /// Owns the designer components, including the check timer, which Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btnTakePicture;
        private TextBox txtFilePath;
        private Label label2;
        private Button btnFilePath;
        private SaveFileDialog sfdFilePath;
        private Button btnFreezeResume;
        private ComboBox cbxDevices;
        private Label label5;
        private Button btnAdvanced;
        private Button btnClose;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label lblDbName;
        private Panel pnlDbConfigs;
        private Panel pnlFileConfigs;
        private TextBox txtPwd;
        private Label lblPassword;
        private TextBox txtUserid;
        private Label lblUserId;
        private TextBox txtDataSource;
        private TextBox txtDBase;
        private Label lblDataSource;
        private Panel pnlMws;
        private TextBox txtMWSAppName;
        private Label lblAppName;
        private TextBox txtMWSPassword;
        private Label lblMwsPassword;
        private TextBox txtMwsUName;
        private TextBox txtMWSServiceUrl;
        private Label lblUserName;
        private Label lblServiceUrl;
        private Label label4;
        private ComboBox cbxMethod;
        private WebCameraControl webCameraControl1;
        private PictureBox picFreeze;
        private Timer tmrCheck;
        private Label lblNoCamera; 
        #endregion
    }
}
