using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Set the scroll position of a ScrollRect
/// </summary>
public static class ScrollRectExtensions
{
	/// <summary>
	/// Sets the scroll position of the target scroll rect to the top
	/// </summary>
	public static void ScrollToTop(this ScrollRect scrollRect)
	{
		// normalizedPosition y of 1 is the top and 0 the bottom; x 0 is the left edge.
		scrollRect.normalizedPosition = new Vector2(0, 1);
	}

	/// <summary>
	/// Sets the scroll position of the target scroll rect to the bottom
	/// </summary>
	public static void ScrollToBottom(this ScrollRect scrollRect)
	{
		scrollRect.normalizedPosition = new Vector2(0, 0);
	}

    /// <summary>
	/// Sets the scroll position of the target scroll rect to the top middle
	/// </summary>
	public static void PadScrollToTop(this ScrollRect scrollRect)
    {
        // x 0.5 centres horizontally for content that scrolls both ways.
        scrollRect.normalizedPosition = new Vector2(0.5f, 1);
    }

    /// <summary>
	/// Sets the scroll position of the target scroll rect to the bottom middle
	/// </summary>
	public static void PadScrollToBottom(this ScrollRect scrollRect)
    {
        scrollRect.normalizedPosition = new Vector2(0.5f, 0);
    }
}
