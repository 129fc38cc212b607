/*
 * Every few seconds, activates one randomly chosen alien object from the list.
 */
using UnityEngine;

public class OverworldAliens : MonoBehaviour {
  [SerializeField] private GameObject[] aliens;

  private float nextPopOutTime; // aliens wait until this time to pop out
  [SerializeField] private float popOutTimeMin = 3f;
  [SerializeField] private float popOutTimeMax = 10f;

  private void Awake()
  {
    // The first pop-out waits the full maximum delay.
    nextPopOutTime = Time.time + popOutTimeMax;
  }

  private void Update()
  {
    if (Time.time > nextPopOutTime)
    {
      nextPopOutTime = Time.time + Random.Range(popOutTimeMin, popOutTimeMax);
      // The integer Range excludes its upper bound, so the index is always valid for a non-empty
      // array; an alien that is already active simply stays active.
      aliens[Random.Range(0, aliens.Length)].SetActive(true);
    }
  }
}
