/*
 * Base for things the player can use: setTargetInteractable records whether this is the current
 * target and swaps between the highlight and default sprites, and each subclass defines what
 * interact does.
 */
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    [SerializeField] public Sprite highlightSprite;
    [SerializeField] public Sprite defaultSprite;

    /// <summary>
    /// The field: target puts SerializeField on the backing field, so the property shows in the
    /// Inspector.
    /// </summary>
    [field: SerializeField]
    public InteractableType Type { get; set; }

    [field: SerializeField]
    public string InteractText { get; set; }

    protected bool canInteract = false;

    public enum InteractableType
    {
        Item,
        World,
        Instant
    }

    public abstract void interact();

    public virtual void setTargetInteractable(bool interact)
    {
        canInteract = interact;

        if (interact)
        {
            GetComponent<SpriteRenderer>().sprite = highlightSprite;
        } else
        {
            GetComponent<SpriteRenderer>().sprite = defaultSprite;
        }
    }

   
}
