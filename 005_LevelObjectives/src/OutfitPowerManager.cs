/*
 * Turns equipped outfit items and a skateboard upgrade mask into gameplay multipliers and bonuses.
 * RegisterOutfit and RegisterSkateboard look up named entries in the serialized m_OutfitPowers and
 * m_SkateboardPowers lists and store the matches in dictionaries keyed by power type, replacing
 * any earlier registration. The query methods read only those dictionaries and return a neutral
 * value (1, 0 or null) when a power is absent. Awake creates the dictionaries, so it has to run
 * before either register call.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutfitPowerManager : SingletonMonoBehaviour<OutfitPowerManager>
{
	[System.Serializable]
	public class OutfitPower
	{
		public string			m_Name 			= string.Empty;
		public eOutfitPower 	m_PowerType;
		public int				m_Value;

		/// <summary>
		/// Copies the type and value but not the name; RegisterOutfit keeps such copies, so adding
		/// up values never changes the serialized entries.
		/// </summary>
		public OutfitPower(OutfitPower p_OutfitPower)
		{
			m_PowerType = p_OutfitPower.m_PowerType;
			m_Value 	= p_OutfitPower.m_Value;
		}

		public OutfitPower(string p_Name)
		{
			m_Name = p_Name;
		}
	}

	[System.Serializable]
	public class SkateboardPower
	{
		public string			m_Name 			= string.Empty;
		public eSkateboardPower m_PowerType;
		public int				m_Value;
		public float			m_ValueFloat;
		public int				m_Upgrade;
		public GameObject		m_Particles;

		public SkateboardPower(SkateboardPower p_SkateboardPower)
		{
			m_PowerType		= p_SkateboardPower.m_PowerType;
			m_Value 		= p_SkateboardPower.m_Value;
			m_ValueFloat	= p_SkateboardPower.m_ValueFloat;
			m_Upgrade		= p_SkateboardPower.m_Upgrade;
			m_Particles 	= p_SkateboardPower.m_Particles;
		}

		public SkateboardPower(string p_Name, int p_Upgrade)
		{
			m_Name = p_Name;
			m_Upgrade = p_Upgrade;
		}
	}

	/// <summary>
	/// Lookup tables searched by name, where the first entry with a matching name wins.
	/// </summary>
	public List<OutfitPower>		m_OutfitPowers;		
	public List<SkateboardPower>	m_SkateboardPowers;

	/// <summary>
	/// Active outfit powers, with RegisterOutfit adding up the values for each power type.
	/// </summary>
	Dictionary<eOutfitPower,OutfitPower> 		m_OutfitPowerList;
	Dictionary<eSkateboardPower,SkateboardPower> m_SkateboardPowerList;

	public override void Awake()
	{
		base.Awake();
		
		m_OutfitPowerList      = new Dictionary<eOutfitPower,OutfitPower>();
		m_SkateboardPowerList  = new Dictionary<eSkateboardPower,SkateboardPower>();
	}

	public OutfitPower GetPower(string p_Name)
	{
		OutfitPower l_OutfitPower;

		if(!string.IsNullOrEmpty(p_Name))
		{
			for(int i = 0; i < m_OutfitPowers.Count; i++)
			{
				l_OutfitPower = m_OutfitPowers[i];
				if(l_OutfitPower.m_Name == p_Name) {return l_OutfitPower;}
			}
		}

		return null;
	}

	public void RegisterOutfit(Dictionary<string,string> p_Items)
	{
		m_OutfitPowerList.Clear();

		OutfitPower l_OutfitPower = null;

		foreach(KeyValuePair<string,string> p_Item in p_Items)
		{
			string l_Name = p_Item.Value;

			// Board prop items are looked up with _Power appended to their value, so an item value
			// of Board7 finds the entry named Board7_Power.
			if(p_Item.Key == "/Beach/BoardProp") {l_Name += "_Power";}
			
			l_OutfitPower = GetPower(l_Name);

			if(l_OutfitPower != null)
			{
				// Items that share a power type add together: two MagnetTimer items of 10 and 15
				// give a single entry of 25.
				if(!m_OutfitPowerList.ContainsKey(l_OutfitPower.m_PowerType))
				{
					m_OutfitPowerList.Add(l_OutfitPower.m_PowerType,new OutfitPower(l_OutfitPower));
				}
				else
				{
					m_OutfitPowerList[l_OutfitPower.m_PowerType].m_Value += l_OutfitPower.m_Value;
				}
				
			}
		}
	}

	public float PickupPower(ePickups p_Pickup)
	{
		eOutfitPower l_Value = eOutfitPower.None;

		switch(p_Pickup)
		{
			case ePickups.Magnet:			l_Value = eOutfitPower.MagnetTimer; 		break;
			case ePickups.DoubleJump:		l_Value = eOutfitPower.DoubleJumpTimer; 	break;
			case ePickups.ScoreMultiplier:	l_Value = eOutfitPower.ScoreMultiplierTimer;break;
			// CoinMultiplier uses the ScoreMultiplierTimer value, the same as ScoreMultiplier
			// does.
			case ePickups.CoinMultiplier:	l_Value = eOutfitPower.ScoreMultiplierTimer;break;
			case ePickups.Rocket:			l_Value = eOutfitPower.WingSuitTimer; 		break;
			case ePickups.Skateboard:		l_Value = eOutfitPower.SkateboardTimer; 	break;
		}

		if(l_Value != eOutfitPower.None)
		{
			if(m_OutfitPowerList.ContainsKey(l_Value))
			{		
				// Values are percentages added to 1, so a value of 25 gives 1.25.
				return ((float)m_OutfitPowerList[l_Value].m_Value*0.01f)+1f;
			}
		}

		return 1f;
	}

	public float DistancePower()
	{
		if(m_OutfitPowerList.ContainsKey(eOutfitPower.PointsDistance))
		{		
			// This value is returned unscaled, unlike the timer powers.
			return m_OutfitPowerList[eOutfitPower.PointsDistance].m_Value;
		}

		return 0f;
	}

	public float DuckJumpPower()
	{
		if(m_OutfitPowerList.ContainsKey(eOutfitPower.PointsDuckJump))
		{		
			return m_OutfitPowerList[eOutfitPower.PointsDuckJump].m_Value;
		}

		return 0f;
	}

	public float ManualPower()
	{
		
		if(m_OutfitPowerList.ContainsKey(eOutfitPower.ManualTimer))
		{		
			return ((float)m_OutfitPowerList[eOutfitPower.ManualTimer].m_Value*0.01f)+1f;
		}

		return 1f;
	}

	public float ScyllaPower()
	{
		if(m_OutfitPowerList.ContainsKey(eOutfitPower.ScyllaTimer))
		{		
			// The percentage is subtracted from 1, so a value of 20 gives 0.8 and a value above
			// 100 gives a negative result.
			return 1f-((float)m_OutfitPowerList[eOutfitPower.ScyllaTimer].m_Value*0.01f);
		}

		return 1f;
	}

	public float SkateboardCooldownPower()
	{
		if(m_OutfitPowerList.ContainsKey(eOutfitPower.SkateboardCooldownTimer))
		{		
			return 1f-((float)m_OutfitPowerList[eOutfitPower.SkateboardCooldownTimer].m_Value*0.01f);
		}

		return 1f;
	}

	public SkateboardPower GetSkateboardPower(string p_Name)
	{
		SkateboardPower l_SkateboardPower;

		if(!string.IsNullOrEmpty(p_Name))
		{
			for(int i = 0; i < m_SkateboardPowers.Count; i++)
			{
				l_SkateboardPower = m_SkateboardPowers[i];
				if(l_SkateboardPower.m_Name == p_Name) {return l_SkateboardPower;}
			}
		}

		return null;
	}

	public void RegisterSkateboard(string p_Name, int p_Upgrade)
	{
		m_SkateboardPowerList.Clear();

		SkateboardPower l_SkateboardPower = null;

		// Bits 0 to 2 of p_Upgrade select the entries named p_Name_0 to p_Name_2; an upgrade of 5
		// (binary 101) looks up _0 and _2, and any higher bits are ignored.
		for(int i = 0;i<3;i++)
		{
			if((p_Upgrade&(1<<i))!=0)
			{
				l_SkateboardPower = GetSkateboardPower(p_Name+"_"+i.ToString());
				// Entries are stored by reference, and Dictionary.Add throws if two selected
				// entries share a power type.
				if(l_SkateboardPower!=null){m_SkateboardPowerList.Add(l_SkateboardPower.m_PowerType,l_SkateboardPower);}
			}
		}
	}

	public GameObject SkateboardTrail()
	{
		if(m_SkateboardPowerList.ContainsKey(eSkateboardPower.TrailEffect))
		{
			return m_SkateboardPowerList[eSkateboardPower.TrailEffect].m_Particles;
		}

		return null;
	}

	public bool SkateboardPowerActive(eSkateboardPower p_SkateboardPower)
	{
		return m_SkateboardPowerList.ContainsKey(p_SkateboardPower);
	}

	public int SkateboardPowerValue(eSkateboardPower p_SkateboardPower)
	{
		// A power that is not registered reports 1 rather than 0.
		if(m_SkateboardPowerList.Count>0 && m_SkateboardPowerList.ContainsKey(p_SkateboardPower)){return m_SkateboardPowerList[p_SkateboardPower].m_Value;}
		return 1;
	}
}
