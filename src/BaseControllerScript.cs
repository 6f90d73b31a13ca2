/*
 * A MonoBehaviour base holding one debug flag, on by default.
 */
using UnityEngine;

public class BaseControllerScript : MonoBehaviour
{
    public bool debug = true;
}
