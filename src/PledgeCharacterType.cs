// The ten characters the player can pledge allegiance to (the pledge popups); the names match the popups' objects
// ("Menu_<Name>", "Txt_<Name>") and the prefabs "PledgeCharacters/<Name>" and "PledgeCharacters/portrait_<Name>".
public enum PledgeCharacterType
{
	Invalid = -1,
	Hapless,
	Clumsy,
	Reckless,
	Careless,
	Oblivious,
	Daredevil,
	Dizzy,
	Sleepy,
	Hasty,
	Nosy,
}
