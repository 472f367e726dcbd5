/*
 * Drives the player character: A/D keys or the on-screen move flags push the body sideways, and
 * the first push of a run calls StartLift and, when gameManager.canContinue is true, cross-fades
 * from menu music to game music. Balloons raise mass by balloonCount and lower gravityScale
 * through AddBalloon and RemoveBalloon. Reaching zero balloons, or touching an object tagged Enemy
 * or EnemyMoving, clears alive and starts Lose, which saves and then opens the continue,
 * leaderboard or offline panel. ContinueLevel offers a rewarded ad whose result restarts the run
 * or returns to the menu, with GameManager carrying lastScore and canContinue across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
    private GameManager gameManager;

    public GameObject balloonPrefab;
    private Rigidbody2D rb;
    public float movePower;
    public bool moveLeft;
    public bool moveRight;
    public bool started;
    private Text heightScore;
    private SpriteRenderer sr;
    public GameObject loseContinue;
    public GameObject leaderboards;
    public GameObject enterName;
    public GameObject noInternetLose;

    public int balloonCount = 1;
    public bool alive = true;

    public AudioClip gameMusic;
    public AudioClip menuMusic;
    public AudioClip buttonSound;
    public AudioClip balloonPickUpSound;
    public AudioClip fallSound;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        GameObject.Find("Canvas/SafeArea/Gold").GetComponent<Text>().text = "x " + gameManager.gold.ToString();

        heightScore = GameObject.Find("Canvas/SafeArea/Heigth").GetComponent<Text>();

        // canContinue is false only after a fully watched ad, so the player resumes at the last
        // recorded height; the ground is moved to one unit below that point and its first child is
        // hidden.
        if(!gameManager.canContinue)
        {
            transform.position = new Vector2(0, gameManager.lastScore);
            GameObject ground = GameObject.Find("Ground");
            ground.transform.position = new Vector3(ground.transform.position.x, transform.position.y - 1, ground.transform.position.z);
            ground.transform.GetChild(0).gameObject.SetActive(false);
        }

        // The menu track is restarted only when a different clip is loaded, so one already playing
        // carries on uninterrupted.
        if (gameManager.canContinue && gameManager.musicSource.clip != menuMusic)
        {
            gameManager.PlayMusic(menuMusic);
            gameManager.musicSource.volume = 1.0f;
        }

        Time.timeScale = 1.0f;
    }

    void Update()
    {
        if (alive)
        {
            // Left wins: if left and right are both held, only this branch runs.
            if (Input.GetKey(KeyCode.A) || moveLeft)
            {
                Move(-1);
                sr.flipX = false;

                // The first sideways input of a run begins the lift; the music fade is skipped on
                // a resumed run, where canContinue is false.
                if (!started)
                {
                    StartLift();
                    if (gameManager.canContinue)
                    {
                        StartCoroutine(MusicFade());
                    }
                }
            }
            else if (Input.GetKey(KeyCode.D) || moveRight)
            {
                Move(1);
                sr.flipX = true;

                if (!started)
                {
                    StartLift();
                    if (gameManager.canContinue)
                    {
                        StartCoroutine(MusicFade());
                    }
                }
            }

            // Shown with one decimal, e.g. 12.36 displays "12.4"; lastScore is updated every frame
            // so Start can place a continued run at that height.
            heightScore.text = transform.position.y.ToString("F1");
            gameManager.lastScore = transform.position.y;
        }
    }

    public void PlayButtonSound()
    {
        gameManager.PlaySFX(buttonSound);
    }

    private void StartLift()
    {
        GetComponent<Rigidbody2D>().gravityScale = 0.9f;
        started = true;
    }

    public void AddBalloon()
    {
        // Hue is random while saturation and value are fixed at 1, so every balloon gets a fully
        // saturated, bright colour.
        AddBalloon(Random.ColorHSV(0f, 1f, 1f, 1f, 1f, 1f));
    }

    public void AddBalloon(Color balloonColor)
    {
        if (alive)
        {
            gameManager.PlaySFX(balloonPickUpSound);

            // Mass equals balloonCount and gravityScale drops 0.02 per balloon above one; e.g. at
            // 3 balloons mass is 3 and gravityScale is 0.9 - 2 * 0.02 = 0.86, followed by an
            // upward kick of 200.
            balloonCount++;
            GameObject balloon = Instantiate(balloonPrefab, this.gameObject.transform, false);
            balloon.GetComponent<SpriteRenderer>().color = balloonColor;
            balloon.GetComponent<SpringJoint2D>().connectedBody = this.gameObject.GetComponent<Rigidbody2D>();
            balloon.GetComponent<SpringJoint2D>().distance = Random.Range(0.05f, 0.3f);
            balloon.transform.localPosition = new Vector2(Random.Range(-0.2f, 0.2f), 0.3f);
            GetComponent<Rigidbody2D>().mass = balloonCount;
            GetComponent<Rigidbody2D>().gravityScale = 0.9f - (balloonCount - 1) * 0.02f;
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * 200f);
            
            // Balloons alternate between layers 8 and 9 by count parity: even counts go on layer
            // 8, odd counts on layer 9.
            if(balloonCount % 2 == 0)
            {
                balloon.layer = 8;
            }
            else
            {
                balloon.layer = 9;
            }
        }
    }

    public void RemoveBalloon()
    {
        // The count and physics update even when already dead; Lose can start only once because
        // alive is cleared before the coroutine begins.
        balloonCount--;
        GetComponent<Rigidbody2D>().mass = balloonCount;
        GetComponent<Rigidbody2D>().gravityScale = 0.9f - (balloonCount - 1) * 0.02f;

        if (balloonCount < 1 && alive)
        {
            alive = false;
            StartCoroutine(Lose());
        }
    }

    public void Move(int dir)
    {
        // The force scales with balloonCount to match the heavier mass, and with frame time; e.g.
        // movePower 100, dir -1, 2 balloons and deltaTime 0.02 give a force of -4.
        rb.AddForce(new Vector2(movePower * dir * balloonCount * Time.deltaTime, 0), ForceMode2D.Force);
    }

    public void SetMoveLeft(bool value)
    {
        moveLeft = value;
    }

    public void SetMoveRight(bool value)
    {
        moveRight = value;
    }

    /// <summary>
    /// Saving happens before the two-second wait, so gold collected this run is kept even if the
    /// player leaves during the fall.
    /// </summary>
    IEnumerator Lose()
    {
        gameManager.SaveGame();

        gameManager.PlaySFX(fallSound);

        yield return new WaitForSeconds(2f);

        // Offline always shows noInternetLose; online shows the continue offer if one is still
        // available, otherwise the leaderboard path.
        if(gameManager.online)
        {
            if (gameManager.canContinue)
            {
                loseContinue.SetActive(true);
            }
            else
            {
                ShowLeaderboard();
            }
        }
        else
        {
            noInternetLose.SetActive(true);
        }
    }

    public void ShowLeaderboard()
    {
        // Check Player Name
        if (gameManager.playerName == "" || gameManager.playerName == "Sanchez")
        {
            enterName.SetActive(true);
        }
        else
        {
            leaderboards.SetActive(true);
        }
    }

    public void ToMenu()
    {
        // Resetting canContinue lets the next run offer a continue again.
        gameManager.canContinue = true;
        gameManager.ToMenu();
    }

    public void RestartLevel()
    {
        gameManager.canContinue = true;
        gameManager.RestartLevel();
    }

    public void ContinueLevel()
    {
        // If the rewardedVideo placement isn't ready, no continue is given and the player goes to
        // the menu.
        if(Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };

            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            gameManager.canContinue = true;
            ToMenu();
        }
    }

    void HandleShowResult(ShowResult result)
    {
        // Only a finished ad grants the continue; setting canContinue false makes Start place the
        // player at lastScore, while a skipped or failed ad goes to the menu.
        if (result == ShowResult.Finished)
        {
            gameManager.canContinue = false;
            gameManager.RestartLevel();
        }
        else
        {
            ToMenu();
        }
    }

    IEnumerator MusicFade()
    {
        // Volume falls 0.01 every 0.12 s, about 12 s from full volume, then gameMusic starts and
        // rises 0.02 every 0.1 s, about 5 s to full.
        while(gameManager.musicSource.volume > 0.0f)
        {
            gameManager.musicSource.volume -= 0.01f;
            yield return new WaitForSeconds(0.12f);
        }

        gameManager.musicSource.clip = gameMusic;
        gameManager.musicSource.Play();

        while (gameManager.musicSource.volume < 1.0f)
        {
            gameManager.musicSource.volume += 0.02f;
            yield return new WaitForSeconds(0.1f);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(alive && (collision.collider.tag == "Enemy" || collision.collider.tag == "EnemyMoving"))
        {
            // On an enemy hit every balloon's joint is released and the body returns to
            // one-balloon mass and base gravity, so it falls.
            SpringJoint2D[] joints = GetComponentsInChildren<SpringJoint2D>();
            foreach(SpringJoint2D joint in joints)
            {
                joint.enabled = false;
                GetComponent<Rigidbody2D>().mass = 1;
                GetComponent<Rigidbody2D>().gravityScale = 0.9f;
            }

            alive = false;
            StartCoroutine(Lose());
        }
    }
}
