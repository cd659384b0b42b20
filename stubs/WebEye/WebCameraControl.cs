// Stand-in for the WebEye WebCameraControl (a DirectShow camera control that no package registry here serves):
// the members the mugshot form calls. It offers one camera, "Stand-in camera", whose frames (640x480) it
// draws itself: a moving head-and-shoulders figure over a gradient, with the frame number and time, about ten
// frames a second while capturing. The control shows the current frame scaled to its size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WebEye
{
    /// <summary>A camera the control can capture from; the form shows its Name.</summary>
    public class WebCameraId
    {
        internal WebCameraId(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class WebCameraControl : UserControl
    {
        private const int FrameWidth = 640;
        private const int FrameHeight = 480;

        private readonly object _frameLock = new object();
        private readonly Timer _timer = new Timer { Interval = 100 };
        private Bitmap _frame;
        private WebCameraId _camera;
        private int _frameNumber;

        public WebCameraControl()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            _timer.Tick += (sender, e) => DrawNextFrame();
        }

        public bool IsCapturing
        {
            get { return _camera != null; }
        }

        public IEnumerable<WebCameraId> GetVideoCaptureDevices()
        {
            return new[] { new WebCameraId("Stand-in camera") };
        }

        public void StartCapture(WebCameraId camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            _camera = camera;
            DrawNextFrame();
            _timer.Start();
        }

        public void StopCapture()
        {
            _timer.Stop();
            _camera = null;
            lock (_frameLock)
            {
                if (_frame != null)
                    _frame.Dispose();
                _frame = null;
            }
            Invalidate();
        }

        /// <summary>A copy of the frame last captured, which the caller disposes.</summary>
        public Bitmap GetCurrentImage()
        {
            lock (_frameLock)
            {
                if (_frame == null)
                    throw new InvalidOperationException("The camera is not capturing.");
                return new Bitmap(_frame);
            }
        }

        private void DrawNextFrame()
        {
            _frameNumber++;
            var frame = new Bitmap(FrameWidth, FrameHeight);
            using (Graphics g = Graphics.FromImage(frame))
            using (var background = new LinearGradientBrush(new Rectangle(0, 0, FrameWidth, FrameHeight), Color.SteelBlue, Color.LightSteelBlue, 90f))
            using (var skin = new SolidBrush(Color.FromArgb(235, 200, 170)))
            using (var shirt = new SolidBrush(Color.DarkSlateGray))
            using (var font = new Font(FontFamily.GenericSansSerif, 14f))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillRectangle(background, 0, 0, FrameWidth, FrameHeight);
                // the sitter sways a little from side to side
                int x = FrameWidth / 2 + (int)(40 * Math.Sin(_frameNumber / 8.0));
                g.FillEllipse(shirt, x - 150, 330, 300, 260);
                g.FillEllipse(skin, x - 80, 110, 160, 200);
                g.FillEllipse(Brushes.Black, x - 45, 180, 20, 14);
                g.FillEllipse(Brushes.Black, x + 25, 180, 20, 14);
                g.DrawArc(Pens.Maroon, x - 35, 220, 70, 50, 20, 140);
                g.DrawString(string.Format("{0}  frame {1}  {2:HH:mm:ss}", _camera != null ? _camera.Name : "", _frameNumber, DateTime.Now),
                    font, Brushes.White, 10, 10);
            }
            lock (_frameLock)
            {
                if (_frame != null)
                    _frame.Dispose();
                _frame = frame;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            lock (_frameLock)
            {
                if (_frame != null)
                    e.Graphics.DrawImage(_frame, ClientRectangle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
                lock (_frameLock)
                {
                    if (_frame != null)
                        _frame.Dispose();
                    _frame = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
