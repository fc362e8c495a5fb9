/*
 * Destroys every object tagged "Enemy" that overlaps this trigger, then removes itself after two
 * seconds; GameManager spawns it at the origin to clear the field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyAll : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(DestroySelf());
	}

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Enemy")
        {
            Destroy(other.gameObject);
        }
    }

	IEnumerator DestroySelf()
	{
		yield return new WaitForSeconds(2f);
		Destroy(gameObject);
	}
}
