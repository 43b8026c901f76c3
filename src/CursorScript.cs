/*
 * Keeps one persistent instance that hides the system cursor every frame and draws cursorTexture
 * as a 64-by-64 GUI rectangle centred on the mouse.
 */
using UnityEngine;

public class CursorScript : MonoBehaviour
{
    public static CursorScript Instance;

    float cursorX = 64;
    float cursorY = 64;

    [SerializeField]
    Texture2D cursorTexture;

    private void Awake() {
        if(Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        } else if(Instance != this) {
            Destroy(gameObject);
        }
    }

    private void Start() {
    }

    // Update is called once per frame
    void Update()
    {
        Cursor.visible = false;
    }

    public void changeCursor(Texture2D newCursor) {
        cursorTexture = newCursor;
    }

    void OnGUI() {
        // Subtracting half the size puts the texture's centre on the pointer instead of its
        // top-left corner.
        GUI.DrawTexture(new Rect(Event.current.mousePosition.x -cursorX/2, Event.current.mousePosition.y - cursorY / 2, cursorX, cursorY), cursorTexture);
    }
}
