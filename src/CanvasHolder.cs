/*
 * Component with no members; it only marks the object it is added to.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasHolder : MonoBehaviour
{
}
