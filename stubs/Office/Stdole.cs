// Stand-in for the Office host: the stdole namespace that the add-in imports, as plain managed
// types. Not the real stdole.dll.
namespace stdole
{
    /// <summary>An OLE picture (the add-in imports stdole but calls nothing on it).</summary>
    public interface IPictureDisp { }
}
