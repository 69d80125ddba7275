/*
 * A serialisable edge between two SimpleCorners, with helpers that return its endpoints as float
 * or integer vectors.
 */
using UnityEngine;

namespace WorldGenerator
{
	[System.Serializable]
	public class SimpleEdge
	{
		public SimpleCorner start;
		public SimpleCorner end;

		public SimpleEdge()
			: base()
		{
		}

		public SimpleEdge(SimpleCorner start, SimpleCorner end)
		{
			this.start=start;
			this.end=end;
		}

		public Vector2[] GetPoints()
		{
			return new Vector2[]
			{
				start.position.ToVec2(), end.position.ToVec2()
			};
		}

		public Vector2i[] GetPointsI()
		{
			return new Vector2i[]
			{
				start.position, end.position
			};
		}

		public override bool Equals(object obj)
		{
			if(obj==null || GetType()!=obj.GetType())
			{
				return false;
			}

			SimpleEdge other=(SimpleEdge)obj;
			// Equality depends on direction: an edge from A to B does not equal one from B to A.
			return start.position.Equals(other.start.position) && end.position.Equals(other.end.position);
		}

		public override int GetHashCode()
		{
			// Builds a key from the same four coordinates that Equals compares, so equal edges
			// hash alike; (1,2) to (3,4) hashes the string "1*2*3*4".
			return (""+start.position.x+"*"+start.position.y+"*"+end.position.x+"*"+end.position.y).GetHashCode();
		}
	}
}
