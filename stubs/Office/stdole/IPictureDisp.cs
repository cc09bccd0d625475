// Stand-in for the OLE picture interface (stdole.IPictureDisp) that ribbon and command bar images are handed as.
namespace stdole
{
    /// <summary>
    /// A picture handed to the host.
    /// </summary>
    public interface IPictureDisp
    {
    }
}
