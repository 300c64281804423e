// Stand-in for FFImageLoading.Transformations' CircleTransformation: marks a CachedImage to be
// drawn cropped to a circle by the phone's renderer.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "Circle";
    }
}
