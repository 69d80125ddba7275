/*
 * Builds a Sector from a SectorConfig in a fixed order. Seeded points become polygon centres, and
 * Lloyd relaxation repeatedly moves each centre to the mean of its Voronoi edge midpoints. The
 * final Voronoi graph is then turned into linked polygons, edges and corners, and the land
 * assigner marks which polygons are land. Corner and edge types follow from that, water connected
 * to the first water polygon becomes ocean and the rest become lakes, and finally the biome
 * assigners run. Land shape uses landSeed and biome details use detailsSeed, so either can change
 * without affecting the other.
 */
using UnityEngine;
using System.Collections.Generic;
using Voronoi2;
using RandomNumbers;
using WorldGenerator.PointsGenerators;
using WorldGenerator.LandAssigners;
using WorldGenerator.MapAssigners;

namespace WorldGenerator
{
	public class SectorGenerator
	{
		SectorConfig config;
		Voronoi2.Voronoi voronoi;

		public SectorGenerator(SectorConfig config)
		{
			this.config=config;
		}

		public Sector GenerateSector()
		{
			Sector sector=new Sector();

			sector.normalizedWaterHeight=config.normalizedWaterHeight;

			// Generate center points
			var random=RNG.GetRandom(config.landSeed);
			var noise=RNG.GetNoise(config.landSeed);

			random.Restart();
			noise.Restart();

			// PrepareVoronoi must run before any PerformVoronoi call, since it creates the voronoi
			// instance those calls use.
			GenerateBiomesCenters(sector, random);

			PrepareVoronoi();
			for(int i=0;i<config.pointsRelaxationIterations;i++)
			{
				PerformLloydPointsRelaxation(sector);
			}
			// Edges and corners are built only after relaxation, so they match the final centre
			// positions.
			GenerateVoronoiBiomesEdges(sector);

			config.landAssigner.Prepare(config.width,config.height,random,noise);
			config.landAssigner.Assign(sector);

			AssignBaseCornerTypes(sector);
			AssignBaseEdgeTypes(sector);

			// This step needs polygon.land, corner types and the neighbor links, all of which are
			// set above.
			FindOceansLakesAndBeaches(sector);

			// Generate details
			random=RNG.GetRandom(config.detailsSeed);
			noise=RNG.GetNoise(config.detailsSeed);

			random.Restart();
			noise.Restart();

			foreach(var assigner in config.biomesAssigners)
			{
				assigner.Prepare(config.width,config.height, random, noise,config.biomesProvider);
				assigner.Assign(sector);
			}

			return sector;
		}

		void GenerateBiomesCenters(Sector sector, RandomNumbersGenerator random)
		{
			Vector2i[] points=config.pointsGenerator.Generate(config.width,config.height,random);

			sector.polygons=new Polygon[points.Length];

			for(int i=0;i<points.Length;i++)
			{
				sector.polygons[i]=new Polygon()
				{
					position=points[i]
				};
			}
		}

		void PrepareVoronoi()
		{
			voronoi=new Voronoi2.Voronoi(config.minDistanceBetweenBiomes);
		}

		void PerformLloydPointsRelaxation(Sector sector)
		{
			Dictionary<int, AvgPosData> relaxedPoints=new Dictionary<int, AvgPosData>();

			var graph=PerformVoronoi(sector);
			foreach(var edge in graph)
			{
				AvgPosData avgPos1;
				if(!relaxedPoints.TryGetValue(edge.site1, out avgPos1))
				{
					avgPos1=new AvgPosData();
					relaxedPoints.Add(edge.site1, avgPos1);
				}

				AvgPosData avgPos2;
				if(!relaxedPoints.TryGetValue(edge.site2, out avgPos2))
				{
					avgPos2=new AvgPosData();
					relaxedPoints.Add(edge.site2, avgPos2);
				}

				// Stores the sum of both endpoints and adds 2 to the count, which averages the
				// edge midpoints. Endpoints (10,20) and (30,40) add (40,60), and one edge gives
				// (40,60)/2 = (20,30). The float sums are truncated before being added.
				Vector2i midpoint=new Vector2i((int)(edge.x1+edge.x2), (int)(edge.y1+edge.y2));

				avgPos1.posSum+=midpoint;
				avgPos2.posSum+=midpoint;

				avgPos1.count+=2;
				avgPos2.count+=2;
			}

			foreach(var pair in relaxedPoints)
			{
				var avgPos=pair.Value;
				Vector2i newPos=avgPos.posSum/avgPos.count;

				// Polygons that appear in no Voronoi edge keep their previous position.
				sector.polygons[pair.Key].position=newPos;
			}
		}

