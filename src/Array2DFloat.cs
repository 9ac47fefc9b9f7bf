/*
 * Closes Array2D over float as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DFloat : Array2D<float>
{

}
