/*
 * Fades the alpha of this object's Image toward a target value using unscaled time, so pausing
 * through the time scale does not stop it. Once the fade is done, the type string picks a
 * LevelInfo "actually" method to finish a transition: next floor, load, death, miniboss or final
 * boss. "DEFAULT", or any unmatched string, only fades. A non-default fade waits 0.2 s of real
 * time before it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : MonoBehaviour
{
    private Image screen;

    void Start()
    {
        screen = GetComponent<Image>();
    }

    void Update()
    {

    }

    public void fadeScreen(float alpha, float time, string type = "DEFAULT")
    {
        StartCoroutine(fade(alpha, time, type));
    }

    private IEnumerator fade(float alpha, float time, string type)
    {

        if (type != "DEFAULT")
        {
            yield return new WaitForSecondsRealtime(0.2f);
        }

        // fadeSpeed is alpha per second for a full change. For example, time 0.5 gives 2 per
        // second, so 0 to 1 takes about 0.5 s and a smaller change proportionally less.
        float fadeSpeed = (1 / time);
        Color newColor = screen.GetComponent<Image>().color;
        // The loop stops once alpha is within 0.1 of the target, and the alpha is then set exactly
        // to the target.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if (newColor.a >= alpha)
            {
                newColor.a -= fadeSpeed * Time.unscaledDeltaTime;
                screen.GetComponent<Image>().color = newColor;
            }
            else
            {
                newColor.a += fadeSpeed * Time.unscaledDeltaTime;
                screen.GetComponent<Image>().color = newColor;
            }

            yield return null;
        }

        newColor.a = alpha;
        screen.GetComponent<Image>().color = newColor;

        // The transition runs only after the fade has finished, so a fade to 1 fully covers the
        // screen before the level changes.
        LevelInfo levelInfo = LevelInfo.Instance;
        if (type == "NEXT")
        {
            levelInfo.actuallyNextFloor();
        } else if (type == "LOAD")
        {
            levelInfo.actuallyLoadFloor();
        } else if (type == "DEATH")
        {
            levelInfo.actuallyDie();
        } else if (type == "MINIBOSS")
        {
            levelInfo.actuallyLoadMiniboss();
        } else if (type == "FINALBOSS")
        {
            levelInfo.actuallyLoadFinalboss();
        }
    }
}
