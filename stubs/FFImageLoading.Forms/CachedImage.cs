// Stand-in for FFImageLoading.Forms: CachedImage is a plain Xamarin.Forms Image (no download cache).
namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
    }
}
