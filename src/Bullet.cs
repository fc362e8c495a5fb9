/*
 * Moves a projectile along the direction its shooter sets and shows a random note sprite. It is
 * destroyed after three seconds or on touching a "Wall". On touching an "Enemy" it passes its
 * damage on, and that Enemy decides whether the bullet is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Bullet : MonoBehaviour
{
    private float speed = 750f;
    [SerializeField]
    private int dmg = 1;
    private Rigidbody2D rb;
    private Vector3 direction;
    [SerializeField]
    private List<Sprite> musicNotes;
    private SpriteRenderer sr;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(DestroySelf());
        sr.sprite = musicNotes[Random.Range(0, musicNotes.Count)];
    }

    void Update()
    {
        // The speed is multiplied by the frame time, so with a unit direction at 60 fps the
        // velocity is 750 / 60 = 12.5 units per second.
        rb.velocity = speed * direction * Time.deltaTime;
    }

    public void SetDirection(Vector2 d)
    {
        direction = d;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Wall")
        {
            Destroy(gameObject);
        }

        if (other.tag == "Enemy")
        {
            other.GetComponent<Enemy>().Hurt(gameObject, dmg);
        }
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
