// Stand-in for the Detonator explosion package: a blank effect. The scripts only instantiate it.
using UnityEngine;

public class Detonator : MonoBehaviour
{
}
