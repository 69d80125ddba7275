/*
 * Builds and keeps a pole-and-rope fence along each edge of an owned land polygon that faces an
 * unowned neighbour. CreateFence must run first: it stores the polygon and chunk index, maps
 * shared edges to neighbours, spaces poles evenly along each such edge, snaps them to the terrain
 * and strings two ropes between each pair. RegenerateFence later re-fits existing fences to the
 * terrain and removes those whose neighbour has become owned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fence : MonoBehaviour {

	/// <summary>
	/// Maps each shared edge to the neighbour across it; an edge with no entry is never fenced.
	/// Built only once.
	/// </summary>
	private Dictionary<WorldGenerator.SimpleEdge, WorldGenerator.SimplePolygon> edgeToNeighbour;

	private Dictionary<WorldGenerator.SimpleEdge,List<GameObject>> edgeToFence = new Dictionary<WorldGenerator.SimpleEdge, List<GameObject>>();

	/// <summary>
	/// Two ropes per gap between consecutive poles, top then bottom, so n poles give 2(n-1) ropes.
	/// </summary>
	private Dictionary<WorldGenerator.SimpleEdge,List<LineRenderer>> edgeToRopes = new Dictionary<WorldGenerator.SimpleEdge, List<LineRenderer>>();

	private WorldGenerator.SimplePolygon _polygon;

	private ChunkIndex _index;
    /// <summary>
    /// Never builds a new fence: an edge with no entry in edgeToFence is skipped.
    /// </summary>
    public void RegenerateFence()
    {
        if(_polygon==null)
            return;

        // The collider must be on for the terrain raycasts to hit; if the chunk is not loaded
        // nothing happens.
        if(WorldSupervisor.instance.chunkCreator.chunkIndexToChunk.ContainsKey(_index))
            WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[_index].EnableCollider(true);
        else return;

        CreateNeighbourDictionary();

        foreach (var edge in _polygon.edges)
		{
            if (!edgeToNeighbour.ContainsKey(edge))
                continue;

            if (edgeToNeighbour[edge].isOwned)
            {
                DestroyFence(edge);
            }
            else
            {
                if(!edgeToFence.ContainsKey(edge))
                {
                    continue;
                }
                else
                {
                    RaycastPoles(edgeToFence[edge],edgeToRopes[edge]);
                }
            }
        }
    }

	public void CreateFence(WorldGenerator.SimplePolygon polygon, ChunkIndex index) {
		_polygon = polygon;
		_index = index;

		if (!_polygon.isOwned) return;

		if (WorldSupervisor.instance.chunkCreator.chunkIndexToChunk.ContainsKey(_index))
			WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[_index].EnableCollider(true);
		else return;

		CreateNeighbourDictionary();

		foreach (var edge in polygon.edges)
		{
			if(!edgeToNeighbour.ContainsKey(edge))
				continue;

			if(edgeToNeighbour[edge].isOwned)
			{
				DestroyFence(edge);
			}
			else
			{
				var start = SectorKeeper.GetMapPositionFromPolygon(edge.start.position);
				var end = SectorKeeper.GetMapPositionFromPolygon(edge.end.position);
				// Example: with numberOfPolesPerChunkBorder 4 and an edge 20 units long, spacing
				// is 5, so PlacePoles puts 5 poles at 0, 5, 10, 15 and 20 along the edge, the last
				// one on the end point.
				float distancePerPole = CalculateDistanceBetweenPoles(start, end);
				var poles = PlacePoles(start, (end - start).normalized, distancePerPole);
				edgeToFence[edge] = poles;
				edgeToRopes[edge] = CreateRopes(poles);
			}
		}
	}

	private void CreateNeighbourDictionary()
	{
		if (edgeToNeighbour!=null)
		{
			return;
		}


		edgeToNeighbour = new Dictionary<WorldGenerator.SimpleEdge, WorldGenerator.SimplePolygon>();
		foreach (var neighourIndex in _polygon.neighours)
		{
			var neighbour = WorldSupervisor.instance.sectorKeeper.GetCurrentSector().sector.polygons[neighourIndex];
			foreach (var neighEdge in neighbour.edges)
			{
				// An edge counts as shared when it is equal to one in this polygon's edge list.
				if(_polygon.edges.Contains(neighEdge))
				{
					edgeToNeighbour[neighEdge] = neighbour;
				}
			}
		}
	}

	private float CalculateDistanceBetweenPoles(Vector3 start, Vector3 end)
	{
		var distance = (end - start).magnitude;
		return distance / WorldSupervisor.instance.chunkCreator.numberOfPolesPerChunkBorder;
	}

	private void RaycastPoles(List<GameObject> poles,List<LineRenderer> ropes)
    {
        foreach (var pole in poles)
        {
            RaycastHit hit;
            // Casts from 100 units above the pole straight down for 150 units, so terrain from 100
            // above to 50 below is found; on a miss the pole keeps its height.
            if (Physics.Raycast(pole.transform.position + Vector3.up * 100,Vector3.down,out hit,150,LayerConst.GetTerrainLayerMask()))
            {
                pole.transform.position = new Vector3(pole.transform.position.x,hit.point.y,pole.transform.position.z);
            }
        }
        {
            int j = 0;
            // Ropes are moved, not rebuilt, two at a time in the order CreateRopes added them;
            // after DestroyFence the lists are empty and this loop does nothing.
            for (int i = 0; i < poles.Count - 1; i++)
            {
                var previousPosition = poles[i].transform.position;
                var nextPosition = poles[i + 1].transform.position;

                //top rope
                var topRope = ropes[j];
                topRope.useWorldSpace = true;
                topRope.SetPosition(0, previousPosition + Vector3.up );
                topRope.SetPosition(1, nextPosition + Vector3.up);

                //bot rope
                var botRope = ropes[j + 1];
                botRope.useWorldSpace = true;
                botRope.SetPosition(0, previousPosition + Vector3.up / 2);
                botRope.SetPosition(1, nextPosition + Vector3.up / 2);

                j += 2;
            }
        }
	}

	private List<GameObject> PlacePoles(Vector3 startPoint, Vector3 increment, float distanceBetweenPoles)
	{
		var result = new List<GameObject>();

		for (int i = 0; i < WorldSupervisor.instance.chunkCreator.numberOfPolesPerChunkBorder + 1; i++)
		{
			var pole = Instantiate(WorldSupervisor.instance.chunkCreator.polePrefab,transform);
			// Map positions are set local to this object; the raycast then works on the resulting
			// world position and only the height changes.
			pole.transform.localPosition = startPoint;
            RaycastHit hit;
            if (Physics.Raycast(pole.transform.position + Vector3.up * 100, Vector3.down, out hit, 150,
                LayerConst.GetTerrainLayerMask()))
            {
                pole.transform.position = new Vector3(pole.transform.position.x, hit.point.y, pole.transform.position.z);
            }

            startPoint += increment * distanceBetweenPoles;

			result.Add(pole);
		}

		return result;
	}

	public List<LineRenderer> CreateRopes(List<GameObject> poles)
	{
		var result = new List<LineRenderer>();

		for (int i = 0; i < poles.Count - 1; i++)
		{
			var previousPosition = poles[i].transform.position;
			var nextPosition = poles[i + 1].transform.position;

			//top rope
			var topRopeObject = Instantiate(WorldSupervisor.instance.chunkCreator.ropePrefab,transform);
			var topRope = topRopeObject.GetComponent<LineRenderer>();
			topRope.useWorldSpace = true;
			topRope.SetPosition(0,previousPosition + Vector3.up);
			topRope.SetPosition(1,nextPosition + Vector3.up);

			//bot rope
			var botRopeObject = Instantiate(WorldSupervisor.instance.chunkCreator.ropePrefab,transform);
			var botRope = botRopeObject.GetComponent<LineRenderer>();
			botRope.useWorldSpace = true;
			botRope.SetPosition(0,previousPosition + Vector3.up/2f);
			botRope.SetPosition(1,nextPosition + Vector3.up/2f);

			result.Add(topRope);
			result.Add(botRope);
		}

		return result;
	}

	/// <summary>
	/// Keys stay with empty lists afterwards, so a repeat call or a later RegenerateFence finds
	/// nothing to act on.
	/// </summary>
	public void DestroyFence(WorldGenerator.SimpleEdge edge)
	{
		if(!edgeToFence.ContainsKey(edge))
			return;

		foreach (var pole in edgeToFence[edge])
		{
			DestroyUtil.DestroyIfNotNull(pole);
		}
		foreach (var rope in edgeToRopes[edge])
		{
			DestroyUtil.DestroyIfNotNull(rope.gameObject);
		}

		edgeToFence[edge].Clear();
		edgeToRopes[edge].Clear();
	}

	/// <summary>
	/// Toggles each pole and rope of the fenced edges.
	/// </summary>
	public void SetActive(bool active)
	{
		foreach (var edge in _polygon.edges)
		{
			if(edgeToFence.ContainsKey(edge) && edgeToFence[edge]!=null)
			{
				foreach (var pole in edgeToFence[edge])
				{
					pole.SetActive(active);
				}
				foreach (var rope in edgeToRopes[edge])
				{
					rope.gameObject.SetActive(active);
				}
			}
		}
	}
}
