/// <summary>
/// Holds a help entry's title, body text and lookup index, all fixed at construction.
/// </summary>
public class Message
{
	public Message (string title, string text, int index) {
		Title = title;
		Text = text;
		Index = index;
	}

	public string Title { get; private set; }
	public string Text { get; private set; }
	public int Index { get; private set; }
}
