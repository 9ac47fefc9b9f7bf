using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bundle names this object depends on. The public list is serialized by Unity as is.
/// </summary>
public class BundleDependencyNames : MonoBehaviour
{
    // Note : public , no need to add getter setter ! (except if you want to check value on setter)
    public List<string> BundlesDependencies = new List<string>();
}
