/*
 * Stores a grid of T in one flat serialized array where i varies fastest, plus optional title
 * lists for rows and columns. UpdateArray resizes the grid and keeps the overlapping cells. The
 * indexer maps (i, j) to the flat slot, and logs then throws when i or j reaches the stored size.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Array2D<T>
{
	[SerializeField]
	private int sizeI;
	[SerializeField]
	private int sizeJ;

	[SerializeField]
	private T[] mArray;
	public List<string> mto_HorizontalTitle = new List<string>();
	public List<string> mto_VerticalTitle = new List<string>();

	private bool mb_IsEditableSize = true;

	public void UpdateArray(int i, int j)
	{
		T[] lx_newArray = new T[i * j];
		// Each loop stops at the smaller of the old and new sizes on its axis. On a fresh instance
		// both sizes are 0, so the old array is never read.
		for(int x=0;x<sizeI && x < i;x++)
		{
			for(int y=0;y<sizeJ && y < j;y++)
			{
				// The old and new layouts use different strides. Growing from 2x2 to 3x2 moves
				// cell (1,1) from slot 1+1*2=3 to slot 1+1*3=4, and any new cells keep default(T).
				lx_newArray[x + (y*i)] = mArray[x + (y * sizeI)];
			}
		}
		sizeI = i;
		sizeJ = j;
		mArray = lx_newArray;
	}

	public int GetSizeI()
	{
		return sizeI;
	}

	public int GetSizeJ()
	{
		return sizeJ;
	}

	public T this[int i,int j]
	{
		get {
			if(i >= GetSizeI() || j >= GetSizeJ()) 
			{
				Debug.LogError(string.Format("DimArray - Invalid Value i_{0}, j_{1}",i,j));
				throw new System.IndexOutOfRangeException();
			}
			return mArray[i + j * GetSizeI()];
		}
		set {
			if(i >= GetSizeI() || j >= GetSizeJ())
			{
				Debug.LogError(string.Format("DimArray - Invalid Value i_{0}, j_{1}",i,j));
				throw new System.IndexOutOfRangeException();
			}
			mArray[i + j * GetSizeI()] = value;
		}
	}

	public void ClearTitle()
	{
		mto_HorizontalTitle.Clear();
		mto_VerticalTitle.Clear();
	}

	public void AddVerticalTitle(string title)
	{
		mto_VerticalTitle.Add(title);
	}

	public void AddHorizontalTitle(string title)
	{
		mto_HorizontalTitle.Add(title);
	}

	public string GetHorizontalTitle(int index)
	{
		return mto_HorizontalTitle[index];
	}

	public string GetVerticalTitle(int index)
	{
		return mto_VerticalTitle[index];
	}

	public bool HasHorizontalTitle(int index)
	{
		return (index < mto_HorizontalTitle.Count);
	}

	public bool HasVerticalTitle(int index)
	{
		return (index < mto_VerticalTitle.Count);
	}

	public bool IsEditableSize
	{
		get { return mb_IsEditableSize; }
		set{ mb_IsEditableSize = value;}
	}
}
