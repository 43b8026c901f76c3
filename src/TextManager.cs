using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton that shows sentences one at a time in the Canvas's Dialogue Box; a left
/// click moves on, and after the last one the box hides and texting turns false.
/// </summary>
public class TextManager : MonoBehaviour
{
    public static TextManager Instance;

    public bool texting;

    private string[] sentences;
    private int currSentence;
    private GameObject textBox;

    private void Awake()
    {
        // this is a singleton object
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this) {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Reads the click directly, so the text also moves on while the game is paused.
        if (texting && Input.GetMouseButtonDown(0))
        {
            currSentence++;
            if (currSentence < sentences.Length)
            {
                showSentence();
            }
            else
            {
                textBox.SetActive(false);
                texting = false;
            }
        }
    }

    public void setSentences(string[] newSentences)
    {
        sentences = newSentences;
    }

    /// <summary>
    /// Opens the box at the first sentence. The box is looked up each time, as this object outlives
    /// the scene's Canvas.
    /// </summary>
    public void startText()
    {
        textBox = GameObject.Find("Canvas").transform.Find("Dialogue Box").gameObject;
        textBox.SetActive(true);
        currSentence = 0;
        texting = true;
        showSentence();
    }

    private void showSentence()
    {
        textBox.transform.Find("Text").GetComponent<Text>().text = sentences[currSentence];
    }
}
