using System;
using System.Drawing;

namespace Renterel.Controls
{
	/// <summary>
	/// A drop-down popup was resized; ContentSize is the new size of the hosted content.
	/// </summary>
	public class ResizeEventArgs : EventArgs
	{
		public Size ContentSize;
	}
}
