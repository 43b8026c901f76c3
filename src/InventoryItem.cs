/*
 * A relic button. Clicking it tells the AssetsScreen three parents up to select its relic and
 * swaps in that relic's highlight sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
    public ItemManager.RelicType relicType;

    public AssetsScreen assetsScreen;

    private void Start()
    {
        assetsScreen = transform.parent.parent.parent.GetComponent<AssetsScreen>();
    }

    public void onClick() {
        assetsScreen.selectRelic(relicType);
        GetComponent<Image>().sprite = ItemManager.Instance.getRelic(relicType).highlightSprite;
    }
}
