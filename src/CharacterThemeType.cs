// A character theme a character achievement can ask for; None: any character (the characters have no themes yet).
public enum CharacterThemeType
{
	None,
}
