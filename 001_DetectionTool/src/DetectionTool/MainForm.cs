using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelbeLix;
using DetectionTool.Bizlogic;
using DetectionTool.Certificates;
using DetectionTool.Controls;
using NorvoBex;

namespace DetectionTool
{
    /// <summary>
    /// 检测工具主界面: each button runs one kind of check and lists its results as rows.
    /// </summary>
    public partial class MainForm : Form
    {
        private ISignature signature = null;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one result row; a check that throws shows its message as the result.
        /// </summary>
        private void AddRow(string section, string item, Func<string> check)
        {
            string result;
            try
            {
                result = check();
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            lvResult.Items.Add(new ListViewItem(new string[] { section, item, result }));
        }

        private void ClearRows(string section)
        {
            // Walks backwards so RemoveAt does not shift rows that have not been visited yet.
            for (int i = lvResult.Items.Count - 1; i >= 0; i--)
            {
                // Item Text is the first column, which holds the section name.
                if (lvResult.Items[i].Text == section)
                {
                    lvResult.Items.RemoveAt(i);
                }
            }
        }

        private static string Passed(bool ok)
        {
            return ok ? "正常" : "异常";
        }

        private static string Installed(bool installed, string version)
        {
            return installed ? "已安装 " + version : "未安装";
        }

        private static string GetNetVersions()
        {
            string versions = "";
            versions += DetectNet.isInstalledV1_1() ? "1.1 " : "";
            versions += DetectNet.isInstalledV2_0() ? "2.0 " : "";
            versions += DetectNet.isInstalledV3_0() ? "3.0 " : "";
            versions += DetectNet.isInstalledV3_5() ? "3.5 " : "";
            versions += DetectNet.isInstalledV4_Client() ? "4 Client " : "";
            versions += DetectNet.isInstalledV4_Full() ? "4 Full " : "";
            // Each version found adds a trailing space that Trim removes; 2.0 and 3.5 give "2.0
            // 3.5".
            return versions == "" ? "未安装" : versions.Trim();
        }

        private void btnEnvironment_Click(object sender, EventArgs e)
        {
            string section = btnEnvironment.Text;
            ClearRows(section);
            // Values "0" and "10" pick a check; any other value gives a row with an empty result.
            foreach (KeyValuePair<string, string> item in CheckEp.Instance.InitCheckItemMap())
            {
                switch (item.Value)
                {
                    case "0":
                        AddRow(section, item.Key, GetNetVersions);
                        break;
                    case "10":
                        AddRow(section, item.Key, () => Installed(CheckControl.Instance.CheckSignature(), CheckControl.Instance.GetSignatureVersion()));
                        break;
                    default:
                        // No check exists for this item.
                        AddRow(section, item.Key, () => "");
                        break;
                }
            }
            // These rows are added whatever the map holds.
            AddRow(section, "操作系统", () => new GetOSystem().GetSystemName());
            AddRow(section, "操作系统位数", () => new GetOSystem().GetOSBit() + "位");
            AddRow(section, "注册表", () => CheckReg.Instance.regIslocked() ? "已锁定" : "未锁定");
        }

        private void btnCertificates_Click(object sender, EventArgs e)
        {
            string section = btnCertificates.Text;
            ClearRows(section);
            AddRow(section, "电子印章类型", () => CheckCertificates.Instance.GetCAType());
            AddRow(section, "签章控件名称", () => CheckCertificates.Instance.GetSignatureType());
            AddRow(section, "个人证书有效期", () =>
            {
                DateTime? date = CheckCertificates.Instance.GetValidateDate();
                return date.HasValue ? date.Value.ToString("yyyy-MM-dd HH:mm:ss") : "未找到证书";
            });
            bool init = false;
            // AddRow runs the check before it returns, so init is set by the time it is tested
            // below. If CheckInit throws, init stays false.
            AddRow(section, "签章控件是否可用", () => Passed(init = CheckCertificates.Instance.CheckInit()));
            if (!init)
            {
                // The other checks all use the CA that CheckInit creates.
                return;
            }
            AddRow(section, "证书控件是否可用", () => Passed(CheckCertificates.Instance.CheckCertInit()));
            AddRow(section, "是否存在加密的安全参数", () => Passed(CheckCertificates.Instance.CheckEncrypt()));
            AddRow(section, "是否有解密的安全参数", () => Passed(CheckCertificates.Instance.CheckDecrypt()));
            AddRow(section, "是否给数据进行签名", () => Passed(CheckCertificates.Instance.CheckSignData()));
            AddRow(section, "是否能进行验证", () => Passed(CheckCertificates.Instance.CheckVerifyData()));
            AddRow(section, "证书有效时间", () => CheckCertificates.Instance.GetCertTime());
        }

        private void btnControl_Click(object sender, EventArgs e)
        {
            string section = btnControl.Text;
            ClearRows(section);
            AddRow(section, "签章控件", () => Installed(CheckControl.Instance.CheckSignature(), CheckControl.Instance.GetSignatureVersion()));
            AddRow(section, "解密控件", () => Installed(CheckControl.Instance.CheckDecryptObj(), CheckControl.Instance.GetDecryptObjVersion()));
            AddRow(section, "密钥控件", () => Installed(CheckControl.Instance.CheckKeyObj(), CheckControl.Instance.GetKeyObjVersion()));
            AddRow(section, "设备序列号", () => CheckControl.Instance.GetDeviceNum());
            // A missing PersonalCA setting makes GetConfig return null, so this line needs that
            // key whenever IsShowRoot is true.
            if (CheckControl.Instance.IsShowRoot())
            {
                // PersonalCA names the issuers whose root certificates the personal certificate needs.
                foreach (string name in new Ini().GetConfig("PersonalCA").Split(','))
                {
                    // The check runs inside AddRow during this iteration, so each row uses its own
                    // name.
                    AddRow(section, "根证书 " + name, () => CheckControl.Instance.CheckRoot(name) ? "存在" : "不存在");
                }
            }
        }

        private void btnSignature_Click(object sender, EventArgs e)
        {
            string section = btnSignature.Text;
            ClearRows(section);
            // Closes the file of the previous viewer and empties the panel before a new one is
            // loaded.
            CloseSignature();
            string className = "DetectionTool.Signature." + new Ini().GetConfig("SignatureName");
            AddRow(section, className, () =>
            {
                // The type is searched only in this assembly, by the full name built from
                // SignatureName.
                Type type = typeof(MainForm).Assembly.GetType(className);
                if (type == null)
                {
                    return "没有此签章查看控件";
                }
                // This needs a public parameterless constructor. An InvalidCastException or a
                // constructor error ends up as the row's result.
                signature = (ISignature)Activator.CreateInstance(type);
                signature.ParentControl = panelSignature;
                signature.LoadSignature();
                return "已加载";
            });
        }

        private void btnDelCertificates_Click(object sender, EventArgs e)
        {
            string section = btnDelCertificates.Text;
            ClearRows(section);
            AddRow(section, "清除IE证书", () =>
            {
                DealCertificates.delCertificates();
                return "已清除";
            });
        }

        private void CloseSignature()
        {
            if (signature != null)
            {
                signature.CloseFile();
                signature = null;
            }
            // Runs even when no viewer exists, so leftover controls are always removed.
            panelSignature.Controls.Clear();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseSignature();
        }
    }
}
