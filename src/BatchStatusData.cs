/*
 * Plain serializable reply with a success flag and a coin amount.
 */
using System;

[Serializable]
public class BatchStatusData
{
	public bool success;
	public int coins;
}
