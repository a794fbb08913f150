using UnityEngine;

[System.Serializable]
public class uint128
{
	/// <summary>
	/// We use 4 indexes, with each uint being 32 bits,
	/// we thus get 4*32=128 bits to play with.
	/// </summary>
	public uint[] value_array = new uint[4];
	
	/// <summary>
	/// Valid indexes are 0 to 127. For example, index 40 is bit 8 of value_array[1], because 40 /
	/// 32 = 1 and 40 - 32 = 8. Index 128 or higher throws from the array access.
	/// </summary>
	public void set_index(int index, bool on_off)
	{
		int which_int = index / 32;
		int specific_index = index - (which_int * 32);

		if(on_off)
			value_array[which_int] = value_array[which_int] | ((uint)1 << specific_index);
		else
			value_array[which_int] = value_array[which_int] & ~((uint)1 << specific_index);
	}
	
	/// <summary>
	/// Uses the same word and bit mapping as set_index, so index 40 reads bit 8 of value_array[1].
	/// </summary>
	public bool get_index(int index)
	{
		int which_int = index / 32;
		int specific_index = index - (which_int * 32);

		return ((value_array[which_int] & ((uint)1 << specific_index)) != 0);
	}
}
