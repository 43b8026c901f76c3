/*
 * Reads keyboard and mouse input for the player character, turns it into Rigidbody2D velocity and
 * animator parameters, and aims a child "FireObject" transform toward the cursor. Update samples
 * input and sets the movement vector; FixedUpdate then normalizes it, applies speed and rotates
 * the aim object, so both steps are needed for motion. Immobilization, pause state from LevelInfo
 * and the vanished flag can cut these steps short. Other methods call into Shooting, Abilities,
 * LevelInfo and PlayerStats to shoot in set directions, take or block hits, and hide the character
 * for a while.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private bool mobile = true;
    private float xMove;
    private float yMove;
    protected Vector2 mousePos;
    protected Vector2 movement;
    public Rigidbody2D player;
    public Camera cam;
    protected Animator animator;
    private Transform aimObject;
    private bool vanished;
    private float nextMobileTime;
    private bool isFighting;
    

    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Rigidbody2D>();
        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        animator = GetComponent<Animator>();
        aimObject = player.transform.Find("FireObject");

    }

    // Update is called once per frame
    protected virtual void Update()
    {
        
        // Pause
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
            LevelInfo.Instance.pauseGame();

        // Test Stuff
        if (Input.GetKeyDown(KeyCode.B))
            LevelInfo.Instance.upgradeScreen();

        // Immobilize
        if (!mobile)
        {
            // A nextMobileTime of -1 marks an immobilization with no end; only mobilize clears it.
            if (nextMobileTime == -1)
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }

            if (Time.time > nextMobileTime)
            {
                mobile = true;
            }
            else
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }

        
        
        // Paused
        if(LevelInfo.Instance.getPaused()){
            animator.SetFloat("speed", 0);
            // Update aim object and direction
            changeFaceDir(-209);
            return;
        }
        
        // Movement
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            // If both right and left are held, right wins; up likewise wins over down.
            xMove = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            xMove = -1;
        } else {
            xMove = 0;
        }

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            yMove = 1;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            yMove = -1;
        } else {
            yMove = 0;
        }
        
        // Move aim object
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        movement = new Vector2(xMove, yMove);

        // Animations
        if(Mathf.Abs(movement.normalized.x) <= 0.5)
        {
            // A diagonal gives a normalized x of about 0.707, above 0.5, so it still sets moveX to
            // ±1.
            animator.SetFloat("moveX", 0);
        } else if(movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        } else if(movement.normalized.x < 0)
        {
            animator.SetFloat("moveX", -1);
        }

        // The y threshold is 0.1, so any diagonal also sets moveY to ±1.
        if(Mathf.Abs(movement.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);

        }
        else if(movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if(movement.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }

        animator.SetFloat("speed", movement.magnitude);




    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        
    }

    public void getHit(){
        if(!vanished && !LevelInfo.Instance.isInvinc){

                
            // Random.value at or above SturdyChance means damage, so a SturdyChance of 0.25 blocks
            // about one hit in four.
            if(UnityEngine.Random.value >= PlayerStats.Instance.SturdyChance){
                LevelInfo.Instance.takeDamage();
            }
            else{
                block();
            }

            // Retaliation runs whether the hit was taken or blocked.
            if(PlayerStats.Instance.RetaliateEnabled)
            {
                retaliate();
            }
            
        }
        
    }

    public void dodge()
    {

        GameObject dodgeText = Instantiate(LevelInfo.Instance.dodgeEffectPrefab);
        dodgeText.transform.SetParent(GameObject.Find("Canvas").transform);
        dodgeText.GetComponent<DodgeText>().setup(this.transform);
        
        // dodge effect
        Destroy(dodgeText, 0.7f);
    }

    public void block()
    {
        GameObject blockText = Instantiate(LevelInfo.Instance.blockEffectPrefab);
        blockText.transform.SetParent(GameObject.Find("Canvas").transform);
        blockText.GetComponent<DodgeText>().setup(this.transform);
        
        // block effect
        Destroy(blockText, 0.7f);
    }

    public void retaliate()
    {
        // i takes 19 values from 0 to 360, and 0 and 360 both aim the same way.
        for(int i = 0; i <= 360; i += 20)
        {
            // Rotate in all directions
            changeFaceDir(i);
            // Rotating by the difference between i and the current z angle leaves the aim object
            // at angle i around the player.
            aimObject.RotateAround(player.transform.position, Vector3.forward, i - aimObject.eulerAngles.z);
            GetComponent<Shooting>().retaliate();
        }
    }

    public void spray(int bullets = 6)
    {
        Quaternion originalRot = aimObject.rotation;
        for(int i = 0; i < bullets; i++)
        {
            // Gives an offset between -31.5 and 31.5 degrees.
            float rotAmount = (UnityEngine.Random.value - 0.5f) * 90 * 0.7f;
            aimObject.Rotate(new Vector3(0, 0, rotAmount));

            GetComponent<Shooting>().retaliate();
            // Restoring the rotation after each shot keeps the random offsets from adding up.
            aimObject.rotation = originalRot;
        }
    }

    public void shootAt(Vector3 pos)
    {
        Vector3 diff = pos - player.transform.position;
        // 90 is subtracted because the aim object's up axis is treated as 0 degrees: a target
        // straight to the right gives -90.
        float hit_angle = Mathf.Atan2(diff.y, diff.x) * (180/Mathf.PI) - 90;
        changeFaceDir(hit_angle);
        aimObject.RotateAround(player.transform.position, Vector3.forward, hit_angle - aimObject.eulerAngles.z);
        
        // This shot travels at three times the normal bullet speed.
        GetComponent<Shooting>().retaliate(3f);
        

    }

    public void getHealed(int amount){
        LevelInfo.Instance.getHealed(amount);
    }

    public Vector2 getPlayerPos()
    {
        return player.transform.position;
    }

    public void changePos(Vector2 pos)
    {
        player.transform.position = pos;
    }

    public void immobilize(float time)
    {
        mobile = false;
        // -1 means no end time; Update then keeps the player still until mobilize is called.
        if(time == -1)
            nextMobileTime = -1;
        else
            nextMobileTime = Time.time + time;
    }

    public void mobilize()
    {
        mobile = true;
        nextMobileTime = 0;
    }

    public bool isVanished()
    {
        return vanished;
    }

    public bool getIsFighting()
    {
        return isFighting;
    }

    public void setIsFighting(bool fight)
    {
        isFighting = fight;
    }

    public void vanish(float time)
    {
        vanished = true;
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        // On "Ignore Raycast" and with its circle colliders disabled, the player no longer appears
        // to raycasts or to those collisions while vanished.
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");


        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = false;
        }
        
        Color newColor = sprite.color;
        
        // deactivate body
        newColor.a = 0;
        sprite.color = newColor;

        // deactivate special effects
        foreach (SpriteRenderer specialEffect in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color effectColor = specialEffect.color;
            effectColor.a = 0;
            specialEffect.color = effectColor;
        }

        
        
        StartCoroutine(reappear(time));
    }

    public void killRefresh()
    {
        GetComponent<Abilities>().refreshCooldowns();
        GetComponent<Shooting>().instantReload();
        PlayerStats.Instance.speedBoost();
    }

    IEnumerator reappear(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        // The layer is set to "Default", not to whatever layer the object had before vanish.
        gameObject.layer = LayerMask.NameToLayer("Default");
        vanished = false;
        // reactivate all colliders
        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = true;
        }

        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Color newColor = sprite.color;
        
        // reactivate body
        newColor.a = 1;
        sprite.color = newColor;

        // reactivate special effects
        foreach (SpriteRenderer specialEffect in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color effectColor = specialEffect.color;
            effectColor.a = 1;
            specialEffect.color = effectColor;
        }
    }

    public bool isMobile()
    {
        return mobile;
    }

    //Update should be framerate dependend
    protected virtual void FixedUpdate()
    {
        if(LevelInfo.Instance.getPaused()){
            return;
        }
        // Callable only during fixupdate to keep framerate independence:
        // Make sure diagonal movement is not faster
        movement = movement.normalized;
        
        // Move player
        player.velocity = new Vector2(movement.x, movement.y) * PlayerStats.Instance.PlayerSpeed * Time.deltaTime;

        //Play step noise
        if(player.velocity.magnitude > 0.5f){
            SoundManager.Instance.playSound(SoundManager.Sound.step1, this.player.position);

        }

        // Calculate angle aim object, z - coordinate represents aiming angle
        Vector2 diff = mousePos - player.position;
        // atan2 in degrees lies in (-180,180], so hit_angle lies in (-270,90]: aiming right gives
        // -90, down gives -180, left gives 90.
        float hit_angle = Mathf.Atan2(diff.y, diff.x) * (180/Mathf.PI) - 90;

        // Adjust z-position (needed for arms in particular)
        if(Mathf.Abs(hit_angle) < 90)
        {
            // Aim angles within 90 degrees of straight up put the aim object at z 1, and all
            // others at z -1.
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1);
        } else {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1);
        }

        // Flip weapon for left aim
        if(hit_angle < 0 && hit_angle > -180)
        {
            // Angles strictly between -180 and 0 (aiming right) keep normal scale; the rest mirror
            // the weapon on x.
            aimObject.localScale = new Vector3(1, 1, 1);

        } else {
            aimObject.localScale = new Vector3(-1, 1, 1);
        }

        // Update aim object and direction
        changeFaceDir(hit_angle);
        aimObject.RotateAround(player.transform.position, Vector3.forward, hit_angle - aimObject.eulerAngles.z);
        
    }

    public void changeFaceDir(float angle)
    {
        float newFaceDir = 3;

        // Angles in (30,90] (up-left) map to 0.5; (-90,-30) to 1.5; (-150,-90] to 2; (-210,-150]
        // to 3; below -210 (down-left, such as -225) to 0.
        if(angle > 30)
        {
            newFaceDir = 0.5f;
        }
        // Up
        else if(Mathf.Abs(angle) <= 30)
        {
            newFaceDir = 1;
        } 
        else if(angle > -90)
        {
            newFaceDir = 1.5f;
        }
        else if(angle > -150)
        {
            newFaceDir = 2;
        }
        // Down
        else if(angle > -210)
        {
            newFaceDir = 3;
        } 
        else {
            newFaceDir = 0;
        }


            animator.SetFloat("faceDir", newFaceDir);
    }

    public void activateBombBullets()
    {
        this.GetComponent<Shooting>().activateBombBullets();
    }

}
