/*
 * Shows a periodically refreshed still image from one of several HTTP cameras in a display canvas.
 * A switcher steps between cameras, and up to six overlay buttons fire tag commands. Design data
 * fills the button layouts, project data fills the camera list, show builds the UI and showCamera
 * starts the first fetch. Each one-shot timer tick runs loadCamPic on a worker thread, which
 * downloads under the shared mutex, posts the bytes to displayCam on the UI dispatcher and rearms
 * the timer. The selectedCamera index acts as a session token, so results for a camera that is no
 * longer selected are dropped.
 */
using System;
using System.Threading;

using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Timers;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;

using dalnetix;

namespace hs_client_quad_cam
{
    /// <summary>
    /// show uses the display canvas stored by run, so run must come before show; show also relies
    /// on the camera list filled by onProjectData and the button data from onDesignData.
    /// </summary>
    public class CQuadCamera : IQuadContent
    {
        public int _id { get; set; }
        public string _title { get; set; }


        /// <summary>
        /// Lower and upper bounds in milliseconds; CQuadCameraItem clamps each camera's Timeout,
        /// ten times its refresh interval, between them.
        /// </summary>
        internal const int maxTimeout = 30000; // milliseconds
        internal const int minTimeout = 5000; // milliseconds
        /// <summary>
        /// Added by the WaitTimeout setter so mutex waits run 100 ms longer than the web request
        /// timeout of the same camera; a 10000 ms camera timeout gives a 10100 ms lock wait.
        /// </summary>
        internal const int waitTimeoutAddition = 100;  //milliseconds

        /// <summary>
        /// Button layouts from design data, indexed by position minus one; cmdBtnList holds the
        /// live buttons that show builds from them at the same indexes, and button i runs command i
        /// of the current camera.
        /// </summary>
        CButtonData[] cmdBtnDataList = new CButtonData[maxButtons];
        CButton[] cmdBtnList = new CButton[maxButtons];

        /// <summary>
        /// Used with Dispatcher.BeginInvoke to hand downloaded bytes from the timer thread to
        /// displayCam on the UI thread, together with the camera index the download was made for.
        /// </summary>
        delegate void DisplayCameraImageDelegate(byte[] buffer, int sessionCamera);
        DisplayCameraImageDelegate displayCameraImageCallback = null;

        /// <summary>
        /// Kept in a field so ClearTimer can unsubscribe the same handler instance from the timer.
        /// </summary>
        ElapsedEventHandler timerEventHandler = null;

        internal const int maxButtons = 6;
        private Image camImage = null;
        private CQuadCameraItem camera = null;
        /// <summary>
        /// Index of the shown camera, or -1 after clear or halt; volatile because the timer thread
        /// reads it to decide whether a finished download still belongs to the current selection.
        /// </summary>
        volatile private int selectedCamera;

        /// <summary>
        /// Serializes camera switching in showCamera with downloads in loadCamPic; created in show
        /// and closed by ClearMutex.
        /// </summary>
        System.Threading.Mutex mutex = null;

        private bool HasMultipleCameras { get { return camList != null && camList.Count > 1; } }


        private System.Timers.Timer camTimer = null;
        private CQuadSubControl camControl = null;
        private List<CQuadCameraItem> camList = null;
        private Canvas display = null;

        private Canvas camCanvas = null;

        private double baseWidth = 0;
        private double baseHeight = 0;
        private int waitTimeout; // milliseconds

        /// <summary>
        /// Storing adds waitTimeoutAddition, so the value read back is 100 ms more than what was
        /// assigned: init assigns minTimeout and reads back 5100.
        /// </summary>
        private int WaitTimeout
        {
            get
            {
                return this.waitTimeout;
            }
            set
            {
                this.waitTimeout = value + waitTimeoutAddition;
            }
        }

        public CQuadCamera()
        {
            camList = new List<CQuadCameraItem>();
        }

        public void onBroadcast(String msg, String value) { }
        public void onAbortAction()
        {
        }
        /// <summary>
        /// Setting -1 first makes a download already in flight fail its session check; the mutex
        /// wait then lets it finish before the timer is disposed.
        /// </summary>
        public void onHaltPlugin()
        {
            this.selectedCamera = -1;

            this.ClearMutex(WaitTimeout);
            this.ClearTimer();

        }
        public void onSetConfigState(bool state) { }

