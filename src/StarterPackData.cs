/*
 * Server-sent starter pack: duration, reward amounts, car model and prices.
 */
using System;
using UnityEngine;

[Serializable]
public class StarterPackData
{
	public int duration;
	public int coins;
	public int tickets;
	public string carModel;
	public string price;
	public string oldPrice;
}
