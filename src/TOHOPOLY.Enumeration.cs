/// <summary>
/// Message languages; MaxLang, equal to 3, counts the languages listed before it.
/// </summary>
public enum eLangMsg
{
	Japanese = 0,
	English,
	Chinese,
	MaxLang
};
