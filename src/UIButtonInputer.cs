using UnityEngine;

public class UIButtonInputer : MonoBehaviour
{
}
