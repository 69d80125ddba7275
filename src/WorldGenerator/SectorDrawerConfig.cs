// What a SectorDrawer draws and how big: the texture size, the view and the line widths.
namespace WorldGenerator
{
    public class SectorDrawerConfig
    {
        public int width;
        public int height;
        public SectorDrawer.RenderMode renderMode;
        public PixelColorsProvider biomesProvider = new PixelColorsProvider();
        public int beachesWidth;
        public int riversWidth;
    }
}
