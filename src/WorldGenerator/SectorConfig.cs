/*
 * Holds the settings that SectorGenerator reads while building a sector. The constructor fills in
 * defaults: a 64 by 64 area, one relaxation pass, a fixed points generator and land assigner, and
 * two seeds drawn from Unity's Random. biomesAssigners is left unset, so it must be assigned
 * before generation.
 */
using UnityEngine;
using WorldGenerator.PointsGenerators;
using WorldGenerator.MapAssigners;
using WorldGenerator.LandAssigners;

namespace WorldGenerator
{
	public class SectorConfig
	{
		public PointsGenerator pointsGenerator;
		public int pointsRelaxationIterations;

		public MapAssigner[] biomesAssigners;

		public LandAssigner landAssigner;

		public PixelColorsProvider biomesProvider;

		public int width;
		public int height;
		public int minDistanceBetweenBiomes;
		public float normalizedWaterHeight;

		public int landSeed;
		public int detailsSeed;

		public SectorConfig()
		{
			pointsGenerator=new HaltonSequencePointsGenerator();
			pointsRelaxationIterations=1;

			landAssigner=new IslandSineWavesLandAssigner();
			biomesProvider=new PixelColorsProvider();

			width=64;
			height=64;

			minDistanceBetweenBiomes=10;
			normalizedWaterHeight=0.3f;

			// Unity's int overload of Random.Range excludes the upper bound, so each seed lies in
			// 0 to int.MaxValue-1. The seeds are fixed once the config is constructed, so reusing
			// a config repeats the same sector.
			landSeed=Random.Range(0, int.MaxValue);
			detailsSeed=Random.Range(0, int.MaxValue);
		}
	}
}
