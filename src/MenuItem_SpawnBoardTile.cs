/*
 * Empty MonoBehaviour: adding it to a GameObject adds no behaviour or data.
 */
using UnityEngine;

public class MenuItem_SpawnBoardTile : MonoBehaviour
{
}
