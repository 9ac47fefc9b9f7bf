/*
 * Extension methods that pick a random key, value or element with UnityEngine.Random, add one item
 * repeatedly, and lazily walk a list forward or backward. The random pickers return default on
 * null or empty input. The iterators can skip an offset from whichever end they start at.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ListExtension
{
	public static class SellariaListTools
	{
		public static TKey RandomKey<TKey, TValue>(this IDictionary<TKey, TValue> dict)
		{
			if (dict == null || dict.Count == 0)
			{
				return default(TKey);
			}

			List<TKey> keys = dict.Keys.ToList();
			
			// The int overload of Random.Range excludes its maximum, so rnd runs from 0 to
			// Count-1.
			int rnd = UnityEngine.Random.Range(0, dict.Count);
			
			return keys[rnd];
		}

		public static TValue RandomValues<TKey, TValue>(this IDictionary<TKey, TValue> dict)
		{
			if (dict == null || dict.Count <= 0)
			{
				return default(TValue);
			}

			List<TValue> values = dict.Values.ToList();

			int rnd = UnityEngine.Random.Range(0, dict.Count);

			return values[rnd];
		}

		public static T RandomElement<T>(this List<T> list)
		{
			if (list == null || list.Count <= 0)
			{
				return default(T);
			}

			int rnd = UnityEngine.Random.Range(0, list.Count);

			return list[rnd];
		}
		
		/// <summary>
		/// Adds the same obj count times, so a reference type gets repeated references; a count of
		/// zero or less adds nothing.
		/// </summary>
		public static void AddRange<T>(this List<T> list, T obj, int count)
		{
			for(int i=0;i<count;++i)
			{
				list.Add(obj);
			}
		}
		
		public static IEnumerable<T> GetFast2WayIterator<T>(this List<T> list, bool isReverseIterator)
		{	
			if(!isReverseIterator)
			{
				int i = 0; 
				// Count is re-read on every step, so items appended during forward iteration are
				// also yielded.
				while(i < list.Count)
				{
					yield return list[i];
					i++;
				}
			}
			else
			{
				int i = list.Count - 1;
				while( i >= 0)
				{
					yield return list[i];
					i--;
				}
			}
			
		}
		
		public static IEnumerable<T> GetFast2WayIterator<T>(this List<T> list, int offsetStartIndex, bool isReverseIterator)
		{
			if (!isReverseIterator)
			{
				int i = offsetStartIndex;
				while (i < list.Count)
				{
					yield return list[i];
					i++;
				}
			}
			else
			{
				// When reversed, the offset counts from the end: with 5 items and an offset of 1,
				// indexes 3, 2, 1 and 0 are yielded.
				int i = list.Count - 1 - offsetStartIndex;
				while (i >= 0)
				{
					yield return list[i];
					i--;
				}
			}
		}
	}
}
