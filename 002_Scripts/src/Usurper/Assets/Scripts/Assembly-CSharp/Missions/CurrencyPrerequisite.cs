/*
 * Met when the player exists and holds at least m_currency_minimum currency.
 */
using UnityEngine;

public class CurrencyPrerequisite : MissionPrerequisite
{
	[SerializeField]
	private int m_currency_minimum;

	public override bool is_prerequisite_met()
	{
		Player player = Player.get_instance();
		if ((bool)player)
		{
			return player.CurrentCurrency >= m_currency_minimum;
		}
		return false;
	}
}
