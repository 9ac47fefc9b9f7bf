/*
 * Bit-mask tests: whether two masks share any bit, or whether mask contains every bit of val.
 */
using UnityEngine;

public static class EnumTools
{
	public static bool MaskOverlap(int mask, int mask2)
	{
		return (mask & mask2) != 0;
	}

	public static bool TestMask(int mask, int val)
	{
		return (mask & val) == val;
	}
}
