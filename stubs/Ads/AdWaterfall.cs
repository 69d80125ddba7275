// Stand-in for the ad waterfall (the chain of ad networks): banners do nothing.
namespace Common.Waterfall
{
    public interface IAdWaterfallStep
    {
    }

    public class AdWaterfall
    {
        public static readonly AdWaterfall @get = new AdWaterfall();

        public void HideBanner()
        {
        }
    }
}
