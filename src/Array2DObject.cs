/*
 * Closes Array2D over object as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DObject : Array2D<object>
{

}
