/*
 * Moves an item over the XZ plane in fixed steps from stick input, with at most one step per time
 * interval. In grid mode the steps and intervals are larger and the position snaps to
 * positionRound. A move is only applied if the new position stays within distanceLimit of origin
 * on the horizontal plane.
 */
using UnityEngine;

public class GridMovement : MonoBehaviour
{
    public GameObject item;
    public InputReader inputReader;
    public float lastTimeMoved;
    public Vector3 origin;
    public float distanceLimit;
    public float moveIncrement = 0.25f;
    public float timeIncrement = 0.005f;
    public float gridMoveInc = 1f;
    public float gridTimeInc = 0.1f;
    public float positionRound = 1f;

    private void Update()
    {
        if (inputReader == null || item == null)
        {
            return;
        }
        float moveStep = ToggleEditorSaving.buildingOnGrid ? gridMoveInc : moveIncrement;
        float timeStep = ToggleEditorSaving.buildingOnGrid ? gridTimeInc : timeIncrement;
        if (Time.time > lastTimeMoved + timeStep)
        {
            PlayerMovement.MovementInput input = inputReader.GetInput();
            if (input == null)
            {
                return;
            }
            Vector3 position = item.transform.position;
            // Axis values of 0.1 or less count as no input, and any larger value moves one whole
            // step in its direction.
            if (Mathf.Abs(input.axisX) > 0.1f)
            {
                position.x = position.x + Mathf.Sign(input.axisX) * moveStep;
            }
            if (Mathf.Abs(input.axisY) > 0.1f)
            {
                position.z = position.z + Mathf.Sign(input.axisY) * moveStep;
            }
            if (ToggleEditorSaving.buildingOnGrid)
            {
                position.x = RoundPosition.RoundToNearest(position.x, positionRound);
                position.z = RoundPosition.RoundToNearest(position.z, positionRound);
            }
            float distance = position.WithY(0f).DistanceTo(origin.WithY(0f));
            if (distance < distanceLimit)
            {
                item.transform.position = position;
            }
            // The timer restarts even when the move was rejected by the distance limit or no axis
            // passed the threshold.
            lastTimeMoved = Time.time;
        }
    }
}
