/*
 * Groups connected lake polygons into lakes and records one Lake per group in
 * sector.lakes. Assign walks the polygons and starts a recursive flood fill from each such polygon
 * that is not yet in a group. CheckPolygonForLake grows that group through neighbours, widening a
 * bounding box over corner positions and keeping the lowest corner elevation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    namespace MapAssigners
    {
        public class LakesFinderAssigner : MapAssigner
        {
            public LakesFinderAssigner() : base()
            {
            }

            public override void Assign( Sector sector )
            {
                // collect bunches of ajdacent lake polygons into separate structs

                List<HashSet<Polygon>> lakesPolyList = new List<HashSet<Polygon>>();

                foreach( Polygon polygon in sector.polygons )
                {
                    if( polygon.biomeID != provider.GetLakeID() )
                        continue;

                    bool skipPolygon = false;

                    // A polygon already gathered by an earlier flood fill belongs to that lake and
                    // must not start another one.
                    foreach( HashSet<Polygon> list in lakesPolyList )
                    {
                        if( list.Contains( polygon ) )
                        {
                            skipPolygon = true;
                            break;
                        }
                    }

                    if( skipPolygon )
                        continue;

                    // Extreme starting values, so the first corner seen sets both the box and the
                    // lowest elevation.
                    int minX = int.MaxValue;
                    int minY = int.MaxValue;
                    int maxX = int.MinValue;
                    int maxY = int.MinValue;
                    float minElevation = float.MaxValue;

                    HashSet<Polygon> lakePolyList = new HashSet<Polygon>();
                    // The set is registered before it is filled; because it is the same object, it
                    // holds the whole group once the fill returns.
                    lakesPolyList.Add( lakePolyList );

                    CheckPolygonForLake( polygon, lakePolyList, ref minX, ref minY, ref maxX, ref maxY, ref minElevation );

                    if( lakePolyList.Count > 0 )
                    {
                        sector.lakes.Add( new Lake( new Vector2i( minX, minY ), new Vector2i( maxX, maxY ), minElevation ) );
                    }
                }
            }

            /// <summary>
            /// Recursion depth grows with the number of polygons in one lake, since each neighbour
            /// call nests inside its caller.
            /// </summary>
            public void CheckPolygonForLake( Polygon polygon, HashSet<Polygon> visited, ref int minX, ref int minY, ref int maxX, ref int maxY, ref float minElevation )
            {
                if( polygon.biomeID != provider.GetLakeID() )
                    return;

                // The visited check stops two neighbours from calling each other back forever.
                if( visited.Contains( polygon ) )
                    return;

                visited.Add( polygon );

                foreach( Corner corner in polygon.corners )
                {
                    if( corner.position.x < minX ) minX = corner.position.x;
                    if( corner.position.y < minY ) minY = corner.position.y;
                    if( corner.position.x > maxX ) maxX = corner.position.x;
                    if( corner.position.y > maxY ) maxY = corner.position.y;

                    if( corner.elevation < minElevation ) minElevation = corner.elevation;
                }

                foreach( Polygon neighbour in polygon.neighbors )
                {
                    CheckPolygonForLake( neighbour, visited, ref minX, ref minY, ref maxX, ref maxY, ref minElevation );
                }
            }
        }
    }
}
