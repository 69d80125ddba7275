// Holds the canvas the states' views are put on.
using UnityEngine;

namespace Common.Managers
{
    public class CanvasManager : Manager
    {
        public Canvas canvas;
    }
}
