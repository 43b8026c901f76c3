/*
 * Runs a two-tab panel that switches between a skill tree and a relic inventory, and records the
 * open tab in currScreen as "skill" or "inventory". Start finds the hero and the child objects by
 * name, greys out the inventory tab and hides the inventory. It then deactivates the whole panel,
 * so openUI has to reopen whichever tab was last open. Switching to the inventory refills its
 * slots from PlayerStats and blanks the relic showcase. selectRelic then fills the showcase with
 * the name, description and sprite of one relic type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetsScreen : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start. It stays null if no "hero1" object exists, and buttonClick handles
    /// that case.
    /// </summary>
    protected GameObject player;

    public GameObject skillsTabButton;
    public GameObject inventoryTabButton;
    public Color activeTabColor;
    public Color inactiveTabColor;

    public GameObject skillTreeManager;

    public GameObject inventory;
    /// <summary>
    /// One slot image per inventory entry, starting at index 0. The list needs at least as many
    /// entries as PlayerStats holds relics, because slot i is written for every inventory index i.
    /// </summary>
    public List<Image> inventoryItems;
    /// <summary>
    /// openUI and closeUI compare against the exact strings "skill" and "inventory". Any other
    /// value makes both of them do nothing.
    /// </summary>
    public string currScreen;

    public Transform relicShowcase;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("hero1");
        skillsTabButton = transform.Find("Skills Button").gameObject;
        inventoryTabButton = transform.Find("Inventory Button").gameObject;
        currScreen = "skill";

        skillTreeManager = transform.Find("SkillTreeManager").gameObject;
        inventory = transform.Find("Inventory").gameObject;

        // Only the inventory tab is recoloured here. The skills tab keeps its existing colours
        // until one of the tab handlers runs.
        inventoryTabButton.transform.Find("Inventory Text").GetComponent<Text>().color = inactiveTabColor;
        inventoryTabButton.transform.Find("Border").GetComponent<Image>().color = inactiveTabColor;
        inventory.SetActive(false);

        // Deactivating the panel at the end of setup hides it. Its public methods can still be
        // called while it is inactive.
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickSkillsTab()
    {
        inventoryTabButton.transform.Find("Inventory Text").GetComponent<Text>().color = inactiveTabColor;
        skillsTabButton.transform.Find("Skills Text").GetComponent<Text>().color = activeTabColor;
        inventoryTabButton.transform.Find("Border").GetComponent<Image>().color = inactiveTabColor;
        skillsTabButton.transform.Find("Border").GetComponent<Image>().color = activeTabColor;
        // Showing and hiding the skill tree is left to SkillTreeManager's own openUI and closeUI.
        // This handler only restyles the tabs and records the choice.
        skillTreeManager.GetComponent<SkillTreeManager>().openUI();
        currScreen = "skill";
    }

    public void clickInventoryTab()
    {
        inventoryTabButton.transform.Find("Inventory Text").GetComponent<Text>().color = activeTabColor;
        skillsTabButton.transform.Find("Skills Text").GetComponent<Text>().color = inactiveTabColor;
        inventoryTabButton.transform.Find("Border").GetComponent<Image>().color = activeTabColor;
        skillsTabButton.transform.Find("Border").GetComponent<Image>().color = inactiveTabColor;
        // The inventory is rebuilt on every switch, so it reflects the current PlayerStats
        // contents.
        populateInventory();
        skillTreeManager.GetComponent<SkillTreeManager>().closeUI();
        currScreen = "inventory";
    }

    public void openUI()
    {
        if (currScreen == "skill")
        {
            // Reopening restores the remembered tab. The skill tree is reopened, or the inventory
            // is refilled from current stats.
            skillTreeManager.GetComponent<SkillTreeManager>().openUI();
        } else if (currScreen == "inventory")
        {
            populateInventory();
        }
    }

    public void closeUI()
    {
        // Only the skill tree needs an explicit close. With the inventory tab current, nothing is
        // done here.
        if (currScreen == "skill")
        {
            skillTreeManager.GetComponent<SkillTreeManager>().closeUI();
        }
    }

    private void populateInventory()
    {
        // Slot i shows relic inventory[i]. It gets that relic's sprite from ItemManager, and its
        // InventoryItem component is tagged with the relic type. For example, 3 relics fill slots
        // 0 to 2.
        for (int i = 0; i < PlayerStats.Instance.inventory.Count; i++)
        {
            inventoryItems[i].gameObject.SetActive(true);
            inventoryItems[i].sprite = ItemManager.Instance.getRelic(PlayerStats.Instance.inventory[i]).sprite;
            inventoryItems[i].GetComponent<InventoryItem>().relicType = PlayerStats.Instance.inventory[i];
        }

        // Leftover slots are hidden. For example, 3 relics and 10 slots hide slots 3 to 9, and an
        // empty inventory hides every slot.
        for (int i = PlayerStats.Instance.inventory.Count; i < inventoryItems.Count; i++)
        {
            inventoryItems[i].gameObject.SetActive(false);
        }

        Text itemName = relicShowcase.Find("Item Name").GetComponent<Text>();
        Text itemDesc = relicShowcase.Find("Item Desc").GetComponent<Text>();
        Image itemSprite = relicShowcase.Find("Item Sprite").GetComponent<Image>();

        // Blanking the text and making the sprite Color.clear stops a previously selected relic
        // from lingering in the showcase until selectRelic runs.
        itemName.text = "";
        itemDesc.text = "";
        itemSprite.sprite = null;
        itemSprite.color = Color.clear;
    }

    public void selectRelic(ItemManager.RelicType relicType)
    {
        // Every filled slot gets its relic's sprite again before the selection is shown.
        for (int i = 0; i < PlayerStats.Instance.inventory.Count; i++)
        {
            inventoryItems[i].sprite = ItemManager.Instance.getRelic(PlayerStats.Instance.inventory[i]).sprite;
        }

        Text itemName = relicShowcase.Find("Item Name").GetComponent<Text>();
        Text itemDesc = relicShowcase.Find("Item Desc").GetComponent<Text>();
        Image itemSprite = relicShowcase.Find("Item Sprite").GetComponent<Image>();

        // Each showcase field is filled from the selected type's relic data. Setting the colour to
        // white makes the sprite visible again after populateInventory cleared it.
        itemName.text = ItemManager.Instance.getRelic(relicType).name;
        itemDesc.text = ItemManager.Instance.getRelic(relicType).desc;
        itemSprite.sprite = ItemManager.Instance.getRelic(relicType).sprite;
        itemSprite.color = Color.white;
    }

    public void exitButton()
    {
        // Leaving the screen is delegated to LevelInfo's upgradeScreen.
        LevelInfo.Instance.upgradeScreen();
    }

    public void buttonClick()
    {
        // With a player, the click sound plays at the player's 2D position. Otherwise the overload
        // without a position is used.
        if (player != null)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonClick, (Vector2)player.transform.position);
        } else
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
        }
    }
}
