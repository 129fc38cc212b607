using UnityEngine;
using UnityEngine.SocialPlatforms;
using BELMEZA;
using BELMEZA.Minigame;

#if UNITY_ANDROID || UNITY_IOS
#if GOOGLE_PLAY_GAMES
using GooglePlayGames;
#endif
#endif

public class RegularGameOverScreen : MonoBehaviour
{
    [Header("Content")]
    [SerializeField] GameObject character;

    Animator characterAnimator;

    MinigameRoundResults roundResults;

    private void Awake()
    {
        characterAnimator = character.GetComponent<Animator>();
    }

    public void Show(MinigameRoundResults roundResults)
    {
        this.roundResults = roundResults;

        character.SetActive(true);
        characterAnimator.Play("StepLeft");
    }

    public void Close()
    {
        character.SetActive(false);
    }
}
