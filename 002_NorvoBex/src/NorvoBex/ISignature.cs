namespace NorvoBex
{
    /// <summary>
    /// A signature tool hosted in a control of the detection tool.
    /// </summary>
    public interface ISignature
    {
        System.Windows.Forms.Control ParentControl { get; set; }
        void LoadSignature();
        void CloseFile();
    }
}
