/*
 * Serializable holders for inspector-assigned labels and values of daily bonus slots and login
 * rewards, plus a reward sprite paired with a scale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DailyBonus
{
	public GameObject selection;
	public Text dayLabel;
	public Text coinLabel;
	public Text ticketLabel;
}

[Serializable]
public class DailyLoginBonus
{
	public Text dayLabel;
	public int rewardAmount;
	public Text giftLabel;
	public DailyRewardType rewardType;
}

[Serializable]
public class DailyBonusSprites
{
	public Sprite icon;
	public float scale;
}
