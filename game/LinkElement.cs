/*
 * Exposes one public SpriteRenderer field, assignable in the Inspector, with no behavior of its
 * own.
 */
using UnityEngine;

public class LinkElement : MonoBehaviour
{
	public SpriteRenderer image;

}
