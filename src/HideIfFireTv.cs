/*
 * Declares a component with no members, so on its own it adds no behaviour.
 */
using UnityEngine;

public class HideIfFireTv : MonoBehaviour
{
}
