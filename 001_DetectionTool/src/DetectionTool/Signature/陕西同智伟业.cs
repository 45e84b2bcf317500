/*
 * Places an ActiveX PDF viewer, docked to fill, in the parent control and opens test.pdf from the
 * application folder, passing an empty string as the second argument. ParentControl must be set
 * before LoadSignature runs.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorvoBex;
using System.ServiceProcess;
using System.Management;
namespace DetectionTool.Signature
{
	[ComVisible(true)]
	public class 陕西同智伟业:ISignature
	{
		#region ISignature 成员
		private Control _parentControl;
		public void LoadSignature()
		{
			AxTZPDFViewerLib.AxTZPDFViewer pdfReaderControl;
			pdfReaderControl = new AxTZPDFViewerLib.AxTZPDFViewer();
			pdfReaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
			pdfReaderControl.Enabled = true;
			pdfReaderControl.Location = new System.Drawing.Point(0, 0);
			pdfReaderControl.Name = "axTZPDFViewer1";
			// Hosted before OpenFile is called, because the AxHost wrapper creates the viewer only
			// once it sits in the parent.
			this.ParentControl.Controls.Add(pdfReaderControl);
			pdfReaderControl.OpenFile(Application.StartupPath + "\\test.pdf", "");

		}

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

		public void CloseFile()
		{
		}
		#endregion
	}
}
