using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tip shown after a room is cleared; it hides itself again after showTime seconds.
/// </summary>
public class TipText : MonoBehaviour
{
    [SerializeField] private float showTime = 5f;

    public void updateText(string tip)
    {
        GetComponent<Text>().text = tip;
        // A new tip gets its full time on screen.
        CancelInvoke("hide");
        Invoke("hide", showTime);
    }

    private void hide()
    {
        gameObject.SetActive(false);
    }
}
