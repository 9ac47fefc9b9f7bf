/*
 * Closes Array2D over int as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DInt : Array2D<int>
{

}
