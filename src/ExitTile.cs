using UnityEngine;

/// <summary>
/// Exit to the next floor.
/// </summary>
public class ExitTile : Interactable
{
    // Start is called before the first frame update
    private void Start()
    {
        // Cannot be used until it becomes the target through setTargetInteractable.
        canInteract = false;
    }

    public override void interact()
    {
        LevelInfo.Instance.nextFloor();
    }
}
