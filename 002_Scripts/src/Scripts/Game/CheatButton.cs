/*
 * Shows a corner button that turns on the CheatMenu component on the same object when it is tapped
 * or clicked. Awake uses a static flag so only the first instance survives. Start sizes and places
 * the button texture from the screen size, then either keeps the object across scenes or
 * deactivates it. Update checks input every frame.
 */
using UnityEngine;

public class CheatButton : MonoBehaviour
{
    public bool m_cheats_enabled;
    [SerializeField] private GUITexture m_cheat_texture = null;
    private CheatMenu m_cheat_menu = null;
    /// <summary>
    /// Shared by all instances; once it is set, any later instance destroys its own game object in
    /// Awake.
    /// </summary>
    private static bool m_cheat_menu_exists = false;

    void Awake()
    {
        if(m_cheat_menu_exists)
        {
            Destroy(gameObject);
        }

        m_cheat_menu_exists = true;
    }

    // Use this for initialization
    void Start()
    {
        gameObject.name = "CheatMenu";
        m_cheat_menu = gameObject.GetComponent(typeof(CheatMenu)) as CheatMenu;
        // The menu starts hidden until a tap or click on the button enables it.
        m_cheat_menu.enabled = false;

        float width_ratio = Screen.width / 320.0f;
        float height_ratio = Screen.height / 480.0f;

        m_cheat_texture.transform.position = Vector3.zero;
        m_cheat_texture.transform.localScale = Vector3.zero;
        // With zero position and zero scale, pixelInset alone sets the size, in screen pixels from
        // the bottom left. Example: a 100x100 texture on a 640x960 screen gives ratios of 2 and 2
        // and an 80x80 rect, with y = 960 - 80 - 75 = 805, near the top left corner.
        m_cheat_texture.pixelInset = new Rect(0, Screen.height - m_cheat_texture.texture.height * height_ratio * 0.4f - 75f, m_cheat_texture.texture.width * width_ratio * 0.4f, m_cheat_texture.texture.height * height_ratio * 0.4f);

        if(m_cheats_enabled)
        {
            Debug.LogWarning("WARNING: CHEAT MENU ENABLED");
            DontDestroyOnLoad(this);
        }
        else
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    void show_cheat_menu()
    {
        m_cheat_menu.enabled = true;
    }

    void hide_cheat_menu()
    {
        m_cheat_menu.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        foreach(Touch t in Input.touches)
        {
            if(m_cheat_texture.HitTest(t.position))
            {
                m_cheat_menu.enabled = true;
            }
        }

        if (Input.GetMouseButtonUp(0) && m_cheat_texture.HitTest(Input.mousePosition))
        {
            m_cheat_menu.enabled = true;
        }
    }
}
