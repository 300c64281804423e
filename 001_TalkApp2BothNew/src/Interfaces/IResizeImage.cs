/*
 * Contract for resizing image bytes to a requested size or a maximum edge.
 */
namespace TalkApp2BothNew.Interfaces
{
    public interface IResizeImage
    {
        byte[] Resize(byte[] imageData, int hopeWidth, int hopeHeight);

        byte[] LimitResize(byte[] imageData, int maxWidthHeight);
    }
}
