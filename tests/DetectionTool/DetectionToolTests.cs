using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BelbeLix;
using DetectionTool.Bizlogic;
using DetectionTool.Controls;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Detection
{
    public class DetectionToolTests
    {
        // The result column of the main form's rows of one section, by item.
        static Dictionary<string, string> Rows(ListView list, string section)
        {
            Dictionary<string, string> rows = new Dictionary<string, string>();
            foreach (ListViewItem item in list.Items)
            {
                // Rows of other sections are skipped. A later row with the same item replaces an
                // earlier one, so Count counts distinct items.
                if (item.Text == section)
                {
                    rows[item.SubItems[1].Text] = item.SubItems[2].Text;
                }
            }
            return rows;
        }

        [Fact]
        public void MainForm_lists_the_results_of_its_sections()
        {
            Sta.Run(() =>
            {
                using (DetectionTool.MainForm form = new DetectionTool.MainForm())
                {
                    form.Show();
                    ListView list = (ListView)form.Controls.Find("lvResult", true)[0];
                    foreach (string button in new string[] { "btnEnvironment", "btnCertificates", "btnControl", "btnSignature" })
                    {
                        ((Button)form.Controls.Find(button, true)[0]).PerformClick();
                    }

                    Dictionary<string, string> environment = Rows(list, "环境检测");
                    Assert.Equal(14, environment.Count);
                    Assert.Equal("", environment["Office版本"]);
                    // WMI is not there under Mono: the check's message is its result.
                    Assert.Equal(new NotImplementedException().Message, environment["操作系统位数"]);

                    Dictionary<string, string> certificates = Rows(list, "证书检测");
                    Assert.Equal("正常", certificates["签章控件是否可用"]);
                    Assert.Equal("正常", certificates["是否有解密的安全参数"]);
                    Assert.Equal("正常", certificates["是否能进行验证"]);

                    Assert.Equal("20480001", Rows(list, "签章控件检测")["设备序列号"]);
                    Assert.Equal("没有此签章查看控件", Rows(list, "签章查看")["DetectionTool.Signature.翔晟"]);
                }
            });
        }

        [Fact]
        public void DetectNet_reads_the_Install_value_of_the_NDP_key()
        {
            // The key is removed in the finally block, so a failing assertion still leaves the
            // machine without it. The last check then shows that a missing NDP key counts as not
            // installed.
            const string path = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v1.1";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                {
                    key.SetValue("Install", 1, RegistryValueKind.DWord);
                }
                Assert.True(DetectNet.isInstalledV1_1());
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                {
                    key.SetValue("Install", 0, RegistryValueKind.DWord);
                }
                Assert.False(DetectNet.isInstalledV1_1());
            }
            finally
            {
                // false: a key that is already gone does not throw, so cleanup never hides the
                // test's own failure.
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
            Assert.False(DetectNet.isInstalledV1_1());
        }

        [Fact]
        public void CheckReg_reports_a_locked_registry()
        {
            const string path = "Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\system";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                {
                    key.SetValue("DisableRegistryTools", 1, RegistryValueKind.DWord);
                }
                Assert.True(CheckReg.Instance.regIslocked());
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                {
                    key.SetValue("DisableRegistryTools", 0, RegistryValueKind.DWord);
                }
                Assert.False(CheckReg.Instance.regIslocked());
            }
            finally
            {
                // Only the value is removed, not the key: Policies\system may hold other values
                // that the test must not take away.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, true))
                {
                    key.DeleteValue("DisableRegistryTools", false);
                }
            }
        }

        [Fact]
        public void EPointCA_encrypts_decrypts_signs_and_verifies_on_the_test_key()
        {
            Sta.Run(() =>
            {
                Assert.Equal(1, EPointCA.CAInit((int)NorvoBex.CACategory.SDLYCA));
                Assert.Equal(1, EPointCA.EpCertInit(0, "", ""));

                string data = "MTIzNDU2Nzg5MA==";
                string envelope = EPointCA.GetEncryptSK(data, "");
                Assert.NotEqual("", envelope);
                // The envelope opens back to exactly the text it was made from.
                Assert.Equal(data, EPointCA.GetDecryptSK(envelope));

                string signature = EPointCA.EpSignData("MQ==", 0);
                Assert.NotEqual("", signature);
                // The same signature gives "1" for the data it was made over and "0" for other
                // data. Results come back as text, not numbers.
                Assert.Equal("1", EPointCA.EpDataVerify("MQ==", EPointCA.GetCertConext(), signature, 0, "", 0, 0));
                Assert.Equal("0", EPointCA.EpDataVerify("Mg==", EPointCA.GetCertConext(), signature, 0, "", 0, 0));
                Assert.NotEqual("", EPointCA.GetCertValidDate());
            });
        }

        [Fact]
        public void EPointCA_fails_without_a_CA_of_that_type()
        {
            Sta.Run(() =>
            {
                // Category 0 has no CA, so every call answers 0 or "0" instead of throwing.
                Assert.Equal(0, EPointCA.CAInit(0));
                Assert.Equal(0, EPointCA.EpCertInit(0, "", ""));
                Assert.Equal("0", EPointCA.EpDataVerify("MQ==", "", "", 0, "", 0, 0));
            });
        }

        [Fact]
        public void CheckControl_chosen_by_SignatureName_reads_the_device_serial()
        {
            Sta.Run(() =>
            {
                CheckControl control = CheckControl.Instance;
                Assert.IsType<翔晟>(control);
                // 20480001: the device serial of the stand-ins' test key.
                Assert.Equal("20480001", control.GetDeviceNum());
            });
        }

        [Fact]
        public void CLSID_reads_the_class_id_and_version_from_HKCR()
        {
            // Fresh GUIDs keep these registrations from meeting any real class. "B" is the braced
            // form used under HKCR\CLSID.
            Guid withFile = Guid.NewGuid();
            Guid withVersion = Guid.NewGuid();
            string file = typeof(CLSID).Assembly.Location;
            try
            {
                Registry.ClassesRoot.CreateSubKey("DetectionToolTest.File.1\\CLSID").SetValue("", withFile.ToString("B"));
                // InprocServer32 points at the tool's own assembly, so GetVersion gives that
                // file's FileVersion.
                Registry.ClassesRoot.CreateSubKey("CLSID\\" + withFile.ToString("B") + "\\InprocServer32").SetValue("", file);
                Registry.ClassesRoot.CreateSubKey("DetectionToolTest.Version.1\\CLSID").SetValue("", withVersion.ToString("B"));
                // This class has no server file, only a Version subkey, and its value is what
                // GetVersion returns.
                Registry.ClassesRoot.CreateSubKey("CLSID\\" + withVersion.ToString("B") + "\\Version").SetValue("", "2.5");

                Guid clsid;
                Assert.Equal(0, CLSID.CLSIDFromProgID("DetectionToolTest.File.1", out clsid));
                Assert.Equal(withFile, clsid);
                Assert.Equal(FileVersionInfo.GetVersionInfo(file).FileVersion, CLSID.GetVersion(clsid.ToString()));

                CLSID.CLSIDFromProgID("DetectionToolTest.Version.1", out clsid);
                Assert.Equal("2.5", CLSID.GetVersion(clsid.ToString()));

                // An unknown ProgID gives a nonzero result and Guid.Empty. An unregistered class
                // id gives "" as its version.
                Assert.NotEqual(0, CLSID.CLSIDFromProgID("DetectionToolTest.Missing.1", out clsid));
                Assert.Equal(Guid.Empty, clsid);
                Assert.Equal("", CLSID.GetVersion(Guid.NewGuid().ToString()));
            }
            finally
            {
                // false: keys the try block never got to create do not throw here.
                Registry.ClassesRoot.DeleteSubKeyTree("DetectionToolTest.File.1", false);
                Registry.ClassesRoot.DeleteSubKeyTree("DetectionToolTest.Version.1", false);
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + withFile.ToString("B"), false);
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + withVersion.ToString("B"), false);
            }
        }

        [Theory]
        [InlineData("湖北互认CA", "test.pdf")]
        [InlineData("广东信鉴易", "测试pdf.pdf")]
        [InlineData("陕西同智伟业", "test.pdf")]
        public void Signature_viewer_loads_into_a_panel(string name, string pdf)
        {
            // The viewers open their PDF beside the running exe (Application.StartupPath), which in
            // a test run is the test host's folder: the tool's blank PDF is put there meanwhile.
            string file = Path.Combine(Application.StartupPath, pdf);
            // Only a file this test copied is deleted afterwards. A PDF already beside the exe is
            // left as it was.
            bool copied = !File.Exists(file);
            if (copied)
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pdf), file);
            }
            try
            {
                Sta.Run(() =>
                {
                    // The viewer type is looked up by name in the tool's assembly, the one that
                    // holds CLSID.
                    Type type = typeof(CLSID).Assembly.GetType("DetectionTool.Signature." + name);
                    NorvoBex.ISignature viewer = (NorvoBex.ISignature)Activator.CreateInstance(type);
                    using (Panel panel = new Panel())
                    {
                        viewer.ParentControl = panel;
                        viewer.LoadSignature();
                        Assert.Single(panel.Controls);
                        // Each viewer adds one control to the panel. FileView sets that control's
                        // Text to the opened file's name.
                        Assert.Equal(pdf, panel.Controls[0].Text);
                        viewer.CloseFile();
                    }
                });
            }
            finally
            {
                if (copied)
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void RegistryHelper_gets_sets_and_deletes()
        {
            // RegistryHelper's paths hold doubled backslashes, which Mono keeps in its key cache:
            // the test deletes with the same spelling, and its subkey carries no value.
            const string app = "SOFTWARE\\\\FFCell\\\\DetectionToolTest";
            try
            {
                Assert.True(RegistryHelper.SetValue("DetectionToolTest", "key", "value"));
                Assert.Equal("value", RegistryHelper.GetValue("DetectionToolTest", "key", "default"));
                // A missing value gives the default, but a missing app key gives "" instead.
                Assert.Equal("default", RegistryHelper.GetValue("DetectionToolTest", "other", "default"));
                Assert.Equal("", RegistryHelper.GetValue("DetectionToolTestMissing", "key", "default"));

                // The subkey is made directly, with the same doubled spelling, so that DeleteKey
                // finds it.
                Registry.CurrentUser.CreateSubKey(app).CreateSubKey("sub").Close();
                Assert.True(RegistryHelper.DeleteKey("DetectionToolTest", "sub"));
                Assert.Null(Registry.CurrentUser.OpenSubKey("SOFTWARE\\FFCell\\DetectionToolTest\\sub"));
                // Deleting a subkey that is already gone answers false.
                Assert.False(RegistryHelper.DeleteKey("DetectionToolTest", "sub"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(app, false);
            }
        }
    }
}
