/*
 * Shows a UI note image with a random sprite and moves it upward, faster each physics step by an
 * amount that grows with screen size, then removes it after four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class BulletUI : MonoBehaviour
{
    private float speed = 5f;
    private Vector3 direction;
    [SerializeField]
    private List<Sprite> musicNotes;
    private Image im;

    void Start()
    {
        im = GetComponent<Image>();
        StartCoroutine(DestroySelf());
        im.sprite = musicNotes[Random.Range(0, musicNotes.Count)];
    }

    void FixedUpdate()
    {
        // Screen.width/250 and Screen.height/250 are integer divisions, so a 1080 by 1920 screen
        // adds 4 * 7 * 0.75 = 21 times the step time.
        speed += ((Screen.width/250) * (Screen.height/250) * 0.75f * Time.deltaTime);
        transform.Translate(speed * Vector2.up);
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(4f);
        Destroy(gameObject);
    }
}
