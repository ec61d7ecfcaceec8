using System;
using CommonTypes.Entities;

namespace Renterel
{
	/// <summary>
	/// The template chosen in a template selection dialog, where it came from and whether the user
	/// asked to make it the default.
	/// </summary>
	public class TemplateSelectionResult
	{
		public readonly String Source;
		public readonly Template Template;
		public readonly bool SetDefault;

		public TemplateSelectionResult(String source, Template template, bool setDefault)
		{
			Source = source;
			Template = template;
			SetDefault = setDefault;
		}
	}
}
