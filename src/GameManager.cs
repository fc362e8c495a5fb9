/*
 * Runs the single persistent game controller. It holds hp, score, wave speed and the Dead, Menu
 * and Pause flags that Enemy and Player read, and it drives music, screen fades and camera zoom
 * through tweens. StartGame zooms the camera in, and when the zoom finishes GameZoomDone starts
 * one spawn loop per SpawnTime entry plus a loop that speeds waves up every seven seconds. Die and
 * PauseBack lead to BackToMenu, which resets the run, clears enemies and zooms back out to the
 * title screen. The high score and the audio and shake settings are stored through
 * ReadWriteSaveManager.
 */
using DG.Tweening;
using EZCameraShake;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{

    //Variables
    public static GameManager Instance;
    /// <summary>
    /// Enemies spawn at a random x from -4 to 4 and at y = 6.5 or -6.5, above or below the centre.
    /// </summary>
    private const float SPAWN_X = 4f;
    private const float SPAWN_Y = 6.5f;
    public bool Dead = false;
    [Header("Big Chomp")]
    public int Hp = 5;
    public float WaveSpeed = 1f;
    public bool Menu = false;
    public List<GameObject> hearts;
    [SerializeField]
    private List<Vector2> heartPositions;

    [Header("Audio")]
    public bool Audio = true;

    [Header("Tween")]
    public Camera cam;
    public float camZoomTime;
    public Ease camEase;
    public float menuAlphaTime;
    public Ease menuAlphaEase;

    [Header("Stats")]
    public int Score = 0;
    public bool Pause = false;
    public List<float> SpawnTime; //spawn time cooldowns for each type of enemy

    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text hiScoreText;

    [Header("Prefabs")]
    [SerializeField]
    private Player player;
    [SerializeField]
    private GameObject enemy;
    [SerializeField]
    private GameObject enemyBig;
    [SerializeField]
    private GameObject enemyEx;
    [SerializeField]
    private GameObject destroyAll;
    [SerializeField]
    private SpriteRenderer rock;
    [SerializeField]
    private AudioClip songGame;
    [SerializeField]
    private AudioClip songMenu;
    [SerializeField]
    private Image audioSprite;
    [SerializeField]
    private Sprite audioSpriteOn;
    [SerializeField]
    private Sprite audioSpriteOff;

    [Header("Screens")]
    [SerializeField]
    private CanvasGroup titleScreen;
    [SerializeField]
    private CanvasGroup creditsScreen;
    public CanvasGroup gameScreen;
    public CanvasGroup pauseScreen;

    private AudioSource audi;
    /// <summary>
    /// Counts TakeScreenshot calls; only every tenth call saves a file.
    /// </summary>
    private int debugScreenshot = 0;
    
    void Awake()
    {
        // The first instance becomes Instance, and a later duplicate destroys its own object.
        if(Instance == null)
        {
            Instance = this;
        } else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
    }

	void Start()
	{
		hiScoreText.text = "HiScore: " + ReadWriteSaveManager.Instance.GetData("hiscore", 0, false);

        // Records each heart's starting UI position so ResetValues can move dropped hearts back;
        // hearts needs at least as many entries as heartPositions.
        for (int i = 0; i < heartPositions.Count; i++)
		{
            heartPositions[i] = hearts[i].GetComponent<RectTransform>().anchoredPosition;
		}

        audi = GetComponent<AudioSource>();
        Audio = ReadWriteSaveManager.Instance.GetData("audio", true, false);
        audi.clip = songMenu;
        if (Audio)
        {
            audi.Play();
            audioSprite.sprite = audioSpriteOn;
        }
        else
        {
            audioSprite.sprite = audioSpriteOff;
        }

        // These are the starting cooldowns in seconds for each spawn loop, so SpawnTime needs at
        // least six elements; ResetValues restores the same numbers.
        SpawnTime[0] = 1f;
        SpawnTime[1] = 3f;
        SpawnTime[2] = 5f;
        SpawnTime[3] = 9f;
        SpawnTime[4] = 8f;
        SpawnTime[5] = 5f;
    }

    #region Utilities

    public void ScreenShake(float mag, float roughness, float fadeIn, float fadeOut)
    {
        // The shake is skipped when the saved options_shake flag is false.
        if (ReadWriteSaveManager.Instance.GetData("options_shake", true, false))
        {
            CameraShaker.Instance.ShakeOnce(mag, roughness, fadeIn, fadeOut);
        }
    }

    public void TakeScreenshot()
    {
        debugScreenshot++;
        if(debugScreenshot%10 == 0)
        ScreenCapture.CaptureScreenshot("screenshot" + debugScreenshot + ".png");
    }

    #endregion

    #region Game Functions

    /// <summary>
    /// Returns everything a run changes to its starting state; BackToMenu calls it before the
    /// camera zooms out.
    /// </summary>
    public void ResetValues()
    {
        Hp = 5;
        Dead = false;
        Score = 0;
        WaveSpeed = 1f;
        scoreText.text = "SCORE: 0";
        // A DestroyAll at the origin removes the enemies left over from the run.
        Instantiate(destroyAll, Vector3.zero, Quaternion.identity);
        hiScoreText.text = "HiScore: " + ReadWriteSaveManager.Instance.GetData("hiscore", 0, false);

        SpawnTime[0] = 1f;
        SpawnTime[1] = 3f;
        SpawnTime[2] = 5f;
        SpawnTime[3] = 9f;
        SpawnTime[4] = 8f;
        SpawnTime[5] = 5f;

        // Stops each heart's fall and puts it back at the position recorded in Start.
        for (int i = 0; i < heartPositions.Count; i++)
        {
            hearts[i].GetComponent<Rigidbody2D>().gravityScale = 0f;
            hearts[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            hearts[i].GetComponent<RectTransform>().anchoredPosition = heartPositions[i];
        }
        // Ends the spawn and speed-up loops started by GameZoomDone, along with any other
        // coroutine on this object.
        StopAllCoroutines();
    }

    public void LoseHp()
    {
        // Hp also indexes the heart to drop: going from 5 to 4 drops hearts[4], the last one, by
        // giving it a large gravity scale.
        if (Hp > 0)
        {
            Hp -= 1;
            hearts[Hp].GetComponent<Rigidbody2D>().gravityScale = 150f;
        }
    }

    public void Die()
    {
        Dead = true;
        //retrieve high score
        if (Score > ReadWriteSaveManager.Instance.GetData("hiscore", 0, false))
        {
            // The saved high score is replaced only when Score is strictly greater.
            ReadWriteSaveManager.Instance.SetData("hiscore", Score, true);
        }
        DisplayGameScreen(false);
        // After 1.5 seconds BackToMenu switches back to the menu music and resets the run.
        StartCoroutine(BackToMenu(1.5f, false));
    }

    public void ScoreUpdate(int s)
    {
        Score += s;
        scoreText.text = "SCORE: " + Score;
    }

    /// <summary>
    /// Waits this loop's cooldown times a random 0.85 to 1.15, spawns one enemy, then schedules
    /// itself again while the player is alive. The index i chooses which SpawnTime entry paces the
    /// loop, not which kind of enemy appears.
    /// </summary>
    IEnumerator SpawnShips(int i)
    {
        yield return new WaitForSeconds(SpawnTime[i] * Random.Range(0.85f, 1.15f));
        // Random.Range(0, 2) returns 0 or 1, so r picks the top (1) or bottom (-1) edge with even
        // odds.
        int r = Random.Range(0, 2);
        if (r == 0)
        {
            r = 1;
        }
        else
        {
            r = -1;
        }
        // After three speed-ups (1 + 3 * 0.02 = 1.06 > 1.04) big ships appear, and after
        // seven (1.14 > 1.12) exploding ones too. Random.Range(0, 50) returns 0 to 49, so big
        // ships take 4 of 50 rolls.
        if (WaveSpeed > 1.12)
        { //amount of weird and fast ships depends on speed of wave
            if (Random.Range(0, 50) > 45)
            {
                Instantiate(enemyBig, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
            }
            else if (Random.Range(0, 50) > 42)
            {
                Instantiate(enemyEx, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
            }
            else
            {
                Instantiate(enemy, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
            }
            
        }
        else if (WaveSpeed > 1.04)
        {
            if (Random.Range(0, 50) > 45)
            {
                Instantiate(enemyBig, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
            }
            else
            {
                Instantiate(enemy, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
            }
        }
        else
        {
            Instantiate(enemy, new Vector3(Random.Range(-SPAWN_X, SPAWN_X), SPAWN_Y * r, 1f), Quaternion.identity);
        }
        // Once Dead is set, the loop ends after this spawn instead of scheduling another.
        if (!Dead)
        {
            StartCoroutine(SpawnShips(i));
        }
    }

	/// <summary>
	/// Every seven seconds it raises WaveSpeed by 0.02, which also speeds up enemy movement, and
	/// cuts each cooldown by a thirtieth: a 3-second cooldown becomes 2.9, then about 2.803.
	/// </summary>
	IEnumerator SpawnFaster()
	{
		yield return new WaitForSeconds(7f);
        WaveSpeed += 0.02f;
        for (int i = 0; i < SpawnTime.Count; i++)
		{
            SpawnTime[i] -= SpawnTime[i] / 30;
		}
        if (!Dead)
        {
            StartCoroutine(SpawnFaster());
        }
	}

    /// <summary>
    /// Hides the title, switches to the game music and zooms the camera to size 5; play begins only
    /// when the zoom completes and calls GameZoomDone.
    /// </summary>
    public void StartGame()
    {
        DisplayTitleScreen(false);
        audi.Stop();
        audi.clip = songGame;
        if (Audio)
        {
            audi.Play();
        }
        cam.DOOrthoSize(5f, camZoomTime).SetEase(camEase).OnComplete(GameZoomDone);
    }

    public void GameZoomDone()
    {
        Debug.Log("zoom done");
        // Clearing Menu lets enemies move and the player shoot.
        Menu = false;
        DisplayGameScreen(true);
        // Starts one spawn loop per SpawnTime entry, six loops with the cooldowns set in Start.
        for (int i = 0; i < SpawnTime.Count; i++)
        {
            StartCoroutine(SpawnShips(i));
        }
        StartCoroutine(SpawnFaster());
    }

    public void MenuZoomDone()
    {
        Debug.Log("zoom done");
        DisplayTitleScreen(true);
    }

    /// <summary>
    /// Starts the return to the menu almost at once with splash set, so the game music keeps
    /// playing, and triggers the player's Splash animation one second later.
    /// </summary>
    public void BackToMenuSplash()
    {
        Invoke("PlayerSplashAppear", 1f);
        StartCoroutine(BackToMenu(0.01f, true));
    }

    public void PlayerSplashAppear()
    {
        player.GetComponent<Animator>().SetTrigger("Splash");
    }

    /// <summary>
    /// After t seconds it sets Menu, restores the menu song unless splash is set, sends the player
    /// to standby and resets the run. It then zooms to size 3.5, and when the zoom ends
    /// MenuZoomDone fades the title in.
    /// </summary>
    IEnumerator BackToMenu(float t, bool splash)
    {
        yield return new WaitForSeconds(t);
        Menu = true;
        if (!splash)
        {
            audi.Stop();
            audi.clip = songMenu;
            if (Audio)
            {
                audi.Play();
            }
        }
        player.BackToStandby();
        ResetValues();
        cam.DOOrthoSize(3.5f, camZoomTime).SetEase(camEase).OnComplete(MenuZoomDone);
    }

    public void AudioSwitch()
    {
        // Flips the audio flag and saves it, then pauses or plays the music and swaps the button
        // sprite to match.
        Audio = !Audio;
        ReadWriteSaveManager.Instance.SetData("audio", Audio, true);

        if (!Audio)
        {
            audi.Pause();
            audioSprite.sprite = audioSpriteOff;
        }
        else
        {
            audi.Play();
            audioSprite.sprite = audioSpriteOn;
        }
    }

    #endregion

    #region UI Functions

    /// <summary>
    /// Fades the title in or out over menuAlphaTime and sets whether it takes input. Showing it
    /// also hides the credits, and DisplayCreditsScreen hides the title the same way, so showing
    /// either one hides the other.
    /// </summary>
    public void DisplayTitleScreen(bool b)
    {
        if (b)
        {
            titleScreen.DOKill(true); //kill any possibly lingering tweens
            titleScreen.DOFade(1, menuAlphaTime).SetEase(menuAlphaEase);
			DisplayCreditsScreen(false);
        }
        else
        {
            titleScreen.DOKill(true); //kill any possibly lingering tweens
            titleScreen.DOFade(0, menuAlphaTime).SetEase(menuAlphaEase);
        }
        titleScreen.blocksRaycasts = b;
        titleScreen.interactable = b;
    }

    public void DisplayCreditsScreen(bool b)
	{
        if (b)
        {
            creditsScreen.DOKill(true); //kill any possibly lingering tweens
            creditsScreen.DOFade(1, menuAlphaTime).SetEase(menuAlphaEase);
            DisplayTitleScreen(false);
        }
        else
        {
            creditsScreen.DOKill(true); //kill any possibly lingering tweens
            creditsScreen.DOFade(0, menuAlphaTime).SetEase(menuAlphaEase);
        }
        creditsScreen.blocksRaycasts = b;
        creditsScreen.interactable = b;
    }

    void DisplayGameScreen(bool b)
    {
        if (b)
        {
            gameScreen.DOKill(true);
            gameScreen.DOFade(1, menuAlphaTime).SetEase(menuAlphaEase);
        }
        else
        {
            gameScreen.DOKill(true);
            gameScreen.DOFade(0, menuAlphaTime).SetEase(menuAlphaEase);
        }
        // The game screen takes touches and clicks only while it is shown.
        gameScreen.blocksRaycasts = b;
        gameScreen.interactable = b;
        if (player)
        {
            player.GetComponent<Animator>().SetBool("Sing", false); //just so the swipe animation doesn't end up being stuck on if you are pressing when the game ends
        }
    }

    /// <summary>
    /// Toggles pause. Setting Menu along with Pause stops enemy movement and shooting. A timeScale
    /// of 0 halts physics and the scaled waits in the spawn loops. The pause and game screens swap
    /// at once, without tweens.
    /// </summary>
    public void PauseGame()
	{
        Pause = !Pause;
        Menu = Pause;
        // Music is touched only when audio is on, so a muted game stays silent when it resumes.
        if (Audio)
        {
            if (Pause)
            {
                audi.Pause();
            }
            else
            {
                audi.Play();
            }
        }
        Time.timeScale = Pause ? 0 : 1;
        pauseScreen.alpha = Pause ? 1 : 0;
        pauseScreen.interactable = Pause;
        pauseScreen.blocksRaycasts = Pause;
        gameScreen.alpha = Pause ? 0 : 1;
        gameScreen.interactable = !Pause;
        gameScreen.blocksRaycasts = !Pause;
    }

    /// <summary>
    /// When called while paused, PauseGame unpauses, which restores timeScale so BackToMenu's wait
    /// can run out. Menu is then set again to keep enemies and shooting stopped, enemies are
    /// cleared, and the menu returns after 0.25 seconds.
    /// </summary>
    public void PauseBack()
	{
        PauseGame();
        Menu = true;
        Instantiate(destroyAll, Vector3.zero, Quaternion.identity);
        DisplayGameScreen(false);
        StartCoroutine(BackToMenu(0.25f, false));
    }

    #endregion
}
