using UnityEngine;

/// <summary>
/// Marks a train object of the level; LevelController detaches it from the curved level.
/// </summary>
public class LocomotiveController : MonoBehaviour
{
}
