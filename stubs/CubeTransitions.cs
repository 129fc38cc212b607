// Stand-in for the Cube.Transitions plugin: the game only imports the namespace (MapCharacter.cs) and uses no type from it.
namespace Cube.Transitions
{
    public static class Transition { }
}
