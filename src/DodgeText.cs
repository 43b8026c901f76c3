/*
 * Keeps a UI element pinned to the screen position of a world Transform, offset by one of three
 * fixed world offsets. The icon flag takes precedence over isInteractText, and the smallest offset
 * is the fallback. setup must run first to store the target. Update then re-projects the element
 * through Camera.main every frame, and setText writes the child "Text" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DodgeText : MonoBehaviour
{
    private Transform position;
    private bool started;
    public bool icon;
    public bool isInteractText;

    public void setup(Transform target)
    {
        started = true;
        position = target;
        // Offsets are added in world units before projection. For example, an icon on a target at
        // (2, 3) is placed at the screen point of (2.8, 3.25).
        if (icon)
        {
            transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(0.8f, 0.25f));
        } else if (isInteractText)
        {
            transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(1f, 0f));
        }
        else
        {
            transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(0.3f, 0.3f));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The null test also catches a destroyed target through Unity's overloaded equality, which
        // leaves the element at its last screen position.
        if (started && position != null)
        {
            if (icon)
            {
                transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(0.8f, 0.25f));
            } else if (isInteractText)
            {
                transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(1f, 0f));
            }
            else
            {
                transform.position = Camera.main.WorldToScreenPoint(position.position + new Vector3(0.3f, 0.3f));
            }
        }
    }

    public void setText(string text)
    {
        transform.Find("Text").GetComponent<Text>().text = text;
    }
}
