/*
 * Runs a fight against two bosses at once, each with its own health slider and weapon, building on
 * MinibossManager. Awake registers it both as the shared BossManager instance and as FinInstance.
 * Start sets up both bosses with their weapons off and calls openingSequence, which pauses the
 * level and starts healthIncrease. That coroutine fills both bars and, halfway through, starts
 * cameraPan, which unpauses the level and arms both bosses. The fight ends only when both bars
 * read zero; endingPan and Update then handle the exit, the corridor and a one-time dialogue near
 * the exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using UnityEngine.Experimental.Rendering.Universal;
using Cinemachine;

public class FinalbossManager : MinibossManager
{
	public static FinalbossManager FinInstance;

	public Slider bossHealth2;
    public GameObject boss2;
    public GameObject bossWeapon2;

    /// <summary>
    /// Set once the exit dialogue has started, so it plays only once per fight.
    /// </summary>
    bool textScened;


	void Awake()
	{
        BossManager.Instance = this;
        FinInstance = this;
	}

	void Start()
	{
        // Looked up first because openingSequence below uses player to immobilize it.
        player = GameObject.Find("hero1");

		Tilemap tilemap = bossRoom.transform.Find("Minimap").GetComponent<Tilemap>();
		Pathfinding.Instance.generateArray(tilemap);

        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);
		// Both bosses start facing the same way; their weapons stay off until cameraPan ends.
		boss.GetComponent<Animator>().SetFloat("faceDir", 1);
        bossWeapon = boss.transform.Find("FireObject").gameObject;
        bossWeapon.SetActive(false);

        boss2.GetComponent<Boss>().setHealth((int)bossHealth2.maxValue);
        boss2.GetComponent<Animator>().SetFloat("faceDir", 1);
        bossWeapon2 = boss2.transform.Find("FireObject").gameObject;
        bossWeapon2.SetActive(false);

        openingSequence();

        bossRoom.transform.Find("Filter").gameObject.SetActive(false);

        // music
        SoundManager.Instance.playMusic(SoundManager.Music.boss);

        player.GetComponent<Abilities>().canUseRecall = false;
	}

	void Update()
	{
		if (defeated)
		{
			if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f, 0)).magnitude < 1)
			{
				if (!goingNext)
				{
					LevelInfo.Instance.nextFloor();
					goingNext = true;
					SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
				}	
			}
			else if (!inCorridor)
			{
				// Entering the corridor is handled once; on later frames the chain falls through
				// to the dialogue check.
				if (player.transform.position.y > 13)
				{
					inCorridor = true;
					exitRoom.SetActive(true);
				}
			}
            else if ((player.transform.position - exitPos).magnitude < 3 && !textScened)
            {
                // Reached only after the corridor has been entered and the player is within 3
                // units of exitPos; the player is held still and the camera stops while the first
                // DevText entry plays.
                textScened = true;
                player.GetComponent<PlayerController>().immobilize(-1f);
                TextManager.Instance.setSentences(TextRepository.DevText[0]);
                TextManager.Instance.startText();
                cameraTarget.GetComponent<CameraTarget>().setMovement(false);
            }
            // Once the text has finished, this restores player movement and camera movement on
            // every later frame, not just once.
            if (textScened && !TextManager.Instance.texting)
            {
                player.GetComponent<PlayerController>().mobilize();
                cameraTarget.GetComponent<CameraTarget>().setMovement(true);
            }
		}
	}


	public override void openingSequence()
	{ 
        LevelInfo.Instance.setPaused(true);
        player.GetComponent<PlayerController>().immobilize(-1f);
        cameraTarget.GetComponent<CameraTarget>().enabled = false;
        bossHealth.value = 0;
        bossHealth2.value = 0;
        // The camera starts at the midpoint between the two bosses.
        cameraTarget.transform.position = (boss.transform.position + boss2.transform.position) / 2;
        StartCoroutine(healthIncrease());
	}
    

    protected override IEnumerator cameraPan()
    {
        CinemachineVirtualCamera vcam = GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>();
        // Over 3 unscaled seconds the camera moves from the bosses' midpoint toward the player,
        // but t / 4.5 stops it two thirds of the way there; CameraTarget then takes over.
        for (float t = 0; t < 3; t += Time.unscaledDeltaTime)
        {
            Vector3 dest = (boss.transform.position + boss2.transform.position) / 2;
            cameraTarget.transform.position = Vector3.Lerp(dest, player.transform.position, t / 4.5f);

            // Lerp gives 2 at t = 0, so the floor of 2.5 holds until t = 0.75; the size then
            // reaches 3 at t = 1.5 and 4 at t = 3.
            vcam.m_Lens.OrthographicSize = Mathf.Max(2.5f, Mathf.Lerp(2, 4, t / 3));
            yield return null;
        }

        started = true;
        LevelInfo.Instance.setPaused(false);
        player.GetComponent<PlayerController>().mobilize();
        vcam.m_Lens.OrthographicSize = 4;
        cameraTarget.GetComponent<CameraTarget>().enabled = true;

        bossWeapon.SetActive(true);
		boss.GetComponent<Animator>().Play("idle");
        bossWeapon2.SetActive(true);
        boss2.GetComponent<Animator>().Play("idle");
    }
    protected override IEnumerator healthIncrease()
    {
        // Real-time wait, so the delay runs regardless of Time.timeScale while the level is
        // paused.
        yield return new WaitForSecondsRealtime(1.5f);

        bool panStarted = false;
        boss.GetComponent<Animator>().Play("mb_open");
        boss2.GetComponent<Animator>().Play("mb_open");

        for (float t = 0; t < 3; t += Time.unscaledDeltaTime)
        {
            // Casting to int fills the bars in whole steps.
            bossHealth.value = (int)Mathf.Lerp(0, bossHealth.maxValue, t / 3);
            bossHealth2.value = (int)Mathf.Lerp(0, bossHealth2.maxValue, t / 3);

            // Starting the pan at 1.5 s overlaps it with the second half of the fill, so the fight
            // begins about 4.5 s after this loop starts.
            if (!panStarted && t > 1.5f)
            {
                panStarted = true;
                StartCoroutine(cameraPan());
            }

            yield return null;
        }

        // Snaps both bars to full, since the loop ends before t reaches exactly 3.
        bossHealth.value = bossHealth.maxValue;
        bossHealth2.value = bossHealth2.maxValue;
    }
    public override void setDefeated(bool b)
    {
        defeated = b;

        if (defeated)
        {
            LevelInfo.Instance.setPaused(true);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            SoundManager.Instance.stopMusic();
            cameraTarget.GetComponent<CameraTarget>().enabled = false;
            // If boss has been destroyed, Unity reports it as null and the camera goes to boss2
            // instead.
            if (boss != null)
            {
                cameraTarget.transform.position = boss.transform.position;
            }
            else
            {
                cameraTarget.transform.position = boss2.transform.position;
            }
            StartCoroutine(endingPan());
        }
    }
    protected override IEnumerator endingPan()
    {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");

        Vector3 orig = cameraTarget.transform.position;
        for (float t = 0; t < 2; t += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, t / 2);
            yield return null;
        }


        // upgrade comes from the base class; when it is set, the player's weapon is swapped for it
        // before healing.
        if (upgrade != null)
        {
            player.GetComponent<Shooting>().swapWeapon(upgrade);
        }

        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);
        SoundManager.Instance.playSound(SoundManager.Sound.heal);
            
        yield return new WaitForSecondsRealtime(0.8f);

        LevelInfo.Instance.setPaused(false);

        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = true;

    }

    public override void setEnemyHealth(int health)
    {
        bossHealth.value = health;

        // Checks for exact zero on both sliders, so the fight ends only when the other boss is
        // also down; a single empty bar is just hidden.
        if (bossHealth.value == 0 && bossHealth2.value == 0)
        {
            setDefeated(true);
            bossHealth.gameObject.SetActive(false);

        }
        else if (bossHealth.value == 0)
        {
            bossHealth.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Counterpart of setEnemyHealth for the second boss and its slider, using the same
    /// both-at-zero rule.
    /// </summary>
    public void setEnemyHealth2(int health)
    {
        bossHealth2.value = health;

        if (bossHealth.value == 0 && bossHealth2.value == 0)
        {
            setDefeated(true);
            bossHealth2.gameObject.SetActive(false);
        }
        else if (bossHealth2.value == 0)
        {
            bossHealth2.gameObject.SetActive(false);
        }
    }

    public override void setMaxEnemyHealth(int health)
    {
        // Only the first slider is resized; bossHealth2 keeps its inspector maximum.
        bossHealth.maxValue = health;
        bossHealth.value = health;
    }
}
