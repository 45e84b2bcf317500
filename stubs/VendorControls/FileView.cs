// Shared by the stand-ins of the PDF viewers (AxiWebPDF.AxPDFReader,
// AxTZPDFViewerLib.AxTZPDFViewer, EStamper.UI.MainForm): they render a file by showing its name.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VendorControls
{
    internal static class FileView
    {
        /// <summary>
        /// Opens the file (a Windows-style path is taken as well) and shows its name in the
        /// viewer; throws FileNotFoundException when there is no such file.
        /// </summary>
        public static void Show(Control viewer, string path)
        {
            string file = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Cannot open " + path, path);
            }
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = Path.GetFileName(file);
            viewer.Text = label.Text;
            viewer.Controls.Clear();
            viewer.Controls.Add(label);
        }
    }
}
