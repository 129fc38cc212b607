/*
 * Tap minigame that adds nothing to its MiniGameTapBase behaviour.
 */
using UnityEngine;

namespace BELMEZA.Minigame
{
  public class MiniGameMedievalBeastFeeding : MiniGameTapBase
  {
  }
}
