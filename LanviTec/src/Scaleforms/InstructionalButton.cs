/*
 * Holds one button hint: a slot index, a control ID and a label; the GTA.Control constructor casts
 * the control to its int, so both constructors store it in the same form.
 */
namespace LanviTec.Scaleforms
{
	public class InstructionalButton
	{
		public int Slot { get; set; } = 0;
		public int Control { get; set; }
		public string Text { get; set; }
		public InstructionalButton(int slot, int control, string text)
		{
			Slot = slot;
			Control = control;
			Text = text;
		}
		public InstructionalButton(int slot, GTA.Control control, string text)
		{
			Slot = slot;
			Control = (int)control;
			Text = text;
		}
	}
}
