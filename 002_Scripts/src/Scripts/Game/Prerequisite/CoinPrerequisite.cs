/*
 * Passes while the player's current currency is at least m_coins_required; with no player instance
 * it fails.
 */
using UnityEngine;

public class CoinPrerequisite : PrerequisiteBase
{
	[SerializeField] private int m_coins_required;

	public override bool meets_requirement ()
	{
		Player player = Player.get_instance ();
		if (player && player.CurrentCurrency >= m_coins_required) {
			return true;
		}
		
		return false;
	}
}
