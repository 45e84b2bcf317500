/*
 * Hosts an ActiveX PDF reader for viewing and checking seals inside the parent control, and opens
 * test.pdf from the application folder. LoadSignature creates the reader, docks it to fill the
 * parent, adds it to ParentControl and then sets up the toolbars. ParentControl must be assigned
 * before LoadSignature runs; CloseFile does nothing.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorvoBex;
using System.ServiceProcess;
using System.Management;
namespace DetectionTool.Signature
{
    [ComVisible(true)]
    public class 湖北互认CA : ISignature
    {

        #region ISignature 成员

        private Control _parentControl;

        public void LoadSignature()
        {
            AxiWebPDF.AxPDFReader pdfReaderControl = new AxiWebPDF.AxPDFReader();//互认（湖北）印章验签控件
            pdfReaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
            pdfReaderControl.Enabled = true;
            pdfReaderControl.Location = new System.Drawing.Point(0, 0);
            pdfReaderControl.Name = "axPDFReader1";
            // The reader is added to the parent before its ActiveX properties are set. An AxHost
            // wrapper creates the underlying control only once it is hosted, and the toolbar
            // setters below need that control.
            this.ParentControl.Controls.Add(pdfReaderControl);

            pdfReaderControl.ShowMenus = 0;       //隐藏批注隐藏菜单栏
            pdfReaderControl.ShowPostil = 0;			//隐藏批注工具栏
            pdfReaderControl.ShowSigns = 1;				//显示印章工具栏
            pdfReaderControl.ShowTools = 1;				//显示控件工具栏
            pdfReaderControl.ShowMarks = 0;				//隐藏勾划工具栏
            //禁用工具栏中的打印按钮
            pdfReaderControl.EnableTools("打印文档", 2);

            // A local file path is passed to WebOpenUrlFile.
            pdfReaderControl.WebOpenUrlFile(Application.StartupPath + "\\test.pdf");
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

        /// <summary>
        /// Does nothing; the reader and its document stay in ParentControl.
        /// </summary>
        public void CloseFile()
        {
        }

        #endregion
    }
}
