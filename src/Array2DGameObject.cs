/*
 * Closes Array2D over GameObject as a serializable, non-generic type with no added members.
 */
using UnityEngine;
using System;
[System.Serializable]
public class Array2DGameObject : Array2D<GameObject>
{

}
