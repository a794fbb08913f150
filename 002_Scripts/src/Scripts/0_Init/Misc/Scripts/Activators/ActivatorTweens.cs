using System;
using UnityEngine;

/// <summary>
/// A component which allows activation and deactivation of UITweener components
/// with a configurable delay time.
/// </summary>
public class ActivatorTweens : Activator
{
	[SerializeField] private UITweener[] m_tweens;
	[SerializeField] private bool m_chain_tweens;
	[SerializeField] private bool m_chain_loops;
	[SerializeField] private bool m_restart_on_play = true;
	private int m_tween_index;
	
    protected override void validity_checks()
    {
    }

	/// <summary>
	/// Every activate method makes the tween "active" (starting). If the "On Finished"
	/// event is set in the inspector for the tween then we will also be notified via the
	/// on_tween_finished method below.
	/// </summary>
	protected override void activate()
	{
		if(!m_chain_tweens)
		{
			for(int i = 0; i < m_tweens.Length; i++)
			{
				TweenHelper.play(m_tweens[i], true, m_restart_on_play);
			}
		}
		else
		{
			// Starting at -1 lets play_next increment to the first tween.
			m_tween_index = -1;
			play_next();
		}
	}
	
	protected override void deactivate()
	{
		// Stops every tween regardless of where a chain is. Chains only advance through
		// on_tween_finished.
		for(int i = 0; i < m_tweens.Length; i++)
		{
			TweenHelper.stop(m_tweens[i], false);
		}
	}
	
	private void play_next()
	{
		m_tween_index++;
		
		// Past the last tween, the chain stops unless m_chain_loops wraps it back to index 0.
		if(m_tween_index >= m_tweens.Length)
		{
			if(!m_chain_loops)
			{
				return;
			}
			
			m_tween_index = 0;
		}
		
		TweenHelper.play(m_tweens[m_tween_index], true, m_restart_on_play);
	}
	
	/// <summary>
	/// Called when the tween is complete via the "On Finished" event.
	/// </summary>
	public void on_tween_finished()
	{
		// Without chaining, all tweens were already started together, so finish events are
		// ignored.
		if(!m_chain_tweens)
		{
			return;
		}

		play_next();
	}
}
