/*
 * Deactivates its GameObject as soon as the component is enabled.
 */
using UnityEngine;

public class DisableInFinal : MonoBehaviour
{
    private void OnEnable()
    {
        gameObject.SetActive(false);
    }
}
