/*
 * Integer chunk coordinate on the xz grid, with value equality and hashing so it can key the chunk
 * dictionaries, plus conversions between chunk indexes, world positions and sample-grid positions.
 * A chunk's world position is its centre at index times size, and its bottom-left corner is half a
 * chunk lower on x and z; grid conversions measure from that corner. Neighbour lists are built
 * lazily and cached per instance. GetSpiral, GetRect and GetRangeAround generate sets of indexes
 * around this one.
 */
using CustomExtension;
using UnityEngine;
using System;
using System.Collections.Generic;
using WorldGenerator;

[System.Serializable]
public class ChunkIndex:IVector3Index
{
    
    public int x;
    public int y;
    public int z;

    /// <summary>
    /// Caches filled on first access and skipped by serialization, so they are rebuilt after
    /// deserialization. Callers share the cached lists, so changing one changes what later calls
    /// see.
    /// </summary>
    [NonSerialized]private List<ChunkIndex> _neighbours;
    [NonSerialized] private List<ChunkIndex> _neighboursGrid;
    


    public List<ChunkIndex> neighbours
    {
        get
        {
            if (_neighbours == null)
            {
                _neighbours = GetNeighbours();
            }

            return _neighbours;
        }
    }
    public List<ChunkIndex> neighboursGrid
    {
        get
        {
            if (_neighboursGrid == null)
            {
                _neighboursGrid = GetNeighboursGrid();
            }            
            return _neighboursGrid;
        }
    }


