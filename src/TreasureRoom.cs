/*
 * Overrides Room state changes so that entering the ACTIVE state drops one unowned relic, if any
 * remains, and then returns the room manager to IDLE; any other state is ignored.
 */
using UnityEngine;

public class TreasureRoom : Room
{
    public override void changeState(string newState)
    {
        if (newState == "ACTIVE")
        {
            Debug.Log("spawning item");
            ItemManager.Relic unown = ItemManager.Instance.getRandomUnownedRelic();
            if (unown != null)
            {
                GameObject item = Instantiate(ItemManager.Instance.relicPrefab, transform.parent);
                item.GetComponent<Item>().initializeRelic(unown.relicType);

                SoundManager.Instance.playSound(SoundManager.Sound.itemDrop, transform.position);
            }

            roomManager.changeState("IDLE");
        }
    }
}
