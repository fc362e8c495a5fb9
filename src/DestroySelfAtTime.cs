/*
 * Destroys its own object 1.5 seconds after it starts; the empty Update adds no behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroySelfAtTime : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(DestroySelf());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }
}
