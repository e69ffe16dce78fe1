namespace Telbeno.Zalsatia.Common.Resources
{
    /// <summary>
    /// The ribbon's images. The Outlook ribbon takes its images from the ribbon XML (imageMso and the files of
    /// the Ribbons folder), so the add-in reads no image from here.
    /// </summary>
    public static class RibbonImages
    {
    }
}
