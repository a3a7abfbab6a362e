/*
 * Makes this object's renderer cast shadows as soon as it awakes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ActivateShadow : MonoBehaviour
{
    void Awake()
    {
        gameObject.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
    }
}
