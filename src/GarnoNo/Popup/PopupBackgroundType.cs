/*
 * Choices for a popup's backdrop: none, blur or a dark background.
 */
namespace GarnoNo.Popup
{
	public enum PopupBackgroundType
	{
		None,
		WithBlur,
		WithDarkBG
	}
}
