using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The weapon's icon with its ammo count and reload bar. Children are looked up on each call, since
/// the tutorial updates the icon while it is still hidden.
/// </summary>
public class WeaponUI : MonoBehaviour
{
    public void updateAmmo(int ammo)
    {
        transform.Find("Ammo").GetComponent<Text>().text = ammo.ToString();
    }

    /// <summary>
    /// Shows the reload bar, empty.
    /// </summary>
    public void readyReloadBar()
    {
        Image reloadBar = transform.Find("Reload Bar").GetComponent<Image>();
        reloadBar.fillAmount = 0f;
        reloadBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// amount is the share of the reload done since the last call; reset empties and hides the bar.
    /// </summary>
    public void updateReloadBar(float amount, bool reset)
    {
        Image reloadBar = transform.Find("Reload Bar").GetComponent<Image>();
        if (reset)
        {
            reloadBar.fillAmount = 0f;
            reloadBar.gameObject.SetActive(false);
        }
        else
        {
            reloadBar.fillAmount += amount;
        }
    }

    public void updateSprite(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }
}
