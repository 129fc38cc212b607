// A collectible card's definition, looked up by its id.
public class CardDef
{
	public string id;
}
