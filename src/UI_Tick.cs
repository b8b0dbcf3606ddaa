/*
 * Animates a label counting between m_min and m_max over m_time seconds after an optional m_delay,
 * in the direction set by m_direction. Reset, called from MStart, sets the starting value and
 * zeroes both timers; MUpdate advances the delay timer first, then the count, clamps it, plays a
 * tick or finish sound for the chosen sound type, and writes the floored value through
 * SharedUtils.FormatNumber every frame.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Tick : ManagedBehaviour
{
	public enum EDirection
	{
		COUNT_UP,
		COUNT_DOWN
	}
	public enum ESOUNDTYPE{
		None,
		Bonus,
		GemTotal
		
	}
	public ESOUNDTYPE soundType;
	/// <summary>
	/// Fetched in Reset, which MStart calls before updates begin.
	/// </summary>
	private UILabel m_label;
	public float m_time = 1.0f;
	private float m_current;
	public float m_max = 20000;
	public float m_timer;
	public float m_delayTimer;
	public float m_delay;
	public float m_min;
	public EDirection m_direction;

	public override void MStart()
	{
		base.MStart();
		
		Reset();
	}
	
	/// <summary>
	/// Can be called again to replay the count from its start value.
	/// </summary>
	public void Reset()
	{
		m_label = gameObject.GetComponent<UILabel>();

		switch(m_direction)
		{
		case EDirection.COUNT_UP:
			m_current = m_min;
			break;
		case EDirection.COUNT_DOWN:
			m_current = m_max;
			break;
		}

		m_timer = 0f;
		m_delayTimer = 0f;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		float difference = m_max - m_min;
		// Per-frame step that covers the whole range in m_time seconds: with min 0, max 20000,
		// time 1 and a 0.016 s frame, the step is 320.
		float interval = difference / m_time * Time.deltaTime;
		
		// Nothing counts until m_delay seconds have passed; the frame that ends the delay doesn't
		// also advance the count.
		if (m_delayTimer < m_delay)
		{
			m_delayTimer += Time.deltaTime;
		}
		else if (m_timer < m_time)
		{
			m_timer += Time.deltaTime;

			switch(m_direction)
			{
			case EDirection.COUNT_UP:
				m_current += interval;
				break;
			case EDirection.COUNT_DOWN:
				m_current -= interval;
				break;
			}
			
			// Clamping keeps the last frame's overshoot inside the range, so a count-up lands
			// exactly on m_max.
			m_current = Mathf.Clamp(m_current, m_min, m_max);
			// At m_max the finish sound plays; a zero range is excluded so a fixed value stays
			// silent.
			if(m_current == m_max && m_min != m_max)
			{
				if(soundType == ESOUNDTYPE.Bonus)
				{
					SingletonManagerBase<AudioManager>.instance.PlaySound("17925", Vector3.zero, null, 0f, true, null, null, true);
				}
				else if(soundType == ESOUNDTYPE.GemTotal)
				{
					SingletonManagerBase<AudioManager>.instance.PlaySound("17922", Vector3.zero, null, 0f, true, null, null, true);
				}
			}
			else if(m_current > m_min)
			{
				if(soundType == ESOUNDTYPE.Bonus)
				{
					SingletonManagerBase<AudioManager>.instance.PlaySound("17923", Vector3.zero, null, 0f, true, null, null, true);
				}
				else if(soundType == ESOUNDTYPE.GemTotal)
				{
					SingletonManagerBase<AudioManager>.instance.PlaySound("17918", Vector3.zero, null, 0f, true, null, null, true);
				}
			}
		}
		
		// Also runs during the delay, so the label shows the start value meanwhile.
		m_label.text = SharedUtils.FormatNumber(Mathf.FloorToInt(m_current));
	}
}
