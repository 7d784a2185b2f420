/*
 * Holds one side-menu entry: its shown title and the page type it opens.
 */
using System;

namespace MITANOR.Views
{
	public class MenuItem
	{
		public string Title { get; set; }
		public Type TargetType { get; set; }
	}
}
