using UnityEngine;

/// <summary>
/// The tutorial's player: moving, looking around and the upgrade screen wait for the
/// TutorialManager's gates.
/// </summary>
public class TutorialController : PlayerController
{
    // Update is called once per frame
    void Update()
    {
        TutorialManager tutorial = TutorialManager.TutInstance;

        // Pause
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
            LevelInfo.Instance.pauseGame();

        // The upgrade screen opens only once the tutorial has taught it
        if (Input.GetKeyDown(KeyCode.B) && tutorial.canPlayerViewUpgrades())
            LevelInfo.Instance.upgradeScreen();

        // Immobilize (blink and recall); -1 holds the player until mobilize() is called
        if (!mobile)
        {
            if (nextMobileTime != -1 && Time.time > nextMobileTime)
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
        if (LevelInfo.Instance.getPaused())
        {
            animator.SetFloat("speed", 0);
            changeFaceDir(-209);
            return;
        }

        // Text scenes and some steps hold the player in place; in some of them the player may
        // still aim with the mouse
        if (!tutorial.isPlayerMobile())
        {
            movement = Vector2.zero;
            animator.SetFloat("speed", 0);
            if (tutorial.canPlayerLookWhileImmobile())
            {
                mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            }
            return;
        }

        // Movement
        float xMove = 0;
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            xMove = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            xMove = -1;
        }

        float yMove = 0;
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            yMove = 1;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            yMove = -1;
        }

        // Move aim object
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        movement = new Vector2(xMove, yMove);

        // Animations
        if (Mathf.Abs(movement.normalized.x) <= 0.5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else
        {
            animator.SetFloat("moveX", -1);
        }

        if (Mathf.Abs(movement.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else
        {
            animator.SetFloat("moveY", -1);
        }

        animator.SetFloat("speed", movement.magnitude);
    }

    /// <summary>
    /// Moves and aims as PlayerController does while the tutorial lets the player move or look;
    /// otherwise the player stands still and keeps the facing set by the text scene.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (TutorialManager.TutInstance.isPlayerMobile() || TutorialManager.TutInstance.canPlayerLookWhileImmobile())
        {
            base.FixedUpdate();
        }
        else if (!LevelInfo.Instance.getPaused())
        {
            player.velocity = Vector2.zero;
        }
    }
}
