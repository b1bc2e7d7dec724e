/*
 * A plain record of one coin transaction: its type, its date and the coin amount.
 */
using System;
using UnityEngine;

public class StoredTransaction
{
    public CoinTransactionType transactionType;
    public DateTime date;
    public int coins;
}
