using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One piece of a puzzle on display in the machine. It stays hidden until collected; when collected it drops into its
/// place over a short time (COLLECTING), and the camera shakes as it lands. Its item base is the item the Spawner drops
/// into the machine for this piece.
/// </summary>
public class PuzzlePiece : MonoBehaviour
{
    public enum PuzzlePieceState
    {
        NOT_COLLECTED,
        COLLECTING,
        COLLECTED
    }

    private class IndexComparer : IComparer<PuzzlePiece>
    {
        public int Compare(PuzzlePiece piece1, PuzzlePiece piece2)
        {
            int compared = piece1.get_sort_index().CompareTo(piece2.get_sort_index());
            return compared != 0 ? compared : string.CompareOrdinal(piece1.name, piece2.name);
        }
    }

    private const int CAMERA_TO_SHAKE = 0;

    private static readonly IndexComparer s_index_comparer = new IndexComparer();

    [SerializeField] private int m_index = -1;                      // the place of this piece in its puzzle
    [SerializeField] private ItemBase m_item_base = null;           // the item dropped into the machine for this piece
    [SerializeField] private float m_collect_duration = 1.0f;       // how long the piece takes to drop into its place
    [SerializeField] private float m_collect_drop_height = 0.5f;    // how high above its place it starts

    private GameClawz m_game = null;
    private PuzzlePieceState m_state = PuzzlePieceState.NOT_COLLECTED;
    private float m_collect_time = 0.0f;
    private Vector3 m_home_local_position = Vector3.zero;

    public static IComparer<PuzzlePiece> get_index_comparer()
    {
        return s_index_comparer;
    }

    // The index set in the scene, else the identifier of the piece's item.
    private int get_sort_index()
    {
        if (m_index < 0 && m_item_base)
        {
            return m_item_base.get_item_identifier();
        }
        return m_index;
    }

    public void init(int index, GameClawz game)
    {
        m_index = index;
        m_game = game;
        m_home_local_position = transform.localPosition;

        if (!m_item_base)
        {
            Debug.LogError("Puzzle piece " + name + " has no item base!");
        }
        else if (m_item_base.get_item_identifier() != index)
        {
            Debug.LogWarning("Puzzle piece " + name + " is piece " + index + " but its item says " + m_item_base.get_item_identifier());
        }

        set_collected(false);
    }

    public ItemBase get_item_base()
    {
        return m_item_base;
    }

    public void set_collected(bool collected)
    {
        m_state = collected ? PuzzlePieceState.COLLECTED : PuzzlePieceState.NOT_COLLECTED;
        transform.localPosition = m_home_local_position;
        gameObject.SetActive(collected);
    }

    public void collect()
    {
        m_state = PuzzlePieceState.COLLECTING;
        m_collect_time = 0.0f;
        transform.localPosition = m_home_local_position + Vector3.up * m_collect_drop_height;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves a collecting piece into its place. num_collecting is how many pieces were collecting in the last update:
    /// pieces landing together share one shake.
    /// </summary>
    public PuzzlePieceState update(int num_collecting)
    {
        if (m_state == PuzzlePieceState.COLLECTING)
        {
            m_collect_time += Time.deltaTime;
            float t = m_collect_duration > 0.0f ? Mathf.Clamp01(m_collect_time / m_collect_duration) : 1.0f;
            transform.localPosition = Vector3.Lerp(m_home_local_position + Vector3.up * m_collect_drop_height, m_home_local_position, t);

            if (t >= 1.0f)
            {
                m_state = PuzzlePieceState.COLLECTED;
                shake_on_landing(num_collecting);
            }
        }

        return m_state;
    }

    private void shake_on_landing(int num_collecting)
    {
        PuzzleManager puzzle_manager = PuzzleManager.get_instance();
        if (m_game && puzzle_manager && puzzle_manager.get_shake_magnitude() > 0.0f)
        {
            m_game.shake_camera(CAMERA_TO_SHAKE, puzzle_manager.get_shake_magnitude() / Mathf.Max(num_collecting, 1));
        }
    }
}
