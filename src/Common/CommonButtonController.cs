// The shared click feedback of buttons (a sound and a press animation on a device; nothing is
// drawn or played here).
using UnityEngine;

public class CommonButtonController : MonoBehaviour
{
}
