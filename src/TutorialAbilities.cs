using UnityEngine;

/* The tutorial player's abilities. Each ability works only while the TutorialManager
 * allows it, and its icon shows once the tutorial hands the ability over */
public class TutorialAbilities : Abilities
{
    protected override void Start()
    {
        base.Start();

        // The ability icons stay hidden until the tutorial teaches their ability
        holdAbility.gameObject.SetActive(false);
        blinkAbility.gameObject.SetActive(false);
        weaponAbility.gameObject.SetActive(false);
        recallAbility.gameObject.SetActive(false);
    }

    /* A drag in progress ends when the tutorial closes the drag gate */
    protected override void Update()
    {
        if (!allowed(TutorialManager.TutInstance.canPlayerDrag())) dragging.Clear();
        base.Update();
    }

    /* An ability is allowed by its own gate, or by the gate that allows them all */
    private bool allowed(bool gate)
    {
        return gate || TutorialManager.TutInstance.canPlayerUseAll();
    }

    protected override void hold(Vector2 mousePos)
    {
        if (!allowed(TutorialManager.TutInstance.canPlayerDrag())) return;
        base.hold(mousePos);
    }

    protected override void blink()
    {
        if (!allowed(TutorialManager.TutInstance.canPlayerTeleport())) return;
        base.blink();
    }

    protected override void useWeaponAbility()
    {
        if (!allowed(TutorialManager.TutInstance.canPlayerWeaponAbility())) return;
        base.useWeaponAbility();
    }

    protected override void echo()
    {
        if (!allowed(TutorialManager.TutInstance.canPlayerRecall())) return;
        base.echo();
    }

    /******************** Shown by the TutorialManager ********************/

    public void allowDragging()
    {
        holdAbility.gameObject.SetActive(true);
    }

    public void allowTeleporting()
    {
        blinkAbility.gameObject.SetActive(true);
    }

    public void allowWeaponAbility()
    {
        weaponAbility.gameObject.SetActive(true);
    }

    public void allowRecalling()
    {
        recallAbility.gameObject.SetActive(true);
    }
}