        /// <summary>
        /// Reads each cmd_btn element whose pos is 1 to maxButtons into slot pos-1; other positions
        /// are ignored, a later element with the same pos replaces the earlier one, and a
        /// non-numeric pos throws, which is logged and ends the parse.
        /// </summary>
        public void onDesignData(byte[] data)
        {
            try
            {
                using (XmlReader xml = XmlReader.Create(new MemoryStream(data)))
                {
                    xml.MoveToContent();
                    while (xml.Read())
                    {
                        switch (xml.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    switch (xml.Name)
                                    {
                                        case "cmd_btn":
                                            string info_pos = xml.GetAttribute("pos");
                                            if (info_pos != null)
                                            {
                                                int pos = int.Parse(info_pos);
                                                if (pos >= 1 && pos <= maxButtons)
                                                {
                                                    cmdBtnDataList[pos - 1] = new CButtonData(xml);
                                                }
                                            }
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }

        }

        /// <summary>
        /// Builds one CQuadCameraItem per cam element and appends it to camList in document order,
        /// which is the order the switcher steps through. An exception while parsing any camera is
        /// logged and stops reading, so that camera and all later ones are not added.
        /// </summary>
        public void onProjectData(byte[] data)
        {
            try
            {
                using (XmlReader xml = XmlReader.Create(new MemoryStream(data)))
                {
                    xml.MoveToContent();
                    while (xml.Read())
                    {
                        switch (xml.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    switch (xml.Name)
                                    {
                                        case "cam":
                                            CQuadCameraItem cam = new CQuadCameraItem();
                                            // The subtree reader confines the item to its own cam
                                            // element including nested cmd children; disposing it
                                            // leaves the outer reader on that element's end so the
                                            // loop continues after it.
                                            using (XmlReader r = xml.ReadSubtree())
                                            {
                                                cam.onProjectData(r);
                                            }
                                            this.camList.Add(cam);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        public void onUserDefData(byte[] _data) { }


        /// <summary>
        /// Also sets the initial lock wait to 5100 ms (minTimeout plus the 100 ms margin), used by
        /// halt or clear before show picks a camera.
        /// </summary>
        public void init(int id, string title)
        {
            this._id = id;
            this._title = title;
            this.WaitTimeout = minTimeout;
        }

        /// <summary>
        /// Only stores the display canvas and logs each camera's address with user info removed,
        /// its refresh interval and its timeout; nothing is shown until show is called.
        /// </summary>
        public void run(Canvas display)
        {
            this.display = display;

            StringBuilder sb = new StringBuilder(256);
            for (int i = 0; i < camList.Count; ++i)
            {
                CQuadCameraItem cam = camList[i];
                sb.AppendLine(String.Format("{0}Camera: [{1}]{0}\tInterval: [{2,6:D0}], Timeout: [{3,6:D0}]",
                        System.Environment.NewLine,
                        CQuadCameraItem.hideUserInfo(cam.myUri),
                        cam.myRefresh,
                        cam.Timeout));

            }
            CLog.logInfo(this.GetType().FullName, sb.ToString());
            sb = null;
        }

        /// <summary>
        /// Builds the camera view inside the display: a clipped canvas holding the image, hidden
        /// command buttons, a left/right switcher when there are at least two cameras, the mutex
        /// and the one-shot timer, then fetches the chosen camera at once. An empty camera list
        /// leaves everything unbuilt.
        /// </summary>
        public void show(int pos)
        {
            try
            {
                if (camList.Count > 0)
                {
                    this.selectedCamera = 0;
                    // A pos outside the list falls back to camera 0, e.g. pos 5 with three cameras
                    // shows the first.
                    if (pos >= 0 && pos < camList.Count)
                    {
                        this.selectedCamera = pos;
                    }
                    this.camera = camList[this.selectedCamera];
                    this.WaitTimeout = this.camera.Timeout;

                    this.camCanvas = new Canvas();

                    this.camCanvas.SetValue(Canvas.TopProperty, 0.0);
                    this.camCanvas.SetValue(Canvas.LeftProperty, 0.0);
                    // Clicks anywhere on the display toggle the command buttons; clear removes
                    // this handler again.
                    this.display.MouseLeftButtonDown += new MouseButtonEventHandler(onMouseLeftButtonDown);
                    this.display.Children.Add(this.camCanvas);
                    // Parts of the scaled image that calcImage pushes outside the canvas are cut
                    // off here.
                    this.camCanvas.ClipToBounds = true;

                    for (int i = 0; i < maxButtons; i++)
                    {
                        if (this.cmdBtnDataList[i] != null)
                        {
                            // Buttons start hidden and only appear on a click; showCamera fills
                            // their labels per camera.
                            this.cmdBtnList[i] = CButton.create(this.cmdBtnDataList[i], display, new CButton.DelegateOnClickKey(this.onCmdClick), i);
                            this.cmdBtnList[i]._visible = false;
                        }
                    }

                    // Zero base sizes force calcImage to recompute the layout for the first
                    // decoded frame.
                    this.baseWidth = 0;
                    this.baseHeight = 0;

                    this.camImage = new System.Windows.Controls.Image();
                    this.camCanvas.Children.Add(this.camImage);

                    if (this.HasMultipleCameras)
                    {
                        this.camControl = new CQuadSubControl();
                        this.display.Children.Add(this.camControl);
                        this.camControl.run(this.onLeftClick, this.onRightClick);
                        this.updateCamControl(this.selectedCamera);
                    }
                    this.mutex = new System.Threading.Mutex();

                    displayCameraImageCallback = new DisplayCameraImageDelegate(displayCam);
                    timerEventHandler = new ElapsedEventHandler(onCamTimerElapsed);
                    this.camTimer = new System.Timers.Timer();
                    // One-shot timer: loadCamPic restarts it after each download, so the next
                    // request is timed from the end of the previous one rather than from its
                    // start.
                    this.camTimer.AutoReset = false;
                    this.camTimer.Elapsed += timerEventHandler;

                    // show first cam without delay
                    this.showCamera(0);
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);

                // A failure part way through tears down whatever was already built.
                this.clear();
            }
        }
        /// <summary>
        /// Undoes show. The mutex is waited for and closed first so a running download can finish;
        /// then the timer, buttons, switcher, image and canvas are removed, each in its own try so
        /// one failure does not stop the rest. Each part built by show is null-checked, so this
        /// also works after a partial show.
        /// </summary>
        public void clear()
        {
            try
            {
                this.ClearMutex(WaitTimeout);
                this.ClearTimer();

                for (int i = 0; i < maxButtons; i++)
                {
                    try
                    {
                        if (this.cmdBtnList[i] != null)
                        {
                            this.cmdBtnList[i].clear();
                            this.cmdBtnList[i] = null;
                        }
                    }
                    catch (Exception e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                }
                
                if (this.camControl != null)
                {
                    try
                    {
                        if (this.display.Children.Contains(this.camControl))
                        {
                            this.display.Children.Remove(this.camControl);
                        }
                        this.camControl.clear();
                    }
                    catch (Exception e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                    finally
                    {
                        this.camControl = null;
                    }
                }
                this.selectedCamera = -1;

                if (this.camImage != null)
                {
                    try
                    {
                        if (this.camCanvas.Children.Contains(this.camImage))
                        {
                            this.camCanvas.Children.Remove(this.camImage);
                        }
                    }
                    catch (Exception e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                    finally
                    {
                        this.camImage = null;
                    }
                }

                if (this.camCanvas != null)
                {
                    try
                    {
                        if (this.display.Children.Contains(this.camCanvas))
                        {
                            this.display.Children.Remove(this.camCanvas);
                        }
                    }
                    catch (Exception e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                    finally
                    {
                        this.camCanvas = null;
                    }
                }

                // Removing a newly created delegate works because delegates compare equal by
                // target and method, so this detaches the handler added in show.
                this.display.MouseLeftButtonDown -= new MouseButtonEventHandler(onMouseLeftButtonDown);

                this.displayCameraImageCallback = null;
                this.timerEventHandler = null;
                this.camera = null;
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);

            }
        }


        /// <summary>
        /// Button index key runs the command at the same index of the current camera; a camera
        /// without a command there does nothing.
        /// </summary>
        private void onCmdClick(int key)
        {
            try
            {
                if (key >= 0 && key < maxButtons)
                {
                    if (this.camera.myCmdList != null && this.camera.myCmdList[key] != null)
                    {
                        this.camera.myCmdList[key].callCmd();
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        /// <summary>
        /// Toggles every created button between shown and hidden, but only when the current camera
        /// defines any commands.
        /// </summary>
        private void onMouseLeftButtonDown(object sender, MouseEventArgs args)
        {
            try
            {
                if (this.camera.myCmdList != null)
                {
                    for (int i = 0; i < maxButtons; ++i)
                    {
                        if (this.cmdBtnList[i] != null)
                        {
                            this.cmdBtnList[i]._visible = !this.cmdBtnList[i]._visible;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        /// <summary>
        /// Fits the canvas and image to the display for a frame of the given size, recomputing only
        /// when the size differs from the last frame. x_scale and y_scale become the canvas render
        /// scale, and the canvas is sized so that after scaling it exactly covers the display.
        /// </summary>
        public void calcImage(double width, double height)
        {
            if (this.baseWidth != width || this.baseHeight != height)
            {
                // 
                // scaling
                //
                // widget relativ to how many cmponent: 100% = 1/1; 50% = 1/2; 25% = 1/4; 75% = 1/1,2 

                double area_width = this.display.Width;
                double area_height = this.display.Height;
                double x_scale = 1; // control width scaling factor
                double y_scale = 1; // control height scaling factor

                // Environment scale factors resize the effective area and start the render scale
                // at their inverse; a scaleWidth of 0.5 makes a 400 wide display count as 200 and
                // starts x_scale at 2.
                if (CQuadEnvironment._item.scaleWidth > 0 && CQuadEnvironment._item.scaleHeight > 0)
                {
                    x_scale = 1 / CQuadEnvironment._item.scaleWidth;
                    y_scale = 1 / CQuadEnvironment._item.scaleHeight;

                    area_width = area_width * CQuadEnvironment._item.scaleWidth;
                    area_height = area_height * CQuadEnvironment._item.scaleHeight;
                }
                // camera image scaling
                if (CQuadEnvironment._item.scaleCamera == 1)
                {
                    // base | area picture
                    //  max | larger 
                    // min | smaller       
                    double scale_width = area_width / width;
                    double scale_heigth = area_height / height;

                    // Mode 1 fills: the larger ratio covers the whole area and crops the overflow.
                    // For a 320x180 display and a 640x480 frame the ratios are 0.5 and 0.375, so
                    // the scale is 0.5.
                    x_scale *= Math.Max(scale_width, scale_heigth);
                    y_scale *= Math.Max(scale_width, scale_heigth);
                }
                else if (CQuadEnvironment._item.scaleCamera == 2)
                {
                    // base | area picture
                    //  max | larger 
                    // min | smaller       
                    double scale_width = area_width / width;
                    double scale_heigth = area_height / height;

                    // Mode 2 fits: the smaller ratio shows the whole frame with empty borders; the
                    // same display and frame give 0.375. Any other mode leaves the image at native
                    // size, centered and clipped.
                    x_scale *= Math.Min(scale_width, scale_heigth);
                    y_scale *= Math.Min(scale_width, scale_heigth);
                }

                // widget resizing: crop width | crop height
                if (x_scale > 0 && y_scale > 0)
                {
                    // In the fill example the canvas becomes 640x360 scaled by 0.5; in the fit
                    // example it becomes about 853x480 scaled by 0.375.
                    this.camCanvas.Width = this.display.Width / x_scale;
                    this.camCanvas.Height = this.display.Height / y_scale;
                    this.camCanvas.RenderTransform = new ScaleTransform(x_scale, y_scale);
                }
                else
                {
                    this.camCanvas.Width = this.display.Width;
                    this.camCanvas.Height = this.display.Height;
                }

                // scaling the camera image
                this.camImage.SetValue(Canvas.TopProperty, (this.camCanvas.Height - height) / 2);
                // Centers the frame in the canvas; negative offsets are the cropped parts, e.g. a
                // 480 high frame in the 360 high fill canvas gets top -60, and in the fit example
                // left is about 107.
                this.camImage.SetValue(Canvas.LeftProperty, (this.camCanvas.Width - width) / 2);

                // Remembered so later frames of the same size skip the layout work.
                this.baseWidth = width;
                this.baseHeight = height;
            }
        }

        /// <summary>
        /// Steps to the previous camera unless the first one is shown.
        /// </summary>
        public void onLeftClick()
        {
            try
            {
                if (this.selectedCamera > 0)
                {
                    this.showCamera(-1);
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }
        /// <summary>
        /// Steps to the next camera unless the last one is shown; updateCamControl enables the
        /// switcher arrows by the same bounds.
        /// </summary>
        public void onRightClick()
        {
            try
            {
                if (this.selectedCamera < camList.Count - 1)
                {
                    this.showCamera(+1);
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        private void updateCamControl(int index)
        {
            this.updateCamControl(index, this.camList[index].myTitel);
        }
        /// <summary>
        /// Enables the left arrow for any index above 0 and the right one below the last index, and
        /// shows the camera's title; with three cameras, index 1 enables both.
        /// </summary>
        private void updateCamControl(int index, String title)
        {
            this.camControl._leftActive = index > 0;
            this.camControl._rightActive = index < this.camList.Count - 1;
            this.camControl._text = title;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread pool thread, so the download does not
        /// block the UI; the current selection is passed as the session of this fetch.
        /// </summary>
        private void onCamTimerElapsed(object source, ElapsedEventArgs args)
        {
            try
            {
                this.loadCamPic(this.selectedCamera);
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }


        /// <summary>
        /// Fetches one picture for sessionCamera and schedules the next. The download runs only
        /// while holding the mutex and only if the camera is still selected, and the result, or
        /// null on a web error, is posted to displayCam. The timer is then rearmed with the
        /// camera's refresh interval, also when the mutex wait timed out, so polling continues.
        /// </summary>
        private void loadCamPic(int sessionCamera)
        {
            Boolean mutexAcquired = false;

            try
            {
                if (mutexAcquired = mutex.WaitOne(this.WaitTimeout))
                {
                    try
                    {
                        // camImage is null after clear, and a changed selectedCamera means the
                        // user switched since the tick; either way nothing is fetched.
                        if (this.camImage != null && this.camera.myUri != null && sessionCamera == this.selectedCamera)
                        {
                            using (var wc = new ResponsiveWebClient(this.camera.myCredential, this.camera.Timeout))
                            {
                                byte[] data = null;
                                try
                                {
                                    data = wc.DownloadData(this.camera.myUri);
                                }
                                catch (WebException e)
                                {
                                    CLog.logError(this.GetType().FullName, String.Format("URI [{0}]", CQuadCameraItem.hideUserInfo(this.camera.myUri)), e);
                                }
                                finally
                                {
                                    // Posting from finally means a failed download still reaches
                                    // displayCam with null data, which blanks the image instead of
                                    // keeping the camera's last frame.
                                    this.camImage.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                                               this.displayCameraImageCallback, data, sessionCamera);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                }
                // A timer nulled by clear or halt is not restarted, and a stale session leaves the
                // timer to whatever changed the selection.
                if (sessionCamera == this.selectedCamera && this.camTimer != null)
                {
                    // The interval is set only when it differs, e.g. from the 1 ms start value to
                    // a refresh of 1000 ms after the first fetch.
                    if (this.camTimer.Interval != this.camera.myRefresh)
                    {
                        this.camTimer.Interval = this.camera.myRefresh;
                    }
                    this.camTimer.Start();
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
            finally
            {
                // Released only when acquired, since releasing an unowned mutex throws.
                if (mutexAcquired)
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. Frames for a camera no longer selected are
        /// discarded; otherwise the switcher title is refreshed and the bytes decoded, and null
        /// bytes or an undecodable image clear the picture.
        /// </summary>
        private void displayCam(byte[] buffer, int sessionCamera)
        {
            try
            {
                if (this.camImage != null && sessionCamera == this.selectedCamera)
                {
                    if (this.HasMultipleCameras)
                    {
                        updateCamControl(this.selectedCamera);
                    }

                    if (buffer != null)
                    {
                        using (MemoryStream memStream = new MemoryStream(buffer))
                        {
                            try
                            {
                                // OnLoad decodes the whole stream now, so the memory stream can be
                                // disposed when the using block ends.
                                BitmapFrame source = BitmapFrame.Create(memStream,
                                           BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                                // Freezing makes the bitmap read-only and usable across threads.
                                if (source.CanFreeze)
                                {
                                    source.Freeze();
                                }

                                // The layout is recalculated before the new source is set, so the
                                // frame appears at its final position.
                                this.calcImage(source.Width, source.Height);

                                this.camImage.Source = source;
                            }
                            catch (NotSupportedException e)
                            {
                                CLog.logError(this.GetType().FullName, e);
                                this.camImage.Source = null;
                            }
                        }
                    }
                    else
                    {
                        this.camImage.Source = null;
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

        /// <summary>
        /// Moves the selection by offset (0 to reload, -1 or +1 from the switcher) under the mutex,
        /// so no download runs meanwhile. It adopts the new camera's lock timeout, hides the image
        /// and buttons, relabels buttons from the new camera's commands and starts the timer at 1
        /// ms so the first fetch follows almost at once. Callers keep the resulting index inside
        /// camList.
        /// </summary>
        public void showCamera(int offset)
        {
            Boolean mutexAcquired = false;
            try
            {
                // If the mutex is not obtained within WaitTimeout, the switch is skipped and the
                // selection stays as it was.
                if (mutexAcquired = mutex.WaitOne(this.WaitTimeout))
                {
                    // calc current cam
                    this.selectedCamera = this.selectedCamera + offset;

                    this.camera = this.camList[this.selectedCamera];
                    // The new camera's timeout plus 100 ms bounds later lock waits.
                    this.WaitTimeout = this.camera.Timeout;

                   
                    // stop timer for next delayed request start
                    this.camTimer.Stop();

                    // do NOT show the image at startup
                    this.camImage.Visibility = Visibility.Hidden;

                    // A button whose slot has no command for this camera gets a null label.
                    for (int i = 0; i < maxButtons; ++i)
                    {
                        if (this.cmdBtnList[i] != null)
                        {
                            this.cmdBtnList[i]._visible = false;

                            if (this.camera.myCmdList != null && this.camera.myCmdList[i] != null)
                            {
                                this.cmdBtnList[i]._text = this.camera.myCmdList[i].Text;
                            }
                            else
                            {
                                this.cmdBtnList[i]._text = null;
                            }
                        }
                    }

                    // optimize startup solution: activate continuous (re-)load after images first display
                    this.camTimer.Interval = 1;
                    // After the first fetch, loadCamPic replaces this interval with the camera's
                    // refresh interval.
                    this.camTimer.Start();  
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);

            }
            finally
            {
                // Runs even when the switch was skipped or failed, so an existing image is not
                // left hidden.
                if (this.camImage != null)
                {
                    // show the image
                    this.camImage.Visibility = Visibility.Visible;
                }
                if (mutexAcquired)
                {
                    try
                    {
                        mutex.ReleaseMutex();
                    }
                    catch (ApplicationException e)
                    {
                        CLog.logError(this.GetType().FullName, e);
                    }
                }
            }
        }
        /// <summary>
        /// Waits up to timeout for the mutex so a download holding it can finish, then releases it
        /// if acquired and closes it either way; null afterwards marks it gone for later calls.
        /// </summary>
        private void ClearMutex(int timeout)
        {
            if (this.mutex != null)
            {
                Boolean mutexAcquired = this.mutex.WaitOne(timeout);
                try
                {
                    if (mutexAcquired)
                    {
                        this.mutex.ReleaseMutex();
                    }
                }
                catch (ApplicationException e)
                {
                    CLog.logError(this.GetType().FullName, e);
                }
                finally
                {
                    this.mutex.Close();
                    this.mutex = null;
                }
            }
        }

        /// <summary>
        /// Stops the timer and detaches its handler before disposing it; the field is nulled even
        /// on error, and loadCamPic checks for null before rearming.
        /// </summary>
        private void ClearTimer()
        {
            if (this.camTimer != null)
            {
                try
                {
                    this.camTimer.Stop();
                    this.camTimer.Elapsed -= timerEventHandler;

                    this.camTimer.Close();
                    this.camTimer.Dispose();
                }
                catch (Exception e)
                {
                    CLog.logError(this.GetType().FullName, e);

                }
                finally
                {
                    this.camTimer = null;
                }
            }
       }


    }

    /// <summary>
    /// WebClient with a per-request timeout that turns a response whose Content-Type does not start
    /// with image into a WebException; a response with no Content-Type passes through.
    /// </summary>
    internal class ResponsiveWebClient : WebClient
    {
        private int timeout;

        /// <summary>
        /// Credentials are set only when given, so cameras without user info in their URL send
        /// none.
        /// </summary>
        internal ResponsiveWebClient(ICredentials credentials, int timeout)
        {
            if (credentials != null)
                this.Credentials = credentials;

            this.timeout = timeout;
        }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            // The timeout comes from the camera's computed Timeout, in milliseconds.
            wr.Timeout = this.timeout; // milliseconds
            return wr;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            // A reply such as text/html becomes a WebException carrying the response; its message
            // shows both URIs with user info removed.
            if (response.ContentType != null && !response.ContentType.StartsWith("image"))
            {
                {
                    throw new System.Net.WebException(String.Format("URI [{1}],{0}ReponseURI [{2}]{0}Invalid Content-Type: [{3}], Content-Length: [{4}]", 
                        Environment.NewLine,
                        CQuadCameraItem.hideUserInfo(request.RequestUri), 
                        CQuadCameraItem.hideUserInfo(response.ResponseUri), 
                        response.ContentType, 
                        response.ContentLength),
                        null,
                        System.Net.WebExceptionStatus.UnknownError,
                        response);
                }
            }
            return response;
        }

    }

}
