// Stand-in for the FFImageLoading package: the priority of an image load; the app only uses Highest.
namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Highest
    }
}
