/*
 * Names the slide show transition effects as an int enum whose members carry explicit, contiguous
 * values from 0 to 23.
 */
namespace BetterImageProcessor
{
	/// <summary>
	/// Defines valid transition types for slide show transitions
	/// </summary>
	public enum SlideShowTransition:int
	{
		/// <summary>
		/// Numbering starts at zero here, unlike ResizeQuality, which starts at one.
		/// </summary>
		Box_in=0,
		Box_out=1,
		Circle_in=2,
		Circle_out=3,
		Wipe_up=4,
		Wipe_down=5,
		Wipe_right=6,
		Wipe_left=7,
		Vertical_blinds=8,
		Horizontal_blinds=9,
		Checkerboard_across=10,
		Checkerboard_down=11,
		Random_dissolve=12,
		Split_vertical_in=13,
		Split_vertical_out=14,
		Split_horizontal_in=15,
		Split_horizontal_out=16,
		Strips_left_down=17,
		Strips_left_up=18,
		Strips_right_down=19,
		Strips_right_up=20,
		Random_bars_horizontal=21,
		Random_bars_vertical=22,
		/// <summary>
		/// Random_transition holds the highest value, 23.
		/// </summary>
		Random_transition=23
	}
}
