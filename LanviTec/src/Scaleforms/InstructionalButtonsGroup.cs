/*
 * Keeps a list of button hints and renders them with the INSTRUCTIONAL_BUTTONS movie. Request must
 * run first to fill Handle, and Draw is meant to run every frame. Each Draw clears the movie and
 * rebuilds it from Items, so changes to the list show up on the next frame.
 */
using GTA;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviTec.Scaleforms
{
	public class InstructionalButtonsGroup : IScaleform
	{
		public List<InstructionalButton> Items { get; set; }
		public int Handle { get; set; } = 0;
		public bool IsMouseRolledOverButtons => Function.Call<bool>((Hash)0x3D9ACB1EB139E702);
		public InstructionalButtonsGroup()
		{
			Items = new List<InstructionalButton>();
		}
		public void AddItem(InstructionalButton item)
		{
			// Contains uses reference equality, since InstructionalButton has no Equals of its
			// own, so only the same instance is skipped; two objects with equal fields are both
			// added.
			if (Items.Contains(item)) return;
			Items.Add(item);
		}
		public void RemoveItem(InstructionalButton item)
		{
			if (!Items.Contains(item)) return;
			Items.Remove(item);
		}
		public void Request() => Handle = Scaleforms.RequestScaleformMovie("INSTRUCTIONAL_BUTTONS", 5000);
		public void Dispose()
		{
			Scaleforms.DisposeScaleformMovie(Handle);
			Handle = 0;
			GC.SuppressFinalize(this);
		}
		public void Draw()
		{
			Scaleforms.CallFunction(Handle, "CLEAR_ALL");
			Scaleforms.CallFunction(Handle, "TOGGLE_MOUSE_BUTTONS", 0);
			Scaleforms.CallFunction(Handle, "CREATE_CONTAINER");

			foreach (var item in Items)
			{
				// Turns the control ID into the game's button glyph string, using control group 0.
				var button = Function.Call<string>(Hash.GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING, 0, item.Control);
				Scaleforms.CallFunction(Handle, "SET_DATA_SLOT", item.Slot, button, item.Text);
			}
			// -1 is passed to DRAW_INSTRUCTIONAL_BUTTONS after all the slots are set, and the
			// movie is then drawn fullscreen for this frame.
			Scaleforms.CallFunction(Handle, "DRAW_INSTRUCTIONAL_BUTTONS", -1);
			Scaleforms.DrawScaleformMovieFullscreen(Handle);
		}
	}
}
