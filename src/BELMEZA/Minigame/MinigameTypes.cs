namespace BELMEZA.Minigame
{
    public enum MinigameTypes
    {
        Debug = -1,
        Extreme,
        Medieval,
        Outdoors,
        Rio,
        Track,
        Space,
        Train,
        Water,
        Winter,
        DumbestOfTheDumb,
        WheelOfMisfortune,
        QuickPlay,
        School,
    }
}
