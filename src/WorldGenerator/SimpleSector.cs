// The saved form of a generated sector: its polygons, each named by its index.
using System.Collections.Generic;

namespace WorldGenerator
{
    [System.Serializable]
    public class SimpleSector
    {
        /// <summary>
        /// Polygon i is saved with id i, the same numbers that its neighbours' lists use.
        /// </summary>
        public List<SimplePolygon> polygons = new List<SimplePolygon>();

        public SimpleSector()
            : base()
        {
        }

        /// <summary>
        /// Every polygon is numbered first, so that the second pass can turn each neighbour into an
        /// id even when that neighbour comes later in the array; a polygon listed twice makes Add
        /// throw.
        /// </summary>
        public SimpleSector(Sector sector)
            : base()
        {
            Dictionary<Polygon, int> ids = new Dictionary<Polygon, int>();
            for (int i = 0; i < sector.polygons.Length; i++)
            {
                ids.Add(sector.polygons[i], i);
            }

            for (int i = 0; i < sector.polygons.Length; i++)
            {
                polygons.Add(new SimplePolygon(sector.polygons[i], i, ids));
            }
        }
    }
}
