using UnityEngine;

[System.Serializable]
public class MyArray2DClassExample : MonoBehaviour,ICanContainArray2D<Array2DFloat>
{
	public Array2DFloat myArray = new Array2DFloat();

	/// <summary>
	/// The index is ignored; this component exposes a single grid.
	/// </summary>
	public Array2DFloat GetSerializableArray2D(int aIndex)
	{
		return myArray;
	}

	public void SetSerializableArray2D(Array2DFloat aArray)
	{
		myArray = aArray;
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
