/*
 * Cursor-based reader over the opponent's recorded data. Positions are packed 20-byte records of
 * five floats, and events are packed 11-byte IngameData records. Each Get call decodes the record
 * at the current index and then advances past it, and ResetIndexes rewinds both cursors. Callers
 * check the matching Has...Left property before reading.
 */
using UnityEngine;
using Newtonsoft.Json;

public class MultiplayerData
{
	public byte[] OpponentPositions;
	public byte[] IngameData;

	private int OpponentPositionsIndex;
	private int IngameDataIndex;
	
	public MultiplayerData(byte[] opponentPositions, byte[] ingameData)
	{
		OpponentPositions = opponentPositions;
		this.IngameData = ingameData;
		OpponentPositionsIndex = 0;
		IngameDataIndex = 0;
	}

	public void ResetIndexes()
	{
		OpponentPositionsIndex = 0;
		IngameDataIndex = 0;
	}

	public bool HasPositionDataLeft
	{
		get {
			return OpponentPositionsIndex < OpponentPositions.Length;
		}
	}

	public CarPositionData GetNextOpponentPosition()
	{
		CarPositionData ret = new CarPositionData {
			Time            = System.BitConverter.ToSingle(OpponentPositions, OpponentPositionsIndex),
			PosX            = System.BitConverter.ToSingle(OpponentPositions, OpponentPositionsIndex + 4),
			PosZ            = System.BitConverter.ToSingle(OpponentPositions, OpponentPositionsIndex + 8),
			RotationX       = System.BitConverter.ToSingle(OpponentPositions, OpponentPositionsIndex + 12),
			Score           = System.BitConverter.ToSingle(OpponentPositions, OpponentPositionsIndex + 16)
		};

		// The offsets are time 0, X 4, Z 8, rotation 12 and score 16; for example, the third
		// record starts at byte 40.
		OpponentPositionsIndex += 20;

		return ret;
	}

	public bool HasIngameDataLeft
	{
		get {
			// A null array counts as having no events.
			return IngameData != null && IngameDataIndex < IngameData.Length;
		}
	}

	public IngameData GetNextIngameData()
	{
		byte[] bytes = new byte[global::IngameData.LENGTH];
		System.Array.Copy(IngameData, IngameDataIndex, bytes, 0, global::IngameData.LENGTH);
		IngameDataIndex += global::IngameData.LENGTH;

		// May return null for an unknown type code, but the index has already moved past that
		// record.
		return global::IngameData.Deserialize(bytes);

	}

	
}
