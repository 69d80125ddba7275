// Stand-in for the cross-promotion service: it has no campaigns, so no icon is shown.
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace Common.Crosspromo
{
    public class CrosspromoManager : Manager
    {
        public void TryToShowIconAt(Canvas canvas, State owner, Vector2 anchor)
        {
        }
    }
}