    public ChunkIndex(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Rounds to the nearest index, so a chunk spans half a size on each side of its centre. With
    /// size 16, x = 23 gives 1.44 → 1 and x = 25 gives 1.56 → 2. Mathf.RoundToInt sends exact
    /// halves to the even integer, and y is always 0.
    /// </summary>
    public static ChunkIndex GetFromPosition(Vector3 position, int size)
    {
        return new ChunkIndex(Mathf.RoundToInt(position.x/size),0,Mathf.RoundToInt(position.z/size));
    }

    /// <summary>
    /// Steps by size - 1, so neighbouring chunks share their border sample: with size 65, index x =
    /// 2 starts at grid 128.
    /// </summary>
    public WorldGenerator.Vector2i GetGridPosition(int size)
    {
        return new WorldGenerator.Vector2i((x) * ( size - 1),  (z) *( size - 1));
    }
    
    /// <summary>
    /// x is negated before the offset is added, unlike in GetGlobalY and GetGlobalZ.
    /// </summary>
    public int GetGlobalX(int size, int px)
    {
        return -((x) * (size - 1)  + px) + 512;
    }
    
    public int GetGlobalY(int size, int py)
    {
        return ((y) * (size - 1)  + py + 512);
    }
    
    public int GetGlobalZ(int size, int pz)
    {
        return ((z) * (size - 1)  + pz + 512);
    }

    

    public Vector3 GetWorldPosition(int size)
    {
        return new Vector3(size * x,size * y,size*z);
    }
    
    /// <summary>
    /// After subtracting halfSize, z is floor(temp / dataSize) and x is the negated floor; the
    /// second grid coordinate becomes z. Integer division truncates toward zero, so the remainder
    /// checks correct negative values: with dataSize 64, tempx = -10 gives 0 then 0 + 1 = 1, and
    /// tempy = -10 gives 0 then 0 - 1 = -1.
    /// </summary>
    public static ChunkIndex ChunkIndexFromGlobalGrid(Vector2i gridPos, int halfSize, int dataSize)
    {
        int x = 0;
        int tempx = gridPos.x - halfSize;
        x = -tempx / dataSize;
        if (tempx % dataSize != 0 && tempx < 0 )
        {
            x += 1;
        }
        
        int y = 0;
        int tempy = gridPos.y - halfSize ;
        
        y = tempy / dataSize;
        if (tempy % dataSize != 0 && tempy < 0 )
        {
            y -= 1;
        }
        
       
        return new ChunkIndex(x, 0,y);
    }
    
    /// <summary>
    /// Reads half the texture size and dataSize - 1 from the WorldSupervisor config.
    /// </summary>
    public static ChunkIndex ChunkIndexFromGlobalGrid(Vector2i gridPos)
    {
        int halfSize = WorldSupervisor.instance.GetWorldConfig().sizeOfTexture / 2;
        int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize - 1;
        return ChunkIndexFromGlobalGrid(gridPos, halfSize, dataSize);
    }
    
    /// <summary>
    /// Floors the float position to integer grid cells first.
    /// </summary>
    public static ChunkIndex ChunkIndexFromGlobalGrid(Vector2 gridPos)
    {
        int halfSize = WorldSupervisor.instance.GetWorldConfig().sizeOfTexture / 2;
        int dataSize = WorldSupervisor.instance.GetWorldConfig().dataSize - 1;
        return ChunkIndexFromGlobalGrid(Vector2i.FloorVec2(gridPos), halfSize,dataSize);
    }

    public Vector2i RealPositionToGridRound(Vector3 position, int size, int gridSize)
    {
        return Vector2i.RoundVec2(RealPositionToGrid(position, size, gridSize));
    }

    /// <summary>
    /// ratio is world units per grid cell when gridSize samples span size units. With size 64 and
    /// gridSize 65 it is 1, and the chunk centre maps to (32, 32). The input's y is ignored.
    /// </summary>
    public Vector2 RealPositionToGrid(Vector3 position, int size, int gridSize)
    {
        var ratio = size / (float) (gridSize -1);
        var startPos = position - GetBottomLeftPosition(size);
        return new Vector2(startPos.x / ratio,startPos.z / ratio);
    }

    /// <summary>
    /// Scales by size / gridSize, then adds the bottom-left corner; y is taken from yPos.
    /// </summary>
    public Vector3 GridPositionToRealPosition(Vector2 gridPos, int size, int gridSize, float yPos= 0)
    {
        var ratio = size /(float) gridSize;
        return new Vector3(gridPos.x*ratio,yPos,gridPos.y*ratio) + GetBottomLeftPosition(size);
    }

    /// <summary>
    /// Centre minus half a chunk on x and z; y is not shifted.
    /// </summary>
    public Vector3 GetBottomLeftPosition(int size)
    {
        return new Vector3(size * x - size * 0.5f, size * y, size * z - size *0.5f);
    }

    public ChunkIndex AddCreate(int x = 0,int y = 0,int z = 0)
    {
        return new ChunkIndex(this.x + x , this.y +y, this.z + z);
    }

    public override string ToString()
    {
        return string.Format("{0}_{1}_{2}",x,y,z);
    }

    /// <summary>
    /// Requires the exact same runtime type, so a derived class never equals a plain ChunkIndex.
    /// </summary>
    public override bool Equals(System.Object obj)
    {

        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        
        ChunkIndex index = (ChunkIndex) obj;
        return ( x == index.x) && ( y == index.y) && (z == index.z);
    }

    /// <summary>
    /// Base-31 combination of the coordinates, consistent with Equals: (1, 0, 2) gives 31 + 1 = 32,
    /// then 32 × 31 + 0 = 992, then 992 × 31 + 2 = 30754. Large values wrap around.
    /// </summary>
    public override int GetHashCode()
    {
        
        int iPrime = 31;
        int hash = iPrime + x;
        hash = iPrime * hash + y;
        hash = iPrime * hash + z;
        return hash;
    }

    /// <summary>
    /// Direction of this index as seen from the argument. The x difference wins over z, so a
    /// diagonal offset reports Right or Left, and equal indexes fall through to Left.
    /// </summary>
    public Direction GetChunkDir(ChunkIndex index)
    {
        var horizontalDir = this.x - index.x;
        var verticalDir = this.z - index.z;
        if (horizontalDir > 0)
        {
            return Direction.Right;
        }

        if (horizontalDir < 0)
        {
            return Direction.Left;
        }

        if (verticalDir > 0)
        {
            return Direction.Top;
        }

        if (verticalDir < 0)
        {
            return Direction.Bottom;
        }

        return Direction.Left;
    }

    /// <summary>
    /// Reused by every GetSpiral call on this instance, so the returned list is overwritten by the
    /// next call.
    /// </summary>
    private List<ChunkIndex> toReturn = new List<ChunkIndex>();
    /// <summary>
    /// Walks outward from this index with legs along +z, +x, -z and -x, using each leg length twice
    /// before growing it by one, up to size. The result holds 1 + size × (size + 1) indexes for
    /// size ≥ 1, e.g. 13 for size 3; size 0 or below behaves like 1 and gives 3.
    /// </summary>
    public List<ChunkIndex> GetSpiral(int size)
    {
        toReturn.Clear();
       int leg = 0;
         int i = 1;
         toReturn.Add(this);
         int rept = 0;
         while(true){

             for (int j = 0; j < i; j++)
             {
                 if (leg == 0)
                 {
                     toReturn.Add(toReturn[toReturn.Count - 1].AddCreate(0,0,1));
                 }
                 else if (leg == 1)
                 {
                     toReturn.Add(toReturn[toReturn.Count - 1].AddCreate(1,0,0));
                 }
                 else if (leg == 2)
                 {
                     toReturn.Add(toReturn[toReturn.Count - 1].AddCreate(0,0,-1));
                 }
                 else
                 {
                     toReturn.Add(toReturn[toReturn.Count - 1].AddCreate(-1,0,0));
                 }
             }

             leg = (leg + 1)% 4;
             rept++;
             if (rept > 1)
             {
                 rept = 0;
                 if(i < size )
                     i++;
                 else
                 {
                     break;
                 }
             }
         }

         return toReturn;

    }
    
  
    

    /// <summary>
    /// All (2·range + 1)² indexes of the square, this one included, ordered by x and then z.
    /// </summary>
    public List<ChunkIndex> GetRect(int range)
    {
        var indexes = new List<ChunkIndex>();
        for(var i = -range; i <= range; i++)
        for (var j = -range; j <= range; j++)
        {
            indexes.Add(this.AddCreate(i,0,j));
        }
        return indexes;
    }
    
     /// <summary>
     /// Only the ring at exactly range steps in Chebyshev distance: 4 × (2·range - 1) edge cells
     /// plus 4 corners, 8 × range in all, e.g. 8 for range 1.
     /// </summary>
     public List<ChunkIndex> GetRangeAround(int range)
    {
        var indexes = new List<ChunkIndex>();
        if (range == 0)
        {
            indexes.Add(this);
            return indexes;
        }
        
        for(var i = -range + 1; i < range; i++)
            {
                indexes.Add(this.AddCreate(i,0,range));
                indexes.Add(this.AddCreate(i,0,-range));
                indexes.Add(this.AddCreate(range,0,i));
                indexes.Add(this.AddCreate(-range,0,i));
            }

        indexes.Add(this.AddCreate(range, 0, range));
        indexes.Add(this.AddCreate(range, 0, -range));
        indexes.Add(this.AddCreate(-range, 0, range));
        indexes.Add(this.AddCreate(-range, 0, -range));

        return indexes;
    }

  
    /// <summary>
    /// The four orthogonal neighbours, in the order Top, Right, Bottom, Left.
    /// </summary>
    private List<ChunkIndex> GetNeighboursGrid()
    {
        var toReturn = new List<ChunkIndex>();
        
        toReturn.Add(GetNeighbour(Direction.Top)); 
        toReturn.Add(GetNeighbour(Direction.Right));
        toReturn.Add(GetNeighbour(Direction.Bottom));
        toReturn.Add(GetNeighbour(Direction.Left));
        
        return toReturn;
    }
    
    
    
    /// <summary>
    /// One entry per Direction value, in declaration order; a value without a case in GetNeighbour
    /// adds this index itself.
    /// </summary>
    private List<ChunkIndex> GetNeighbours()
    {
        var toReturn = new List<ChunkIndex>();

        foreach (Direction type in (Direction[]) Enum.GetValues(typeof(Direction)))
        {
            toReturn.Add(GetNeighbour(type));
        };
        
        return toReturn;
    }

    /// <summary>
    /// Top is +z and Right is +x; the diagonal cases combine both.
    /// </summary>
    public ChunkIndex GetNeighbour(Direction dir)
    {
        switch (dir)
        {
                case Direction.Top:
                    return this.AddCreate(0,0,1);
                case Direction.TopRight:
                    return this.AddCreate(1,0,1);
                case Direction.Right:
                    return this.AddCreate(1,0,0);
                case Direction.BottomRight:
                    return this.AddCreate(1,0,-1);
                case Direction.Bottom:
                    return this.AddCreate(0,0,-1);
                case Direction.BottomLeft:
                    return this.AddCreate(-1,0,-1);
                case Direction.Left:
                    return this.AddCreate(-1,0,0);
                case Direction.TopLeft:
                    return this.AddCreate(-1,0,1);
            default:
                return this; 
        }
    }

    /// <summary>
    /// Delegates to Equals, so only another ChunkIndex with the same coordinates matches.
    /// </summary>
    public bool IsEqual(IVector3Index other)
    {
        return Equals(other);
    }


    public int GetX()
    {
        return x;
    }

    public int GetY()
    {
        return y;
    }

    public int GetZ()
    {
        return z;
    }
}
