// A card set a card achievement can ask for; None: any card.
public enum CardSetType
{
	None,
}
