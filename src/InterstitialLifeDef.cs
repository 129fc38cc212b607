// One look of the interstitial's life frames: its prefab (with InterstitialLifeUI), the gap between the three frames,
// how likely it is picked, and the sound of losing a life.
public class InterstitialLifeDef
{
	public readonly string id;
	public readonly string path;
	public readonly float spacing;
	public readonly float selectWeight;
	public readonly string audio;

	public InterstitialLifeDef(string[] data)
	{
		id = data[0];
		path = data[1];
		spacing = Defs.ParseFloat(data[2]);
		selectWeight = Defs.ParseFloat(data[3]);
		audio = data[4];
	}
}
