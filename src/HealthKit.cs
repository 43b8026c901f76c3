/*
 * Heals by healAmount through LevelInfo when used, plays the heal sound and removes the kit.
 */
using UnityEngine;

public class HealthKit : Interactable
{
    [SerializeField] public int healAmount = 0;

    public override void interact()
    {
        SoundManager.Instance.playSound(SoundManager.Sound.heal, transform.position);
        LevelInfo.Instance.getHealed(healAmount);
        Destroy(gameObject);
    }
}
