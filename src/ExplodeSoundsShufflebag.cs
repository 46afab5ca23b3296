/// <summary>
/// Lazily builds, on first access, one shared ShuffleBag of two explosion sound names, added with
/// amounts 2 and 1.
/// </summary>
public class ExplodeSoundsShufflebag : ShuffleBag<string> {
	private static ExplodeSoundsShufflebag m_instance = null;
	public static ExplodeSoundsShufflebag Instance{
		get{
			if(m_instance == null){
				m_instance = new ExplodeSoundsShufflebag ();
				m_instance.Add (@"FX_Explosion_03", 2);
				m_instance.Add (@"FX_Explosion_10", 1);
			}
			return m_instance;
		}
	}
}
