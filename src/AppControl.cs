/*
 * Shows one app as a row with icon, name, vendor, version, rating and a Download button, and
 * downloads that app's APK on a background thread. Download_Click switches between starting
 * download() on a new thread and aborting that thread. download() reads credentials, device id and
 * output folder from a per-user Config.xml, logs the MarketSession in, asks it for the install
 * asset and streams the asset's blob URL into a file. While the copy runs, a System.Timers.Timer
 * polls the growing file to move the progress bar. UI changes from other threads go through the
 * Invoke-based setters, and fileToSave, timer1 and downloadThread are shared by the UI thread, the
 * worker and the timer callbacks.
 */
using FreeApkDownloader.Market;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;

namespace FreeApkDownloader
{
    public class AppControl : UserControl
    {
        /// <summary>
        /// Asset id sent in the GetAssetRequest; it must be set before a download starts.
        /// </summary>
        public string AppId;
        /// <summary>
        /// Worker running download(); cancelling aborts it.
        /// </summary>
        public Thread downloadThread = null;
        /// <summary>
        /// Path of the APK being written; it stays empty until download() picks a free name, and
        /// timer1_Tick and the abort handler read it to report or delete the file.
        /// </summary>
        private string fileToSave = string.Empty;
        public MarketSession session = new MarketSession();
        private System.Timers.Timer timer1;
        /// <summary>
        /// Expected size in bytes, used as the progress maximum and shown in MB as bytes /
        /// 1048576.0, e.g. 5242880 shows as "5.00".
        /// </summary>
        public int AppSize = 0;

        public PictureBox Img;
        public Button Download;
        public Label Downloading;
        public Label AppName;
        public Label Vendor;
        public Label Version;
        public ProgressBar Progress;
        public StarRatingControl Rating;
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Signatures used by the setters below to call themselves again on the UI thread through
        /// Control.Invoke.
        /// </summary>
        private delegate void SetProgressBarDelegate(int value);
        private delegate void HideProgressDelegate();
        private delegate void SetTextCallback(string text);

