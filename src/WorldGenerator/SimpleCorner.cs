/*
 * A serialisable corner reduced to its position. Two instances are equal when their positions are
 * equal.
 */
using UnityEngine;

namespace WorldGenerator
{
	[System.Serializable]
	public class SimpleCorner
	{
		public Vector2i position;

		public SimpleCorner()
			: base()
		{
		}

		public SimpleCorner(Corner corner)
			: base()
		{
			position=corner.position;
		}

		public override bool Equals(object obj)
		{
			if(obj==null||GetType()!=obj.GetType())
			{
				return false;
			}

			SimpleCorner other=(SimpleCorner)obj;
			return position.Equals(other.position);
		}
	}
}
