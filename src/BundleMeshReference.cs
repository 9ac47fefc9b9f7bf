/*
 * Keeps a mesh reachable from a bundled prefab so it can be assigned and later unloaded.
 */
using UnityEngine;

public class BundleMeshReference : MonoBehaviour
{
    public Mesh MeshRef;
}