        public AppControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the first install asset in the session's response for AppId; the session must
        /// already be logged in with its AndroidId set, as download() does before calling this.
        /// </summary>
        public GetAssetResponse.InstallAsset AssetsRequest()
        {
            GetAssetRequest req = new GetAssetRequest
            {
                assetId = AppId
            };
            return session.Get(req).installasset[0];
        }
        private void Download_Click(object sender, EventArgs e)
        {
            try
            {
                // The button caption acts as the state flag: "Download" means idle and "Cancel"
                // means a worker is running.
                if (this.Download.Text == "Download")
                {
                    this.Download.Text = "Cancel";
                    this.Downloading.Visible = true;
                    this.Progress.Visible = true;
                    this.Downloading.Text = "Connecting...";

                    // The maximum is the byte size, so the timer can assign the raw file length as
                    // the bar value.
                    this.Progress.Maximum = AppSize;
                    // Lets the new captions paint before the worker starts.
                    Application.DoEvents();

                    // Cleared so the timer and the abort handler don't act on the previous
                    // download's file.
                    this.fileToSave = string.Empty;
                    this.downloadThread = new Thread(new ThreadStart(() => download()));
                    this.downloadThread.Start();
                }
                else
                {
                    // Cancel path: restore the idle UI, stop polling, then abort the worker; in
                    // download() the ThreadAbortException handler deletes the partial file.
                    SetDStatus("Download");
                    SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                    HideProgress();
                    if (this.timer1 != null)
                        timer1.Stop();
                    // Timer.Stop does not end an Elapsed callback that is already running, so this
                    // pause lets one finish before the abort.
                    System.Threading.Thread.Sleep(200);
                    this.downloadThread.Abort();
                }
            }
            catch (WebException wx)
            {
                // Status codes are found by searching the exception message text: 403 is shown as
                // bad credentials and 400 as a bad device id.
                if (wx.Message.Contains("403"))
                {
                    MessageBox.Show("Incorrect Primary Gmail Address/Password");
                    SetDStatus("Download");
                    SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                    HideProgress();
                    if (this.timer1 != null)
                        timer1.Stop();
                    System.Threading.Thread.Sleep(200);
                    this.downloadThread.Abort();

                }
                else if (wx.Message.Contains("400"))
                {
                    MessageBox.Show("Invalid Android Device Id");
                    SetDStatus("Download");
                    SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                    HideProgress();
                    if (this.timer1 != null)
                        timer1.Stop();
                    System.Threading.Thread.Sleep(200);
                    this.downloadThread.Abort();
                }
                else
                {
                    MessageBox.Show("Download Failed. Check Internect Connection");
                    SetDStatus("Download");
                    SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                    HideProgress();
                    if (this.timer1 != null)
                        timer1.Stop();
                    System.Threading.Thread.Sleep(200);
                    if (this.downloadThread != null)
                        this.downloadThread.Abort();
                }
            }
        }
        //-------------------------------------------------------------------------------------------//
        public void download()
        {
            try
            {
                // Config nodes u, p, a and f hold username, password, device id and output folder;
                // a missing node makes InnerText throw, which the general handler below reports.
                string ConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\FreeApkDownloader\\Config.xml";
                XmlDocument configDocument = new XmlDocument();
                configDocument.Load(ConfigFile);
                string username = configDocument.SelectSingleNode("config/u").InnerText;
                string password = configDocument.SelectSingleNode("config/p").InnerText;
                string deviceid = configDocument.SelectSingleNode("config/a").InnerText;
                Application.DoEvents();
                // Login comes before the device id is set and before AssetsRequest, which uses
                // this session.
                session.Login(username, password);
                session.Context.AndroidId = deviceid;

                SetlblStatus("Downloading...");

                var asset= AssetsRequest();
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(asset.blobUrl));
                req.Method = "GET";
                // The request carries a Market client user agent and the asset's download cookie,
                // scoped to android.clients.google.com.
                req.UserAgent = "Android-Market/2 (sapphire PLAT-RC33); gzip";
                string cookieName = asset.downloadAuthCookieName;
                string cookieValue = asset.downloadAuthCookieValue;
                req.CookieContainer = new CookieContainer();
                req.CookieContainer.Add(new Cookie(cookieName, cookieValue) { Domain = "android.clients.google.com" });

                string path = configDocument.SelectSingleNode("config/f").InnerText;
                // The folder is joined without a separator, so f needs a trailing backslash; if
                // "Name.apk" exists the loop tries "Name(1).apk", "Name(2).apk" and so on until a
                // name is free.
                string apkpath = path + AppName.Text;
                string apkFile = path + AppName.Text + ".apk";
                bool Loop = true;
                int i = 1;
                while (Loop)
                {
                    if (File.Exists(apkFile))
                        apkFile = apkpath + "(" + i++ + ").apk";
                    else
                        Loop = false;
                }
                this.fileToSave = apkFile;

                // Ticks every 500 ms on a pool thread while CopyTo blocks this one.
                this.timer1 = new System.Timers.Timer(500);
                this.timer1.Elapsed += new ElapsedEventHandler(this.timer1_Tick);
                this.timer1.Start();
                using (WebResponse response = req.GetResponse())
                using (Stream responseStream = response.GetResponseStream())
                using (FileStream fs = new FileStream(this.fileToSave, FileMode.Create))
                    responseStream.CopyTo(fs);
                if (this.timer1 != null)
                    timer1.Stop();
                System.Threading.Thread.Sleep(200);
                // Sets the bar to full, since the last tick may have run before the copy ended.
                SetProgressValue(AppSize);
                SetDStatus("Download");
                SetlblStatus("Downloaded");
                HideProgress();

            }
            catch (ThreadAbortException)
            {
                // Reached when the UI cancels; removes the partial file and resets the row. The
                // runtime raises the abort again at the end of this block, so the code after the
                // try does not run on cancel.
                if (this.timer1 != null)
                    timer1.Stop();
                System.Threading.Thread.Sleep(200);
                if (File.Exists(this.fileToSave))
                    File.Delete(this.fileToSave);
                SetDStatus("Download");
                SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                HideProgress();
            }
            catch (WebException wx) when (wx.Message.Contains("403"))
            {
                MessageBox.Show("Incorrect Primary Gmail Address/Password/DeviceID");
                SetDStatus("Download");
                SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                HideProgress();
                if (this.timer1 != null)
                    timer1.Stop();
                System.Threading.Thread.Sleep(200);
                // Ends this worker after the error is shown.
                this.downloadThread.Abort();
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing config file or node, is shown together with
                // the app name.
                if (this.timer1 != null)
                    timer1.Stop();
                System.Threading.Thread.Sleep(200);
                MessageBox.Show("Problem Occured in downloading " + AppName.Text + " : " + ex.Message);
                SetDStatus("Download");
                SetlblStatus("Size :" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
                HideProgress();
            }
            // After a finished or handled download the worker aborts itself, which raises
            // ThreadAbortException on this thread and ends it.
            if (this.timer1 != null)
                timer1.Stop();
            this.downloadThread.Abort();                
        }

        
        /// <summary>
        /// Uses the file's current length for the bar and the "done/total MB" label; the int cast
        /// limits progress to int.MaxValue bytes.
        /// </summary>
        private void timer1_Tick(object sender, ElapsedEventArgs e)
        {
            if (File.Exists(this.fileToSave))
            {
                FileInfo fileInfo = new FileInfo(this.fileToSave);
                this.SetProgressValue((int)fileInfo.Length);
                this.SetlblStatus("\t" + (fileInfo.Length / 1048576.0).ToString("0.00") + "/" + (this.AppSize / 1048576.0).ToString("0.00") + " MB");
            }
        }
        /// <summary>
        /// If called off the UI thread, the method calls itself again through Invoke, which blocks
        /// until the UI thread has run it; HideProgress and SetDStatus follow the same pattern.
        /// </summary>
        private void SetProgressValue(int value)
        {
            if (this.Progress.InvokeRequired)
            {
                SetProgressBarDelegate method = new SetProgressBarDelegate(SetProgressValue);
                this.Invoke(method, new object[] { value });
            }
            else
            {
                this.Progress.Value = value;
            }
        }
        private void HideProgress()
        {
            if (this.Progress.InvokeRequired)
            {
                HideProgressDelegate method = new HideProgressDelegate(HideProgress);
                this.Invoke(method, new object[] { });
            }
            else
            {
                this.Progress.Visible = false;
            }
        }
        private void SetlblStatus(string text)
        {
            if (this.Downloading.InvokeRequired)
            {
                SetTextCallback method = new SetTextCallback(SetlblStatus);
                // Only this setter swallows Invoke failures, e.g. when the control's handle is
                // gone.
                try
                {
                    this.Invoke(method, new object[] { text });
                }
                catch
                { }
            }
            else
            {
                this.Downloading.Text = text;
            }
        }
        private void SetDStatus(string text)
        {
            if (this.Download.InvokeRequired)
            {
                SetTextCallback method = new SetTextCallback(SetDStatus);
                this.Invoke(method, new object[] { text });
            }
            else
            {
                this.Download.Text = text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the 300x77 row, starts Progress hidden and wires the button's Click to
        /// Download_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.AppName = new Label();
            this.Vendor = new Label();
            this.Version = new Label();
            this.Img = new PictureBox();
            this.Download = new Button();
            this.Progress = new ProgressBar();
            this.Downloading = new Label();
            this.Rating = new StarRatingControl();
            ((System.ComponentModel.ISupportInitialize)(this.Img)).BeginInit();
            this.SuspendLayout();
            // 
            // AppName
            // 
            this.AppName.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.AppName.ForeColor = Color.Navy;
            this.AppName.Location = new Point(56, 6);
            this.AppName.Name = "AppName";
            this.AppName.Size = new Size(143, 23);
            this.AppName.TabIndex = 1;
            this.AppName.Text = "App Name";
            this.AppName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // Vendor
            // 
            this.Vendor.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Vendor.ForeColor = Color.FromArgb(64, 0, 0);
            this.Vendor.Location = new Point(57, 25);
            this.Vendor.Name = "Vendor";
            this.Vendor.Size = new Size(126, 18);
            this.Vendor.TabIndex = 2;
            this.Vendor.Text = "Vendor";
            this.Vendor.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // Version
            // 
            this.Version.FlatStyle = FlatStyle.Flat;
            this.Version.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Version.ForeColor = Color.FromArgb(0, 64, 0);
            this.Version.Location = new Point(216, 6);
            this.Version.Name = "Version";
            this.Version.Size = new Size(81, 18);
            this.Version.TabIndex = 3;
            this.Version.Text = "Version";
            this.Version.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Img
            // 
            this.Img.Image = FreeApkDownloader.Properties.Resources.android;
            this.Img.Location = new Point(7, 12);
            this.Img.Name = "Img";
            this.Img.Size = new Size(48, 48);
            this.Img.TabIndex = 0;
            this.Img.TabStop = false;
            // 
            // Download
            // 
            this.Download.Location = new Point(214, 49);
            this.Download.Name = "Download";
            this.Download.Size = new Size(75, 23);
            this.Download.TabIndex = 5;
            this.Download.Text = "Download";
            this.Download.UseVisualStyleBackColor = true;
            this.Download.Click += new EventHandler(this.Download_Click);
            // 
            // Progress
            // 
            this.Progress.Location = new Point(65, 66);
            this.Progress.Name = "Progress";
            this.Progress.Size = new Size(125, 2);
            this.Progress.TabIndex = 6;
            this.Progress.Visible = false;
            // 
            // Downloading
            // 
            this.Downloading.FlatStyle = FlatStyle.Flat;
            this.Downloading.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Downloading.ForeColor = Color.FromArgb(0, 64, 0);
            this.Downloading.Location = new Point(57, 42);
            this.Downloading.Name = "Downloading";
            this.Downloading.Size = new Size(155, 18);
            this.Downloading.TabIndex = 7;
            this.Downloading.Text = "Size";
            this.Downloading.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // Rating
            // 
            this.Rating.BottomMargin = 2;
            this.Rating.ForeColor = Color.Yellow;
            this.Rating.HoverColor = Color.Yellow;
            this.Rating.LeftMargin = 2;
            this.Rating.Location = new Point(208, 27);
            this.Rating.Name = "Rating";
            this.Rating.OutlineColor = Color.Maroon;
            this.Rating.OutlineThickness = 1;
            this.Rating.RightMargin = 2;
            this.Rating.SelectedColor = Color.DarkBlue;
            this.Rating.Size = new Size(90, 13);
            this.Rating.StarCount = 5;
            this.Rating.StarSpacing = 8;
            this.Rating.TabIndex = 8;
            this.Rating.TopMargin = 2;
            // 
            // AppControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Azure;
            this.Controls.Add(this.Rating);
            this.Controls.Add(this.Downloading);
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.Download);
            this.Controls.Add(this.Version);
            this.Controls.Add(this.Vendor);
            this.Controls.Add(this.AppName);
            this.Controls.Add(this.Img);
            this.Name = "AppControl";
            this.Size = new Size(300, 77);
            ((System.ComponentModel.ISupportInitialize)(this.Img)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
