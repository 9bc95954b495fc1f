using System;

/// <summary>
/// One Wheelspedia entry: unlocked by any of its topics, shown under its type, with one definition
/// per language in the order en, it, fr, sp, ge, ru.
/// </summary>
[Serializable]
public class WheelspediaEntry
{
	public string[] topic;
	public WheelspediaEntryType type;
	public WheelspediaDefinition[] definitions;
}

/// <summary>
/// A title (URL-escaped) and its definition text in one language.
/// </summary>
[Serializable]
public class WheelspediaDefinition
{
	public string title;
	public string definition;
}
