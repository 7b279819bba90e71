using UnityEngine;

/// <summary>
/// Marks a crystal that the player collects.
/// </summary>
public class Item : MonoBehaviour
{
}
