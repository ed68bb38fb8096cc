// Stand-in for the Office command-bar interop (Microsoft.Office.Core) that Visual Studio hands to
// an add-in; no package serves it. Only what the add-in calls: the bars by name and the number of
// controls on a bar. The stand-in Visual Studio fills them from its own menu strip.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public class CommandBar
	{
		public CommandBar(string name, CommandBarControls controls)
		{
			Name = name;
			Controls = controls;
		}

		public string Name { get; }

		public CommandBarControls Controls { get; }
	}

	public class CommandBarControls
	{
		private readonly System.Func<int> count;

		public CommandBarControls(System.Func<int> count)
		{
			this.count = count;
		}

		public int Count => count();
	}

	public class _CommandBars
	{
		private readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar>();

		/// <summary>A bar that is not there gives null.</summary>
		public CommandBar this[string name]
		{
			get { return bars.TryGetValue(name, out CommandBar bar) ? bar : null; }
		}

		public void Add(CommandBar bar) => bars[bar.Name] = bar;

		public void Remove(CommandBar bar) => bars.Remove(bar.Name);
	}
}
