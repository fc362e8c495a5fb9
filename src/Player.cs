/*
 * Turns touches into shots and handles the player's hits and the idle wave. While the game is
 * neither in a menu nor over, each frame tries a shot toward every touch point, limited by a
 * 0.1-second cooldown, and spawns the bullet a short way along the aim direction. Touching an
 * enemy kills it and costs one heart through GameManager; losing the last heart triggers the death
 * animation and GameManager.Die. Clicking the player while the game and pause screens are hidden
 * plays a wave at most once every 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Player : MonoBehaviour
{
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private GameObject bulletBig;
    private Vector2 shootDistance;
    [SerializeField]
    private Camera cam;
    private SpriteRenderer sr;
    [SerializeField]
    private SpriteRenderer rock;
    private Rigidbody2D rb;
    private bool shootCooldown = true;
    private bool waveCooldown = true;
    private Animator ani;
    private AudioSource audi;
    [SerializeField]
    private List<AudioClip> audioClips;
    [SerializeField]
    private AudioClip sndSplash;
    [SerializeField]
    private AudioClip sndWave;
    [SerializeField]
    private AudioClip sndHurt;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        ani = GetComponent<Animator>();
        audi = GetComponent<AudioSource>();

        // The order is set once here from +100 times y, the opposite sign from Enemy: at y = -1 it
        // is 19900.
        sr.sortingOrder = (int)(transform.position.y * 100) + 20000;
    }

    // Update is called once per frame
    void Update()
    {
        CheckAttackInput();
    }

    void CheckAttackInput()
    {
        if (!GameManager.Instance.Menu && !GameManager.Instance.Dead)
        {
            int touchCount = Input.touchCount;
            if (touchCount > 0)
            {
                // Every touch is tried, but the first shot that fires sets the cooldown, so at
                // most one bullet leaves per frame.
                for (int i = 0; i < touchCount; i++)
                {
                    Shoot(Input.GetTouch(i).position, "normal");
                }
            }
            else
            {
                // With no touch the singing animation stops.
                ani.SetBool("Sing", false);
            }
        }
    }

    public void Shoot(Vector2 touchPos, string type)
    {
        if (!GameManager.Instance.Dead)
        {
            if (shootCooldown)
            {
                // The touch is mapped to world space and turned into a unit direction from the
                // player, dropping z; a touch exactly on the player gives zero and no shot.
                shootDistance = cam.ScreenToWorldPoint(touchPos) - transform.position;
                shootDistance.Normalize();

                if (shootDistance != Vector2.zero)
                {
                    ani.SetBool("Sing", true);
                    GameManager.Instance.ScreenShake(2f, 3.5f, 0f, 0.2f);
                    GameObject b;
                    if (type == "big")
                    {
                        // The bullet spawns at the player position plus the direction divided by 2
                        // for big bullets or by 3 for normal ones; the z term is divided too, so
                        // its z becomes the player's z plus that fraction of it.
                        b = Instantiate(bulletBig, transform.position + new Vector3(shootDistance.x, shootDistance.y, transform.position.z) / 2f, Quaternion.identity);
                    }
                    else
                    {
                        b = Instantiate(bullet, transform.position + new Vector3(shootDistance.x, shootDistance.y, transform.position.z) / 3f, Quaternion.identity);
                    }
                    // Bullet reads this direction every frame to set its velocity, so the
                    // bulletBig prefab must also carry a Bullet component.
                    b.GetComponent<Bullet>().SetDirection(shootDistance);

                    if (GameManager.Instance.Audio)
                    {
                        audi.PlayOneShot(audioClips[Random.Range(0, audioClips.Count)]);
                    }

                    // ShootCooldown clears the flag again and sets it back to true after 0.1
                    // seconds.
                    shootCooldown = false;
                    StartCoroutine(ShootCooldown());
                }
            }
        }
    }

    IEnumerator ShootCooldown()
    {
        shootCooldown = false;
        yield return new WaitForSeconds(0.1f);
        shootCooldown = true;
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Enemy")
        {
            // Calling Dead directly, instead of Hurt, kills the enemy without adding score.
            other.GetComponent<Enemy>().Dead();
            Hurt();
        }
    }

    void Hurt()
    {
        GameManager.Instance.LoseHp();
        audi.PlayOneShot(sndHurt);
        // LoseHp has already lowered Hp, so the hit that brings it to 0 plays the death instead of
        // Hurt.
        if (GameManager.Instance.Hp > 0)
        {
            ani.SetTrigger("Hurt");
        }
        else
        {
            Dead();
        }
    }

    void Dead()
    {
        // The check stops Die from running twice if more hits arrive at zero hp; resetting the
        // Hurt and Menu triggers keeps queued triggers from firing after the death animation
        // starts.
        if (!GameManager.Instance.Dead)
        {
            ani.ResetTrigger("Hurt");
            ani.ResetTrigger("Menu");
            ani.SetTrigger("Dead");

            GameManager.Instance.Die();
        }
    }

    void OnMouseDown()
    {
        Wave();
    }

    public void WaterSplash()
    {
        audi.PlayOneShot(sndSplash);
    }

    public void Wave()
    {
        // Waving needs the cooldown ready, the sprite enabled, and both the game and pause screens
        // fully transparent.
        if (waveCooldown && sr.enabled && GameManager.Instance.gameScreen.alpha == 0 && GameManager.Instance.pauseScreen.alpha == 0)
        {
            audi.PlayOneShot(sndWave);
            ani.SetTrigger("Wave");
            waveCooldown = false;
            // SetWaveCooldown is invoked by name after 1.5 seconds to allow the next wave.
            Invoke("SetWaveCooldown", 1.5f);
        }
    }

    public void SetWaveCooldown()
    {
        waveCooldown = true;
    }

    public void ShowDaRock()
    {
        rock.enabled = true;
    }

    /// <summary>
    /// GameManager.BackToMenu calls this to send the animator to its menu state.
    /// </summary>
    public void BackToStandby()
    {
        ani.SetTrigger("Menu");
    }
}
