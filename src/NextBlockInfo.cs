/*
 * Read-only pairing of a path prefab with its local rotation in Euler angles, both set once
 * through the constructor.
 */
using UnityEngine;

public class NextBlockInfo
{
    private PathComponent mo_Prefab;
    private Vector3 mv_LocalRotationEulerAngles;

    public NextBlockInfo(PathComponent prefab, Vector3 localRotation)
    {
        mo_Prefab = prefab;
        mv_LocalRotationEulerAngles = localRotation;
    }

    public PathComponent Prefab
    {
        get { return mo_Prefab; }
    }

    public Vector3 LocalRotationEulerAngles
    {
        get { return mv_LocalRotationEulerAngles; }
    }
}
