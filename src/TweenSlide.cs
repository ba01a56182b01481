/*
 * A MonoBehaviour with no members, so adding it gives no behaviour.
 */
using UnityEngine;

public class TweenSlide : MonoBehaviour
{
}
