/*
 * Encodes gameplay events (crash, multiplier change, finish, nitro, lift) as fixed 11-byte
 * records. Byte 0 holds the type code and bytes 1-4 hold the event time as a float. The remaining
 * bytes carry the type's own payload, and any unused bytes stay zero. Each subclass has a
 * constructor for live events and a byte-array constructor for decoding, plus a Serialize that
 * writes the same layout. The static Deserialize picks the subclass from byte 0.
 */
using UnityEngine;

public abstract class IngameData
{
	/// <summary>
	/// Every record is this many bytes, and MultiplayerData steps through concatenated records in
	/// units of this size.
	/// </summary>
	public const int LENGTH = 11;

	/// <summary>
	/// Type codes stored in byte 0; Deserialize maps each one to its subclass.
	/// </summary>
	public const byte CRASH = 1;
	public const byte MULTIPLIER = 2;
	public const byte FINISH = 3;
	public const byte NITRO = 4;
	public const byte LIFT = 5;

	public byte DataType;
	public float Time;

	public abstract byte[] Serialize();

	/// <summary>
	/// Only byte 0 decides the subclass, and an unknown code returns null, so callers must handle
	/// null. The array must be at least LENGTH bytes long for the subclass constructors to read
	/// their offsets.
	/// </summary>
	public static IngameData Deserialize(byte[] bytes)
	{
		switch (bytes [0]) {
		case CRASH:
			return new IngameDataCrash (bytes);
		case MULTIPLIER:
			return new IngameDataMultiplierChanged (bytes);
		case FINISH:
			return new IngameDataFinished (bytes);
		case NITRO:
			return new IngameDataNitroChanged (bytes);
		case LIFT:
			return new IngameDataLiftChanged (bytes);
		default:
			return null;
		}
	}
}

/// <summary>
/// Layout: [0] type, [1..4] time, [5..8] AIIndex int, [9] collision type as one byte, [10] crashed
/// flag as 0 or 1.
/// </summary>
public class IngameDataCrash : IngameData
{
	public int AIIndex;
	public CollisionType CollisionType;
	public bool CarCrashed;
	
	public IngameDataCrash(float time, int aiIndex, CollisionType collisionType, bool carCrashed)
	{
		Time = time;
		CollisionType = collisionType;
		DataType = CRASH;
		AIIndex = aiIndex;
		CarCrashed = carCrashed;
	}
	
	public IngameDataCrash(byte[] bytes)
	{
		DataType = CRASH;
		Time = System.BitConverter.ToSingle(bytes, 1);
		AIIndex = System.BitConverter.ToInt32(bytes, 5);
		// A CollisionType value must fit in one byte to survive the round trip through Serialize.
		CollisionType = (CollisionType)bytes[9];
		// Any byte other than 1 decodes as false.
		CarCrashed = bytes[10] == 1;
	}
	
	public override byte[] Serialize ()
	{
		byte[] bytes = new byte[LENGTH];

		bytes[0] = DataType;
		// BitConverter uses the machine's byte order, so the encoding and decoding sides must
		// share the same endianness.
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Time),        0, bytes, 1, 4);
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(AIIndex),     0, bytes, 5, 4);
		bytes[9] = (byte)CollisionType;
		bytes[10] = (byte)(CarCrashed ? 1 : 0);
		
		return bytes;
	}
}

/// <summary>
/// Layout: [0] type, [1..4] time, [5..8] multiplier int; bytes 9-10 stay zero.
/// </summary>
public class IngameDataMultiplierChanged : IngameData
{
	public int Multiplier;
	
	public IngameDataMultiplierChanged(float time, int multiplier)
	{
		Time = time;
		Multiplier = multiplier;
		DataType = MULTIPLIER;
	}
	
	public IngameDataMultiplierChanged(byte[] bytes)
	{
		DataType = MULTIPLIER;
		Time = System.BitConverter.ToSingle(bytes, 1);
		Multiplier = System.BitConverter.ToInt32(bytes, 5);
	}
	
	public override byte[] Serialize ()
	{
		byte[] bytes = new byte[LENGTH];
		
		bytes[0] = DataType;
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Time),        0, bytes, 1, 4);
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Multiplier),  0, bytes, 5, 4);
		
		return bytes;
	}
}

/// <summary>
/// Layout: [0] type, [1..4] time, [5] on flag as BitConverter's one-byte boolean.
/// </summary>
public class IngameDataNitroChanged : IngameData
{
	public bool isOn;
	
	public IngameDataNitroChanged(float time, bool newOn)
	{
		Time = time;
		isOn = newOn;
		DataType = NITRO;
	}
	
	public IngameDataNitroChanged(byte[] bytes)
	{
		DataType = NITRO;
		Time = System.BitConverter.ToSingle(bytes, 1);
		// BitConverter.ToBoolean treats any nonzero byte as true.
		isOn = System.BitConverter.ToBoolean(bytes, 5);
	}
	
	public override byte[] Serialize ()
	{
		byte[] bytes = new byte[LENGTH];
		
		bytes[0] = DataType;
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Time),      0, bytes, 1, 4);
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(isOn),  0, bytes, 5, 1);
		
		return bytes;
	}
}

/// <summary>
/// Uses the same layout as the nitro record; only the type code differs.
/// </summary>
public class IngameDataLiftChanged : IngameData
{
	public bool isOn;
	
	public IngameDataLiftChanged(float time, bool newOn)
	{
		Time = time;
		isOn = newOn;
		DataType = LIFT;
	}
	
	public IngameDataLiftChanged(byte[] bytes)
	{
		DataType = LIFT;
		Time = System.BitConverter.ToSingle(bytes, 1);
		isOn = System.BitConverter.ToBoolean(bytes, 5);
	}
	
	public override byte[] Serialize ()
	{
		byte[] bytes = new byte[LENGTH];
		
		bytes[0] = DataType;
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Time),      0, bytes, 1, 4);
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(isOn),  0, bytes, 5, 1);
		
		return bytes;
	}
}

/// <summary>
/// Only the type and the time are encoded; bytes 5-10 stay zero.
/// </summary>
public class IngameDataFinished : IngameData
{
	public int Multiplier;
	
	public IngameDataFinished(float time)
	{
		Time = time;
		DataType = FINISH;
	}
	
	public IngameDataFinished(byte[] bytes)
	{
		DataType = FINISH;
		Time = System.BitConverter.ToSingle(bytes, 1);
	}
	
	public override byte[] Serialize ()
	{
		byte[] bytes = new byte[LENGTH];
		
		bytes[0] = DataType;
		System.Buffer.BlockCopy(System.BitConverter.GetBytes(Time),        0, bytes, 1, 4);
		return bytes;
	}
}
