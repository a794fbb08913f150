/*
 * Draws an immediate-mode debug menu in debug builds. A "Debug" button toggles a list of entries
 * from the current DebugMenuFunction, shown MaxLines at a time with a back entry and +/- paging
 * buttons. Menus form a stack: a sub-menu opened with open_sub_menu is left through the back entry
 * until only the main menu remains. The main menu's entries come from populate_main_menu, which
 * finds attributed methods by reflection and registers them through add_main_menu_method, and
 * states set with add_current_state hide entries whose required states are not met. Layout is read
 * from DebugMenuOptions.Instance on each draw, while colours are copied into m_gui_style.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class DebugMenuDisplay : MonoBehaviour
{
    private const float HEIGHT_BUFFER = 4.0f;
    private const float WIDTH_BUFFER = 6.0f;

    private const string BACK_SELECTION = "[Go Back]";

    private static DebugMenuDisplay s_instance = null;

    /// <summary>
    /// Shared by every button; draw_line and draw_up_and_down_options change its font size or
    /// alignment for a moment and restore them from DebugMenuOptions before returning.
    /// </summary>
    private GUIStyle m_gui_style = new GUIStyle();
    /// <summary>
    /// A square 10% of the screen height, fixed at initialization; only its position moves for each
    /// paging button.
    /// </summary>
    private Rect m_up_down_button_rect = new Rect();

    /// <summary>
    /// False outside debug builds, which makes Update and OnGUI do nothing.
    /// </summary>
    private bool m_system_enabled = false;

    /// <summary>
    /// Width of the widest line drawn in the previous pass; draw_line sizes every button with it,
    /// so widths catch up one OnGUI pass after the content changes.
    /// </summary>
    private float m_current_max_width = 0.0f;
    private bool m_menu_open = false;

    private DebugMenuFunction m_main_menu = null;
    /// <summary>
    /// The bottom entry is the main menu; go_back_a_menu never pops below it.
    /// </summary>
    private Stack<DebugMenuFunction> m_menu_stack = new Stack<DebugMenuFunction>();
    private DebugMenuFunction m_current_menu = null;
    private Dictionary<string, string> m_current_states = new Dictionary<string, string>();
    private float m_last_refresh_time = 0.0f;

    /// <summary>
    /// Index of the first entry on the visible page, counted over the whole FunctionList, including
    /// entries hidden by state.
    /// </summary>
    private int m_function_index = 0;

    public static DebugMenuDisplay Instance
    {
        get
        {
            if (s_instance == null)
            {
                // An existing object with this name must carry a DebugMenuDisplay, since the
                // result of GetComponent is used without a check.
                GameObject manager_go = GameObject.Find("CheatMenuDisplayDisplay");

                if (manager_go == null)
                {
                    manager_go = new GameObject("CheatMenuDisplayDisplay", typeof(DebugMenuDisplay));
                }

                s_instance = manager_go.GetComponent<DebugMenuDisplay>();
                s_instance.initialize();

                if (Application.isPlaying)
                {
                    DontDestroyOnLoad(manager_go);
                }
            }

            return s_instance;
        }
    }

    private void initialize()
    {
        // Outside a debug build nothing else is set up, and m_main_menu stays null until
        // add_main_menu_method creates it.
        m_system_enabled = Debug.isDebugBuild;
        if (!m_system_enabled)
        {
            return;
        }

        m_gui_style.alignment = DebugMenuOptions.Instance.LeftHandOriented ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
        m_gui_style.normal.background = make_colored_texture(DebugMenuOptions.Instance.BackgroundColor);
        m_gui_style.fontSize = DebugMenuOptions.Instance.BaseFontSize;
        m_gui_style.richText = true;
        m_gui_style.normal.textColor = DebugMenuOptions.Instance.TextColor;

        m_up_down_button_rect = new Rect(0, 0, Screen.height * 0.1f, Screen.height * 0.1f);

        // populate_main_menu is handed to the main menu as its populate callback, and refresh_menu
        // then calls Populate on it.
        m_main_menu = new DebugMenuFunction(populate_main_menu);
        open_sub_menu(m_main_menu);
        refresh_menu();
    }

    /// <summary>
    /// Repeats the style setup from initialize; each call allocates a new background texture.
    /// </summary>
    private void on_display_options_changed_listener()
    {
        m_gui_style.alignment = DebugMenuOptions.Instance.LeftHandOriented ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
        m_gui_style.normal.textColor = DebugMenuOptions.Instance.TextColor;
        m_gui_style.normal.background = make_colored_texture(DebugMenuOptions.Instance.BackgroundColor);
        m_gui_style.fontSize = DebugMenuOptions.Instance.BaseFontSize;
    }

    public void add_main_menu_method(string label, Action method, int priority = -1, List<string> allowed_states = null)
    {
        if (m_main_menu == null)
        {
            m_main_menu = new DebugMenuFunction(populate_main_menu);
            open_sub_menu(m_main_menu);
            refresh_menu();
        }

        // Delegate equality compares both target and method, so the same method on the same target
        // is not added twice, even under another label.
        if (!m_main_menu.FunctionList.Exists(x => x.Function == method))
        {
            m_main_menu.insert(label, method, priority, allowed_states);
        }
    }

    public void add_current_state(string state_type, string state)
    {
        m_current_states[state_type] = state;
    }

    public void remove_current_state(string state_type)
    {
        m_current_states.Remove(state_type);
    }

    private bool is_function_state_requirement_valid(DebugMenuFunction.MenuFunction function)
    {
        if (m_current_states.is_null_or_empty() || function.AllowedStates.is_null_or_empty())
        {
            return true;
        }

        // An entry shows when any of its required pairs matches the current value of that key.
        // With Scene=Battle set, an entry allowing Scene=Battle or Scene=Town shows, and one
        // allowing only Scene=Town is hidden; with no states set, every entry shows.
        return function.AllowedStates.Exists(x => m_current_states.ContainsKey(x.Key) && m_current_states[x.Key] == x.Value);
    }

    public void open_sub_menu(DebugMenuFunction menu)
    {
        // Pushes only when the top menu has a different Name, so reopening the menu already on top
        // keeps the stack and the page. go_back_a_menu relies on this to show the menu it
        // uncovered without pushing it again.
        if (m_menu_stack.Count == 0 || m_menu_stack.Peek().Name != menu.Name)
        {
            m_function_index = 0;
            m_menu_stack.Push(menu);
        }

        set_current_menu(menu);
    }

    private void populate_main_menu()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // all types
        List<Type> all_types = new List<Type>();
        // Only types carrying DebugMenuMainFunctionClass, directly or inherited, are scanned. In
        // them, static methods (public or not) and public instance methods need
        // DebugMenuMainFunction on the method itself.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            all_types.AddRange((assembly.GetTypes() ?? new Type[] { })
                .Where(x => !x.GetCustomAttributes(typeof(DebugMenuMainFunctionClass), true).is_null_or_empty())
                .ToList());
        }

        foreach (Type type in all_types)
        {
            // static methods
            System.Reflection.MethodInfo[] methods = (type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy) ?? new System.Reflection.MethodInfo[] { })
                .Where(x => !x.GetCustomAttributes(typeof(DebugMenuMainFunction), false).is_null_or_empty()).ToArray();

            // non-static members
            System.Reflection.MethodInfo[] non_static_methods = (type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy) ?? new System.Reflection.MethodInfo[] { })
                .Where(x => !x.GetCustomAttributes(typeof(DebugMenuMainFunction), false).is_null_or_empty()).ToArray();

            foreach (var method in methods)
            {
                DebugMenuMainFunction dcm = method.GetCustomAttributes(typeof(DebugMenuMainFunction), false)[0] as DebugMenuMainFunction;
                if (dcm != null)
                {
                    // Creating an Action needs a parameterless void method; any other signature
                    // throws here, and the exception ends the scan.
                    add_main_menu_method(dcm.Label, (Action)Delegate.CreateDelegate(typeof(Action), method), dcm.Priority, dcm.AllowedStates);
                }
            }

            if (!non_static_methods.is_null_or_empty())
            {
                object instance = null;

                Type parent_type = type;
                System.Reflection.PropertyInfo instance_property = null;
                // Walks up the base types because GetProperty with these flags does not return
                // public static properties declared on a base class.
                while (parent_type != null)
                {
                    instance_property = parent_type.GetProperty("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    if (instance_property != null)
                    {
                        break;
                    }

                    parent_type = parent_type.BaseType;
                }

                if (instance_property != null)
                {
                    instance = instance_property.GetValue(null, null);
                }

                foreach (var method in non_static_methods)
                {
                    DebugMenuMainFunction dcm = method.GetCustomAttributes(typeof(DebugMenuMainFunction), false)[0] as DebugMenuMainFunction;
                    if (dcm != null)
                    {
                        // Instance methods are skipped when there is no Instance property or it
                        // returns null.
                        if (instance == null)
                        {
                            continue;
                        }

                        // Binds by method name on the found instance, so that name must resolve to
                        // a method that fits Action.
                        add_main_menu_method(dcm.Label, (Action)Delegate.CreateDelegate(typeof(Action), instance, method.Name), dcm.Priority, dcm.AllowedStates);
                    }
                }
            }
        }
    }

    private void on_up_click()
    {
        // Moves back one page, floored at 0; paging repopulates sub-menus only, and the main menu
        // keeps its entries.
        m_function_index = Math.Max(0, m_function_index - DebugMenuOptions.Instance.MaxLines);
        if (m_current_menu != m_main_menu)
        {
            refresh_menu();
        }
    }

    private void on_down_click()
    {
        // With 25 entries and MaxLines 10, down goes 0 → 10 → 15 and stops at 25 - 10, so the last
        // page is full; up then goes 15 → 5 → 0.
        m_function_index = Math.Min(Mathf.Max(0, m_current_menu.FunctionList.Count - DebugMenuOptions.Instance.MaxLines), m_function_index + DebugMenuOptions.Instance.MaxLines);
        if (m_current_menu != m_main_menu)
        {
            refresh_menu();
        }
    }

    private void set_current_menu(DebugMenuFunction menu)
    {
        m_current_menu = menu;
    }

    public void refresh_menu()
    {
        if (m_current_menu == null)
        {
            return;
        }
        m_current_menu.Populate();
        m_last_refresh_time = Time.time;
    }

    private void go_back_a_menu()
    {
        m_function_index = 0;
        if (m_menu_stack.Count > 1)
        {
            m_menu_stack.Pop();
            open_sub_menu(m_menu_stack.Peek());
        }
    }

    private void Update()
    {
        if (!m_system_enabled || !m_menu_open)
        {
            return;
        }

        // Only one of scroll up, scroll down or auto-refresh happens per frame, and auto-refresh
        // waits while the wheel is moving.
        float scroll_distance = Input.GetAxis("Mouse ScrollWheel");
        if (scroll_distance > 0.0f)
        {
            on_up_click();
        }
        else if (scroll_distance < 0.0f)
        {
            on_down_click();
        }
        else if (m_current_menu.AutoRefreshInterval > 0.0f && (Time.time - m_last_refresh_time) >= m_current_menu.AutoRefreshInterval)
        {
            refresh_menu();
        }
    }

    private void OnGUI()
    {
        if (!m_system_enabled)
        {
            return;
        }

        if (m_gui_style == null)
        {
            return;
        }

        // DisplayLocation is the anchor: the toggle sits there, and the list grows up from it when
        // Ascending, otherwise down.
        float current_y = (int)DebugMenuOptions.Instance.DisplayLocation.y;

        Vector2 button_size = m_gui_style.CalcSize(new GUIContent("Debug"));
        // When not LeftHandOriented, the button is shifted left by its own width so its right edge
        // meets the anchor.
        Rect button_rect = new Rect(DebugMenuOptions.Instance.DisplayLocation.x - (DebugMenuOptions.Instance.LeftHandOriented ? 0.0f : button_size.x + WIDTH_BUFFER),
            current_y, button_size.x + WIDTH_BUFFER, button_size.y + HEIGHT_BUFFER);

        if (GUI.Button(button_rect, "Debug", m_gui_style))
        {
            m_menu_open = !m_menu_open;
            DebugMenuQuickContextButton.Instance.clear_quick_button();
        }

        // Steps past the toggle in the growth direction even while closed; the value is only used
        // when the menu is open.
        current_y = DebugMenuOptions.Instance.Ascending ? current_y - (button_size.y + HEIGHT_BUFFER) : current_y + (button_size.y + HEIGHT_BUFFER);

        if (m_menu_open == false)
            return;

        current_y = draw_function_menu(current_y);
        draw_up_and_down_options(current_y);

    }

    private float draw_function_menu(float current_y)
    {
        float current_max_width = 0.0f;
        float width = 0.0f;
        // The back entry is drawn first, so it always sits next to the toggle.
        if (m_menu_stack.Count > 1)
        {
            current_y = draw_line(current_y, new DebugMenuFunction.MenuFunction(BACK_SELECTION, go_back_a_menu), out width);
            current_max_width = Math.Max(current_max_width, width);
        }

        List<DebugMenuFunction.MenuFunction> item_list = m_current_menu.FunctionList;

        // Last visible index. With 25 entries, MaxLines 10 and m_function_index 15, 25 is not
        // below 10, so max_index = min(24, 15 + 9) = 24 and entries 15 to 24 show. An empty list
        // gives -1 and draws nothing.
        int max_index = item_list.Count < DebugMenuOptions.Instance.MaxLines ? item_list.Count - 1 : Math.Min(item_list.Count - 1, m_function_index + DebugMenuOptions.Instance.MaxLines - 1);
        if (DebugMenuOptions.Instance.Ascending)
        {
            // Drawing from the last index while y moves up keeps entries reading top to bottom in
            // list order, the same as the descending branch.
            for (int i = max_index; i >= m_function_index; i--)
            {
                // some menu states require other things to be true in order to be drawn
                if (!is_function_state_requirement_valid(item_list[i]))
                {
                    continue;
                }

                current_y = draw_line(current_y, item_list[i], out width);
                current_max_width = Math.Max(current_max_width, width);
            }
        }
        else
        {
            for (int i = m_function_index; i <= max_index; i++)
            {
                // some menu states require other things to be true in order to be drawn
                if (!is_function_state_requirement_valid(item_list[i]))
                {
                    continue;
                }

                current_y = draw_line(current_y, item_list[i], out width);
                current_max_width = Math.Max(current_max_width, width);
            }
        }

        // Stored for the next pass, where draw_line and the paging buttons size and place
        // themselves from it.
        m_current_max_width = current_max_width;
        return current_y;
    }

    private float draw_line(float current_y, DebugMenuFunction.MenuFunction line_item, out float width)
    {
        Vector2 dim_size = m_gui_style.CalcSize(new GUIContent(line_item.Name));
        // Scales the font by MaxWidth over the measured width: at size 30, a label 300 wide with
        // MaxWidth 200 gets 30 / 1.5 = 20. The original height is kept so every row keeps the same
        // spacing.
        if (dim_size.x > DebugMenuOptions.Instance.MaxWidth)
        {
            // scale the font size down proportionately to what we want to place it
            float invariant_height = dim_size.y; // the only time we need the height is for the scaling below
            m_gui_style.fontSize = Mathf.FloorToInt(m_gui_style.fontSize / (dim_size.x / DebugMenuOptions.Instance.MaxWidth));
            dim_size = m_gui_style.CalcSize(new GUIContent(line_item.Name));
            dim_size.y = invariant_height;
        }

        width = dim_size.x;

        // Uses the widest width from the previous pass, not this line's, so all rows share one
        // width.
        Rect button_rect = new Rect(DebugMenuOptions.Instance.DisplayLocation.x - (DebugMenuOptions.Instance.LeftHandOriented ? 0.0f : m_current_max_width + WIDTH_BUFFER),
            current_y, m_current_max_width + WIDTH_BUFFER, dim_size.y + HEIGHT_BUFFER);

        if (GUI.Button(button_rect, line_item.Name, m_gui_style))
        {
            // The action runs inside OnGUI, before the rest of the list is drawn.
            line_item.Function();
        }

        m_gui_style.fontSize = DebugMenuOptions.Instance.BaseFontSize;
        return DebugMenuOptions.Instance.Ascending ? current_y - (dim_size.y + HEIGHT_BUFFER) : current_y + (dim_size.y + HEIGHT_BUFFER);
    }

    private void draw_up_and_down_options(float current_y)
    {
        // With exactly MaxLines entries it carries on, but both flags below are false and no
        // button is drawn.
        if (m_current_menu.FunctionList.Count < DebugMenuOptions.Instance.MaxLines)
        {
            return;
        }

        // check our bounds
        bool can_go_up = m_current_menu.FunctionList.Count > DebugMenuOptions.Instance.MaxLines && m_function_index > 0;
        bool can_go_down = m_current_menu.FunctionList.Count > DebugMenuOptions.Instance.MaxLines && m_function_index < (m_current_menu.FunctionList.Count - DebugMenuOptions.Instance.MaxLines);

        m_gui_style.alignment = TextAnchor.MiddleCenter;
        float menu_item_height = m_gui_style.CalcSize(new GUIContent("Debug")).y;

        // Puts the first button past the far end of the list and the second at the toggle's end.
        // In both growth directions "+" lands on the top end, which holds earlier entries, and "-"
        // on the bottom end.
        m_up_down_button_rect.y = DebugMenuOptions.Instance.Ascending ? current_y + menu_item_height : current_y - m_up_down_button_rect.height;
        // The buttons sit beside the list's outer edge, on the side away from the anchor.
        m_up_down_button_rect.x = DebugMenuOptions.Instance.LeftHandOriented ? DebugMenuOptions.Instance.DisplayLocation.x + m_current_max_width + WIDTH_BUFFER :
            DebugMenuOptions.Instance.DisplayLocation.x - m_current_max_width - m_up_down_button_rect.width - WIDTH_BUFFER;

        if ((DebugMenuOptions.Instance.Ascending && can_go_up) || (!DebugMenuOptions.Instance.Ascending && can_go_down))
        {
            if (GUI.Button(m_up_down_button_rect, DebugMenuOptions.Instance.Ascending ? "+" : "-", m_gui_style))
            {
                if (DebugMenuOptions.Instance.Ascending)
                {
                    on_up_click();
                }
                else
                {
                    on_down_click();
                }
            }
        }

        m_up_down_button_rect.y = DebugMenuOptions.Instance.Ascending ? DebugMenuOptions.Instance.DisplayLocation.y - m_up_down_button_rect.height : DebugMenuOptions.Instance.DisplayLocation.y + menu_item_height;
        if ((DebugMenuOptions.Instance.Ascending && can_go_down) || (!DebugMenuOptions.Instance.Ascending && can_go_up))
        {
            if (GUI.Button(m_up_down_button_rect, DebugMenuOptions.Instance.Ascending ? "-" : "+", m_gui_style))
            {
                if (DebugMenuOptions.Instance.Ascending)
                {
                    on_down_click();
                }
                else
                {
                    on_up_click();
                }
            }
        }

        m_gui_style.alignment = DebugMenuOptions.Instance.LeftHandOriented ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
    }

    /// <summary>
    /// A 2x2 texture filled with one colour, used as the button background; Apply uploads the
    /// pixels, and each call allocates a new texture.
    /// </summary>
    private Texture2D make_colored_texture(Color color)
    {
        Color[] pixels = new Color[4];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }

        Texture2D template = new Texture2D(2, 2);
        template.SetPixels(pixels);
        template.Apply();

        return template;
    }
}
