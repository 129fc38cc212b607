/*
 * Lists the minigame themes. None is the zero value, so a field that is never set holds it.
 */
namespace BELMEZA.Minigame
{
    public enum MinigameType
    {
        None,
        Extreme,
        Medieval,
        Outdoors,
        Rio,
        Track,
        Space,
        Train,
        Water,
        Winter,
        WheelOfMisfortune,
        School,
    }
}
