/// <summary>
/// Wheelspedia categories. All shows every entry; the names are also button names and text keys.
/// Enemy is the end marker: category buttons are made for All up to the value before it.
/// </summary>
public enum WheelspediaEntryType
{
	All,
	People,
	Places,
	History,
	Enemy
}
