/*
 * Holds an experience bar's animator and glow image; DestroyMe removes its game object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpBar : MonoBehaviour
{
	public Animator animator;

	public Image glowStrip; 
	public float time = 2f;

	public void DestroyMe()
	{
		DestroyUtil.DestroyIfNotNull(gameObject);
	}
}
