// 言語データ
public struct LangMsg
{
	/// <summary>
	/// Each entry pairs an ID with its Japanese and English text, loaded from Text/Lang.
	/// </summary>
	public msg ID;
	public string Japanese;
	public string English;
}
