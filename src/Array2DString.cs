/*
 * Closes Array2D over string as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DString : Array2D<string>
{

}