		void GenerateVoronoiBiomesEdges(Sector sector)
		{
			var graph=PerformVoronoi(sector);

			sector.edges=new Edge[graph.Count];

			Dictionary<Vector2i, Corner> corners=new Dictionary<Vector2i, Corner>();
			for(int i=0;i<graph.Count;i++)
			{
				var graphEdge=graph[i];

				Edge edge=new Edge()
				{
					polygon1=sector.polygons[graphEdge.site1],
					polygon2=sector.polygons[graphEdge.site2],
				};
				sector.edges[i]=edge;

				// Neighbors
				edge.polygon1.neighbors.Add(edge.polygon2);
				edge.polygon2.neighbors.Add(edge.polygon1);

				// Edges
				edge.polygon1.edges.Add(edge);
				edge.polygon2.edges.Add(edge);

				// Corners
				Vector2i c1=new Vector2i((int)graphEdge.x1,(int)graphEdge.y1);
				Vector2i c2=new Vector2i((int)graphEdge.x2,(int)graphEdge.y2);

				Corner corner1;
				Corner corner2;

				if(!corners.TryGetValue(c1,out corner1))
				{
					corner1=new Corner()
					{
						position=c1
					};

					corners.Add(c1,corner1);
				}
				if(!corners.TryGetValue(c2,out corner2))
				{
					corner2=new Corner()
					{
						position=c2
					};

					corners.Add(c2,corner2);
				}

				// Corners
				corner1.neighbors.Add(corner2);
				corner2.neighbors.Add(corner1);

				corner1.edges.Add(edge);
				corner2.edges.Add(edge);

				// touchingPolygons is kept free of duplicates, while the neighbors and corners
				// lists below are not.
				if(!corner1.touchingPolygons.Contains(edge.polygon1))
				{
					corner1.touchingPolygons.Add(edge.polygon1);
				}
				if(!corner1.touchingPolygons.Contains(edge.polygon2))
				{
					corner1.touchingPolygons.Add(edge.polygon2);
				}
				if(!corner2.touchingPolygons.Contains(edge.polygon1))
				{
					corner2.touchingPolygons.Add(edge.polygon1);
				}
				if(!corner2.touchingPolygons.Contains(edge.polygon2))
				{
					corner2.touchingPolygons.Add(edge.polygon2);
				}

				// A polygon receives both endpoints of each of its edges, so a corner shared by
				// two of its edges is listed twice.
				edge.polygon1.corners.Add(corner1);
				edge.polygon1.corners.Add(corner2);
				edge.polygon2.corners.Add(corner1);
				edge.polygon2.corners.Add(corner2);

				edge.corner1=corner1;
				edge.corner2=corner2;
			}

			sector.corners=new List<Corner>(corners.Values).ToArray();
		}

		List<Voronoi2.GraphEdge> PerformVoronoi(Sector sector)
		{
			float[] xValues=new float[sector.polygons.Length];
			float[] yValues=new float[sector.polygons.Length];

			for(int i=0;i<sector.polygons.Length;i++)
			{
				xValues[i]=sector.polygons[i].position.x;
				yValues[i]=sector.polygons[i].position.y;
			}

			// The diagram is clipped to the box from 0 to width-1 and 0 to height-1, the same
			// bounds that DecideIfCornerIsBorder tests.
			var graph=voronoi.generateVoronoi(xValues,yValues,0,config.width-1,0,config.height-1);

			return graph;
		}

