// Stands in for the iWebPDF reader control (ProgID iWebPDF.PDFReader) and its wrapper
// AxiWebPDF.AxPDFReader, DetectionTool's viewer for 湖北互认CA: shows which file it opened.
using System.ComponentModel;
using System.Windows.Forms;
using VendorControls;

namespace AxiWebPDF
{
    public class AxPDFReader : Control, ISupportInitialize
    {
        public int ShowMenus { get; set; }

        public int ShowPostil { get; set; }

        public int ShowSigns { get; set; }

        public int ShowTools { get; set; }

        public int ShowMarks { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// The stand-in has no toolbars, so there is no tool to enable or disable.
        /// </summary>
        public void EnableTools(string name, int state)
        {
        }

        public void WebOpenUrlFile(string path)
        {
            FileView.Show(this, path);
        }
    }
}
