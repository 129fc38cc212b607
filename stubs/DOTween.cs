// Stand-in for DOTween (namespace DG.Tweening): the game only imports the namespace and calls nothing from it.
namespace DG.Tweening
{
    public static class DOTween { }
}
