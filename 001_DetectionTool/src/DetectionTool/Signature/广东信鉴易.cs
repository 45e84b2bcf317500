/*
 * Embeds an EStamper stamping form in the host control and opens a fixed PDF from the application
 * folder in it. ParentControl must be set before LoadSignature is called, because the form takes
 * its size from the parent and is added to the parent's Controls.
 */
using EStamper.UI.Dialog;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorvoBex;
using System.ServiceProcess;
using System.Management;
using System.Drawing;

namespace DetectionTool.Signature
{
	[ComVisible(true)]
	public class 广东信鉴易:ISignature
	{
        #region ISignature 成员
        private EStamper.UI.MainForm _StampForm;
        private Control _parentControl;

        public Control ParentControl
        {
            get
            {
                return _parentControl;
            }
            set
            {
                _parentControl = value;
            }
        }

        public void LoadSignature()
        {
                _StampForm = new EStamper.UI.MainForm();
                // Button index 7 is hidden before the form is sized and shown.
                _StampForm.Ep_SetButttonVisible(7, false);
                string buttonImgs = AppPreferences.Instance.UserButton;
                // The size is copied once and the form is not docked, so later resizing of the
                // parent does not resize the form.
                this._StampForm.Size = new System.Drawing.Size(ParentControl.Size.Width, ParentControl.Size.Height);
                //打开相应的pdf文档
                _StampForm.OpenFile(Application.StartupPath + "\\测试pdf.pdf");
            ParentControl.Controls.Add(_StampForm);
        }
        /// <summary>
        /// Does nothing, so the form and its open document stay in ParentControl.
        /// </summary>
        public void CloseFile()
        {
        }
        #endregion





    }
}
