/*
 * Holds a collection set id and a press handler that init sets, plus a rarity that is set per
 * button in the Inspector.
 */
using UnityEngine;

public class PrizeTradeInButton : MonoBehaviour
{
	[SerializeField] private CollectionSetManager.RarityTypes m_prize_rarity;
	private System.Action<int, int> m_button_pressed_delegate;
	private int m_collection_set_id;
	
	public void init(int collection_set_id, System.Action<int, int> button_pressed_handler)
	{
		m_collection_set_id = collection_set_id;

        if(button_pressed_handler != null)
        {
			// Uses +=, so each init call with a handler adds another subscriber. Null handlers are
			// skipped.
			m_button_pressed_delegate += button_pressed_handler;
        }

		
	}
}
