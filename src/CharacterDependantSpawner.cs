/*
 * On Awake, instantiates the table entry indexed by the integer value of
 * GameManager.SelectedCharacter under this transform. The table must be long enough for every
 * character value.
 */
using UnityEngine;

public class CharacterDependantSpawner : MonoBehaviour
{
    public GameObject[] CharacterDependantSpawnerTable;

    /// <summary>Awake this instance.</summary>
    protected virtual void Awake()
    {
        Tools.CreateAndAttachToObject(CharacterDependantSpawnerTable[(int)GameManager.SelectedCharacter], transform);
    }
}