		void AssignBaseCornerTypes(Sector sector)
		{
			foreach(var corner in sector.corners)
			{
				DecideIfCornerIsBorder(corner);

				bool allIsLand=true;

				foreach(var polygon in corner.touchingPolygons)
				{
					if(!polygon.land)
					{
						allIsLand=false;
						break;
					}
				}

				// A corner counts as land only when every polygon touching it is land; any water
				// neighbour makes it OCEAN here, and later steps may change that to BEACH or LAKE.
				corner.type=allIsLand ? CornerType.LAND : CornerType.OCEAN;
			}
		}

		void DecideIfCornerIsBorder(Corner corner)
		{
			// With width 64, a corner at x=63 or x=0 is a border. The flag is only ever set, never
			// cleared.
			if(corner.position.x<=0 || corner.position.x>=config.width-1 || corner.position.y<=0 || corner.position.y>=config.height-1)
			{
				corner.border=true;
			}
		}

		void AssignBaseEdgeTypes(Sector sector)
		{
			foreach(var edge in sector.edges)
			{
				if(edge.polygon1.land)
				{
					if(edge.polygon2.land)
					{
						edge.type=EdgeType.LAND;
					}
					else
					{
						edge.type=EdgeType.BEACH;
					}
				}
				else
				{
					if(edge.polygon2.land)
					{
						edge.type=EdgeType.BEACH;
					}
					else
					{
						edge.type=EdgeType.OCEAN;
					}
				}
			}
		}

		/// <summary>
		/// The first water polygon in array order seeds the ocean. Water not reachable from it
		/// through water neighbours becomes a lake, and all of its corners become LAKE. With no
		/// water at all, nothing changes.
		/// </summary>
		void FindOceansLakesAndBeaches(Sector sector)
		{
			Polygon firstWater=null;

			int i;
			for(i=0;i<sector.polygons.Length;i++)
			{
				if(!sector.polygons[i].land)
				{
					firstWater=sector.polygons[i];
					break;
				}
			}

			if(firstWater==null)
			{
				return;
			}

			HashSet<Polygon> checkedWaters=new HashSet<Polygon>();
			FloodFillOcean(firstWater,checkedWaters);

			foreach(var polygon in sector.polygons)
			{
				if(!polygon.land && !checkedWaters.Contains(polygon))
				{
					polygon.biomeID=config.biomesProvider.GetLakeID();

					foreach(var corner in polygon.corners)
					{
						corner.type=CornerType.LAKE;
					}
				}
			}
		}

		/// <summary>
		/// Recursive fill across water neighbours that gives every reached polygon the ocean biome.
		/// For each land neighbour, corners that also touch the current ocean polygon become BEACH.
		/// Recursion depth grows with the size of the connected water region.
		/// </summary>
		void FloodFillOcean(Polygon polygon, HashSet<Polygon> checkedWaters)
		{
			checkedWaters.Add(polygon);
			polygon.biomeID=config.biomesProvider.GetOceanID();

			foreach(var poly in polygon.neighbors)
			{
				if(checkedWaters.Contains(poly))
				{
					continue;
				}

				if(!poly.land)
				{
					FloodFillOcean(poly,checkedWaters);
				}
				else
				{
					foreach(var corner in poly.corners)
					{
						if(corner.touchingPolygons.Contains(polygon))
						{
							corner.type=CornerType.BEACH;
						}
					}
				}
			}
		}

		/// <summary>
		/// Running totals for one site during relaxation: the sum of edge endpoints and the number
		/// of points added.
		/// </summary>
		class AvgPosData
		{
			public int count;
			public Vector2i posSum;
		}
	}
}
