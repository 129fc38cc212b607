/*
 * Drives one touchable character on the overworld map: its idle and touched visuals, a NEW tag for
 * a character that is unlocked but never touched, and the record of the first touch. Awake looks
 * up the character definition from id and listens for unlock events, so Refresh runs again when
 * this character unlocks; OnEnable also calls Refresh. Refresh resets the one-touch guard,
 * reapplies visibility and may spawn the tag. CharacterTouched plays the reaction, removes the
 * tag, records the map interaction and saves a per-id flag that keeps the tag from spawning again.
 */
using Cube.Transitions;
using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
  public class MapCharacter : MonoBehaviour
  {
    [Header("Map Character")]
		[SerializeField] private string id;
		[SerializeField] private Transform centerAnchor;
		[SerializeField] private bool autoUnlocked;
		[SerializeField] private string interactAudio;

    [Header("SVG Animation Settings")]
    [SerializeField] private GameObject idleAnimator;
    [SerializeField] private GameObject deathAnimator;

    [Header("Spine Animation Settings")]
    [SerializeField] private Animator spineAnimatior;
    [SerializeField] private string spineTrigger = "Touched";

    [Header("Map Character - NEW Notification")]
		[SerializeField] private bool disableNewPopup;
		[SerializeField] private GameObject newPrefab;
		[SerializeField] private Vector3 newPosOffset = Vector3.zero;
		[SerializeField] private float newScale = 1f;
		[SerializeField] private bool newNeedsFlipping;

    /// <summary>
    /// Set by the first accepted touch and cleared by Refresh, so the character reacts to one touch
    /// per enable or unlock event.
    /// </summary>
    private bool interacted;
		private GameObject newPopupInstance;
		private bool unlocked;
		private CharacterDef character;
    /// <summary>
    /// Save key for the touched flag, one per character id; SpawnNewPopup skips the tag while this
    /// key reads true.
    /// </summary>
    private string touchedID
    {
      get { return "MapTouched" + id; }
    }

    private void Awake()
    {
      // Other characters' unlocks are ignored by comparing the event's definition with this one.
      Observers.system.Listen<SystemObserver.CharacterUnlocked>(this, (ev) =>
      {
        if (ev.def != character)
        {
          return;
        }
        Refresh();
      });
			this.character = Defs.characters.Get(id);
			if (this.character == null)
			{
				Debug.LogError($"invalid map character id '{id}'");
			}
		}

    private void OnDestroy()
    {
      Observers.RemoveAll(this);
    }

    private void OnEnable()
    {
      Refresh();
    }

    public void Refresh()
		{
			interacted = false;
			unlocked = Unlockables.character.IsUnlocked(character);
			if (idleAnimator != null)
			{
				// An autoUnlocked character shows its idle animation even while still locked.
				idleAnimator.SetActive(autoUnlocked ? true : unlocked);
			}
			if (deathAnimator != null)
			{
				deathAnimator.SetActive(false);
			}
			SpawnNewPopup();
		}

		private bool SpawnNewPopup()
    {
			if (disableNewPopup)
			{
				return false;
			}

      bool touched = SaveState.GetBool(touchedID);
      if (touched)
      {
        return false;
      }

      // Refresh can run several times while a tag already exists, and this check keeps a second
      // copy from being spawned.
      if (newPopupInstance != null)
      {
        return false;
      }

      // A locked character gets no tag, even when autoUnlocked lets it be touched.
      if (!unlocked)
      {
        return false;
      }

      // spawn new tag
      newPopupInstance = Instantiate(newPrefab, centerAnchor);
			newPopupInstance.transform.localPosition = newPosOffset;
			// newScale is applied on all three axes, so 1 keeps the prefab's size.
			newPopupInstance.transform.localScale = new Vector3(newScale, newScale, newScale);
			if (newNeedsFlipping)
      {
        // A 180 degree turn about Y mirrors the tag for anchors that face the other way.
        newPopupInstance.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
      }
      return true;
    }

    public void CharacterTouched()
    {
      if (interacted)
      {
        return;
      }

			if (!Unlockables.character.IsUnlocked(character) && !autoUnlocked)
			{
				return;
			}

			interacted = true;

      // The idle-to-death swap needs both objects; if only one is assigned, neither is toggled.
      if (deathAnimator != null && idleAnimator != null)
      {
        idleAnimator.SetActive(false);
        deathAnimator.SetActive(true);
      }

      if (spineAnimatior != null)
      {
        spineAnimatior.SetTrigger(spineTrigger);
      }
			if (newPopupInstance != null)
			{
				Destroy(newPopupInstance);
				newPopupInstance = null;
			}

			if (!Unlockables.character.HasMapInteraction(character))
			{
				Unlockables.character.SetMapInteractionWith(character);
			}

      SaveState.Save(touchedID, true);

      AudioController.Play(interactAudio);
    }
  }
}
