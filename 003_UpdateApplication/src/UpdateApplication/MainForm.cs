using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using AlvorioSoftUpdateServer.Bizlogic;

namespace TelneRa
{
    /// <summary>
    /// Lists the packages newer than CurrentVersion and applies them in version order: download in
    /// chunks, MD5 check, close the main program (MainHandle, a process id), unzip into the application
    /// folder (the folder of the config file), write the new Version. In automation mode it starts by itself.
    /// </summary>
    public class MainForm : Form
    {
        private Label lblInfo;
        private ListBox lstPackage;
        private ProgressBar pbDownload;
        private Button btnUpdate;

        private ZXGXInterface service;
        private List<XmlElement> packages = new List<XmlElement>();

        public MainForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.lstPackage = new ListBox();
            this.pbDownload = new ProgressBar();
            this.btnUpdate = new Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(360, 20);
            // 
            // lstPackage
            // 
            this.lstPackage.Location = new System.Drawing.Point(12, 32);
            this.lstPackage.Name = "lstPackage";
            this.lstPackage.Size = new System.Drawing.Size(360, 124);
            // 
            // pbDownload
            // 
            this.pbDownload.Location = new System.Drawing.Point(12, 166);
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Size = new System.Drawing.Size(360, 20);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Enabled = false;
            this.btnUpdate.Location = new System.Drawing.Point(297, 196);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 25);
            this.btnUpdate.Text = "开始更新";
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(384, 231);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lstPackage);
            this.Controls.Add(this.pbDownload);
            this.Controls.Add(this.btnUpdate);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "程序更新";
            this.Shown += new EventHandler(this.MainForm_Shown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates service and fills packages; without this call packages stays empty and DoUpdate
        /// applies nothing. Service and XML errors propagate to the caller.
        /// </summary>
        public bool CheckHasUpdate()
        {
            UpConfig config = UpConfig.Instance;
            UpArea area = config.GetMainArea();
            service = new ZXGXInterface(area.Url);
            EncrySoapHeader header = new EncrySoapHeader();
            header.SoftName = config.SoftName;
            header.ValidateCode = config.ValidateCode;
            header.PublicCert = config.PublicCert;
            service.EncrySoapHeaderValue = header;

            XmlDocument list = new XmlDocument();
            list.LoadXml(service.GetPackageList(config.CurrentVersion, area.XiaQu, config.Type));
            packages.Clear();
            lstPackage.Items.Clear();
            foreach (XmlElement package in list.DocumentElement.SelectNodes("Package"))
            {
                packages.Add(package);
            }
            // Compares as Version, not as text, so 1.10 comes after 1.9; a missing or malformed
            // Version attribute throws here.
            packages.Sort((a, b) => new Version(a.GetAttribute("Version")).CompareTo(new Version(b.GetAttribute("Version"))));
            foreach (XmlElement package in packages)
            {
                lstPackage.Items.Add("版本 " + package.GetAttribute("Version") + " (" + package.GetAttribute("Size") + " 字节)");
            }
            lblInfo.Text = packages.Count > 0 ? "发现 " + packages.Count + " 个更新包" : "当前已是最新版本 " + config.CurrentVersion;
            btnUpdate.Enabled = packages.Count > 0;
            return packages.Count > 0;
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Only automation mode with pending packages starts unattended; otherwise the user
            // presses the button.
            if (UpConfig.Instance.UpStyle == "automation" && packages.Count > 0)
                DoUpdate();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            DoUpdate();
        }

        private void DoUpdate()
        {
            // Disabled first because DoEvents during the download would otherwise let a second
            // click start a second run.
            btnUpdate.Enabled = false;
            try
            {
                foreach (XmlElement package in packages)
                {
                    string version = package.GetAttribute("Version");
                    lblInfo.Text = "正在下载版本 " + version;
                    Log2.InsertLog("下载更新包 " + version);
                    byte[] data = DownLoad(package);
                    string md5 = BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "");
                    // The computed hex is upper case; the attribute is compared ignoring case.
                    if (!string.Equals(md5, package.GetAttribute("MD5"), StringComparison.OrdinalIgnoreCase))
                        throw new Exception("更新包 " + version + " MD5校验失败");
                    // Runs only after the package has passed its MD5 check, so a bad download
                    // leaves the main program running.
                    CloseMainProgram();
                    Log2.InsertLog("解压更新包 " + version);
                    Unzip(data);
                    UpConfig.Instance.CurrentVersion = version;
                    // Saved after every package, so after a failure midway the next GetPackageList
                    // starts from the last applied version.
                    UpConfig.Instance.SaveValue("Version", version);
                    Log2.InsertLog("已更新到版本 " + version);
                }
            }
            catch (Exception ex)
            {
                Log2.InsertLog("更新失败: " + ex.Message);
                MessageBox.Show("更新失败!\r\n" + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The form closes on success and on failure alike.
            this.Close();
        }

        private byte[] DownLoad(XmlElement package)
        {
            int batchSize = UpConfig.Instance.BatchSize;
            MemoryStream data = new MemoryStream();
            pbDownload.Value = 0;
            // int.Parse throws if the Size attribute is missing or not numeric.
            pbDownload.Maximum = int.Parse(package.GetAttribute("Size"));
            for (int index = 0; ; index++)
            {
                // index counts chunks of batchSize bytes: with 65536 and 150000 bytes the chunks
                // are 65536, 65536 and 18928.
                byte[] chunk = service.DownLoadPackage(batchSize, index, package.GetAttribute("RowGuid"));
                // An empty chunk ends the loop when Size is an exact multiple: with 131072 bytes
                // the third call returns nothing.
                if (chunk == null || chunk.Length == 0)
                    break;
                data.Write(chunk, 0, chunk.Length);
                // Clamped because Value above Maximum throws.
                pbDownload.Value = (int)Math.Min(data.Length, pbDownload.Maximum);
                // Keeps the window painting during the download; it also handles clicks, hence the
                // disabled button.
                Application.DoEvents();
                if (chunk.Length < batchSize)
                    break;
            }
            return data.ToArray();
        }

        /// <summary>
        /// Closes the main program, whose process id MainHandle holds, before its files are replaced.
        /// </summary>
        private void CloseMainProgram()
        {
            int id;
            // An empty or non-numeric MainHandle skips closing altogether.
            if (!int.TryParse(UpConfig.Instance.MainHandle, out id))
                return;
            try
            {
                Process process = Process.GetProcessById(id);
                Log2.InsertLog("关闭主程序 " + process.ProcessName + " (" + id + ")");
                // Asks the main window to close first; kills the process if it has no main window
                // or is still running after 10 seconds.
                if (!process.CloseMainWindow() || !process.WaitForExit(10000))
                    process.Kill();
                // Waits until the process has exited so its files are released before they are
                // overwritten.
                process.WaitForExit();
            }
            catch (ArgumentException)
            {
                // The main program is not running (any more).
            }
        }

        private void Unzip(byte[] data)
        {
            // Files go into the folder of the config file, not the folder of this exe.
            string folder = Path.GetDirectoryName(Path.GetFullPath(UpConfig.Instance.ConfigPath));
            using (ZipArchive archive = new ZipArchive(new MemoryStream(data)))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(folder, entry.FullName);
                    // Created for every entry, so folder-only entries and nested paths exist
                    // before extraction.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Directory entries have an empty Name and need only the directory; files
                    // overwrite existing ones.
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(path, true);
                }
            }
        }
    }
}
