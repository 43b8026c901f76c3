/*
 * Relic pickup: initializeRelic takes its sprites from ItemManager, and interact hands the relic
 * type to PlayerStats and removes the pickup.
 */
using UnityEngine;

public class Item : Interactable
{
    public ItemManager.RelicType relicType;

    void Start()
    {
        canInteract = false;
    }

    public void initializeRelic(ItemManager.RelicType rt)
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        ItemManager.Relic relic = ItemManager.Instance.getRelic(rt);
        // An unknown type only logs, leaving the sprites and relicType as they were.
        if (relic == null)
        {
            Debug.Log("relic was not found for some reason with type "+rt);
            return;
        }

        sr.sprite = relic.sprite;
        // Storing both sprites makes setTargetInteractable switch between the relic's own images.
        defaultSprite = relic.sprite;
        highlightSprite = relic.highlightSprite;

        relicType = rt;

    }

    public override void interact()
    {
        PlayerStats.Instance.addItem(relicType);
        SoundManager.Instance.playSound(SoundManager.Sound.heal, transform.position);
        Destroy(gameObject);
    }
}
