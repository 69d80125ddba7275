/*
 * Renders a generated Sector into one RGBA texture according to the configured RenderMode.
 * Heightmap modes first turn each polygon into a fan of triangles, from pairs of neighbouring
 * corners to the polygon centre. Each triangle is then rasterised by interpolating the corner
 * elevations and adding a little Perlin noise. The other modes draw Voronoi edges first and then
 * fill or mark polygons and corners on top. The texture is created once in the constructor, so
 * each Draw call paints over what an earlier call left.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace WorldGenerator
{
	public class SectorDrawer
	{
		public enum RenderMode
		{
			WORLD,
			HEIGHT_MAP,
			DEBUG_HEIGHT_MAP,
			DEBUG_LANDS_AND_CENTERS,
			DEBUG_ELEVATION,
			DEBUG_MOISTURE,
			DEBUG_CORNERS_AND_EDGES,
			DEBUG_DETAIL_TRIANGLES,
			DEBUG_DOWNSLOPES
		}

		SectorDrawerConfig config;
		Sector sector;
		Texture2D target;

		// For heightmap generation
		Dictionary<Polygon, List<HeightmapTriangle>> detailTriangles;

		public SectorDrawer(Sector sector,SectorDrawerConfig config)
		{
			this.sector=sector;
			this.config=config;

			// Point filtering and clamping keep each pixel an exact sample, which matters when
			// heightmap pixels carry packed float bytes.
			target=new Texture2D(config.width,config.height,TextureFormat.RGBA32,false);
			target.wrapMode=TextureWrapMode.Clamp;
			target.filterMode=FilterMode.Point;
		}

		public Texture2D Draw()
		{
			// Every heightmap-based mode needs PrepareDetailTriangles to run first, because
			// DrawHeightmap and DrawDetailTriangles read detailTriangles.
			if(config.renderMode==RenderMode.HEIGHT_MAP)
			{
				PrepareDetailTriangles();
				DrawHeightmap(true);
			}
			else if(config.renderMode==RenderMode.DEBUG_HEIGHT_MAP)
			{
				PrepareDetailTriangles();
				DrawHeightmap(false);
			}
			else if(config.renderMode==RenderMode.DEBUG_DETAIL_TRIANGLES)
			{
				PrepareDetailTriangles();
				DrawDetailTriangles();
			}
			else
			{
				// Edges are drawn before the fills below, so each flood fill starts from a polygon
				// centre on a texture that already carries the polygon boundaries.
				DrawEdges();

				if(config.renderMode==RenderMode.DEBUG_LANDS_AND_CENTERS)
				{
					DrawLands();
					DrawCenters();
				}
				else if(config.renderMode==RenderMode.DEBUG_ELEVATION)
				{
					DrawElevation();
				}
				else if(config.renderMode==RenderMode.DEBUG_MOISTURE)
				{
					DrawMoisture();
				}
				else if(config.renderMode==RenderMode.DEBUG_CORNERS_AND_EDGES)
				{
					DrawCorners();
				}
				else if(config.renderMode==RenderMode.WORLD)
				{
					DrawBiomes();
				}
				else if(config.renderMode==RenderMode.DEBUG_DOWNSLOPES)
				{
					DrawDownslopes();
				}
			}

			// Apply uploads the pixel changes made by SetPixel and SetPixels; without it the
			// returned texture would not show them.
			target.Apply();

			return target;
		}

		void DrawEdges()
		{
			// Ordering by type makes rivers paint last, over beaches, land and ocean lines. An
			// edge type missing from this table would make the sort throw.
			Dictionary<EdgeType, int> edgesDrawingOrder=new Dictionary<EdgeType, int>()
			{
				{EdgeType.OCEAN,0},
				{EdgeType.LAND,1},
				{EdgeType.BEACH,2},
				{EdgeType.RIVER,3}
			};

			List<Edge> edges=new List<Edge>(sector.edges);
			edges.Sort((e1,e2)=>
			{
				int order1=edgesDrawingOrder[e1.type];
				int order2=edgesDrawingOrder[e2.type];

				return order1-order2;
			});

			foreach(var edge in edges)
			{
				int width=0;
				Color color=Color.black;

				if(edge.type==EdgeType.LAND || edge.type==EdgeType.OCEAN)
				{
					// Land and ocean edges take the biome colour of polygon1 only, so the boundary
					// blends into that side's fill.
					color=config.biomesProvider.PixelTypeIDToColor(edge.polygon1.biomeID);
				}
				else if(edge.type==EdgeType.BEACH)
				{
					color=config.biomesProvider.PixelTypeIDToColor(config.biomesProvider.GetBeachID());
					width=config.beachesWidth;
				}
				else if(edge.type==EdgeType.RIVER)
				{
					color=config.biomesProvider.PixelTypeIDToColor(config.biomesProvider.GetRiverID());
					width=config.riversWidth;
				}

				// Zero width means the plain line overload; beaches and rivers pass their
				// configured width minus one as the extra argument.
				if(width==0)
				{
					target.DrawLine(edge.corner1.position,edge.corner2.position,color);
				}
				else
				{
					target.DrawLine(edge.corner1.position,edge.corner2.position,color,width-1);
				}
			}
		}

		/// <summary>
		/// Marks the flow direction of each corner with a red line that covers only the half
		/// nearest the corner.
		/// </summary>
		void DrawDownslopes()
		{
			foreach(var corner in sector.corners)
			{
				if(corner.downslope==null)
				{
					continue;
				}

				Vector2i cornerPos=corner.position;
				Vector2i halfway=corner.downslope.position;

				// Integer midpoint between the corner and its downslope: corner (10,4) and
				// downslope (2,0) give (2,0)+(8,4)/2 = (6,2).
				halfway+=(cornerPos-halfway)/2;

				target.DrawLine(cornerPos,halfway,Color.red,2);
			}
		}

		void DrawLands()
		{
			foreach(var polygon in sector.polygons)
			{
				Color color=Color.white;
				if(polygon.land)
				{
					color=Color.black;
				}

				target.FloodFillArea(polygon.position.x,polygon.position.y,color);
			}
		}

		void DrawCenters()
		{
			foreach(var polygon in sector.polygons)
			{
				// Marks a small square of pixels around each centre, from x-2 to x+1 and y-2 to
				// y+1, in the polygon's biome colour.
				for(int i=polygon.position.x-2;i<polygon.position.x+2;i++)
				{
					for(int j=polygon.position.y-2;j<polygon.position.y+2;j++)
					{
						target.SetPixel(i,j,config.biomesProvider.PixelTypeIDToColor(polygon.biomeID));
					}
				}
			}
		}

		void DrawElevation()
		{
			foreach(var polygon in sector.polygons)
			{
				Color color=Color.black;

				// Shading uses the highest corner elevation. Color.Lerp clamps its factor, so
				// elevations above 1 still give white and negatives give black.
				float maximum=0f;
				foreach(var corner in polygon.corners)
				{
					maximum=Mathf.Max(maximum,corner.elevation);
				}

				color=Color.Lerp(Color.black,Color.white,maximum);

				target.FloodFillArea(polygon.position.x,polygon.position.y,color);
			}
		}

		void DrawMoisture()
		{
			foreach(var polygon in sector.polygons)
			{
				Color color=Color.black;

				// As in DrawElevation, the highest corner moisture picks a shade between black and
				// green.
				float maximum=0f;
				foreach(var corner in polygon.corners)
				{
					maximum=Mathf.Max(maximum,corner.moisture);
				}

				color=Color.Lerp(Color.black,Color.green,maximum);

				target.FloodFillArea(polygon.position.x,polygon.position.y,color);
			}
		}

		void DrawCorners()
		{
			foreach(var corner in sector.corners)
			{
				Color c;

				if(corner.type==CornerType.OCEAN)
				{
					c=Color.blue;
				}
				else if(corner.type==CornerType.RIVER)
				{
					c=Color.Lerp(Color.blue,Color.white,0.5f);
				}
				else if(corner.type==CornerType.BEACH)
				{
					c=Color.yellow;
				}
				else
				{
					c=Color.green;
				}

				// Each corner becomes a 3 by 3 block centred on its position.
				target.SetPixel(corner.position.x,corner.position.y,c);

				target.SetPixel(corner.position.x-1,corner.position.y,c);
				target.SetPixel(corner.position.x+1,corner.position.y,c);
				target.SetPixel(corner.position.x,corner.position.y-1,c);
				target.SetPixel(corner.position.x,corner.position.y+1,c);
				target.SetPixel(corner.position.x-1,corner.position.y-1,c);
				target.SetPixel(corner.position.x+1,corner.position.y+1,c);
				target.SetPixel(corner.position.x-1,corner.position.y+1,c);
				target.SetPixel(corner.position.x+1,corner.position.y-1,c);
			}
		}

		void DrawBiomes()
		{
			// Filling a copied pixel array and writing it back once avoids a separate SetPixel
			// call for every filled pixel.
			Color[] pixels=target.GetPixels();

			foreach(var polygon in sector.polygons)
			{
				Color color=config.biomesProvider.PixelTypeIDToColor(polygon.biomeID);
				pixels.FloodFillColors(target.width,target.height,polygon.position.x,polygon.position.y,color);
			}

			target.SetPixels(pixels);
		}

		/// <summary>
		/// Builds a triangle fan for every polygon. The centre vertex gets the mean of the corner
		/// elevations, and the corners are ordered by angle around the centre so consecutive pairs
		/// form the fan's outer edges. The last corner wraps to index 0 to close the fan.
		/// </summary>
		void PrepareDetailTriangles()
		{
			detailTriangles=new Dictionary<Polygon, List<HeightmapTriangle>>();

			foreach(var poly in sector.polygons)
			{
				float centerElevation=0f;
				foreach(var corner in poly.corners)
				{
					centerElevation+=corner.elevation;
				}
				// The mean counts every entry in poly.corners, and a corner can appear there more
				// than once.
				centerElevation/=poly.corners.Count;

				List<Corner> cornersSorted=new List<Corner>(poly.corners);
				// IsClockwise acts as the comparer, so the sort order follows its angle comparison
				// around poly.position.
				cornersSorted.Sort((a,b)=>IsClockwise(a.position,b.position,poly.position));

				List<HeightmapTriangle> triangles=new List<HeightmapTriangle>();

				for(int i=0;i<cornersSorted.Count;i++)
				{
					var corner1=cornersSorted[i];

					int above=i==cornersSorted.Count-1 ? 0 : i+1;
					var corner2=cornersSorted[above];

					triangles.Add(new HeightmapTriangle()
					{
						positions=new Vector2i[]{ corner1.position, corner2.position, poly.position},
						elevations=new float[]{ corner1.elevation, corner2.elevation, centerElevation }
					});
				}

				detailTriangles.Add(poly,triangles);
			}
		}

		void DrawDetailTriangles()
		{
			foreach(var p in detailTriangles)
			{
				Color biomeColor=config.biomesProvider.PixelTypeIDToColor(p.Key.biomeID);

				foreach(var t in p.Value)
				{
					target.DrawLine(t.positions[0],t.positions[1],biomeColor);
					target.DrawLine(t.positions[1],t.positions[2],biomeColor);
					target.DrawLine(t.positions[2],t.positions[0],biomeColor);
				}
			}
		}

		class HeightmapTriangle
		{
			public Vector2i[] positions;
			public float[] elevations;
		}

		/// <summary>
		/// Writes into a fresh array, so pixels outside every drawn triangle stay Color(0,0,0,0).
		/// In compressed mode those pixels decode as the float 0.
		/// </summary>
		void DrawHeightmap(bool compressFloat)
		{
			Color[] pixels=new Color[target.width*target.height];

			foreach(var p in detailTriangles.Values)
			{
				foreach(var t in p)
				{
					// Skip flat triangles at zero elevation
					if(t.elevations[0]==0f && t.elevations[0]==t.elevations[1] && t.elevations[1]==t.elevations[2])
					{
						// Triangles lying flat at zero elevation are left as the cleared default
						// pixel.
						continue;
					}

					// Scans only the triangle's bounding box and keeps the pixels that
					// PointInTriangle accepts.
					int minx=Mathf.Min(t.positions[0].x,t.positions[1].x, t.positions[2].x);
					int maxx=Mathf.Max(t.positions[0].x,t.positions[1].x, t.positions[2].x);

					int miny=Mathf.Min(t.positions[0].y, t.positions[1].y, t.positions[2].y);
					int maxy=Mathf.Max(t.positions[0].y, t.positions[1].y, t.positions[2].y);

					for(int i=minx;i<=maxx;i++)
					{
						for(int j=miny;j<=maxy;j++)
						{
							Vector2i point=new Vector2i(i,j);

							if(PointInTriangle(point,t.positions[0],t.positions[1],t.positions[2]))
							{
								float u=0f;
								float v=0f;
								float w=0f;

								// u, v and w weight the three vertices and sum to 1. Scaling each
								// weight by its vertex elevation and summing gives the linearly
								// interpolated height at this pixel.
								Barycentric(point,t.positions[0],t.positions[1],t.positions[2],ref u,ref v, ref w);

								u*=t.elevations[0];
								v*=t.elevations[1];
								w*=t.elevations[2];

								float elevation=u+v+w;

								// Add noise
								elevation+=GetPerlin(i, j);

								Color color;

								// compressFloat keeps the full float precision through
								// HeightToColor; otherwise the height becomes a grey level clamped
								// to 0..1.
								if(compressFloat) { color=HeightToColor(elevation); }
								else { color=Color.Lerp(Color.black,Color.white,elevation); }

								pixels[point.y*target.width+point.x]=color;
							}
						}
					}
				}
			}

			target.SetPixels(pixels);
		}

		/// <summary>
		/// Packs the raw bytes of the float into the four channels, with bytes[3] in red down to
		/// bytes[0] in alpha. On a little-endian machine, 1.0f (0x3F800000) yields bytes
		/// 00,00,80,3F, so r=0x3F/255, g=0x80/255, b=0 and a=0.
		/// </summary>
		public static Color HeightToColor(float height)
		{
			byte[] bytes=BitConverter.GetBytes(height);

			return new Color()
			{
				r=bytes[3]/255f,
				g=bytes[2]/255f,
				b=bytes[1]/255f,
				a=bytes[0]/255f
			};
		}

		/// <summary>
		/// A comparer that orders points by the angle Atan2(x, y) of their offset from origin, with
		/// the larger angle first. Equal angles put the farther point first, and identical points
		/// compare equal.
		/// </summary>
		int IsClockwise(Vector2i first, Vector2i second, Vector2i origin)
		{
			if (first == second)
			{
				return 0;
			}
			Vector2 fromCenterToFirst = new Vector2(first.x - origin.x, first.y - origin.y);
			Vector2 fromCenterToSecond = new Vector2(second.x - origin.x, second.y - origin.y);
			float angle1 = Mathf.Atan2(fromCenterToFirst.x, fromCenterToFirst.y);
			float angle2 = Mathf.Atan2(fromCenterToSecond.x, fromCenterToSecond.y);
			if (angle1 < angle2)
			{
				return 1;
			}
			else if (angle1 > angle2)
			{
				return -1;
			}
			else if (fromCenterToFirst.sqrMagnitude < fromCenterToSecond.sqrMagnitude)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Twice the signed area of triangle p1,p2,p3; its sign tells which side of line p2-p3 the
		/// point p1 lies on.
		/// </summary>
		float Sign (Vector2i p1, Vector2i p2, Vector2i p3)
		{
			return (p1.x-p3.x)*(p2.y-p3.y)-(p2.x-p3.x)*(p1.y-p3.y);
		}

		/// <summary>
		/// A point is inside when it lies on the same side of all three edges, which works for
		/// either winding order of v1, v2, v3.
		/// </summary>
		bool PointInTriangle(Vector2i pt, Vector2i v1, Vector2i v2, Vector2i v3)
		{
			bool b1=Sign(pt, v1, v2)<0.0f;
			bool b2=Sign(pt, v2, v3)<0.0f;
			bool b3=Sign(pt, v3, v1)<0.0f;

			return ((b1 == b2) && (b2 == b3));
		}

		// Compute barycentric coordinates (u, v, w) for
		// point p with respect to triangle (a, b, c)
		void Barycentric(Vector2i p, Vector2i a, Vector2i b, Vector2i c, ref float u, ref float v, ref float w)
		{
			// Solves for the weights of b and c through dot products of the edge vectors, then
			// takes u as the remainder so that u+v+w=1.
			Vector2i v0 = b - a, v1 = c - a, v2 = p - a;
			float d00 = Vector2.Dot(new Vector2(v0.x,v0.y), new Vector2(v0.x,v0.y));
			float d01 = Vector2.Dot(new Vector2(v0.x,v0.y), new Vector2(v1.x,v1.y));
			float d11 = Vector2.Dot(new Vector2(v1.x,v1.y), new Vector2(v1.x,v1.y));
			float d20 = Vector2.Dot(new Vector2(v2.x,v2.y), new Vector2(v0.x,v0.y));
			float d21 = Vector2.Dot(new Vector2(v2.x,v2.y), new Vector2(v1.x,v1.y));
			float denom = d00 * d11 - d01 * d01;
			v = (d11 * d20 - d01 * d21) / denom;
			w = (d00 * d21 - d01 * d20) / denom;
			u = 1.0f - v - w;
		}

		float GetPerlin(int i, int j)
		{
			// Samples every half unit per pixel around a point far from the noise origin and
			// scales the result to at most about 0.01. The small bump keeps neighbouring pixels
			// from being exactly equal.
			float noise=Mathf.PerlinNoise(i*0.5f+500000f,j*0.5f+500000f)*0.01f;

			return Mathf.Abs(noise);
		}

		void Blur()
		{
			// Not used

			target.Apply();

			// A Gaussian with sigma equal to radius. m_2Sigma = ceil(2*2.57) = 6, so each output
			// pixel averages a 13 by 13 window.
			int radius=2;

			Color[] pixels=target.GetPixels();
			// Reads come from this copy, so already-blurred pixels never feed later ones.
			Color[] tempPixels=new List<Color>(pixels).ToArray();
			float m_2Sigma=Mathf.Ceil(radius*2.57f);
			for(int y=0;y<target.height;y++)
			{
				for(int x=0;x<target.width;x++)
				{
					Color sum=Color.black;
					float sumWeight=0f;

					for(float oy=y-m_2Sigma;oy<y+m_2Sigma+1;oy++)
					{
						for(float ox=x-m_2Sigma;ox<x+m_2Sigma+1;ox++)
						{
							// Samples beyond the texture are clamped to the nearest edge pixel.
							int sX=Mathf.Min(target.width-1, Mathf.Max(0,Mathf.RoundToInt(ox)));
							int sY=Mathf.Min(target.height-1, Mathf.Max(0,Mathf.RoundToInt(oy)));

							float distance=(ox-x)*(ox-x)+(oy-y)*(oy-y);
							float value=Mathf.Exp(-distance/(2*radius*radius))/(2*Mathf.PI*radius*radius);

							sum+=tempPixels[sY*target.width+sX]*value;
							sumWeight+=value;
						}
					}

					// Dividing by the summed weights normalises the kernel, so its constant factor
					// cancels out.
					pixels[y*target.width+x]=sum/sumWeight;
				}
			}

			target.SetPixels(pixels);
		}
	}
}
