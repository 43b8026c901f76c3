using UnityEngine;

/// <summary>
/// A menu whose children are its pages; the first child is the main page.
/// </summary>
public class MenuNav : MonoBehaviour
{
    protected GameObject player;

    /// <summary>
    /// Shows the main page and hides every other page, so the menu opens at its top.
    /// </summary>
    public void switchBack()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == 0);
        }
    }
}
