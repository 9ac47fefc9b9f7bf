using UnityEngine;

//Tag on a Node in SplineData (PropertyDrawer will handle it)
//The property is the index into the SplineData.nodeList
public class SplineNodeAttribute : PropertyAttribute 
{
	
	public int SelectionIndex;  	// The index you want to query using the editor array as index
	public bool IsReadOnly = false; // If the Node selection will alow edit
	
	/// <summary>
	/// SelectionIndex picks the editor array entry. Read-only defaults to false, so the node stays
	/// editable unless asked.
	/// </summary>
	public SplineNodeAttribute(int selectionIndex, bool isReadOnly = false)
	{
		IsReadOnly = isReadOnly;
		SelectionIndex = selectionIndex;
	}
}

//Tag on a Node List in SplineData (PropertyDrawer will handle it)
public class SplineNodeListAttribute : PropertyAttribute 
{
	public bool IsReadOnly = false; // If the Node selection will alow edit
	
	public SplineNodeListAttribute(bool isReadOnly = false)
	{
		IsReadOnly = isReadOnly;
	}
}
