using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill image showing the player's force against its maximum; it flashes red when force runs short.
/// </summary>
public class ForceBar : MonoBehaviour
{
    [SerializeField] private float flashTime = 0.2f;

    private Image bar;
    private Color barColor;

    void Awake()
    {
        bar = GetComponent<Image>();
        barColor = bar.color;
    }

    // Update is called once per frame
    void Update()
    {
        bar.fillAmount = LevelInfo.Instance.getForceBar() / PlayerStats.Instance.PlayerForce;
    }

    public void flashRed()
    {
        // A new flash restarts the old one, so the bar always returns to its own colour.
        StopAllCoroutines();
        StartCoroutine(flash());
    }

    private IEnumerator flash()
    {
        bar.color = Color.red;
        yield return new WaitForSeconds(flashTime);
        bar.color = barColor;
    }
}
