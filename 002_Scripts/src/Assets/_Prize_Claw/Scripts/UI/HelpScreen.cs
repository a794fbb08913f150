/*
 * Pages through a serialized list of help images and descriptions by publishing their state into
 * NamedValueRegistry under HelpScreen.* names for other components to read. The change_tip
 * callback moves the target index by its direction and stages the next texture in the Next or Prev
 * slot; on_tween_finished then copies that texture into the current slot and resets the slots. The
 * dismiss callback closes the panel through GameUIManager.
 */
using UnityEngine;

// Manages the main help screen
public class HelpScreen : MonoBehaviour 
{
    // data
    [System.Serializable]
    public struct HelpItem 
    {
        public Texture2D Texture;
        public string Description;
    }

    // enum
    enum Position
    {
        /// <summary>
        /// Slot values are published offset by +1, so Prev, Current and Next appear as 0, 1 and 2.
        /// </summary>
        Prev = -1,
        Current = 0,
        Next = 1,
    }

    // exposed variables
    [SerializeField]
    private HelpItem[] m_help_items;

    // Local variables
    private float m_momentum;
    private float m_target_position;
    private float m_select_timer;
    private float m_scroll_speed = 0.005f;
    private float m_select_timer_max = 0.5f;

    int m_target_index;
    int m_first_item_idx;
    int m_last_item_idx;
    int m_growing_items;
    bool m_take_control_away;

    NamedValueInt m_num_help_items;
    NamedValueInt m_current_help_item;
    NamedValueBool m_next_arrow_visible;
    NamedValueInt m_current_help_item_position;
    NamedValueInt m_next_help_item_position;
    NamedValueInt m_current_direction;

    NamedValueTexture m_current_help_item_texture;
    NamedValueString m_current_help_item_description;
    NamedValueBool m_current_help_item_description_visible;
    NamedValueTexture m_next_help_item_texture;

    // Unity Methods
    public void Awake()
    {
        // Awake reads m_help_items[0], so at least one item must be set in the inspector; the
        // published item number is 1-based and starts at 1.
        m_num_help_items = NamedValueRegistry.Root.set_int( "HelpScreen.num_help_items", m_help_items.Length );
        m_current_help_item = NamedValueRegistry.Root.set_int( "HelpScreen.current_help_item", 1 );
        m_next_arrow_visible = NamedValueRegistry.Root.set_bool( "HelpScreen.next_arrow_visible", true );
        m_current_direction = NamedValueRegistry.Root.set_int( "HelpScreen.current_direction", 0 );

        m_current_help_item_texture = NamedValueRegistry.Root.set_texture( "HelpScreen.current_help_item_texture", 
                                                                 m_help_items[0].Texture );
        m_next_help_item_texture = NamedValueRegistry.Root.set_texture( "HelpScreen.next_help_item_texture", null );
        m_current_help_item_position = NamedValueRegistry.Root.set_int( "HelpScreen.current_help_item_position", (int)Position.Current + 1 );
        m_next_help_item_position = NamedValueRegistry.Root.set_int( "HelpScreen.next_help_item_position", (int)(Position.Next) + 1 );

        m_current_help_item_description = NamedValueRegistry.Root.set_string( "HelpScreen.current_help_item_description", m_help_items[0].Description );
        m_current_help_item_description_visible = NamedValueRegistry.Root.set_bool( "HelpScreen.current_help_item_description_visible", true );  
 
        CallbackRegistry.register_callback( "HelpScreen.change_tip", on_change_tip_pressed );
        CallbackRegistry.register_callback( "HelpScreen.dismiss", on_dismiss_pressed );
    }

    /// <summary>
    /// direction arrives as the callback's int index, and the move is skipped whenever
    /// is_index_valid rejects the new target index.
    /// </summary>
    void on_change_tip_pressed( int direction, GameObject game_object )
    {
        // if we are out of bounds, do not change tips
        if( !m_help_items.is_index_valid( m_target_index + direction ) ) { return; }

        // target index changes
        m_target_index += direction;

        m_current_direction.Value = direction;

        m_current_help_item_description_visible.Value = false;
        m_current_help_item_description.Value = m_help_items[m_target_index].Description;

        // direction + 1 picks the staging slot: 1 gives 2 (Next) and -1 gives 0 (Prev).
        m_next_help_item_position.Value = direction + 1;
        m_next_help_item_texture.Value = m_help_items[m_target_index].Texture;
        
        // The next arrow hides on the last item; with 4 items, it is hidden once the target index
        // reaches 3.
        m_next_arrow_visible.Value = m_target_index < (m_help_items.Length - 1);
    }

    void on_dismiss_pressed( int index, GameObject game_object)
    {
        // Closing goes through GameUIManager, which also restores ads; without an instance nothing
        // happens.
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if( game_ui_manager )
        {
            game_ui_manager.set_help_panel_active( false );
        }
    }

    public void on_tween_finished()
    {
        // Commits the staged tip: the description becomes visible again, the staged texture
        // becomes current, and the shown number becomes target index + 1.
        m_current_direction.Value = 0;
        m_current_help_item_description_visible.Value = true;
        m_current_help_item_texture.Value = m_next_help_item_texture.Value;
        m_current_help_item.Value = m_target_index + 1;

        // its important to stagger the sets so that values can update
        GameHelper.wait_to_call( this, 
                () => 
                { 
                    m_current_help_item_position.Value = (int)(Position.Current) + 1;
                    m_next_help_item_position.Value = (int)(Position.Next) + 1;
                }
            );
    }


}
