namespace NorvoBex.HBEZCA
{
    /// <summary>
    /// Base of HBESCA, which overrides what it needs; the rest keeps the CABase defaults.
    /// </summary>
    internal class HBEZCAImp : CommonCA
    {
    }
}
