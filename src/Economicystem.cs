/*
 * Level-based formulas for gold prices, rewards and experience curves, all static and stateless.
 * Most gold values are multiples of GetEnemyGold, some also scaled by level, so changing that
 * curve rescales them together. Experience curves truncate to an int and then round down to a
 * multiple of 10 or 50 by integer division. Two experience values are larger when
 * Application.platform reports the macOS or Windows Unity editor.
 */
using UnityEngine;

public class Economicystem
{
	/// <summary>
	/// Level 4 gives 4^1.5 = 8, plus 5, so 13; the cast truncates any fraction.
	/// </summary>
	public static int GetEnemyGold(int level)
	{
		return (int)(Mathf.Pow(level, 1.5f) + 5f);
	}

	public static int GetResetMapGold(int level)
	{
		// Level 4 gives 4 * 4 * 13 = 208, so this cost grows with level both through the factor
		// and through the enemy gold.
		return level * 4 * GetEnemyGold(level);
	}

	public static int GetRecoverHeroGold(int level)
	{
		return level * 3 * GetEnemyGold(level);
	}

	public static int GetChestGold(int level)
	{
		return 7 * GetEnemyGold(level);
	}

	public static int GetRefreshShopGold(int level)
	{
		return 20 * GetEnemyGold(level);
	}

	public static int GetEquipmentGold(int level)
	{
		return (int)(Mathf.Pow(level, 1.5f) * 8);
	}
	
	public static int GetHufuGold(int level)
	{
		return level * 2 * GetEnemyGold(level);
	}
	
	public static int GetAttrPotionGold(int level)
	{
		return level * GetEnemyGold(level);
	}

	public static int GetPotionGold(int level)
	{
		return 5 * GetEnemyGold(level);
	}

	/// <summary>
	/// 填装第一个护符所需要的金币.
	/// </summary>
	/// <returns>The unlock hufu gold.</returns>
	public static int GetUnlockHufuGold()
	{
		return 20000;
	}

	public static int GetUnlockHufu2Gold()
	{
		return 100000;
	}

	public static int GetUnlockHufu3Gold()
	{
		return 1000000;
	}

	public static int GetEnemyExp(int level)
	{
		// Level 4: 4^1.2 ≈ 5.28, times 10 plus 50 is about 102.8, cast to 102, then /10*10 gives
		// 100.
		return (int)(Mathf.Pow(level, 1.2f) * 10f + 50f) / 10 * 10;
	}

	/// @param level 当前等级.
	/// @param star 当前星级.
	/// <returns>The guard level up exp.</returns>
	public static int GetGuardLevelUpExp(int level, int star)
	{
		// Level 2: 2^2.5 ≈ 5.66, so 106.6 truncates to 106 and rounds down to 100. Star 2 makes it
		// 150, star 3 makes it 200, and any other star leaves it unchanged before the doubling
		// above level 50.
		int result = (int)(Mathf.Pow(level, 2.5f) * 10f + 50f) / 50 * 50;
		if(star == 2)
		{
			result = (int)(result * 1.5f);
		}
		else if(star == 3)
		{
			result *= 2;
		}

		if(level > 50)
		{
			result *= 2;
		}
		return result;
	}

	/// <summary>
	/// 将魔魂护符变为守护石的经验.
	/// </summary>
	/// <returns>The mohun guard exp.</returns>
	public static int GetMohunGuardExp()
	{
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			return 4000000;
		}

		return 10000;
	}

	/// @return 升级到下一级所需的宠物经验值.
	public static int GetPetLevelUpExp(int level, int star)
	{
		// Level 1 gives 20 with no rounding loss; star 4 multiplies that to 360, and stars outside
		// 2 to 4 keep the base value.
		int result = (int)(Mathf.Pow(level, 1.09f) * 10f + 10f) / 10 * 10;
		if(star == 2)
		{
			result *= 3;
		}
		else if(star == 3)
		{
			result *= 9;
		}
		else if(star == 4)
		{
			result *= 18;
		}
		return result;
	}
	
	public static int GetEnemyPetExp(int level)
	{
		return level + 5;
	}
	
	public static int GetChestPetExp(int level)
	{
		return level + 10;
	}
	
	public static int GetMapPetExp(int level)
	{
		return level + 15;
	}
	
	public static int GetBossPetExp(int level)
	{
		return level + 20;
	}

	public static int GetBreadPetExp()
	{
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			return 40000;
		}

		return 400;
	}
	
	public static int GetPotionPetExp()
	{
		return 3;
	}
	
	/// <summary>
	/// 玩家的升级经验值.
	/// </summary>
	/// <returns>The level up exp.</returns>
	/// <param name="level">@param level 当前等级.</param>
	public static int GetLevelUpExp(int level)
	{
		int result = (int)(Mathf.Pow(level, 2.5f) * 10f + 50f) / 50 * 50;
		if(level > 50)
		{
			result *= 2;
		}
		return result;
	}
	
	public static int GetTombStoneExp(int level)
	{
		return GetLevelUpExp(level) / 5;
	}
	
	public static int GetResurrectDiamond()
	{
		return 300;
	}
}
