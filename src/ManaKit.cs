/*
 * Restores forceAmount of force through LevelInfo when used, plays the heal sound and removes the
 * kit.
 */
using UnityEngine;

public class ManaKit : Interactable
{
    [SerializeField] public int forceAmount = 0;
    public override void interact()
    {
        SoundManager.Instance.playSound(SoundManager.Sound.heal, transform.position);
        LevelInfo.Instance.restoreForce(forceAmount);
        Destroy(gameObject);
    }
}
