/*
 * Moves an enemy toward the world origin while the game is neither over nor in a menu, with a new
 * random speed each frame scaled by the wave speed. It draws sprites that are lower on screen in
 * front of higher ones. Bullets lower its hp through Hurt and explosions through Exploded. Death
 * adds score, may spawn an explosion, disables the collider and triggers the death animation, and
 * the object is removed 0.85 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Enemy : MonoBehaviour
{
    [SerializeField]
    private string enemyType = "notexplode";
    [SerializeField]
    private int hp = 1;
    [SerializeField]
    private int scoreGive = 10;
    [SerializeField]
    private float speedMin = 0.75f;
    [SerializeField]
    private float speedMax = 1.5f;
    [SerializeField]
    private GameObject explode;
    private bool dead = false;
    private SpriteRenderer sr;
    private Animator ani;
    private CircleCollider2D cc;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        ani = GetComponent<Animator>();
        cc = GetComponent<CircleCollider2D>();
        // determine which direction it should face initially
        if (transform.position.x > 0)
        {
            // An enemy that starts right of centre faces the other way, since it will move left
            // toward the origin.
            sr.flipX = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        //move towards center of screen
        if (!GameManager.Instance.Dead && !GameManager.Instance.Menu && !dead)
        {
            transform.position = Vector2.MoveTowards(transform.position, Vector3.zero, Random.Range(speedMin, speedMax) * GameManager.Instance.WaveSpeed * Time.deltaTime);
        }

        // At y = 2 the order is 19800 and at y = -2 it is 20200, so lower enemies draw over higher
        // ones.
        sr.sortingOrder = (int)(transform.position.y * -100) + 20000;
    }

    public void Hurt(GameObject bullet, int dmg)
    {
        hp -= dmg;
        // Only the killing hit scores. Every other hit, including one on an enemy that is already
        // dying, destroys the bullet, while the killing bullet keeps flying.
        if (hp <= 0 && !dead)
        {
            GameManager.Instance.ScoreUpdate(scoreGive);
            if (enemyType == "explode")
            {
                Instantiate(explode, transform.position, Quaternion.identity);
            }
            Dead();
        }
        else
        {
            Destroy(bullet);
        }
    }

    public void Exploded()
    {
        hp = 0; //KA-BOOM
        GameManager.Instance.ScoreUpdate(scoreGive);
        Dead();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Explode")
        {
            Exploded();
        }
    }

    public void Dead()
    {
        StartCoroutine(ActuallyDie());
        dead = true;
        cc.enabled = false;
        // The collider is disabled before the animation plays, so the dying enemy no longer takes
        // hits or hurts the player during its 0.85 seconds.
        ani.SetTrigger("Death");
    }

    IEnumerator ActuallyDie()
    {
        yield return new WaitForSeconds(0.85f);
        Destroy(gameObject);
    }
}
