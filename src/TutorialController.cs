using UnityEngine;

/// <summary>
/// The tutorial's player: moving, looking around and the upgrade screen wait for the
/// TutorialManager's gates.
/// </summary>
public class TutorialController : PlayerController
{
    // Update is called once per frame
    protected override void Update()
    {
        TutorialManager tutorial = TutorialManager.TutInstance;

        // B does nothing until the tutorial has taught the upgrade screen
        if (Input.GetKeyDown(KeyCode.B) && !tutorial.canPlayerViewUpgrades())
            return;

        if (tutorial.isPlayerMobile())
        {
            base.Update();
            return;
        }

        // Text scenes and some steps hold the player in place; in some of them the player may
        // still aim with the mouse
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
            LevelInfo.Instance.pauseGame();
        movement = Vector2.zero;
        animator.SetFloat("speed", 0);
        if (tutorial.canPlayerLookWhileImmobile())
        {
            mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        }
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
