/*
 * One stored chat line with its text and a flag for whether the player said it.
 */
using UnityEngine;

public class RememberedChatMessage
{
    public bool player;
    public string message;
}
