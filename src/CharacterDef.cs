// A character: its id (`type`) and its unlock score (0: unlocked from the start; above 0: score-locked, and the
// Wheel of Misfortune's Character prize unlocks the locked one with the lowest score first).
public class CharacterDef
{
	public readonly string type;
	public readonly int unlockScore;

	public CharacterDef(string[] data)
	{
		type = data[0];
		unlockScore = int.Parse(data[1]);
	}
}
