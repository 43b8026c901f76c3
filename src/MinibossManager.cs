/*
 * Runs a miniboss fight's intro and outro on top of BossManager. Start sets up the room,
 * pathfinding, boss health and the light list, then calls openingSequence. That pauses the level,
 * freezes the player and parks the camera on the boss. healthIncrease then fills the health bar
 * and, halfway through, starts cameraPan, which hands control back to the player when it ends.
 * endingPan opens the door, clears enemy bullets, pans to the player and heals them. All intro and
 * outro timing uses unscaled or realtime waits, so it does not depend on Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class MinibossManager : BossManager
{
    public static MinibossManager MiniInstance;
    public GameObject bossWeapon;
    public GameObject upgrade;
    public GameObject upgradeEffectPrefab;
    public GameObject playerWhite;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        player = GameObject.Find ("hero1");
        // Builds the pathfinding grid from the tilemap on bossRoom's child named "Minimap"; if
        // that child is missing, Find returns null and this line throws.
        Pathfinding.Instance.generateArray(bossRoom.transform.Find("Minimap").GetComponent<UnityEngine.Tilemaps.Tilemap>());
        // The Boss component's health is seeded from the slider's maxValue, so the bar and the
        // boss start from the same number.
        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);
        boss.GetComponent<Animator>().SetFloat("faceDir",1);
        bossWeapon = boss.transform.Find("FireObject").gameObject;
        // The weapon stays off for the whole intro and is switched back on only at the end of
        // cameraPan.
        bossWeapon.SetActive(false);
        openingSequence();
        bossRoom.transform.Find("Filter").gameObject.SetActive(false);
        SoundManager.Instance.playMusic(SoundManager.Music.boss);
        // Recall is turned off for the fight; nothing in this class turns it back on.
        player.GetComponent<Abilities>().canUseRecall = false;

        lights = new List<GameObject>();
        // Only direct children of bossRoom tagged "Light" are collected; deeper descendants are
        // not searched.
        foreach (Transform sub in bossRoom.transform) {
            if (sub.tag == "Light") {
                lights.Add(sub.gameObject);
            }
        }
        
    }

    public override void openingSequence() {
        LevelInfo.Instance.setPaused(true);
        // Immobilize with -1 has no timed release here; the player is freed by the mobilize call
        // at the end of cameraPan.
        player.GetComponent<PlayerController>().immobilize(-1);
        cameraTarget.GetComponent<CameraTarget>().enabled = false;
        // The bar starts empty so that healthIncrease can animate it from 0 to maxValue.
        bossHealth.value = 0;
        cameraTarget.transform.position = boss.transform.position;
        StartCoroutine(healthIncrease());
    }

    protected virtual IEnumerator cameraPan() {
        CinemachineVirtualCamera vcam = GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>();

        // The loop runs 3 seconds but divides by 4.5, so the camera only gets two-thirds of the
        // way from boss to player (i = 3 gives 3/4.5 ≈ 0.67); the re-enabled CameraTarget takes
        // over after that.
        for (float i = 0; i < 3f; i += Time.unscaledDeltaTime) {
            cameraTarget.transform.position = Vector3.Lerp(boss.transform.position, player.transform.position, i/4.5f);
            // Lerp(2, 4, i/3) is 2 at the start and reaches 2.5 at i = 0.75, so the clamp holds
            // the size at 2.5 for the first 0.75 s and then it widens to 4.
            vcam.m_Lens.OrthographicSize = Mathf.Max(2.5f,Mathf.Lerp(2, 4, i/3));
            
            yield return null;
        }
        // These steps run only once the pan loop ends, so the player gets control and the boss's
        // weapon together.
        started = true;
        LevelInfo.Instance.setPaused(false);
        player.GetComponent<PlayerController>().mobilize();
        vcam.m_Lens.OrthographicSize = 4;
        cameraTarget.GetComponent<CameraTarget>().enabled = true;
        bossWeapon.SetActive(true);
        boss.GetComponent<Animator>().Play("idle");

    }

    protected virtual IEnumerator healthIncrease() {
        // The 1.5 s realtime pause happens before the boss's mb_open animation and the bar fill
        // begin.
        yield return new WaitForSecondsRealtime(1.5f);
        bool panStarted = false;
        boss.GetComponent<Animator>().Play("mb_open");
        for (float i = 0; i < 3f; i += Time.unscaledDeltaTime) {
            // The fill is linear over 3 s and truncated to an int; with maxValue 100, the bar
            // shows 50 at i = 1.5.
            bossHealth.value = (int) Mathf.Lerp(0, bossHealth.maxValue, i/3);
            // The pan starts 1.5 s into the 3 s fill and itself lasts 3 s, so control returns
            // about 1.5 s after the bar is full.
            if (!panStarted && i > 1.5f) {
                panStarted = true;
                StartCoroutine(cameraPan());
            }
            yield return null;
        }
        // The loop exits just before i reaches 3, so the bar is set to maxValue explicitly to end
        // exactly full.
        bossHealth.value = bossHealth.maxValue;
    }

    protected override IEnumerator endingPan() {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");
        Vector3 orig = cameraTarget.transform.position;
        // The lerp targets the player's current position each frame, so the camera still lands on
        // a moving player after 2 s.
        for (float i = 0; i < 2f; i += Time.unscaledDeltaTime) {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, i/2);
            yield return null;
        }
        // The heal amount is PlayerStats.PlayerHealth, the player's full maximum including skill
        // and relic bonuses.
        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);
        SoundManager.Instance.playSound(SoundManager.Sound.heal);
        yield return new WaitForSecondsRealtime(.8f);
        LevelInfo.Instance.setPaused(false);
        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);


        cameraTarget.GetComponent<CameraTarget>().enabled = true;
        
    }

    
}
