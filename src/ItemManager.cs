using System.Collections.Generic;
using UnityEngine;

/* This class manages the relics as well as the interactables around the player */
public class ItemManager : MonoBehaviour
{
    // Singleton instance
    public static ItemManager Instance;

    /* This prefab is used as the base for creating relic pickups */
    public GameObject relicPrefab;

    /* The types of relics that exist in this game */
    public enum RelicType
    {
        AngelWings,
        Pitchfork,
        Boomerang,
        Crown,
        Stopwatch,
        Dynamite,
        Spyglass,
        Gear,
        StrawHat,
        HeartContainer,
        Halo,
    }
    public Relic[] relics;

    // This list contains all interactables that the player can currently interact with
    private List<GameObject> availableInteractables;
    // This interactable is the one the player is targeting
    private GameObject targetInteractable;
    // This the text that signifies that the player can interact with it
    public GameObject interactText; 
    public GameObject interactTextPrefab;
    /* This field sets how often the player targets the interactable that is closest to
     * the player */
    private int framesPerUpdate = 10;
    private int updateCounter;

    void Start()
    {
        targetInteractable = null;
        availableInteractables = new List<GameObject>();
        initInteractText();
        interactText.SetActive(false);
    }

    void Update()
    {
        /* When the player is in range of an insteractable, they have the option of pressing the INTERACT button,
         * which will perform a unique action */
        if(Input.GetKeyDown(KeyCode.E) && targetInteractable)
        {
            targetInteractable.GetComponent<Interactable>().interact();
        }

        // To preserve performance, we only update the targeting every few frames
        updateCounter = (updateCounter + 1) % framesPerUpdate;
        // Targeting runs once every framesPerUpdate frames, but the interact key is checked every
        // frame against the last chosen target.
        if(updateCounter != 0) return;

        /* When an interactable is in range of the player, SOMETIMES the targeting is updated.
         * This targeting happens every framesPerUpdate frames and does so by setting the targetInteractable
         * to the interactable that is the closest to the player */
        targetInteractable = null;
        // -1 marks "no distance yet", since real distances are never negative.
        float minDistance = -1;
        foreach(GameObject interactable in availableInteractables)
        {
            float currDistance = Vector3.Distance(interactable.transform.position, transform.position);
            // Every candidate is untargeted first, so only the nearest ends up flagged below.
            interactable.GetComponent<Interactable>().setTargetInteractable(false);

            if(minDistance == -1 || currDistance < minDistance)
            {
                minDistance = currDistance;
                targetInteractable = interactable;
            }
        }

        // Update the position of the interactText according to the position of the targetInteractable
        if (targetInteractable)
        {
            targetInteractable.GetComponent<Interactable>().setTargetInteractable(true);
            // Reparents to the Canvas each time, and re-creates the text if it was destroyed.
            initInteractText();
            interactText.GetComponent<DodgeText>().setup(targetInteractable.transform);
            interactText.GetComponent<DodgeText>().setText(targetInteractable.GetComponent<Interactable>().InteractText);
            interactText.SetActive(true); // If there's an available interactable, show the text that says the player can interact with it
        }
        else interactText.SetActive(false); // Otherwise, do not show this text
    }

    /* Any interactables close to the player has their relative distance recorded */
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Interactable")
        {
            // Instant interactables are interacted with as soon as the player
            // touches them; all others are remembered for targeting
            if(collision.gameObject.GetComponent<Interactable>().Type == Interactable.InteractableType.Instant)
            {
                collision.gameObject.GetComponent<Interactable>().interact();
            }
            else availableInteractables.Add(collision.gameObject);
        }
    }

    /* Targetting interactables ends when the player leaves the range of the interactable */
    private void OnTriggerExit2D(Collider2D collision)
    {
        // The Contains check leaves Instant interactables, which were never added, untouched on
        // exit.
        if(collision.gameObject.tag == "Interactable" && availableInteractables.Contains(collision.gameObject))
        {
            availableInteractables.Remove(collision.gameObject);
            collision.gameObject.GetComponent<Interactable>().setTargetInteractable(false);
        }
    }

    /* Get an object from the relics array */
    public Relic getRelic(ItemManager.RelicType relicType)
    {
        foreach(Relic relic in relics)
        {
            if(relic.relicType == relicType) return relic;
        }
        // Returns null for a type missing from the relics array; callers that read fields from the
        // result then throw.
        return null;
    }

    /* Get a random relic that the player does not own yet */
    public Relic getRandomUnownedRelic()
    {
        List<Relic> unownedRelics = new List<Relic>();

        // Find out if the user holds a special relic
        bool userHasActiveItems = false;
        foreach(RelicType inventoryRelic in PlayerStats.Instance.inventory)
        {
            if(getRelic(inventoryRelic).isActive)
            {
                userHasActiveItems = true;
                break;
            }
        }

        foreach(Relic relic in relics)
        {
            if(!PlayerStats.Instance.hasItem(relic.relicType))
            {
                // When the player already has an active relic, we should prevent them from
                // accessing another active relic. Therefore, we'll return a relic that is
                // generally available (i.e. non-special)
                if(!relic.isActive || !userHasActiveItems)
                {
                    unownedRelics.Add(relic);
                }
            }
        }

        // Null when every eligible relic is owned.
        if(unownedRelics.Count == 0) return null;
        return unownedRelics[Random.Range(0, unownedRelics.Count)];
    }

    /* Create an instance of the singleton */
    void Awake()
    {
        // Later instances leave Instance as it is and are not destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Instantiate the interactText if it is null
    private void initInteractText()
    {
        if (interactText == null)
        {
            interactText = Instantiate(interactTextPrefab);
        }
        interactText.transform.SetParent(GameObject.Find("Canvas").transform);
    }

    [System.Serializable] // This allows Relic objects to be shown in the Unity inspector
    public class Relic
    {
        public ItemManager.RelicType relicType;
        public Sprite sprite;
        public Sprite highlightSprite;
        public string name;
        public string desc;
        public float cooldown;
        public bool isActive = false;
        // A plentiful "relic" actually isn't inserted in the Player's inventory. Rather,
        // it's simply used as a way of giving the player resources.
        public int rate = 1;
    }
}
