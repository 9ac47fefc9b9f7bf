/*
 * Closes Array2D over char as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DChar : Array2D<char>
{

}
